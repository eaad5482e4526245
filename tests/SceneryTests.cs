/*
 * Checks the scenery that each level loads: which backdrop is active, fog, the rock rows, the city
 * blocks, the bent-world camera, the colour set, the tutorial finger and localised labels. Levels
 * whose number is a multiple of three are reward levels, so several checks branch on level % 3.
 * TreeExtensions supplies the recursive child search that the rock and block checks use.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VacuumShaders.CurvedWorld;
using Xunit;

public class SceneryTests : Game
{
    /// <summary>
    /// Transform.Find takes a slash path, so names such as "MoveGo/Forest" reach a grandchild of
    /// Environment.
    /// </summary>
    static Transform Scenery(string name) => GameObject.Find("Environment").transform.Find(name);

    /// <summary>
    /// Levels 3 and 17 both give Forest, 13 and 15 both give City, and only the Forest, Desert and
    /// UnderWater rows expect fog.
    /// </summary>
    [Theory]
    [InlineData(3, "MoveGo/Forest", true)]
    [InlineData(17, "MoveGo/Forest", true)]
    [InlineData(4, "MoveGo/Desert", true)]
    [InlineData(7, "UnderWater", true)]
    [InlineData(10, "MoveGo/Box", false)]
    [InlineData(13, "MoveGo/City", false)]
    [InlineData(15, "MoveGo/City", false)]
    public void EachGroupOfThreeLevelsHasItsScenery(int level, string scenery, bool fog)
    {
        PlayerPrefs.SetInt("LevelID", level);
        Open();
        var all = new[] { "UnderWater", "MoveGo/Desert", "MoveGo/Forest", "MoveGo/Box", "MoveGo/City" };
        // Exactly one of the five backdrops may be active.
        Assert.Equal(new[] { scenery }, all.Where(s => Scenery(s).gameObject.activeSelf));
        Assert.Equal(fog, RenderSettings.fog);
        // The background shows only on fogged, non-reward levels; for example level 3 has fog but
        // 3 % 3 == 0, so BG is off.
        Assert.Equal(fog && level % 3 != 0, Scenery("BG").gameObject.activeSelf);
        var rocks = Scenery("MoveGo").GetComponentsOfChildren("Rock(Clone)");
        // Normal levels spawn 12 rocks and reward levels none, and the rocks are switched on only
        // under water.
        Assert.Equal(level % 3 == 0 ? 0 : 12, rocks.Length);
        Assert.All(rocks, r => Assert.Equal(scenery == "UnderWater", r.gameObject.activeSelf));
        if (level % 3 == 0)
            Assert.Equal(scenery == "MoveGo/City" ? new Vector3(0, -35, 150) : new Vector3(0, -6, 111), Scenery(scenery).localPosition);
        // "MoveGo/Forest".Substring(7) drops the "MoveGo/" prefix and gives
        // "RewardMap_Forest(Clone)"; UnderWater maps to "Water" instead.
        var rewardMap = "RewardMap_" + (scenery == "UnderWater" ? "Water" : scenery.Substring(7)) + "(Clone)";
        Assert.Equal(level % 3 == 0, GameObject.Find("Map").transform.Find(rewardMap) != null);
    }

    [Fact]
    public void RocksLineTheWaterAndRiseAsTheyNear()
    {
        PlayerPrefs.SetInt("LevelID", 7);
        Open();
        var moveGo = Scenery("MoveGo");
        var rocks = moveGo.GetComponentsOfChildren("Rock(Clone)");
        // Rocks line both banks at 10 to 14 units from the centre line.
        Assert.All(rocks, r => Assert.InRange(Mathf.Abs(r.localPosition.x), 10, 14));
        // Rocks beyond local z 18 start sunk to -7.12, and the rest sit level at 0.
        Assert.All(rocks, r => Assert.Equal(r.localPosition.z > 18 ? -7.12f : 0, r.localPosition.y, 3));
        var sunk = rocks.Where(r => r.position.y < -7).ToArray();
        Assert.NotEmpty(sunk);
        // Sunk rocks that are already close (world z under 40) before the run starts are kept
        // apart to check that they never rise.
        var near = sunk.Where(r => r.position.z < 40).ToArray();
        Do("click StartPanel/StartButton");
        Do("wait 1");
        // One second after start, the MoveGo group has slid back to z -4.
        Assert.Equal(-4, moveGo.position.z, 1);
        Assert.All(sunk.Where(r => r.position.z > 70), r => Assert.Equal(-7.12f, r.position.y, 3));
        Do("wait 8");
        // After eight more seconds at least one far rock has risen to about -4.88, none has gone
        // above -4.86, and the near ones have stayed at -7.12.
        Assert.Contains(sunk, r => Mathf.Abs(r.position.y + 4.88f) < 0.02f);
        Assert.All(sunk, r => Assert.True(r.position.y < -4.86f));
        Assert.All(near, r => Assert.Equal(-7.12f, r.position.y, 3));
    }

    [Fact]
    public void TheCityBuildsItsBlocks()
    {
        PlayerPrefs.SetInt("LevelID", 13);
        Open();
        var boxes = Scenery("MoveGo/City").GetComponentsOfChildren("CityBox(Clone)");
        Assert.Equal(20, boxes.Length);
        Assert.All(boxes, b => Assert.InRange(b.localScale.y, 1, 15));
        // Each block's first child carries a City material; the block heights vary between 1 and
        // 15.
        Assert.All(boxes, b => Assert.StartsWith("City", b.GetChild(0).GetComponent<MeshRenderer>().material.name));
    }

    [Fact]
    public void TheWorldBendsFixedOnXAndSwingsOnY()
    {
        Open();
        var bend = GameObject.Find("Main Camera").GetComponent<CurvedWorld_Controller>();
        float x = bend._V_CW_Bend_X;
        Assert.InRange(x, -3, 3);
        Assert.NotEqual(0, x);
        Do("wait 1");
        Assert.Equal(0, bend._V_CW_Bend_Y);
        Do("click StartPanel/StartButton");
        float low = 0, high = 0;
        // 1600 frames are stepped by hand so that the minimum and maximum of Y are seen over many
        // swings.
        for (int i = 0; i < 20 * 80; i++)
        {
            PlayerLoop.Frame();
            low = Mathf.Min(low, bend._V_CW_Bend_Y);
            // Min of the negatives, negated back, is a running max: with high 1 and Y 1.5, Min(-1,
            // -1.5) * -1 gives 1.5.
            high = Mathf.Min(-high, -bend._V_CW_Bend_Y) * -1;
        }
        // Y swings between about -2 and +2, while X keeps the nonzero value it had before the
        // start.
        Assert.InRange(low, -2.02f, -1.99f);
        Assert.InRange(high, 1.99f, 2.02f);
        Assert.Equal(x, bend._V_CW_Bend_X);
    }

    [Fact]
    public void TheColourSetPaintsTheLevelAndIsKeptUntilWon()
    {
        Open();
        // ColorID is stored at load and indexes the MapCtrl colour table, so every material below
        // must match that one entry.
        int id = PlayerPrefs.GetInt("ColorID");
        var colours = GameObject.Find("Map").GetComponent<MapCtrl>().AllColorInfo[id];
        Assert.Equal(colours.GroundColor, GameObject.Find("Map/Ground0").GetComponent<MeshRenderer>().material.color);
        Assert.Equal(colours.UnderWaterColor, Scenery("UnderWater").GetComponent<MeshRenderer>().material.color);
        Assert.Equal(colours.FogColor, RenderSettings.fogColor);
        foreach (var piece in Object.FindObjectsOfType<ColorPiece>())
        {
            var material = piece.GetComponent<MeshRenderer>().material;
            // The tag and the material name both follow IsColor, and only the pieces that cannot
            // be eaten take the set's NoMoveRoadBlockColor.
            Assert.Equal(piece.IsColor ? "Roadblock_Color" : "Roadblock", piece.tag);
            Assert.Equal(piece.IsColor ? "CanEat" : "NoEat", material.name);
            if (!piece.IsColor) Assert.Equal(colours.NoMoveRoadBlockColor, material.color);
        }
        var plain = GameObject.FindGameObjectsWithTag("Roadblock").Where(b => b.GetComponent<ColorPiece>() == null).ToArray();
        Assert.All(plain, b => Assert.Equal(colours.RoadBlockColor, b.GetComponent<MeshRenderer>().material.color));
        // Coloured pieces have a fixed red channel of 164/255 whatever set was picked.
        Assert.Equal(164 / 255f, Object.FindObjectsOfType<ColorPiece>().First(p => p.IsColor).GetComponent<MeshRenderer>().material.color.r, 3);

        // The set survives a reload but not a win, because LevelComplete deletes the key.
        Reload();
        Assert.Equal(id, PlayerPrefs.GetInt("ColorID"));
        GameObject.Find("Map").GetComponent<MapCtrl>().LevelComplete();
        Assert.False(PlayerPrefs.HasKey("ColorID"));
    }

    [Fact]
    public void TheNewPlayerTipFingerMovesThroughItsPoints()
    {
        Open();
        var tip = UI("StartPanel/NewPlayerTip");
        var points = Enumerable.Range(0, 16).Select(i => tip.Find("MovePos/" + i).localPosition).ToArray();
        var visits = new System.Collections.Generic.List<int>();
        // The finger's path is sampled for 480 frames; a point counts as visited within 4 units,
        // and repeats of the same point are not recorded again.
        for (int frame = 0; frame < 6 * 80; frame++)
        {
            PlayerLoop.Frame();
            int near = System.Array.FindIndex(points, p => Vector3.Distance(p, tip.Find("Finger").localPosition) < 4);
            if (near >= 0 && visits.LastOrDefault(-1) != near) visits.Add(near);
        }
        Assert.True(visits.Count > 16);
        // Each visit must be the next point in order, wrapping from 15 back to 0, so skipping or
        // reversing fails.
        Assert.All(visits.Zip(visits.Skip(1)), pair => Assert.Equal((pair.First + 1) % 16, pair.Second));
    }

    [Theory]
    [InlineData("en-US", "TAP TO PLAY", 40)]
    [InlineData("zh-CN", "点击开始", 44)]
    public void LabelsTakeTheStringAndSizeOfTheLanguage(string culture, string text, int size)
    {
        // Text and font size both come from the current UI culture, which must be set before Open.
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        Open();
        var label = UI("StartPanel/StartButton/Text").GetComponent<Text>();
        Assert.Equal(text, label.text);
        Assert.Equal(size, label.fontSize);
    }
}

static class TreeExtensions
{
    /// <summary>
    /// A depth-first search that puts each match before its descendants and also searches inside
    /// matches. The parent itself is never included, and no matches gives an empty array.
    /// </summary>
    public static Transform[] GetComponentsOfChildren(this Transform parent, string name) =>
        Enumerable.Range(0, parent.childCount).Select(parent.GetChild)
            .SelectMany(c => (c.name == name ? new[] { c } : new Transform[0]).Concat(c.GetComponentsOfChildren(name))).ToArray();
}
