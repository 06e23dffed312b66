/*
 * Wraps a Java object obtained from a static getInstance call on an Android class, letting the
 * game ask it to exit and release the Java reference through Dispose.
 */
using System;
using UnityEngine;

namespace Assets.Scripts
{
    public class CallJavaE2W : IDisposable
    {
        public CallJavaE2W()
        {
            // Only the class handle is disposed here; the returned instance stays held until
            // Dispose.
            using (
                AndroidJavaClass javaClass = new AndroidJavaClass(
                    "com.dalbetra.unitygame.MainActivity"))
            {
                E2WApp =
                    javaClass.CallStatic<AndroidJavaObject>("getInstance");
            }
        }

        private AndroidJavaObject E2WApp { get; set; }

        public void Dispose()
        {
            if (E2WApp != null)
            {
                E2WApp.Dispose();
            }
        }

        public void OnExit()
        {
            if (E2WApp != null)
            {
                E2WApp.Call("ExitGame");
            }
            else
            {
                Debug.LogError("E2WApp is null");
            }
        }
    }
}
