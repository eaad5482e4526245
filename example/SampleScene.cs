/*
 * Registers and builds the game's two scenes as object trees in code. AddToBuild hands
 * SceneManager each scene's name with its builder. BuildLoading makes the loading screen, and
 * Build makes the level in this order: inactive prefab holders, the map and its controllers,
 * camera, environment, ball and hole, and last the UI through BuildCanvas. Make creates or reuses
 * objects along a slash path, and Sized and Hidden return the object they change so calls can
 * nest. Object names and paths matter, since Program finds UI objects by path below the root
 * Canvas.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VacuumShaders.CurvedWorld;

/// <summary>
/// The two scenes of the build list, built in code as the Unity scene files would hold them:
/// only the objects the scripts look up. Art is blank placeholders.
/// </summary>
public static class SampleScene
{
    public static void AddToBuild()
    {
        SceneManager.AddToBuild("Loading", BuildLoading);
        SceneManager.AddToBuild("SampleScene", Build);
    }

    /// <summary>The object at this path under the parent, made where missing.</summary>
    static GameObject Make(Transform parent, string path, float x = 0, float y = 0, float z = 0)
    {
        GameObject made = null;
        foreach (var name in path.Split('/'))
        {
            var found = parent == null ? null : parent.Find(name);
            if (found == null)
            {
                made = new GameObject(name);
                if (parent != null) made.transform.SetParent(parent);
                made.transform.localScale = Vector3.one;
                made.transform.localPosition = Vector3.zero;
                found = made.transform;
            }
            parent = found;
        }
        parent.localPosition = new Vector3(x, y, z);
        return parent.gameObject;
    }

    /// <summary>
    /// Replaces the unit scale that Make sets.
    /// </summary>
    static GameObject Sized(GameObject go, float x, float y, float z)
    {
        go.transform.localScale = new Vector3(x, y, z);
        return go;
    }

    static GameObject Hidden(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    static T Add<T>(GameObject go) where T : Component, new() => go.AddComponent<T>();
    static Material Mat(string name) => new Material { name = name };

    /// <summary>
    /// The loading root carries the LoadScene script and an image at LoadBG/Load whose fill starts
    /// at 0, so Show lists it as "LoadScene/LoadBG/Load: fill 0.00" until it reaches 1.
    /// </summary>
    static void BuildLoading()
    {
        var loading = new GameObject("LoadScene");
        Add<Image>(Make(loading.transform, "LoadBG/Load")).fillAmount = 0;
        Add<LoadScene>(loading);
    }

    /// <summary>
    /// Each block is named from the parent's child count before it is made, so names stay unique
    /// but can skip numbers: in a part the Length slab is child 0, so the first block is Block1.
    /// The block rests on y = 0 because its centre is raised by half its size, 0.35 for the default
    /// 0.7. Every block shares the white material, and only colored ones get a ColorPiece.
    /// </summary>
    static GameObject Block(Transform parent, float x, float z, bool colored, Material white, float size = 0.7f)
    {
        var block = Sized(Make(parent, "Block" + parent.childCount, x, size / 2, z), size, size, size);
        block.tag = "Roadblock";
        block.layer = 11;
        Add<BoxCollider>(block);
        Add<MeshRenderer>(block).material = white;
        if (colored) Add<ColorPiece>(block);
        return block;
    }

    static void Build()
    {
        var white = Mat("RoadBlock");
        var canEat = Mat("CanEat");
        var noEat = Mat("NoEat");

        // Prefabs: assets outside the scene, kept under an inactive holder.
        var prefabs = Hidden(new GameObject("Prefabs")).transform;
        var parts = new GameObject[6];
        // Six parts, each with an 8 by 20 ground slab and five rows at z -8, -4, 0, 4 and 8. A row
        // where row + i is even holds one centre block; the other rows hold a pair at x -2 and 2.
        // Colored blocks come only in even parts, where row 2 is a centre block and row 1 a pair
        // whose right block is colored; Part_0, for example, has centre rows 0, 2 and 4 and pairs
        // in rows 1 and 3.
        for (int i = 0; i < parts.Length; i++)
        {
            var part = parts[i] = Make(prefabs, "Part_" + i);
            Sized(Make(part.transform, "Length"), 8, 0.1f, 20);
            for (int row = 0; row < 5; row++)
            {
                float z = -8 + 4 * row;
                if ((row + i) % 2 == 0) Block(part.transform, 0, z, row == 2, white);
                else
                {
                    Block(part.transform, -2, z, false, white);
                    var right = Block(part.transform, 2, z, row == 1, white);
                    if (row == 1) right.GetComponent<ColorPiece>().IsColor = false;
                }
            }
        }
        // Part_2's gate is a trigger tagged TriggerAnim. Its DOTweenAnimation keeps the default
        // LocalMove type, one loop and autoPlay off, so it lifts from y 0.35 to 3 only after
        // something calls DOPlay.
        var gate = Sized(Make(parts[2].transform, "Gate", 0, 0.35f, 9), 8, 1, 0.5f);
        gate.tag = "TriggerAnim";
        Add<BoxCollider>(gate).isTrigger = true;
        var gateTween = Add<DOTweenAnimation>(gate);
        gateTween.endValueV3 = new Vector3(0, 3, 9);
        var dropper = Sized(Make(parts[2].transform, "Dropper", 0, 0.35f, 0), 8, 1, 0.5f);
        dropper.tag = "TriggerRigidbody";
        Add<BoxCollider>(dropper).isTrigger = true;
        // Two crates are made at x -3 and 3, 4 above the part and 2 behind its centre. Each is
        // named from its float, e.g. "Crate-3", and both are stored in MoveObjects.
        Add<TriggerRigidbody>(dropper).MoveObjects = new[] { -3f, 3f }.Select(x => Make(parts[2].transform, "Crate" + x, x, 4, -2)).ToArray();

        var finishLine = Make(prefabs, "FinishLine");
        Sized(Make(finishLine.transform, "Length"), 10, 0.1f, 2);
        var line = Sized(Make(finishLine.transform, "Line"), 10, 2, 1);
        line.tag = "FinishLine";
        Add<BoxCollider>(line).isTrigger = true;
        var distenceTip = Make(prefabs, "DistenceTip");
        Add<TextMesh>(distenceTip);
        var addScoreTip = Hidden(Make(prefabs, "AddScoreTip"));
        Add<TextMesh>(addScoreTip);
        // Each reward map holds six size-1 blocks in two rows of three, at x -4, 0 and 4 with z -3
        // then 3. The tag switches to Roadblock_Color on odd indices, so i = 4 sits at x 0, z 3
        // and stays Roadblock.
        GameObject RewardMap(string scenery)
        {
            var map = Make(prefabs, "RewardMap_" + scenery);
            for (int i = 0; i < 6; i++)
                Block(map.transform, -4 + 4 * (i % 3), i < 3 ? -3 : 3, false, white, 1).tag = i % 2 == 0 ? "Roadblock" : "Roadblock_Color";
            return map;
        }
        var rock = Make(prefabs, "Rock");
        Add<MeshRenderer>(rock);
        var cityBox = Make(prefabs, "CityBox");
        Add<MeshRenderer>(Make(cityBox.transform, "Mesh"));

        // Map: the road, its parts and the scenery's reward map.
        var map = new GameObject("Map");
        Add<MeshRenderer>(Make(map.transform, "RewardGround", 0, 0, 22));
        Add<TextMesh>(Make(map.transform, "LevelTip", 0, 0.51f, 0));
        // Three ground tiles at z 0, 40 and 80, each with its own material.
        for (int i = 0; i < 3; i++) Add<MeshRenderer>(Make(map.transform, "Ground" + i, 0, 0, 40 * i)).material = Mat("Ground" + i);
        var mapCtrl = Add<MapCtrl>(map);
        mapCtrl.Speed = 5;
        mapCtrl.PartNumber = 3;
        mapCtrl.AllPartsPrefab = parts;
        mapCtrl.FinishLinePrefab = finishLine;
        mapCtrl.DistenceTipPrefab = distenceTip;
        mapCtrl.ChangeMat_CanEat = canEat;
        mapCtrl.ChangeMat_NoEat = noEat;
        mapCtrl.ChangeMat_White = white;
        mapCtrl.AllColorInfo = new[]
        {
            Colors(0.35f, 0.75f, 0.95f),
            Colors(0.95f, 0.75f, 0.35f),
            Colors(0.55f, 0.9f, 0.45f),
        };
        // 99 level entries, each naming three values from 0 to 5, matching the six entries of
        // AllPartsPrefab. Level n takes (n-1)%6, (n+1)%6 and (n+3)%6, so level 1 gets 0, 2, 4 and
        // level 6 gets 5, 1, 3.
        mapCtrl._LevelOrder = Enumerable.Range(1, 99)
            .Select(n => new MapCtrl.AllLevelOrder { LevelOrder = new[] { (n - 1) % 6, (n + 1) % 6, (n + 3) % 6 } }).ToArray();
        var reward = Add<RewardLevel>(map);
        reward.PartsPrefab_Water = new[] { RewardMap("Water") };
        reward.PartsPrefab_Desert = new[] { RewardMap("Desert") };
        reward.PartsPrefab_Forest = new[] { RewardMap("Forest") };
        reward.PartsPrefab_Box = new[] { RewardMap("Box") };
        reward.PartsPrefab_City = new[] { RewardMap("City") };
        var rocks = Add<RockMove>(map);
        rocks.BornRockNumber = 12;
        rocks.AllRockPrefabs = new[] { rock };

        // A null parent makes a new root, placed 12 up and 8 back and pitched 40 degrees down
        // toward the road.
        var camera = Make(null, "Main Camera", 0, 12, -8);
        camera.transform.localEulerAngles = new Vector3(40, 0, 0);
        camera.tag = "MainCamera";
        Add<Camera>(camera);
        Add<CameraFollow>(camera);
        Add<CurvedWorld_Controller>(camera);
        var curve = Add<CurvedWorld_Anim>(camera);
        curve.IsFixedCurved_X = true;
        curve.CurvedWorld_X_UpLimit = 3;
        curve.CurvedWorld_X_DownLimit = -3;
        curve.CurvedWorld_Y_Move = true;
        curve.CurvedWorld_Y_Limit = 2;
        curve.CurvedWorld_Y_Speed = 0.5f;

        var environment = new GameObject("Environment");
        Add<MeshRenderer>(Make(environment.transform, "BG", 0, 10, 120)).material = Mat("BG");
        Add<MeshRenderer>(Make(environment.transform, "UnderWater", 0, -1, 40)).material = Mat("UnderWater");
        // The first call creates MoveGo and later calls reuse it, so Desert, Forest, Box and City
        // share one parent.
        foreach (var scenery in new[] { "Desert", "Forest", "Box" }) Make(environment.transform, "MoveGo/" + scenery);
        var city = Add<CityBorn>(Make(environment.transform, "MoveGo/City"));
        city.XBornNumber = 2;
        city.ZBornNumber = 10;
        city.BoxPrefab = cityBox;
        city.CityMaterials = new[] { Mat("City0"), Mat("City1"), Mat("City2") };

        // The runner.
        var ball = Make(null, "Ball", 0, 0.5f, 0);
        ball.tag = "Ball";
        Add<BallCtrl>(ball);
        Add<SphereCollider>(ball);
        Add<Rigidbody>(ball).useGravity = false;
        var player = Make(ball.transform, "Player");
        Add<Animator>(player);
        for (int i = 0; i < 5; i++) Add<SkinnedMeshRenderer>(Make(player.transform, "SkinRender" + i));
        // Models are numbered from 1, giving Model1 to Model9, all inactive.
        for (int i = 1; i < 10; i++) Add<Animator>(Hidden(Make(ball.transform, "Model" + i)));
        var horse = Hidden(Make(ball.transform, "Horse"));
        Add<Animator>(horse);
        Make(horse.transform, "HorseModel");
        Sized(Hidden(Make(horse.transform, "DieModel")), 0, 0, 0);
        Hidden(Make(ball.transform, "BallModel"));
        // Nine pieces in a 3 by 3 grid, 0.3 apart and centred on the ball: i = 0 sits at (-0.3,
        // -0.3), i = 4 at (0, 0) and i = 8 at (0.3, 0.3). Their colliders start disabled and their
        // bodies kinematic.
        for (int i = 0; i < 9; i++)
        {
            var piece = Sized(Make(ball.transform, "Pieces/Piece" + i, (i % 3 - 1) * 0.3f, (i / 3 - 1) * 0.3f, 0), 0.3f, 0.3f, 0.3f);
            piece.tag = "BallPiece";
            Add<MeshCollider>(piece).enabled = false;
            Add<Rigidbody>(piece).isKinematic = true;
        }
        Hidden(Make(ball.transform, "NoEnemyEffect"));
        Hidden(Make(ball.transform, "HorseDieEffect/Capsule"));
        Add<CheckForward>(Make(ball.transform, "CheckForward", 0, 0, 15));

        // The hole.
        var hole = Sized(Make(null, "Hole", 0, 0.43f, 10), 2.5f, 0.1f, 2.5f);
        var holeCtrl = Add<HoleCtrl>(hole);
        holeCtrl.Speed = 8;
        holeCtrl.MoveLimit = new Vector4(3.7f, -3.7f, 22, 4);
        Add<BoxCollider>(hole).isTrigger = true;
        Add<Rigidbody>(hole).useGravity = false;
        Add<Image>(Make(hole.transform, "Canvas/BigSign")).fillAmount = 0;
        var outline = Make(hole.transform, "OutLine");
        outline.transform.localEulerAngles = new Vector3(90, 0, 0);
        Add<SpriteRenderer>(outline);
        // The outline turns to z 360 over 2 seconds. With loops at -1 the loop count is never
        // reached, so it repeats with no end, and autoPlay starts it from Start.
        var spin = Add<DOTweenAnimation>(outline);
        spin.animationType = DOTweenAnimation.AnimationType.LocalRotate;
        spin.endValueV3 = new Vector3(90, 0, 360);
        spin.duration = 2;
        spin.loops = -1;
        spin.autoPlay = true;
        Hidden(Make(hole.transform, "SuckEffect"));
        Make(hole.transform, "AddScoreTipPos", 0, 10, 0);
        // The DownCheck trigger hangs 16 below the hole and gets the hidden AddScoreTip prefab.
        var downCheck = Sized(Make(hole.transform, "DownCheck", 0, -16, 0), 1.6f, 15, 1.6f);
        downCheck.tag = "DownCheck";
        Add<BoxCollider>(downCheck).isTrigger = true;
        Add<DownCheck>(downCheck).AddScoreTipPrefab = addScoreTip;

        new GameObject("AddScoreTipList");

        BuildCanvas(reward);
    }

    /// <summary>
    /// Derives a palette from one base colour: blocks that don't move get 30% of it, underwater
    /// gets 60% and fog gets half alpha, while road blocks stay white. Each palette's BG texture is
    /// named from its red value.
    /// </summary>
    static MapCtrl.ColorInfo Colors(float r, float g, float b) => new MapCtrl.ColorInfo
    {
        GroundColor = new Color(r, g, b),
        NoMoveRoadBlockColor = new Color(r * 0.3f, g * 0.3f, b * 0.3f),
        RoadBlockColor = Color.white,
        UnderWaterColor = new Color(r * 0.6f, g * 0.6f, b * 0.6f),
        FogColor = new Color(r, g, b, 0.5f),
        BGTexture = new Texture { name = "BG" + r },
    };

    /// <summary>
    /// The canvas root carries the managers that the buttons below call into. The local helpers
    /// build under it: Label adds a Text, Button wires onClick, and Translated gives a label
    /// English at size 40 and Chinese at size 44.
    /// </summary>
    static void BuildCanvas(RewardLevel reward)
    {
        var canvas = new GameObject("Canvas");
        var manager = Add<Manager>(canvas);
        var ads = Add<GuangGaoManager>(canvas);
        var skins = Add<SkinManager>(canvas);
        Add<AppsFlyerManager>(canvas);
        var purchase = Add<PurchaseManager>(canvas);
        Add<FacebookManager>(canvas);
        skins.AllHoleSkins = Enumerable.Range(0, 18).Select(i => new Sprite { name = "Hole" + i }).ToArray();
        skins.AllBallSkins = Enumerable.Range(0, 18).Select(i => Mat("Skin" + i)).ToArray();

        var ui = canvas.transform;
        GameObject At(string path) => Make(ui, path);
        Text Label(string path, string text = "")
        {
            var label = Add<Text>(At(path));
            label.text = text;
            return label;
        }
        GameObject Button(string path, UnityAction click)
        {
            var button = At(path);
            Add<Button>(button).onClick.AddListener(click);
            return button;
        }
        void Translated(string path, string english, string chinese)
        {
            var language = Add<LanguageCtrl>(Label(path).gameObject);
            language.English = english;
            language.EnglishFontSize = 40;
            language.Chinese = chinese;
            language.ChineseFontSize = 44;
        }

        // Start panel.
        Label("StartPanel/HP/Text");
        Label("StartPanel/Diamond/Text");
        Add<StartButton>(At("StartPanel/StartButton"));
        Translated("StartPanel/StartButton/Text", "TAP TO PLAY", "点击开始");
        var setPanel = Hidden(At("StartPanel/SetPanel"));
        Button("StartPanel/SetButton", () => setPanel.SetActive(!setPanel.activeSelf));
        Button("StartPanel/SetPanel/TapticButton", manager.TaptipButtonFunction);
        Label("StartPanel/SetPanel/TapticButton/Text", "VIBRATION : ON");
        Button("StartPanel/SetPanel/RestoreButton", purchase.ReSotreButton);
        Button("StartPanel/SetPanel/RateButton", AppStoreManager.GoToAppStore);
        Button("StartPanel/NoAdsButton", () => purchase.BuyButton("no_ad_4.99"));
        var skinPanel = Hidden(At("SkinPanel"));
        var newSkinTip = Hidden(At("StartPanel/SkinButton/NewSkinTip"));
        Button("StartPanel/SkinButton", () => { skinPanel.SetActive(true); newSkinTip.SetActive(false); });
        var tip = At("StartPanel/NewPlayerTip");
        At("StartPanel/NewPlayerTip/Finger");
        // Sixteen points under MovePos, on an ellipse with radii 200 and 100 at 22.5 degree steps:
        // i = 4 is at (0, 100) and i = 8 at (-200, 0).
        for (int i = 0; i < 16; i++)
        {
            float angle = i * System.MathF.PI / 8;
            Make(tip.transform, "MovePos/" + i, 200 * System.MathF.Cos(angle), 100 * System.MathF.Sin(angle));
        }
        Add<NewPlayerTip>(tip);

        // Game panel.
        Hidden(At("GamePanel"));
        Label("GamePanel/Score", "0");
        Add<Image>(At("GamePanel/DistenceTip/Fill_A")).fillAmount = 0;
        Add<Image>(At("GamePanel/DistenceTip/Fill_B")).fillAmount = 0;
        Label("GamePanel/DistenceTip/NowLevel");
        Label("GamePanel/DistenceTip/NextLevel");

        // Win panel.
        Hidden(At("WinPanel"));
        Label("WinPanel/Tip/StageTip");
        Label("WinPanel/Tip/BestTip");
        Label("WinPanel/Tip/ScoreTip");
        // Next and No Thanks call the same manager method, with true and with false.
        Button("WinPanel/NextButton", () => manager.NoThanksButtonFunction(true));
        Translated("WinPanel/NextButton/Text", "NEXT", "下一关");

        // Death panel.
        Hidden(At("DiePanel"));
        Label("DiePanel/Level_Continue");
        Label("DiePanel/TimeGoBack/Number", "5");
        Add<Image>(At("DiePanel/TimeGoBack/FillBG/Fill"));
        Button("DiePanel/RestartButtons/HPButton", manager.HpButtonFunction);
        Label("DiePanel/RestartButtons/HPButton/HP/Text");
        Button("DiePanel/RestartButtons/BuyHPButton", () => purchase.BuyButton("Lifes_0.99"));
        Button("DiePanel/RestartButtons/ADButton", ads.ShowGuangGao);
        Hidden(Button("DiePanel/NoThanksButton", () => manager.NoThanksButtonFunction(false)));
        Add<Image>(At("DieMask")).color = new Color(1, 1, 1, 0);

        // Reward panel.
        Hidden(At("RewardPanel"));
        int[] gems = { 2, 4, 10 };
        for (int i = 0; i < 3; i++)
        {
            // Copying i keeps each closure on its own card; the loop variable would read 3 after
            // the loop, and gems[3] is out of range. Card 2 thus passes 10 to SetDiamondNumber.
            int card = i;
            Add<Image>(Button("RewardPanel/" + card, () => { reward.SetDiamondNumber(gems[card]); reward.CardButton(card.ToString()); }));
            Add<Image>(At("RewardPanel/" + card + "/Outline"));
            Hidden(Label("RewardPanel/" + card + "/Text", "+" + gems[card]).gameObject);
        }
        Hidden(Button("RewardPanel/ADButton", ads.ShowDiamondGuangGao));
        Hidden(Button("RewardPanel/GetDiamondButton", reward.GetDiamondButtonFunction));
        Hidden(At("RewardPanel/Mask"));
        Label("RewardPanel/Diamond/Text");

        // Skin panel.
        Label("SkinPanel/Diamond/Text");
        Label("SkinPanel/Title/SkinNumber/NumberText");
        Add<Image>(At("SkinPanel/Title/SkinNumber/Fill"));
        Button("SkinPanel/CloseButton", () => skinPanel.SetActive(false));
        Button("SkinPanel/HoleTab", () => skins.ChangeShowedPanel(0));
        Button("SkinPanel/BallTab", () => skins.ChangeShowedPanel(1));
        void SkinButtons(string page, int count, System.Action<int> choose)
        {
            for (int i = 0; i < count; i++)
            {
                // Same copy for the skin id. The first button's path is
                // "SkinPanel/HolePanel/Viewport/Content/HolePanel/0", and only id 0 gets a Choose
                // child.
                int id = i;
                var path = "SkinPanel/" + page + "/Viewport/Content/" + page + "/" + id;
                Button(path, () => choose(id));
                Add<Image>(At(path + "/Image"));
                At(path + "/Lock");
                At(path + "/UnlockBG");
                if (id == 0) At(path + "/Choose");
            }
        }
        SkinButtons("HolePanel", 18, skins.ChooseHoleSkin);
        // BallPanel is made here, 1080 to the right, before its buttons; their Make calls reuse it
        // and place only the leaf, so it keeps that offset.
        Make(ui, "SkinPanel/BallPanel", 1080);
        SkinButtons("BallPanel", 29, skins.ChooseBallSkin);
    }
}
