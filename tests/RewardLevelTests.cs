/*
 * Checks the reward level that opens when LevelID is 3, driving the game only through the
 * inherited Game helpers. Each test sets PlayerPrefs before Open so the level is chosen at load,
 * then steps time with Do commands and reads the result back from scene objects, UI paths and
 * PlayerPrefs. The two card tests share ClearTheRewardMap, which plays the map through to the
 * reward panel before they pick a card.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RewardLevelTests : Game
{
    /// <summary>
    /// Looked up again on every use, so after Open or a reload it always points at the current
    /// scene's hole.
    /// </summary>
    static Transform Hole => GameObject.Find("Hole").transform;

    /// <summary>Steers the hole with the arrow keys until it stands over the point, then waits there.</summary>
    static void HoleTo(float x, float z)
    {
        while (Mathf.Abs(Hole.position.x - x) > 0.5f) Do(Hole.position.x < x ? "key RightArrow 0.0125" : "key LeftArrow 0.0125");
        while (Mathf.Abs(Hole.position.z - z) > 0.5f) Do(Hole.position.z < z ? "key UpArrow 0.0125" : "key DownArrow 0.0125");
        Do("wait 1");
    }

    static void ClearTheRewardMap()
    {
        PlayerPrefs.SetInt("LevelID", 3);
        Open();
        Do("click StartPanel/StartButton");
        // Six stops in two rows (z 19 and z 25, each at x -4, 0 and 4) sweep the reward map; the
        // panel is expected only after that.
        foreach (var z in new[] { 19f, 25f })
            foreach (var x in new[] { -4f, 0f, 4f }) HoleTo(x, z);
        // Blocks until the panel shows, so a map that is not fully eaten stalls here rather than
        // failing an assertion.
        Until(() => Shown("RewardPanel"));
    }

    [Fact]
    public void ARewardLevelIsBuiltFromTheSceneryRewardMap()
    {
        PlayerPrefs.SetInt("LevelID", 3);
        Open();
        var map = GameObject.Find("Map").transform;
        // Only active children count, so the normal level parts may still be in Map as long as
        // they are switched off.
        var kept = Enumerable.Range(0, map.childCount).Select(map.GetChild).Where(c => c.gameObject.activeSelf).Select(c => c.name);
        Assert.Equal(new[] { "RewardGround", "RewardMap_Forest(Clone)" }, kept);
        Assert.Equal(0, PlayerPrefs.GetInt("RewardPartID"));
        // The limits read as (xMax, xMin, zMax, zMin), which is why holding left below ends at
        // exactly -7.
        Assert.Equal(new Vector4(7, -7, 33, 11), Hole.GetComponent<HoleCtrl>().MoveLimit);
        Assert.False(Shown("GamePanel/DistenceTip"));
        Do("wait 1");
        var camera = GameObject.Find("Main Camera").transform;
        Assert.Equal(new Vector3(0, 24, -0.7f), camera.position);
        Assert.Equal(45, camera.eulerAngles.x, 2);
        Do("click StartPanel/StartButton");
        // Starting a reward level must not write the entry time that normal levels record under
        // their ID.
        Assert.False(PlayerPrefs.HasKey("EnterLevelTime3"));
        Do("key LeftArrow 1");
        Assert.Equal(-7, Hole.position.x, 3);
        // Three idle seconds without eating anything must not bring up the reward panel.
        Do("wait 3");
        Assert.False(Shown("RewardPanel"));
    }

    [Fact]
    public void ClearingTheMapOpensTheCardsAndCollectGivesThePickedGems()
    {
        ClearTheRewardMap();
        // Sorted first, so only the spacing is checked: three cards 300 apart around the centre,
        // in any child order.
        Assert.Equal(new[] { -300f, 0f, 300f }, Enumerable.Range(0, 3).Select(i => UI("RewardPanel/" + i).localPosition.x).OrderBy(x => x));
        // The picked card turns face up first (by 0.6 s) with a green outline, and the other two
        // follow by 1.3 s with their buttons disabled.
        Do("click RewardPanel/1");
        Do("wait 0.6");
        Assert.True(Shown("RewardPanel/1/Text"));
        Assert.False(Shown("RewardPanel/0/Text"));
        Assert.Equal(1, UI("RewardPanel/1/Outline").GetComponent<Image>().color.g);
        Do("wait 0.7");
        Assert.True(Shown("RewardPanel/0/Text") && Shown("RewardPanel/2/Text"));
        Assert.False(UI("RewardPanel/0").GetComponent<Button>().enabled);
        // The ad button appears before the collect button, and the collect button is not shown
        // until about 1.5 s after that.
        Do("wait 1.2");
        Assert.True(Shown("RewardPanel/ADButton"));
        Assert.False(Shown("RewardPanel/GetDiamondButton"));
        Do("wait 1.5");
        Do("click RewardPanel/GetDiamondButton");
        // Collecting adds the picked card's 4 gems and writes the same total to all three gem
        // labels, then the win panel follows and LevelID moves on from 3 to 4.
        Assert.Equal(4, PlayerPrefs.GetInt("Diamond"));
        Assert.All(new[] { "StartPanel/Diamond/Text", "RewardPanel/Diamond/Text", "SkinPanel/Diamond/Text" }, p => Assert.Equal("4", TextOf(p)));
        Do("wait 1");
        Assert.True(Shown("WinPanel") && !Shown("RewardPanel"));
        Assert.Equal(4, PlayerPrefs.GetInt("LevelID"));
    }

    [Fact]
    public void TheRewardAdGrantsSixteenGems()
    {
        ClearTheRewardMap();
        // Here the ad button is used after 2.6 s instead of collect, and it grants 16 gems.
        Do("click RewardPanel/2");
        Do("wait 2.6");
        Do("click RewardPanel/ADButton");
        Assert.Equal(16, PlayerPrefs.GetInt("Diamond"));
        Do("wait 1");
        Assert.True(Shown("WinPanel"));
    }
}
