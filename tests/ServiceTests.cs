/*
 * Checks settings, ads, purchases and analytics by counting lines the game prints into Printed,
 * plus one run of the separate example program. Each test sets PlayerPrefs or the UI culture
 * before Open, drives the UI with Do, and compares line counts or stored keys.
 */
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ServiceTests : Game
{
    /// <summary>
    /// Counts lines, not occurrences, so a line holding the text twice counts once.
    /// </summary>
    int Count(string line) => Printed.ToString().Split('\n').Count(l => l.Contains(line));

    [Theory]
    [InlineData("en-US", "VIBRATION : OFF", "VIBRATION : ON")]
    [InlineData("zh-CN", "震动 : 关", "震动 : 开")]
    public void VibrationTogglesIsKeptAndSilencesTheHaptics(string culture, string off, string on)
    {
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        Open();
        Do("click StartPanel/SetButton");
        Assert.True(Shown("StartPanel/SetPanel"));
        Do("click StartPanel/SetPanel/TapticButton");
        Assert.Equal(off, TextOf("StartPanel/SetPanel/TapticButton/Text"));
        // Tiptic stores 2 for off and 1 for on; the third click leaves vibration off before the
        // reload checks that it is kept.
        Assert.Equal(2, PlayerPrefs.GetInt("Tiptic"));
        Do("click StartPanel/SetPanel/TapticButton");
        Assert.Equal(on, TextOf("StartPanel/SetPanel/TapticButton/Text"));
        Assert.Equal(1, PlayerPrefs.GetInt("Tiptic"));
        Do("click StartPanel/SetPanel/TapticButton");
        Do("click StartPanel/SetButton");
        Assert.False(Shown("StartPanel/SetPanel"));
        Reload();
        Assert.Equal(off, TextOf("StartPanel/SetPanel/TapticButton/Text"));
        // With vibration off, the crash must not print any haptic call.
        Crash();
        Assert.Equal(0, Count("MultiHaptic"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NoAdsHidesTheBannerAndTheInterstitial(bool noAds)
    {
        // The key is set to 0 and ads still disappear, so its presence, not a positive value,
        // turns ads off.
        if (noAds) PlayerPrefs.SetInt("NoAds", 0);
        Open();
        Do("wait 2.1");
        Assert.Equal(noAds ? 0 : 1, Count("TGSDK: banner shown"));
        // Adding 3 to the interstitial counter shows one interstitial and logs its position mark,
        // unless NoAds is set.
        Manager._Manager.GetComponent<GuangGaoManager>().ChaPingAddUpCount(3);
        Assert.Equal(noAds ? 0 : 1, Count("ad shown YOUR_INTERSTITIAL_AD_SCENE_ID"));
        Assert.Equal(noAds ? 0 : 1, Count("mark ad_show&ad_position|插屏"));
    }

    [Fact]
    public void AnAdRevivesTheRunOnceAndTheInterstitialGrantsNothing()
    {
        Open();
        Crash();
        // The crash logs a failed quest once, before any revive.
        Assert.Equal(1, Count("mark quest&is_success|no&quest_type|1"));
        Do("wait 3.1");
        Do("click DiePanel/RestartButtons/ADButton");
        Assert.Equal(1, Count("mark ad_show&ad_position|复活&is_success|yes"));
        Assert.Equal(1, Count("ad shown YOUR_REWARD_AD_SCENE_ID"));
        Assert.False(Shown("DiePanel"));
        Assert.Equal(1, Count("mark restart_game"));
        // Reviving with an ad restarts the run without spending HP, which stays at 1.
        Assert.Equal(1, PlayerPrefs.GetInt("HP"));
        Do("wait 3.1");
        Assert.True(Manager._Manager.IsStart);
        // A late video-closed callback and another interstitial count must not restart the run a
        // second time.
        Manager._Manager.GetComponent<GuangGaoManager>().OnAdClosed(YomobGame.VIDEO);
        Manager._Manager.GetComponent<GuangGaoManager>().ChaPingAddUpCount(3);
        Assert.Equal(1, Count("mark restart_game"));
        Assert.Equal("4", TextOf("DiePanel/TimeGoBack/Number"));
    }

    [Fact]
    public void PurchasesAnswerUnpaidUnlessApprovedAndGrantOnce()
    {
        // HP starts at 0 so that a purchase of 9 HP can be seen exactly.
        PlayerPrefs.SetInt("HP", 0);
        Open();
        Do("click StartPanel/NoAdsButton");
        Assert.False(PlayerPrefs.HasKey("NoAds"));
        // Only the very next payment is approved, so the first click of each pair below answers
        // unpaid.
        UnityPurchasing.ApproveNextPayment();
        Do("click StartPanel/NoAdsButton");
        Assert.Equal(100, PlayerPrefs.GetInt("NoAds"));
        Assert.Equal(1, Count("TGSDK: banner closed"));

        // With the key deleted, restore does not bring NoAds back.
        PlayerPrefs.DeleteKey("NoAds");
        Do("click StartPanel/SetButton");
        Do("click StartPanel/SetPanel/RestoreButton");
        Assert.False(PlayerPrefs.HasKey("NoAds"));

        Crash();
        Do("wait 2.1");
        Do("click DiePanel/RestartButtons/BuyHPButton");
        // Two unpaid answers so far: the first NoAds click and the first HP click.
        Assert.Equal(2, Count("unpaid"));
        Assert.Equal("0", TextOf("StartPanel/HP/Text"));
        UnityPurchasing.ApproveNextPayment();
        Do("click DiePanel/RestartButtons/BuyHPButton");
        Assert.Equal("9", TextOf("DiePanel/RestartButtons/HPButton/HP/Text"));
        // A third, unapproved click keeps HP at the 9 from the approved one.
        Do("click DiePanel/RestartButtons/BuyHPButton");
        Assert.Equal(9, PlayerPrefs.GetInt("HP"));
    }

    [Fact]
    public void FacebookActivatesOnResumeAndLogsLevels()
    {
        Open();
        int activated = Count("FB: app activated");
        // Pausing alone does not log an activation; only resuming adds one more.
        Do("pause");
        Assert.Equal(activated, Count("FB: app activated"));
        Do("resume");
        Assert.Equal(activated + 1, Count("FB: app activated"));
        // One call with level 4 logs both the AchievedLevel event with its parameters and the
        // per-level completion event.
        Manager._Manager.GetComponent<FacebookManager>().FacebookLog(4);
        Assert.Equal(1, Count("FB: event AchievedLevel 1 fb_level=4, fb_content_id=LEVEL_4"));
        Assert.Equal(1, Count("FB: event Complete_Level4 1"));
    }

    [Theory]
    [InlineData(1, "关卡ID:1=进入次数:1", "关卡ID:1=死亡次数:1")]
    [InlineData(101, "关卡名称:Part5=进入次数:0", "关卡名称:Part5=死亡次数:")]
    public void AppsFlyerGetsEachEntryAndDeath(int level, string entry, string death)
    {
        PlayerPrefs.SetInt("LevelID", level);
        Open();
        Crash();
        var id = "用户ID=" + PlayerPrefs.GetInt("AppsFlyerId");
        // Each line must appear exactly once and carry the stored AppsFlyerId.
        Assert.Single(Printed.ToString().Split('\n'), l => l.StartsWith("AppsFlyer: 进入关卡信息 " + id) && l.Contains(entry));
        Assert.Single(Printed.ToString().Split('\n'), l => l.StartsWith("AppsFlyer: 死亡信息 " + id) && l.Contains(death));
    }

    [Fact]
    public void EditorHelpersRecolourClearAndAdd()
    {
        Open();
        var helper = new GameObject("Test").AddComponent<Test>();
        helper.地面 = new Material();
        helper.水底 = new Material();
        helper.彩色 = new Material();
        helper.背景 = new Material();
        helper.配色序号 = 2;
        // Palette 2 is written into all four materials and the fog, and ColorID is set to 2.
        helper.ChangeColor();
        var colours = GameObject.Find("Map").GetComponent<MapCtrl>().AllColorInfo[2];
        Assert.Equal(colours.GroundColor, helper.地面.color);
        Assert.Equal(colours.UnderWaterColor, helper.水底.color);
        Assert.Equal(colours.RoadBlockColor, helper.彩色.color);
        Assert.Equal(colours.FogColor, RenderSettings.fogColor);
        Assert.Equal(2, PlayerPrefs.GetInt("ColorID"));
        helper.AddHp();
        helper.AddDiamond();
        // HP goes from the default 1 to 101 and gems from 0 to 100, and the gem label on the skin
        // panel follows.
        Assert.Equal("101", TextOf("StartPanel/HP/Text"));
        Assert.Equal("100", TextOf("SkinPanel/Diamond/Text"));
        Assert.Equal(100, PlayerPrefs.GetInt("Diamond"));
        helper.DeletePlayerPrefs();
        Assert.False(PlayerPrefs.HasKey("HP") || PlayerPrefs.HasKey("LevelID") || PlayerPrefs.HasKey("FirstTime"));
    }

    [Fact]
    public void TheExampleStartsServicesAndRatesOnlyOnce()
    {
        // Both runs share this folder, so the second run reads the PlayerPrefs.txt written by the
        // first.
        var folder = Directory.CreateTempSubdirectory().FullName;
        string[] Run(string commands)
        {
            var start = new ProcessStartInfo("dotnet", Path.Combine(System.AppContext.BaseDirectory, "example.dll"))
            {
                WorkingDirectory = folder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            using var example = Process.Start(start);
            // Closing stdin after the commands ends the program's input.
            example.StandardInput.Write(commands);
            example.StandardInput.Close();
            // Stdout is read to the end before WaitForExit, because waiting first can stall once
            // the output pipe fills.
            var output = example.StandardOutput.ReadToEnd().Split('\n');
            example.WaitForExit();
            return output;
        }
        var lines = Run("wait 1\nclick StartPanel/SetButton\nclick StartPanel/SetPanel/RateButton\nclick StartPanel/SetPanel/RateButton\nclick StartPanel/SetPanel/TapticButton\n");
        Assert.Contains("FB: init", lines);
        Assert.Contains("YomobGame: mark start_game", lines);
        Assert.Contains("Initialize the Facebook SDK", lines);
        // Rate is clicked twice: the prompt line prints both times, but the store review is asked
        // for only once, and the stored GoedAppStore flag (tab-separated name, type, value) keeps
        // it that way.
        Assert.Equal(2, lines.Count(l => l == "打开评价窗口"));
        Assert.Equal(1, lines.Count(l => l == "AppStore: review requested"));
        Assert.Contains("GoedAppStore\ti\t1", File.ReadAllLines(Path.Combine(folder, "PlayerPrefs.txt")));
        // A new process shows that vibration off and HP 1 were kept in the file.
        var again = Run("wait 1\nclick StartPanel/SetButton\nshow\n");
        Assert.Contains("Canvas/StartPanel/SetPanel/TapticButton/Text: VIBRATION : OFF", again);
        Assert.Contains("Canvas/StartPanel/HP/Text: 1", again);
        Directory.Delete(folder, true);
    }
}
