// Stand-in for the Yomob / Together ad SDK (YomobGame, Together.TGSDK): no ads are fetched or
// shown here. Each call prints one line; a video or interstitial closes at once and the close
// callback gets its scene.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class YomobGame
{
    public const string VIDEO = "YOUR_REWARD_AD_SCENE_ID";
    public const string INTERSTITIAL = "YOUR_INTERSTITIAL_AD_SCENE_ID";
    static bool initialised;

    public static Action<string> OnAdCloseCallback;

    public static void Init()
    {
        initialised = true;
        Debug.Log("YomobGame: init");
    }

    public static void MarkPoint(string eventName) => Debug.Log("YomobGame: mark " + eventName);

    public static bool IsReady(string scene) => initialised;

    public static void ShowAd(string scene)
    {
        Debug.Log("YomobGame: ad shown " + scene);
        OnAdCloseCallback?.Invoke(scene);
    }
}

namespace Together
{
    public static class TGSDK
    {
        static readonly HashSet<string> configured = new HashSet<string>();

        public static void SetBannerConfig(string scene, string type, int x, int y, int width, int height, int interval)
        {
            configured.Add(scene);
            Debug.Log($"TGSDK: banner {scene} {type} at ({x}, {y}) size {width}x{height} every {interval} s");
        }

        public static bool CouldShowAd(string scene) => configured.Contains(scene);
        public static void ShowAd(string scene) => Debug.Log("TGSDK: banner shown " + scene);
        public static void CloseBanner(string scene) => Debug.Log("TGSDK: banner closed " + scene);
    }
}
