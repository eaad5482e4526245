/*
 * Checks the skin panel: tab sliding, buying and choosing hole and character skins, outline spin,
 * and skins unlocked by level, best score and login days. Tests seed Diamond, LevelID, BestScore
 * or FirstTime before Open, then read prices and unlocks back from the gem balance, Unlock_ keys
 * and the "n/47" counter, which starts at 3 default skins.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SkinTests : Game
{
    /// <summary>
    /// Item paths end with a slash, so a skin index is appended straight to them.
    /// </summary>
    const string Holes = "SkinPanel/HolePanel/Viewport/Content/HolePanel/";
    const string Balls = "SkinPanel/BallPanel/Viewport/Content/BallPanel/";
    static Transform Outline => GameObject.Find("Hole/OutLine").transform;

    [Fact]
    public void TheSkinPanelOpensAndItsTabsSlide()
    {
        PlayerPrefs.SetInt("LevelID", 3);
        // A stored count of 3 that is below the skins actually unlocked (4 at level 3) raises the
        // count and shows the new-skin tip, and opening the panel clears the tip for good.
        PlayerPrefs.SetInt("UnlockedSkinNumber", 3);
        Open();
        Assert.True(Shown("StartPanel/SkinButton/NewSkinTip"));
        Assert.Equal(4, PlayerPrefs.GetInt("UnlockedSkinNumber"));
        Do("click StartPanel/SkinButton");
        Assert.True(Shown("SkinPanel"));
        Assert.False(Shown("StartPanel/SkinButton/NewSkinTip"));
        Assert.Equal("4/47", TextOf("SkinPanel/Title/SkinNumber/NumberText"));
        Assert.Equal(4f / 47, UI("SkinPanel/Title/SkinNumber/Fill").GetComponent<Image>().fillAmount, 4);
        Do("click SkinPanel/BallTab");
        Do("click SkinPanel/HoleTab");
        Do("wait 0.7");
        // Panels sit 1080 apart; after Ball then Hole, the ball panel is the one centred.
        Assert.Equal(-1080, UI("SkinPanel/HolePanel").localPosition.x, 1);
        Assert.Equal(0, UI("SkinPanel/BallPanel").localPosition.x, 1);
        Do("click SkinPanel/HoleTab");
        Do("wait 0.7");
        Assert.Equal(0, UI("SkinPanel/HolePanel").localPosition.x, 1);
        Assert.Equal(1080, UI("SkinPanel/BallPanel").localPosition.x, 1);
        Do("click SkinPanel/CloseButton");
        Assert.False(Shown("SkinPanel"));
        Open();
        Assert.False(Shown("StartPanel/SkinButton/NewSkinTip"));
    }

    [Theory]
    [InlineData(4, 4, false)]
    [InlineData(5, 0, true)]
    public void AHoleSkinIsBoughtWhenTheGemsSuffice(int gems, int left, bool bought)
    {
        PlayerPrefs.SetInt("Diamond", gems);
        Open();
        Do("click StartPanel/SkinButton");
        Do("click " + Holes + "3");
        Assert.Equal(left, PlayerPrefs.GetInt("Diamond"));
        Assert.Equal(bought, PlayerPrefs.HasKey("Unlock_Hole_3"));
        Assert.Equal(bought ? 3 : 0, PlayerPrefs.GetInt("NowHoleID"));
        Assert.Equal(bought ? "Hole3" : "Hole0", Outline.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(bought, UI(Holes + "3/Choose") != null);
        Assert.Equal(bought ? "4/47" : "3/47", TextOf("SkinPanel/Title/SkinNumber/NumberText"));
    }

    [Fact]
    public void ASkinWithNoPriceStaysLocked()
    {
        PlayerPrefs.SetInt("Diamond", 100);
        Open();
        Do("click StartPanel/SkinButton");
        // With 100 gems, hole 9 stays locked, and ball 1 does not replace the default ball 21.
        Do("click " + Holes + "9");
        Do("click " + Balls + "21");
        Do("click " + Balls + "1");
        Assert.Equal(100, PlayerPrefs.GetInt("Diamond"));
        Assert.True(UI(Holes + "9/Lock").gameObject.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("NowHoleID"));
        Assert.Equal(21, PlayerPrefs.GetInt("NowBallID"));
    }

    [Fact]
    public void OnlySomeHoleSkinsSpinTheirOutline()
    {
        PlayerPrefs.SetInt("LevelID", 7);
        Open();
        Do("click StartPanel/SkinButton");
        Do("wait 0.5");
        // Hole 0 keeps the outline at (90, 0, 0); hole 2 makes it spin, and going back to hole 1
        // stops it.
        Assert.Equal(new Vector3(90, 0, 0), Outline.localEulerAngles);
        Do("click " + Holes + "2");
        Do("wait 0.5");
        var spun = Outline.localEulerAngles;
        Assert.NotEqual(new Vector3(90, 0, 0), spun);
        Do("click " + Holes + "1");
        Do("wait 0.5");
        Assert.Equal(new Vector3(90, 0, 0), Outline.localEulerAngles);
    }

    [Fact]
    public void CharacterSkinsSwapMaterialsAndModels()
    {
        PlayerPrefs.SetInt("Diamond", 95);
        Open();
        var ball = GameObject.Find("Ball").transform;
        Do("click StartPanel/SkinButton");
        // Ball 0 is free; ball 18 costs 30 (95 to 65), 27 costs 60 (65 to 5) and 28 costs 5 (5 to
        // 0), and each choice shows one model and hides the last.
        Do("click " + Balls + "0");
        Assert.True(ball.Find("Player").gameObject.activeSelf && !ball.Find("Model4").gameObject.activeSelf);
        Assert.All(Enumerable.Range(0, 5), i => Assert.Equal("Skin0", ball.Find("Player/SkinRender" + i).GetComponent<SkinnedMeshRenderer>().material.name));
        Assert.Equal(95, PlayerPrefs.GetInt("Diamond"));
        Do("click " + Balls + "18");
        Assert.Equal(65, PlayerPrefs.GetInt("Diamond"));
        Assert.True(ball.Find("Model1").gameObject.activeSelf && !ball.Find("Player").gameObject.activeSelf);
        Do("click " + Balls + "27");
        Assert.Equal(5, PlayerPrefs.GetInt("Diamond"));
        Assert.True(ball.Find("Horse").gameObject.activeSelf && !ball.Find("Model1").gameObject.activeSelf);
        Do("click " + Balls + "28");
        Assert.Equal(0, PlayerPrefs.GetInt("Diamond"));
        Assert.True(ball.Find("BallModel").gameObject.activeSelf && !ball.Find("Horse").gameObject.activeSelf);
        Assert.Equal(28, PlayerPrefs.GetInt("NowBallID"));
        // Three purchases raise the count from 3 to 6.
        Assert.Equal("6/47", TextOf("SkinPanel/Title/SkinNumber/NumberText"));
        Assert.NotNull(UI(Balls + "28/Choose"));
        Do("click StartPanel/StartButton");
        // The chosen ball is logged when the run starts.
        Assert.Contains("select_hero&hero_type|玩家皮肤&hero_name|28", Printed.ToString());
    }

    [Theory]
    [InlineData(2, 0, "")]
    [InlineData(3, 1, "Unlock_Ball_1")]
    public void LevelsReachedUnlockSkins(int level, int unlocked, string newest)
    {
        PlayerPrefs.SetInt("LevelID", level);
        Open();
        Assert.Equal(3 + unlocked + "/47", TextOf("SkinPanel/Title/SkinNumber/NumberText"));
        if (newest != "") Assert.True(PlayerPrefs.HasKey(newest));
    }

    [Fact]
    public void WinningALevelUnlocksItsSkin()
    {
        PlayerPrefs.SetInt("LevelID", 3);
        Open();
        Assert.False(PlayerPrefs.HasKey("Unlock_Hole_1"));
        // Winning level 3 unlocks hole 1.
        GameObject.Find("Map").GetComponent<MapCtrl>().LevelComplete();
        Assert.True(PlayerPrefs.HasKey("Unlock_Hole_1"));
    }

    [Theory]
    [InlineData(999, new string[0])]
    [InlineData(1000, new[] { "Unlock_Hole_13" })]
    [InlineData(30000, new[] { "Unlock_Hole_13", "Unlock_Hole_14", "Unlock_Hole_15", "Unlock_Ball_9", "Unlock_Ball_10", "Unlock_Ball_11", "Unlock_Ball_15", "Unlock_Ball_16", "Unlock_Ball_17" })]
    public void TheBestScoreUnlocksSkinsAtItsThresholds(int best, string[] keys)
    {
        PlayerPrefs.SetInt("BestScore", best);
        Open();
        Assert.Equal(3 + keys.Length + "/47", TextOf("SkinPanel/Title/SkinNumber/NumberText"));
        Assert.All(keys, k => Assert.True(PlayerPrefs.HasKey(k)));
    }

    [Fact]
    public void LoginDaysCountFromTheFirstDayAcrossAMonthsEnd()
    {
        Open();
        // FirstTime holds a day of the month, and the day count starts at 0.
        Assert.Equal(DateTime.Now.Day, PlayerPrefs.GetInt("FirstTime"));
        Assert.Equal(0, PlayerPrefs.GetInt("LogOnTime"));
        // A stored day 25 above today is taken to be in the previous month, and the game counts 5
        // days.
        PlayerPrefs.SetInt("FirstTime", DateTime.Now.Day + 25);
        Reload();
        Assert.Equal(5, PlayerPrefs.GetInt("LogOnTime"));
        // Five days unlock holes 9 to 11 and ball 12 but not hole 12, giving 7/47.
        Assert.True(PlayerPrefs.HasKey("Unlock_Hole_9") && PlayerPrefs.HasKey("Unlock_Hole_10"));
        Assert.True(PlayerPrefs.HasKey("Unlock_Hole_11") && PlayerPrefs.HasKey("Unlock_Ball_12"));
        Assert.False(PlayerPrefs.HasKey("Unlock_Hole_12"));
        Assert.Equal("7/47", TextOf("SkinPanel/Title/SkinNumber/NumberText"));
    }
}
