// Stand-in for services that can't be had here: Unity Analytics, Unity's Social API, Unity's Android Java bridge.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled }

    public static class Analytics
    {
        /// <summary>
        /// Only logs the event and always returns Ok, whereas Unity Analytics sends it and can
        /// return another result.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var data = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Debug.Log("[analytics] " + customEventName + " {" + data + "}");
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class NoUser : SocialPlatforms.ILocalUser
        {
            /// <summary>
            /// Always false here, where a platform's local user can be signed in.
            /// </summary>
            public bool authenticated => false;
        }

        public static SocialPlatforms.ILocalUser localUser { get; } = new NoUser();

        public static void ShowAchievementsUI()
        {
            Debug.Log("[social] achievements not shown: nobody is signed in");
        }

        public static void ShowLeaderboardUI()
        {
            Debug.Log("[social] leaderboard not shown: nobody is signed in");
        }
    }

    // There is no Java VM here: calls do nothing and return default values.
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public void Call(string methodName, params object[] args) { }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return default(ReturnType);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
