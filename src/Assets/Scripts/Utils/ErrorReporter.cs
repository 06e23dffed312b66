/*
 * A single shared instance, reached through I, writes a message and its stack trace to Unity's
 * error log behind a fixed prefix.
 */
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public class ErrorReporter
    {
        private static readonly ErrorReporter _instance = new ErrorReporter();

        public static ErrorReporter I
        {
            get { return _instance; }
        }

        public void SendRaport(string message, string stackTrace)
        {
            Debug.LogError("[error report] " + message + "\n" + stackTrace);
        }
    }
}
