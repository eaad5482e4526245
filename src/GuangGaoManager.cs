/*
 * Drives the game's ads through an ad SDK: a banner two seconds after Start, an interstitial once
 * a saved counter reaches three, and two rewarded videos. Start registers OnAdClosed as the SDK's
 * close callback. Each Show method first records which ad it asked for in adType, and OnAdClosed
 * reads that value to either grant 16 diamonds through RewardLevel or revive through
 * Manager.ReStart. A "NoAds" key in PlayerPrefs suppresses the banner and the interstitial but not
 * the rewarded videos.
 */
using UnityEngine;

public class GuangGaoManager : MonoBehaviour
{
    SkinManager _SkinManager;

    int ChaPingAddUp;//插屏广告准备数统计
    /// <summary>
    /// 0 means interstitial or nothing pending, 1 the diamond video, 2 the revive video.
    /// </summary>
    int adType;               //广告类型
    void Awake()
    {
        
    
    }



    void Start()
    {
        // Registered in Start so that closing any ad shown through this class reaches OnAdClosed.
        YomobGame.OnAdCloseCallback = OnAdClosed;
        //视频广告观看次数
        if (!PlayerPrefs.HasKey("WatchAdTime"))
        {
            PlayerPrefs.SetInt("WatchAdTime", 0);
        }

        _SkinManager = GetComponent<SkinManager>();
        // GetInt returns 0 when the key is absent, so a first run starts the count at zero.
        ChaPingAddUp = PlayerPrefs.GetInt("ChaPingAddUp");
        //播放Banner广告
        Invoke("ShowBanner", 2);
    }

    //预加载广告成功
    public void OnPreloadAdSuccess(string ret)
    {
        print("广告初始化成功");
    }
    //预加载广告失败
    public void OnPreloadAdFailed(string error)
    {
        print("广告初始化失败");
    }
    //插屏广告累积计数--注：播放一次插屏广告调用一次该方法
    public void ChaPingAddUpCount(int AddUp)
    {
        // Manager adds 1 after giving up on a loss and 2 after a win. Example: 1 then +2 gives 3,
        // which shows the interstitial and resets to 0, while 2+2 gives 4 and also resets,
        // discarding the excess. The count is saved on every call so it survives scene reloads.
        ChaPingAddUp += AddUp;
        if (ChaPingAddUp >= 3)
        {
            ShowChaPingGuangGao();
            ChaPingAddUp = 0;
        }
        PlayerPrefs.SetInt("ChaPingAddUp", ChaPingAddUp);
    }
    //播放插屏广告
    void ShowChaPingGuangGao()
    {
        // Reset even when the interstitial is not ready, so no earlier reward type is left
        // pending.
        adType = 0;
        if (YomobGame.IsReady(YomobGame.INTERSTITIAL) && !PlayerPrefs.HasKey("NoAds"))
        {
            YomobGame.MarkPoint("ad_show&ad_position|插屏&is_success|yes");
            YomobGame.ShowAd(YomobGame.INTERSTITIAL);
        }
    }
    //广告关闭回调
    // name 广告唯一标识 
    public void OnAdClose(string scene, string name, bool award)
    {
        print("关闭广告  scene:" + scene + "  name:" + name);
        if (award && scene == "YOUR_REWARD_AD_SCENE_ID")
        {
            print("成功获得全部钻石");
            RewardLevel._RewardLevel.SetDiamondNumber(16);
            RewardLevel._RewardLevel.GetDiamondButtonFunction();
        }
        else if (award)
        {
            print("复活成功");
            Manager._Manager.ReStart();
        }
    }

    
    public void OnAdClosed(string scene)
    {
        // Each Show call sets adType first and each close clears it, so a close grants at most once;
        // the interstitial's 0 grants nothing.
        if (adType == 1)
        {
            print("成功获得全部钻石");
            RewardLevel._RewardLevel.SetDiamondNumber(16);
            RewardLevel._RewardLevel.GetDiamondButtonFunction();
        }
        else if (adType == 2)
        {
            print("复活成功");
            Manager._Manager.ReStart();
        }
        adType = 0;
    }

    //播放激励广告
    public void ShowGuangGao()
    {
        adType = 2;
        if (YomobGame.IsReady(YomobGame.VIDEO))
        {
            YomobGame.MarkPoint("ad_show&ad_position|复活&is_success|yes");
            YomobGame.ShowAd(YomobGame.VIDEO);
        }
        print("按下激励广告按钮");
        // Stops the death-screen countdown so it cannot reload the scene while the video plays;
        // Manager.ReStart cancels any remaining ticks after the reward.
        Manager._Manager.CancelInvoke("TimeGoBack_Text");


    }

    //播放钻石激励广告
    public void ShowDiamondGuangGao()
    {
        adType = 1;
        print("按下获取全部钻石广告按钮");
        if (YomobGame.IsReady(YomobGame.VIDEO))
        {
            YomobGame.MarkPoint("ad_show&ad_position|获取全部奖励&is_success|yes");
            YomobGame.ShowAd(YomobGame.VIDEO);
        }
    }

    //播放Banner广告
    void ShowBanner()
    {
        if (!PlayerPrefs.HasKey("NoAds"))
        {
            print("准备播放Banner");
            // Places the banner across the bottom: x 0, y = height - height/12, full width,
            // height/12 tall. Example: a 1920-pixel-high screen gives y 1760 and height 160.
            Together.TGSDK.SetBannerConfig("YOUR_BANNER_AD_SCENE_ID", "TGBannerNormal", 0, Screen.height - Screen.height / 12, Screen.width, Screen.height / 12, 30);
            // Banner结构类型,TGBannerNormal，TGBannerHow2Play，TGBannerNirvana
            if (Together.TGSDK.CouldShowAd("YOUR_BANNER_AD_SCENE_ID"))
            {
                // ShowBanner is invoked only once from Start, so if the banner is not ready at
                // that moment none is shown in this scene run.
                Together.TGSDK.ShowAd("YOUR_BANNER_AD_SCENE_ID");
                print("Banner播放成功");
            }
        }
    }

    //关闭Banner广告
    public void CloseBanner()
    {
        print("关闭Banner广告");
        // Uses the same scene ID that ShowBanner configured.
        Together.TGSDK.CloseBanner("YOUR_BANNER_AD_SCENE_ID");
    }
}
