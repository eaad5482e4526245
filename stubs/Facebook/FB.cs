// Stand-in for the Facebook Unity SDK: no connection; Init calls back at once and app events
// are printed, one line a call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public static class AppEventName
    {
        public const string AchievedLevel = "AchievedLevel";
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Action onInitComplete, Action<bool> onHideUnity = null)
        {
            IsInitialized = true;
            Debug.Log("FB: init");
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => Debug.Log("FB: app activated");

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
            Debug.Log("FB: event " + logEvent + " " + valueToSum + (parameters == null ? "" : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value))));
    }
}
