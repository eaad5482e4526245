using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class FacebookManager : MonoBehaviour
{
    #region 初始化
    void Awake()
    {
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
            Debug.Log("Initialize the Facebook SDK");
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// The game is paused by timeScale while the Facebook SDK overlay hides Unity.
    /// </summary>
    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    //通知手机从后台激活统计
    void OnApplicationPause(bool pauseStatus)
    {
        // Check the pauseStatus to see if we are in the foreground
        // or background
        if (!pauseStatus)
        {
            //app resume
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
            else
            {
                //Handle FB.Init
                FB.Init(() =>
                {
                    FB.ActivateApp();
                });
            }
        }
    }

    #endregion

    //完成每个关卡日志
    public void FacebookLog(float Level)
    {
        print("facebook UpLog" + Level);
        //都支持打印stringDictionary array
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic["fb_level"] = Level;
        dic["fb_content_id"] = "LEVEL_" + Level;
        // The standard AchievedLevel event carries the level. A second custom event per level
        // number is logged as well.
        FB.LogAppEvent(AppEventName.AchievedLevel, 1, dic);
        print(dic["fb_level"]);

        FB.LogAppEvent("Complete_Level" + Level, 1); //必选参数一个
    }
}
