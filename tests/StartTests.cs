/*
 * Boots the game without Open and steps frames by hand until Map exists, sampling the loading bar
 * on the way. It then checks the start screen's defaults for a new player: HP, gems, level labels,
 * the default hole 0 and ball 21, the three spawned parts, and a banner that appears only after a
 * delay.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : Game
{
    [Theory]
    [InlineData("en-US", "- - - - - - Stage 1- - - - - -")]
    [InlineData("zh-CN", "- - - - - - 关卡 1- - - - - -")]
    public void LoadingHandsOverToTheStartScreen(string culture, string levelTip)
    {
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        var bar = new List<float>();
        // Frames are stepped until the map scene loads, and the bar's fill is recorded each frame
        // while the loading screen exists.
        while (GameObject.Find("Map") == null)
        {
            PlayerLoop.Frame();
            var load = GameObject.Find("LoadScene/LoadBG/Load");
            if (load != null) bar.Add(load.GetComponent<Image>().fillAmount);
        }
        // At least three samples, past half full, never going down.
        Assert.True(bar.Count >= 3 && bar.Max() > 0.5f);
        Assert.Equal(bar.OrderBy(f => f), bar);
        // One more frame lets the start screen fill its labels.
        PlayerLoop.Frame();

        Assert.Equal("1", TextOf("StartPanel/HP/Text"));
        Assert.Equal("0", TextOf("StartPanel/Diamond/Text"));
        Assert.Equal(levelTip, Get<TextMesh>("Map/LevelTip").text);
        Assert.Equal("1", TextOf("GamePanel/DistenceTip/NowLevel"));
        Assert.Equal("2", TextOf("GamePanel/DistenceTip/NextLevel"));
        Assert.Equal("3/47", TextOf("SkinPanel/Title/SkinNumber/NumberText"));
        Assert.Equal(0, PlayerPrefs.GetInt("NowHoleID"));
        Assert.Equal(21, PlayerPrefs.GetInt("NowBallID"));
        Assert.True(GameObject.Find("Ball/Model4").activeSelf);
        Assert.True(UI("SkinPanel/HolePanel/Viewport/Content/HolePanel/0/Choose") != null);
        Assert.True(UI("SkinPanel/BallPanel/Viewport/Content/BallPanel/21/Choose") != null);
        Assert.True(Shown("StartPanel") && !Shown("GamePanel"));

        var map = GameObject.Find("Map").transform;
        var spawned = Enumerable.Range(0, map.childCount).Select(i => map.GetChild(i).name).Where(n => n.EndsWith("(Clone)")).ToArray();
        // Level 1 spawns parts 0, 2 and 4, the finish line and three distance tips, in that child
        // order.
        Assert.Equal(new[] { "Part_0(Clone)", "Part_2(Clone)", "Part_4(Clone)", "FinishLine(Clone)", "DistenceTip(Clone)", "DistenceTip(Clone)", "DistenceTip(Clone)" }, spawned);
        Assert.Contains("- - - - - - - - - - - - - - 25%", Do("show"));
        Assert.Contains("- - - - - - - - - - - - - - 75%", Do("show"));

        Assert.DoesNotContain("TGSDK: banner shown", Printed.ToString());
        // No banner at load; it appears after 2.1 s.
        Do("wait 2.1");
        Assert.Contains("TGSDK: banner shown", Printed.ToString());
    }
}
