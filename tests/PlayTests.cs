/*
 * Checks play during a run: the map scrolling under a fixed camera, the distance bar, entry and
 * death counters, the hole's movement limits, swallowing blocks, the meter and the hole's growth,
 * speeding up on a clear road, the spinning pieces, dying and winning. Each test opens level 1 (or
 * endless 101) from empty PlayerPrefs and advances time with Do("wait …") or by frames, 80 to a
 * second.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests : Game
{
    static Transform Hole => GameObject.Find("Hole").transform;
    static Animator Runner => GameObject.Find("Ball/Model4").GetComponent<Animator>();
    /// <summary>
    /// The meter is the fill of the BigSign image above the hole.
    /// </summary>
    static float Meter => Get<Image>("Hole/Canvas/BigSign").fillAmount;

    [Fact]
    public void StartingARunScrollsTheMapAndFillsTheDistanceBar()
    {
        Open();
        var map = GameObject.Find("Map").transform;
        var camera = GameObject.Find("Main Camera").transform.position;
        // Opening the settings panel and then starting hides both it and the start panel.
        Do("click StartPanel/SetButton");
        Do("click StartPanel/StartButton");
        Assert.False(Shown("StartPanel") || Shown("StartPanel/SetPanel"));
        Assert.True(Shown("GamePanel"));
        Assert.True(Runner.GetBool("Walk"));
        Assert.Equal(1, PlayerPrefs.GetInt("EnterLevelTime1"));
        float z = map.position.z;
        Do("wait 2");
        // The map, not the camera, moves. Over 2 s it goes 10 units toward -z, 5 units a second,
        // to one decimal place.
        Assert.Equal(z - 10, map.position.z, 1);
        Assert.Equal(camera, GameObject.Find("Main Camera").transform.position);
        var bar = UI("GamePanel/DistenceTip/Fill_A").GetComponent<Image>().fillAmount;
        Assert.InRange(bar, 0.1f, 0.9f);
        Do("wait 2");
        Assert.True(UI("GamePanel/DistenceTip/Fill_A").GetComponent<Image>().fillAmount > bar);
    }

    [Fact]
    public void EndlessLevelsCountEntriesAndDeathsPerPartName()
    {
        PlayerPrefs.SetInt("LevelID", 101);
        Open();
        var parts = Enumerable.Range(0, 5).Select(i => PlayerPrefs.GetInt("PartOrder" + i)).ToArray();
        Do("click StartPanel/StartButton");
        // On endless levels no per-level entry count is kept. Instead, within 3.5 s exactly one
        // EnterTime key, indexed by part number 0 to 5, is set, and it belongs to one of the saved
        // parts.
        Assert.False(PlayerPrefs.HasKey("EnterLevelTime101"));
        Do("wait 3.5");
        var entered = Enumerable.Range(0, 6).Where(i => PlayerPrefs.GetInt("EnterTime" + i) == 1).ToArray();
        Assert.Single(entered);
        Assert.Contains(entered[0], parts);
        Do("key LeftArrow 0.5");
        Do("wait 5");
        Assert.True(Shown("DiePanel"));
        // Dying adds exactly one DieTime count across all parts and no per-level DieLevelTime101.
        Assert.Equal(1, Enumerable.Range(0, 6).Sum(i => PlayerPrefs.GetInt("DieTime" + i)));
        Assert.False(PlayerPrefs.HasKey("DieLevelTime101"));
    }

    [Fact]
    public void KeysAndDragMoveTheHoleWithinItsLimits()
    {
        Open();
        Do("click StartPanel/StartButton");
        var start = Hole.position;
        Do("key LeftArrow 0.05");
        // Inside the Z limits each passing check moves it: the x <= 0 one and both z ones.
        Assert.Equal(start.x - 3 * 8 * 0.05f, Hole.position.x, 2);
        Assert.Equal(start.z, Hole.position.z, 3);
        start = Hole.position;
        // Dragging left and up moves the hole toward -x and +z, and it keeps moving that way for
        // at least 0.2 s after the drag ends.
        Do("drag -1 1 0.1");
        var lifted = Hole.position;
        Assert.True(lifted.x < start.x && lifted.z > start.z);
        Do("wait 0.2");
        Assert.True(Hole.position.x < lifted.x && Hole.position.z > lifted.z);

        // Each key is held long enough to reach its bound. The exact values show the clamps: x
        // from -3.7 to 3.7, z from 4 to 22. Hitting them does not end the run.
        Do("key LeftArrow 0.4");
        Assert.Equal(-3.7f, Hole.position.x, 3);
        Do("key UpArrow 0.8");
        Assert.Equal(22, Hole.position.z, 3);
        Do("key RightArrow 0.5");
        Assert.Equal(3.7f, Hole.position.x, 3);
        Do("key DownArrow 1");
        Assert.Equal(4, Hole.position.z, 3);
        Assert.True(Manager._Manager.IsStart);
    }

    [Fact]
    public void SwallowedBlocksScoreFillTheMeterAndAreDestroyed()
    {
        Open();
        // Counts blocks of both tags before the run, so that later destruction can be measured.
        int blocks = GameObject.FindGameObjectsWithTag("Roadblock").Length + GameObject.FindGameObjectsWithTag("Roadblock_Color").Length;
        Do("click StartPanel/StartButton");
        bool tipShown = false;
        var steps = new System.Collections.Generic.HashSet<int>();
        int score = 0;
        // Runs for at most 15 s, until a "+" score tip has appeared and two different score steps
        // have been seen.
        for (int frame = 0; frame < 15 * 80 && !(tipShown && steps.Count == 2); frame++)
        {
            PlayerLoop.Frame();
            int now = int.Parse(TextOf("GamePanel/Score"));
            if (now != score) steps.Add(now - score);
            score = now;
            tipShown |= Object.FindObjectsOfType<TextMesh>().Any(t => t.name == "AddScoreTip(Clone)" && t.text.StartsWith("+"));
        }
        // A swallowed block scores either 1 or 2.
        Assert.Equal(new[] { 1, 2 }, steps.OrderBy(s => s));
        // The meter is 0.005 per point, so a score of 10 gives 0.05.
        Assert.Equal(score * 0.005f, Meter, 3);
        Assert.True(tipShown);
        Do("wait 3");
        int left = GameObject.FindGameObjectsWithTag("Roadblock").Length + GameObject.FindGameObjectsWithTag("Roadblock_Color").Length;
        // At least two blocks have been destroyed, and a light haptic was logged.
        Assert.True(left <= blocks - 2);
        Assert.Contains("MultiHaptic: light", Printed.ToString());
    }

    [Fact]
    public void AFullMeterOrSpaceGrowsTheHoleThenItShrinksBack()
    {
        Open();
        Do("click StartPanel/StartButton");
        Do("wait 1");
        // After a second of play the meter is pushed to 0.99, and Space is then pressed.
        Hole.GetComponent<HoleCtrl>().CountBigFill(0.99f);
        Do("key Space 0.1");
        Do("wait 1");
        // The grown hole has x scale 6, its suck effect is on and the ball shows its NoEnemy
        // effect.
        Assert.Equal(6, Hole.localScale.x, 2);
        Assert.True(Hole.Find("SuckEffect").gameObject.activeSelf);
        Assert.True(GameObject.Find("Ball/NoEnemyEffect") != null);
        Do("key LeftArrow 0.5");
        // While grown, holding left stops at -3.1 rather than the usual -3.7.
        Assert.Equal(-3.1f, Hole.position.x, 3);
        Do("wait 1.5");
        Assert.True(Manager._Manager.IsStart);
        // The meter drains while the hole is grown. It is still between 0.01 and 0.5 after 1.5 s
        // and below 0.05 after 3 s, when the scale is back to 2.5 and the limit back to 3.7.
        Assert.InRange(Meter, 0.01f, 0.5f);
        Do("wait 1.5");
        Assert.True(Meter < 0.05f);
        Assert.Equal(2.5f, Hole.localScale.x, 2);
        Assert.False(Hole.Find("SuckEffect").gameObject.activeSelf);
        Assert.Equal(3.7f, Hole.GetComponent<HoleCtrl>().MoveLimit.x, 3);
    }

    [Fact]
    public void MeterKeepsItsBounds()
    {
        Open();
        var hole = Hole.GetComponent<HoleCtrl>();
        // 0.4 - 0.5 clamps to 0 rather than -0.1, and the suck effect stays off.
        hole.CountBigFill(0.4f);
        hole.CountBigFill(-0.5f);
        Assert.Equal(0, Meter);
        Assert.False(Hole.Find("SuckEffect").gameObject.activeSelf);
        // 1.5 clamps to 1 and turns the suck effect on. Adding more while full keeps 1.
        hole.CountBigFill(1.5f);
        Assert.Equal(1, Meter);
        Assert.True(Hole.Find("SuckEffect").gameObject.activeSelf);
        hole.CountBigFill(0.5f);
        Assert.Equal(1, Meter, 2);
        Do("wait 1");
        // No run has been started here, yet within a second the full meter drains below 0.8 with
        // the effect still on.
        Assert.True(Meter < 0.8f && Hole.Find("SuckEffect").gameObject.activeSelf);
    }

    [Fact]
    public void ClearRoadSpeedsUpAndRoadTriggersFire()
    {
        Open();
        // Part_2's gate and crate are found before the run starts.
        var gate = GameObject.Find("Map/Part_2(Clone)/Gate").transform;
        var crate = GameObject.Find("Map/Part_2(Clone)/Crate-3").transform;
        Do("click StartPanel/StartButton");
        var map = GameObject.Find("Map").GetComponent<MapCtrl>();
        // Runs for at most 20 s, until the map speed reaches 8.
        for (int i = 0; i < 20 * 80 && map.Speed < 8; i++) PlayerLoop.Frame();
        Assert.Equal(8, map.Speed);
        Assert.True(Runner.GetBool("Run"));
        // At full speed the box ahead of CheckForward (half extents 5, 3.5, 10) holds no collider
        // on layers 9 or 11.
        Assert.Empty(Physics.OverlapBox(GameObject.Find("Ball/CheckForward").transform.position, new Vector3(5, 3.5f, 10), Quaternion.identity, (1 << 9) | (1 << 11)));
        // Passing the road triggers raises the gate to y = 3 and gives the crate a Rigidbody, and
        // the crate falls below 0.
        Assert.Equal(3, gate.localPosition.y, 2);
        Assert.NotNull(crate.GetComponent<Rigidbody>());
        Assert.True(crate.position.y < 0);
    }

    [Fact]
    public void RoteSpinsThePiecesWithoutEnd()
    {
        Open();
        var pieces = GameObject.Find("Ball/Pieces").transform;
        // Rote is called with no run started. The later angles differ from the first sample at
        // both 0.25 s and 0.5 s, so the pieces keep turning.
        GameObject.Find("Ball").GetComponent<BallCtrl>().Rote();
        Do("wait 0.5");
        var first = pieces.localEulerAngles;
        Do("wait 0.25");
        Assert.NotEqual(first, pieces.localEulerAngles);
        Do("wait 0.25");
        Assert.NotEqual(first, pieces.localEulerAngles);
    }

    [Fact]
    public void ABlockReachingTheRunnerEndsTheRun()
    {
        Open();
        Do("click StartPanel/StartButton");
        // Holding left for 0.5 s steers the runner into a block. The run is still on 2 s later and
        // has ended by 6 s.
        Do("key LeftArrow 0.5");
        Do("wait 2");
        Assert.False(Shown("DiePanel"));
        Assert.True(Manager._Manager.IsStart);
        Do("wait 4");
        Assert.False(Manager._Manager.IsStart);
        // Death counts a per-level death, disables the ball collider, plays Die and hides the
        // score. The mask alpha is below 1, the hole is stopped, BigFill is saved and a heavy
        // haptic is logged.
        Assert.Equal(1, PlayerPrefs.GetInt("DieLevelTime1"));
        Assert.False(GameObject.Find("Ball").GetComponent<SphereCollider>().enabled);
        Assert.True(Runner.GetBool("Die"));
        Assert.False(Shown("GamePanel/Score"));
        Assert.True(UI("DieMask").GetComponent<Image>().color.a < 1);
        Assert.Equal(Vector3.zero, Hole.GetComponent<Rigidbody>().velocity);
        Assert.True(PlayerPrefs.HasKey("BigFill"));
        Assert.Contains("MultiHaptic: heavy", Printed.ToString());
    }

    [Fact]
    public void LeavingTheFinishLineWins()
    {
        Open();
        Do("click StartPanel/StartButton");
        var ball = GameObject.Find("Ball").transform;
        // Runs for at most 25 s, until the win panel shows.
        for (int i = 0; i < 25 * 80 && !Shown("WinPanel"); i++) PlayerLoop.Frame();
        Assert.True(Shown("WinPanel"));
        Assert.Equal(2, PlayerPrefs.GetInt("LevelID"));
        float z = ball.position.z;
        Do("wait 1");
        // After winning, the ball itself moves 8 units along +z in one second.
        Assert.Equal(z + 8, ball.position.z, 1);
    }
}
