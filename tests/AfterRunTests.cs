/*
 * Checks what happens after a run ends: the death panel and its countdown, reviving with a life,
 * buying lives, giving up, winning, counting interstitials, keeping the best score, the saved
 * meter and the endless part orders. Each test starts from the empty PlayerPrefs left by Game's
 * constructor, calls Open before anything else and Crash to end a run. The only state that crosses
 * a scene reload is PlayerPrefs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AfterRunTests : Game
{
    /// <summary>
    /// Looked up by name on each use, so after a revive or a reload it gives the ball in the
    /// current scene.
    /// </summary>
    static Transform Ball => GameObject.Find("Ball").transform;

    [Theory]
    [InlineData("en-US", "STAGE 1\nCONTINUE?")]
    [InlineData("zh-CN", "关卡 1\n继续游戏？")]
    public void TheDeathPanelCountsDownAndOffersALife(string culture, string title)
    {
        // The base constructor has already set en-US, so this line is what gives the zh-CN case
        // its culture for the panel text checked below.
        System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo(culture);
        Open();
        Crash();
        // The panel is still hidden 1.9 s after the run stops and shows by 2.1 s.
        Do("wait 1.9");
        Assert.False(Shown("DiePanel"));
        Do("wait 0.2");
        Assert.True(Shown("DiePanel"));
        Assert.Equal(title, TextOf("DiePanel/Level_Continue"));
        Assert.True(Shown("DiePanel/RestartButtons/HPButton") && !Shown("DiePanel/RestartButtons/BuyHPButton"));
        // A fresh install shows one life, so the life button is offered and the buy button is not.
        Assert.Equal("1", TextOf("DiePanel/RestartButtons/HPButton/HP/Text"));
        var bar = UI("DiePanel/TimeGoBack/FillBG/Fill");
        var counts = new List<string>();
        // Steps one frame at a time until Map is gone. Game's Until limit of 30 * 80 frames for 30
        // s means 80 frames make one second.
        for (int frame = 0; GameObject.Find("Map") != null; frame++)
        {
            // After 80 frames (1 s) of a five-second countdown, the bar's x scale should be about
            // 0.8, the four fifths that are left.
            if (frame == 80) Assert.InRange(bar.localScale.x, 0.7f, 0.9f);
            // The No Thanks button is hidden at frame 150 (about 1.9 s) and shows by frame 170
            // (about 2.1 s).
            if (frame == 150) Assert.False(Shown("DiePanel/NoThanksButton"));
            if (frame == 170) Assert.True(Shown("DiePanel/NoThanksButton"));
            var number = TextOf("DiePanel/TimeGoBack/Number");
            // Only changes are recorded. On the first frame LastOrDefault gives null, so the first
            // number is always added.
            if (counts.LastOrDefault() != number) counts.Add(number);
            PlayerLoop.Frame();
        }
        // Each number from 5 to 1 shows once and in order, and Map is gone before a 0 could show.
        Assert.Equal(new[] { "5", "4", "3", "2", "1" }, counts);
        Assert.NotNull(GameObject.Find("LoadScene"));
    }

    [Fact]
    public void WithNoLifeTheBuyLivesButtonAsksTheStore()
    {
        // Set before Open, so the level starts with no lives.
        PlayerPrefs.SetInt("HP", 0);
        Open();
        Crash();
        Do("wait 2.1");
        Assert.False(Shown("DiePanel/RestartButtons/HPButton"));
        Assert.True(Shown("DiePanel/RestartButtons/BuyHPButton"));
        Do("click DiePanel/RestartButtons/BuyHPButton");
        // Printed holds the console output that Game's constructor redirected.
        Assert.Contains("Store: purchase Lifes_0.99 unpaid", Printed.ToString());
        // The unpaid purchase leaves the lives at 0, both in PlayerPrefs and on the start panel.
        Assert.Equal(0, PlayerPrefs.GetInt("HP"));
        Assert.Equal("0", TextOf("StartPanel/HP/Text"));
    }

    [Fact]
    public void CountdownOutReloadsTheSameLevelAndCountsAnInterstitial()
    {
        Open();
        Crash();
        // Kept so that the check after the reload can prove a new Manager was built rather than
        // the old one reused.
        var manager = Manager._Manager;
        Until(() => GameObject.Find("LoadScene") != null);
        // Running out the countdown adds one to the interstitial counter.
        Assert.Equal(1, PlayerPrefs.GetInt("ChaPingAddUp"));
        Open();
        Assert.NotSame(manager, Manager._Manager);
        Assert.True(Shown("StartPanel"));
        // A death does not advance the level, so the reloaded map is still stage 1.
        Assert.Equal("- - - - - - Stage 1- - - - - -", Get<TextMesh>("Map/LevelTip").text);
    }

    [Fact]
    public void ALifeRevivesTheRun()
    {
        Open();
        Crash();
        // Recorded to show that reviving neither resets nor spends the meter.
        float meter = Get<Image>("Hole/Canvas/BigSign").fillAmount;
        Assert.True(meter > 0);
        Do("wait 3.1");
        // At 3.1 s the panel has been up for about a second, so the countdown shows 4.
        Assert.Equal("4", TextOf("DiePanel/TimeGoBack/Number"));
        Do("click DiePanel/RestartButtons/HPButton");
        Assert.Equal(meter, Get<Image>("Hole/Canvas/BigSign").fillAmount);
        // The one life is spent, and the start panel, the life button and PlayerPrefs all show 0.
        Assert.Equal("0", TextOf("StartPanel/HP/Text"));
        Assert.Equal("0", TextOf("DiePanel/RestartButtons/HPButton/HP/Text"));
        Assert.Equal(0, PlayerPrefs.GetInt("HP"));
        Assert.False(Shown("DiePanel"));
        // No block of either tag is within 3 units of the ball after the revive.
        Assert.DoesNotContain(Physics.OverlapSphere(Ball.position, 3), c => c.CompareTag("Roadblock") || c.CompareTag("Roadblock_Color"));
        Assert.True(GameObject.Find("Ball/Model4").GetComponent<Animator>().GetBool("Stand"));
        // The ball's collider stays off for up to 0.2 s after the revive and is on again by then.
        Assert.False(Ball.GetComponent<SphereCollider>().enabled);
        Do("wait 0.2");
        Assert.True(Ball.GetComponent<SphereCollider>().enabled);
        // The run is still stopped 2.9 s after the revive and has restarted by 3.1 s.
        Do("wait 2.7");
        Assert.False(Manager._Manager.IsStart);
        Do("wait 0.2");
        Assert.True(Manager._Manager.IsStart);
        // The restart counts as a second entry into level 1.
        Assert.Equal(2, PlayerPrefs.GetInt("EnterLevelTime1"));
        // Two seconds later the countdown text still shows the 4 it stopped at, and Map is still
        // there, so the run has neither ended again nor reloaded.
        Do("wait 2");
        Assert.Equal("4", TextOf("DiePanel/TimeGoBack/Number"));
        Assert.NotNull(GameObject.Find("Map"));
    }

    [Fact]
    public void TheHorseFallsAndStandsWithItsOwnModels()
    {
        // Unlocks ball 27 and selects it with hole 0, so the ball carries the Horse children used
        // below.
        PlayerPrefs.SetInt("Unlock_Ball_27", 1);
        PlayerPrefs.SetInt("NowHoleID", 0);
        PlayerPrefs.SetInt("NowBallID", 27);
        Open();
        var horse = GameObject.Find("Ball/Horse").transform;
        Crash();
        // On death the normal model is hidden, the fallen model is shown and an effect capsule
        // appears under the ball.
        Assert.False(horse.Find("HorseModel").gameObject.activeSelf);
        Assert.True(horse.Find("DieModel").gameObject.activeSelf);
        Assert.True(GameObject.Find("Ball/HorseDieEffect/Capsule") != null);
        Do("wait 2.1");
        Do("click DiePanel/RestartButtons/HPButton");
        Assert.True(horse.Find("HorseModel").gameObject.activeSelf);
        Assert.False(horse.Find("DieModel").gameObject.activeSelf);
        // Once the run is back, the effect capsule is gone.
        Do("wait 1.1");
        Assert.True(Manager._Manager.IsStart);
        Assert.True(GameObject.Find("Ball/HorseDieEffect/Capsule") == null);
    }

    [Fact]
    public void TheBallShattersAndComesBackTogether()
    {
        // Ball 28 is built from Pieces, and Piece0's local position is recorded before the crash.
        PlayerPrefs.SetInt("Unlock_Ball_28", 1);
        PlayerPrefs.SetInt("NowHoleID", 0);
        PlayerPrefs.SetInt("NowBallID", 28);
        Open();
        var piece = GameObject.Find("Ball/Pieces/Piece0").transform;
        var home = piece.localPosition;
        Crash();
        Do("wait 2.1");
        // After death the pieces turn into moving physics bodies and fall more than one unit below
        // where they started.
        Assert.False(piece.GetComponent<Rigidbody>().isKinematic);
        Assert.True(piece.GetComponent<MeshCollider>().enabled);
        Assert.True(piece.localPosition.y < home.y - 1);
        Do("click DiePanel/RestartButtons/HPButton");
        // The life makes the pieces kinematic again, and within 2.1 s Piece0 is back at exactly
        // its recorded position.
        Assert.True(piece.GetComponent<Rigidbody>().isKinematic);
        Do("wait 2.1");
        Assert.Equal(home, piece.localPosition);
    }

    [Fact]
    public void GivingUpDropsTheScoreAndReloadsTheLevel()
    {
        PlayerPrefs.SetInt("Score", 5);
        Open();
        Assert.Equal("5", TextOf("GamePanel/Score"));
        Crash();
        // The No Thanks button shows about 2 s after the panel, so at 4.1 s it can be clicked.
        Do("wait 4.1");
        Do("click DiePanel/NoThanksButton");
        Open();
        // Giving up deletes the Score key, so the next level shows 0. It adds one interstitial
        // count and keeps level 1.
        Assert.False(PlayerPrefs.HasKey("Score"));
        Assert.Equal("0", TextOf("GamePanel/Score"));
        Assert.Equal(1, PlayerPrefs.GetInt("ChaPingAddUp"));
        Assert.Equal(1, PlayerPrefs.GetInt("LevelID"));
        Assert.True(Shown("StartPanel"));
    }

    [Fact]
    public void WinningShowsTheWinPanelAndNextLoadsTheNextLevel()
    {
        // A best score of 1000 is preset, so the BEST line below still reads 1000 after this run's
        // lower score.
        PlayerPrefs.SetInt("BestScore", 1000);
        Open();
        int colorID = PlayerPrefs.GetInt("ColorID");
        Do("click StartPanel/StartButton");
        // Without any steering, the run reaches the win panel within Until's 30 s.
        Until(() => Shown("WinPanel"));
        int score = PlayerPrefs.GetInt("Score");
        Assert.True(score > 0);
        // Winning already moves LevelID to 2 before Next is clicked. It deletes ColorID and writes
        // the OldPart keys.
        Assert.Equal(2, PlayerPrefs.GetInt("LevelID"));
        Assert.False(PlayerPrefs.HasKey("ColorID"));
        Assert.True(PlayerPrefs.HasKey("OldPart0"));
        Assert.Equal("STAGE 1", TextOf("WinPanel/Tip/StageTip"));
        Assert.Equal("BEST: 1000", TextOf("WinPanel/Tip/BestTip"));
        Assert.Equal(score.ToString(), TextOf("WinPanel/Tip/ScoreTip"));

        Do("click WinPanel/NextButton");
        Open();
        // By the time level 2 opens, two interstitial counts have built up.
        Assert.Equal(2, PlayerPrefs.GetInt("ChaPingAddUp"));
        Assert.Equal("- - - - - - Stage 2- - - - - -", Get<TextMesh>("Map/LevelTip").text);
        // The score carries over into the next level.
        Assert.Equal(score.ToString(), TextOf("GamePanel/Score"));
        Do("click StartPanel/StartButton");
        Do("wait 3");
        // Three seconds into level 2, the first distance fill is full and the second is part way.
        Assert.Equal(1, UI("GamePanel/DistenceTip/Fill_A").GetComponent<Image>().fillAmount);
        Assert.InRange(UI("GamePanel/DistenceTip/Fill_B").GetComponent<Image>().fillAmount, 0.05f, 0.9f);
    }

    [Fact]
    public void TheInterstitialFiresAtThreeAndRestartsFromZero()
    {
        Open();
        var ads = Manager._Manager.GetComponent<GuangGaoManager>();
        // With a step of 1 the counter goes 1, 2, and then 3, which shows the interstitial and
        // sets it back to 0.
        ads.ChaPingAddUpCount(1);
        ads.ChaPingAddUpCount(1);
        Assert.Equal(2, PlayerPrefs.GetInt("ChaPingAddUp"));
        Assert.DoesNotContain("YomobGame: ad shown YOUR_INTERSTITIAL_AD_SCENE_ID", Printed.ToString());
        ads.ChaPingAddUpCount(1);
        Assert.Equal(0, PlayerPrefs.GetInt("ChaPingAddUp"));
        Assert.Contains("YomobGame: ad shown YOUR_INTERSTITIAL_AD_SCENE_ID", Printed.ToString());
        // With a step of 2 it goes to 2, then 2 + 2 = 4. Passing 3 also shows the ad and resets to
        // 0, so two interstitials are logged in all.
        ads.ChaPingAddUpCount(2);
        ads.ChaPingAddUpCount(2);
        Assert.Equal(0, PlayerPrefs.GetInt("ChaPingAddUp"));
        Assert.Equal(2, Printed.ToString().Split('\n').Count(l => l.Contains("ad shown YOUR_INTERSTITIAL")));
    }

    [Fact]
    public void TheBestScoreOnlyRises()
    {
        Open();
        var down = GameObject.Find("Hole/DownCheck").GetComponent<DownCheck>();
        // Each pair is (score saved, best expected). 5 sets the best, 3 leaves it at 5, and 9
        // raises it to 9, while Score always takes the latest value.
        foreach (var (score, best) in new[] { (5, 5), (3, 5), (9, 9) })
        {
            down.Score = score;
            down.SaveScore();
            Assert.Equal(score, PlayerPrefs.GetInt("Score"));
            Assert.Equal(best, PlayerPrefs.GetInt("BestScore"));
        }
    }

    [Fact]
    public void TheMeterSavedAtDeathComesBackAfterAReload()
    {
        Open();
        Do("click StartPanel/StartButton");
        Do("wait 3");
        Crash();
        float meter = Get<Image>("Hole/Canvas/BigSign").fillAmount;
        Assert.True(meter > 0);
        // The meter at death is written to BigFill, and after the reload the new level starts with
        // that same meter.
        Assert.Equal(meter, PlayerPrefs.GetFloat("BigFill"));
        Until(() => GameObject.Find("LoadScene") != null);
        Open();
        Assert.Equal(meter, Get<Image>("Hole/Canvas/BigSign").fillAmount);
    }

    [Fact]
    public void EndlessLevelsKeepTheirRandomPartsUntilWon()
    {
        // Level 101 is an endless level, whose five parts come from the PartOrder keys.
        PlayerPrefs.SetInt("LevelID", 101);
        Open();
        string Parts() => string.Join(",", Enumerable.Range(0, 5).Select(i => PlayerPrefs.GetInt("PartOrder" + i)));
        string Spawned()
        {
            var map = GameObject.Find("Map").transform;
            // Map children 5 to 9 are the spawned parts. Character 5 of a name such as
            // Part_2(Clone) is the part's digit, here 2.
            return string.Join(",", Enumerable.Range(0, 5).Select(i => map.GetChild(5 + i).name.Substring(5, 1)));
        }
        var order = Parts();
        Assert.Equal(order, Spawned());
        Crash();
        Do("wait 4.1");
        Do("click DiePanel/NoThanksButton");
        Open();
        // Giving up and reloading spawns the same saved order.
        Assert.Equal(order, Spawned());

        // Completing the level deletes the PartOrder keys and copies the order into OldPart0 to
        // OldPart4.
        GameObject.Find("Map").GetComponent<MapCtrl>().LevelComplete();
        Assert.False(PlayerPrefs.HasKey("PartOrder0"));
        var old = Enumerable.Range(0, 5).Select(i => PlayerPrefs.GetInt("OldPart" + i)).ToArray();
        Assert.Equal(order, string.Join(",", old));
        Reload();
        // After the reload the level is 102, and none of its new parts is one of the old five.
        Assert.Equal(102, PlayerPrefs.GetInt("LevelID"));
        Assert.DoesNotContain(Enumerable.Range(0, 5).Select(i => PlayerPrefs.GetInt("PartOrder" + i)), old.Contains);
    }
}
