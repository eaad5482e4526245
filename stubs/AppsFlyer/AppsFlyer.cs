// Stand-in for the AppsFlyer SDK: no upload; the install id is made once and kept in
// PlayerPrefs, and each rich event is printed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AppsFlyer
{
    public static string getAppsFlyerId()
    {
        if (!PlayerPrefs.HasKey("AppsFlyerId")) PlayerPrefs.SetInt("AppsFlyerId", new System.Random().Next(1, int.MaxValue));
        return PlayerPrefs.GetInt("AppsFlyerId").ToString();
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) =>
        Debug.Log("AppsFlyer: " + eventName + " " + string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value)));
}
