/*
 * Runs the skin screen for the hole outline and the player character, and picks the scenery for
 * the current level. Start finds the scene objects and buttons and grays every button. It then
 * writes unlock keys from best score, days since first launch and levels reached.
 * LoadSkinPlayerPrefs turns those keys into unlocked buttons and reapplies the saved choices, and
 * CountSkinNumber shows the total. A skin counts as unlocked when its Unlock_Hole_N or
 * Unlock_Ball_N key exists, whatever its value. The choose methods buy a locked skin that has a
 * price, then apply it once it is unlocked.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SkinManager : MonoBehaviour
{
    public Sprite[] AllHoleSkins;
    public Material[] AllBallSkins;

    private BallCtrl _BallCtrl;
    private RockMove _RockMove;

    //----------------------界面--------------------
    private Transform HolePanel;
    private Transform BallPanel;

    /// <summary>
    /// Counts buttons whose unlock key existed at load, plus each skin bought this session; it
    /// feeds the counter text and the new-skin tip.
    /// </summary>
    int UnlockedSkinNumber;

    void Start()
    {
        _BallCtrl = GameObject.Find("Ball").GetComponent<BallCtrl>();
        _RockMove = GameObject.Find("Map").GetComponent<RockMove>();


        HolePanel = transform.Find("SkinPanel/HolePanel");
        BallPanel = transform.Find("SkinPanel/BallPanel");

        //----------------------黑洞界面--------------------

        HoleSkin = GameObject.Find("Hole/OutLine").GetComponent<SpriteRenderer>();

        // Button i is child i of the content object, taken before LoadSkinPlayerPrefs reorders the
        // children, so index i keeps meaning skin i afterwards.
        AllHoleButtons = new Transform[AllHoleSkins.Length];
        for (int i = 0; i < AllHoleButtons.Length; i++)
        {
            AllHoleButtons[i] = HolePanel.Find("Viewport/Content/HolePanel").GetChild(i);
            // Every button starts gray as if locked; LoadSkinPlayerPrefs turns white only the ones
            // whose unlock key exists.
            AllHoleButtons[i].Find("Image").GetComponent<Image>().color = new Color32(140, 140, 140, 255);
        }
        // The chosen mark starts on button 0 and is moved to whichever hole is chosen.
        HoleChoosedSign = AllHoleButtons[0].Find("Choose");

        //----------------------小球界面--------------------

        PlayerFirstModel = GameObject.Find("Ball").transform.GetChild(0).gameObject;
        for (int i = 0; i < PlayerModels.Length; i++)
        {
            // Child 0 is the first player model, children 1 to 9 are PlayerModels, 10 is the horse
            // and 11 is the ball. The order of the Ball children must match these indices.
            PlayerModels[i] = GameObject.Find("Ball").transform.GetChild(i + 1).gameObject;
        }
        HorseModel = GameObject.Find("Ball").transform.GetChild(10).gameObject;
        BallModel = GameObject.Find("Ball").transform.GetChild(11).gameObject; //小球

        // Five renderers, SkinRender0 to SkinRender4 under Ball/Player, all take the same material
        // when a material skin is chosen.
        for (int i = 0; i < PlayerMat.Length; i++)
        {
            PlayerMat[i] = GameObject.Find("Ball/Player/SkinRender" + i.ToString()).GetComponent<SkinnedMeshRenderer>();
        }

        // Character button indices run as material skins first, then the nine PlayerModels and then
        // two more. ChooseBallSkin maps 18 to 26 onto PlayerModels, 27 onto the horse and 28 onto
        // the ball, so the buttons under the panel must follow this order.
        AllBallButtons = new Transform[AllBallSkins.Length + PlayerModels.Length + 2];
        for (int i = 0; i < AllBallButtons.Length; i++)
        {
            AllBallButtons[i] = BallPanel.Find("Viewport/Content/BallPanel").GetChild(i);
            AllBallButtons[i].Find("Image").GetComponent<Image>().color = new Color32(140, 140, 140, 255);
        }
        BallChoosedSign = AllBallButtons[0].Find("Choose");

        //----------------------环境界面--------------------

        Environment_BG = GameObject.Find("Environment").transform.Find("BG").gameObject;
        Environment_Water = GameObject.Find("Environment").transform.Find("UnderWater").gameObject;
        Environment_Desert = GameObject.Find("Environment").transform.Find("MoveGo/Desert").gameObject;
        Environment_Forest = GameObject.Find("Environment").transform.Find("MoveGo/Forest").gameObject;
        Environment_Box = GameObject.Find("Environment").transform.Find("MoveGo/Box").gameObject;
        Environment_City = GameObject.Find("Environment").transform.Find("MoveGo/City").gameObject;

        //----------------------皮肤解锁--------------------

        NewSkinTip = transform.Find("StartPanel/SkinButton/NewSkinTip").gameObject;

        // The three unlock writers must run before LoadSkinPlayerPrefs, which reads only which
        // keys exist. CountSkinNumber comes last because it uses the count that loading builds.
        UnlockSkin_Score(PlayerPrefs.GetInt("BestScore"));
        CountDateTime();
        // Passes every number from 0 up to and including the saved LevelID, so each level reward
        // reached so far is written again; writing an existing key changes nothing, since only its
        // presence is read.
        for (int i = 0; i < PlayerPrefs.GetInt("LevelID") + 1; i++)
        {
            UnlockSkin_Level(i);
        }

        LoadSkinPlayerPrefs();
        CountSkinNumber();
    }

    /// <summary>
    /// 显示本地存档
    /// </summary>
    void LoadSkinPlayerPrefs()
    {
        // On first run, hole 0, ball 0 and character 21 are unlocked.
        if (!PlayerPrefs.HasKey("Unlock_Hole_0"))
        {
            PlayerPrefs.SetInt("Unlock_Hole_0", 1);
        }

        if (!PlayerPrefs.HasKey("Unlock_Ball_0"))
        {
            PlayerPrefs.SetInt("Unlock_Ball_0", 1);
            PlayerPrefs.SetInt("Unlock_Ball_21", 1);
        }

        if (!PlayerPrefs.HasKey("Unlock_Environment_0"))
        {
            PlayerPrefs.SetInt("Unlock_Environment_0", 1);
        }

        // Both saved choices are created together when NowHoleID is missing, so the NowHoleID test
        // further down always passes.
        if (!PlayerPrefs.HasKey("NowHoleID"))
        {
            PlayerPrefs.SetInt("NowHoleID", 0);
            PlayerPrefs.SetInt("NowBallID", 21);
        }

        // An unlocked button loses its lock and background, turns white and moves to the front;
        // because the loop runs upward, the highest unlocked index ends up first. Keys with no
        // matching button are not counted.
        for (int i = 0; i < AllHoleButtons.Length; i++)
        {
            if (PlayerPrefs.HasKey("Unlock_Hole_" + i.ToString()))
            {
                AllHoleButtons[i].Find("Lock").gameObject.SetActive(false);
                AllHoleButtons[i].Find("Image").GetComponent<Image>().color = Color.white;
                AllHoleButtons[i].Find("UnlockBG").gameObject.SetActive(false);

                AllHoleButtons[i].SetAsFirstSibling();
                UnlockedSkinNumber++;
            }
        }

        for (int i = 0; i < AllBallButtons.Length; i++)
        {
            if (PlayerPrefs.HasKey("Unlock_Ball_" + i.ToString()))
            {
                AllBallButtons[i].Find("Lock").gameObject.SetActive(false);
                AllBallButtons[i].Find("Image").GetComponent<Image>().color = Color.white;
                AllBallButtons[i].Find("UnlockBG").gameObject.SetActive(false);

                AllBallButtons[i].SetAsFirstSibling();
                UnlockedSkinNumber++;
            }
        }

        if (PlayerPrefs.HasKey("NowHoleID"))
        {
            // Selecting through ChooseHoleSkin makes the outline sprite, animation and chosen mark
            // match the saved ID.
            ChooseHoleSkin(PlayerPrefs.GetInt("NowHoleID"));
        }

        if (PlayerPrefs.HasKey("NowBallID"))
        {
            ChooseBallSkin(PlayerPrefs.GetInt("NowBallID"));
        }

        // The scenery cycles every 15 levels in groups of three, as RewardLevel's reward maps do:
        // 1–3 forest, 4–6 desert, 7–9 water, 10–12 box, 13, 14 and 0 city. For example, LevelID 17
        // gives 2, which is forest.
        int RemainLevel = PlayerPrefs.GetInt("LevelID") % 15;
        if (RemainLevel == 1 || RemainLevel == 2 || RemainLevel == 3)
        {
            ChooseEnvironmentSkin(2);
        }

        else if (RemainLevel == 4 || RemainLevel == 5 || RemainLevel == 6)
        {
            ChooseEnvironmentSkin(1);
        }

        else if (RemainLevel == 7 || RemainLevel == 8 || RemainLevel == 9)
        {
            ChooseEnvironmentSkin(0);
        }

        else if (RemainLevel == 10 || RemainLevel == 11 || RemainLevel == 12)
        {
            ChooseEnvironmentSkin(3);
        }

        else if (RemainLevel == 13 || RemainLevel == 14 || RemainLevel == 0)
        {
            ChooseEnvironmentSkin(4);
        }
    }

    bool IsMove = true;
    /// <summary>
    /// Panels sit 1080 units apart and slide in 0.6 seconds: 0 shows the hole panel, 1 the ball
    /// panel, and any other value shifts both one more step left. IsMove ignores further requests
    /// until CanMovePanel runs 0.7 seconds later, just after the tween ends.
    /// </summary>
    public void ChangeShowedPanel(int PanelOrder) //界面从左划动至右
    {
        if (IsMove)
        {
            IsMove = false;
            if (PanelOrder == 0)
            {
                HolePanel.DOLocalMoveX(0, 0.6f);
                BallPanel.DOLocalMoveX(1080f, 0.6f);
            }

            else if (PanelOrder == 1)
            {
                HolePanel.DOLocalMoveX(-1080f, 0.6f);
                BallPanel.DOLocalMoveX(0, 0.6f);
            }

            else
            {
                HolePanel.DOLocalMoveX(-1080f * 2f, 0.6f);
                BallPanel.DOLocalMoveX(-1080f, 0.6f);
            }

            // Invoke looks CanMovePanel up by name, so renaming that method would leave IsMove
            // stuck at false.
            Invoke("CanMovePanel", 0.7f);
        }
    }

    void CanMovePanel()
    {
        IsMove = true;
    }

    void CountSkinNumber()
    {
        // Shows unlocked over all buttons; for example, 6 of 40 reads "6/40" with the bar 0.15
        // full.
        transform.Find("SkinPanel/Title/SkinNumber/NumberText").GetComponent<Text>().text = UnlockedSkinNumber.ToString() + "/" + (AllHoleButtons.Length + AllBallButtons.Length).ToString();
        transform.Find("SkinPanel/Title/SkinNumber/Fill").GetComponent<Image>().fillAmount = (float)UnlockedSkinNumber / (AllHoleButtons.Length + AllBallButtons.Length);

        // The first run only records the count. Later, a count above the stored one shows
        // NewSkinTip and stores the new value, so the tip appears once for each increase.
        if (!PlayerPrefs.HasKey("UnlockedSkinNumber"))
        {
            PlayerPrefs.SetInt("UnlockedSkinNumber", UnlockedSkinNumber);
        }

        else
        {
            if (UnlockedSkinNumber > PlayerPrefs.GetInt("UnlockedSkinNumber"))
            {
                NewSkinTip.SetActive(true);
                PlayerPrefs.SetInt("UnlockedSkinNumber", UnlockedSkinNumber);
            }
        }
    }

    /// <summary>
    /// 关卡解锁
    /// </summary>
    public void UnlockSkin_Level(int LevelId)
    {
        // The switch is on LevelId - 1, so hole 1 unlocks once 4 is passed. Start passing 0 to 10
        // for LevelID 10 hits cases 2, 3, 5 and 8, unlocking ball 1, hole 1, hole 2 and ball 2.
        switch (LevelId - 1)
        {
            case 3: PlayerPrefs.SetInt("Unlock_Hole_1", 1); break;
            case 5: PlayerPrefs.SetInt("Unlock_Hole_2", 1); break;

            case 2: PlayerPrefs.SetInt("Unlock_Ball_1", 1); break;
            case 8: PlayerPrefs.SetInt("Unlock_Ball_2", 1); break;
            case 10: PlayerPrefs.SetInt("Unlock_Ball_3", 1); break;
            case 15: PlayerPrefs.SetInt("Unlock_Ball_4", 1); break;
            case 25: PlayerPrefs.SetInt("Unlock_Ball_5", 1); break;
            case 35: PlayerPrefs.SetInt("Unlock_Ball_6", 1); break;
            case 45: PlayerPrefs.SetInt("Unlock_Ball_7", 1); break;
            case 55: PlayerPrefs.SetInt("Unlock_Ball_8", 1); break;
        }
    }

    void CountDateTime()
    {
        if (PlayerPrefs.HasKey("FirstTime"))
        {
            // Only the day of the month is stored, and a negative difference wraps by adding 30: a
            // first run on day 28 checked on day 3 gives -25 + 30 = 5. LogOnTime keeps only the
            // largest difference seen.
            int TimeDay = System.DateTime.Now.Day - PlayerPrefs.GetInt("FirstTime");
            if (TimeDay < 0)
            {
                TimeDay += 30;
            }

            if (TimeDay > PlayerPrefs.GetInt("LogOnTime"))
            {
                PlayerPrefs.SetInt("LogOnTime", TimeDay);
            }

            // Passes 0 to TimeDay - 1, so after 5 days UnlockSkin_Day sees 1, 2 and 4 and unlocks
            // holes 9, 10 and 11 and ball 12. Keys already written stay even if TimeDay later
            // comes out smaller.
            for (int i = 0; i < TimeDay; i++)
            {
                UnlockSkin_Day(i);
            }
        }

        else
        {
            PlayerPrefs.SetInt("FirstTime", System.DateTime.Now.Day);
            PlayerPrefs.SetInt("LogOnTime", 0);
        }
    }

    void UnlockSkin_Day(int LogOnTime)
    {
        switch (LogOnTime)
        {
            case 1: PlayerPrefs.SetInt("Unlock_Hole_9", 1); break;
            case 2: PlayerPrefs.SetInt("Unlock_Hole_10", 1); break;
            case 4: PlayerPrefs.SetInt("Unlock_Hole_11", 1); PlayerPrefs.SetInt("Unlock_Ball_12", 1); break;
            case 6: PlayerPrefs.SetInt("Unlock_Hole_12", 1); PlayerPrefs.SetInt("Unlock_Ball_13", 1); break;
            case 7: PlayerPrefs.SetInt("Unlock_Ball_14", 1); break;
        }
    }

    /// <summary>
    /// 分数达成，解锁皮肤
    /// </summary>
    void UnlockSkin_Score(int Score)
    {
        // Each threshold is tested on its own, so a score of 12000 unlocks holes 13, 14 and 15 and
        // balls 15, 16 and 17.
        if (Score >= 1000)
        { PlayerPrefs.SetInt("Unlock_Hole_13", 1); }

        if (Score >= 5000)
        { PlayerPrefs.SetInt("Unlock_Hole_14", 1); }

        if (Score >= 10000)
        { PlayerPrefs.SetInt("Unlock_Hole_15", 1); }

        if (Score >= 50000)
        { PlayerPrefs.SetInt("Unlock_Hole_16", 1); }

        if (Score >= 100000)
        { PlayerPrefs.SetInt("Unlock_Hole_17", 1); }

        if (Score >= 20000)
        { PlayerPrefs.SetInt("Unlock_Ball_9", 1); }

        if (Score >= 30000)
        { PlayerPrefs.SetInt("Unlock_Ball_10", 1); }

        if (Score >= 30000)
        { PlayerPrefs.SetInt("Unlock_Ball_11", 1); }

        if (Score >= 2000)
        { PlayerPrefs.SetInt("Unlock_Ball_15", 1); }

        if (Score >= 8000)
        { PlayerPrefs.SetInt("Unlock_Ball_16", 1); }

        if (Score >= 12000)
        { PlayerPrefs.SetInt("Unlock_Ball_17", 1); }
    }

    //--- 皮肤动画动画 ---
    SpriteRenderer HoleSkin;

    /// <summary>
    /// 选择黑洞皮肤按钮
    /// </summary>
    Transform[] AllHoleButtons;
    Transform HoleChoosedSign;
    public void ChooseHoleSkin(int HoleID)
    {

        // An active Lock child marks the hole as locked. Only holes 3 to 8 have a diamond price;
        // for any other locked hole the price stays 0 and nothing is bought.
        if (AllHoleButtons[HoleID].Find("Lock").gameObject.activeSelf)
        {
            int DiamondPrice = 0;
            switch (HoleID)
            {
                case 3: DiamondPrice = 5; break;
                case 4: DiamondPrice = 10; break;
                case 5: DiamondPrice = 15; break;
                case 6: DiamondPrice = 20; break;
                case 7: DiamondPrice = 30; break;
                case 8: DiamondPrice = 45; break;
            }

            if (DiamondPrice != 0)
            {
                if (DiamondPrice <= Manager._Manager.Diamond)
                {
                    // The purchase takes the diamonds, writes the unlock key, updates the button
                    // in place and recounts, which can also show NewSkinTip.
                    Manager._Manager.CountDiamond(-DiamondPrice);
                    PlayerPrefs.SetInt("Unlock_Hole_" + HoleID.ToString(), 1);

                    AllHoleButtons[HoleID].Find("Lock").gameObject.SetActive(false);
                    AllHoleButtons[HoleID].Find("Image").GetComponent<Image>().color = Color.white;
                    AllHoleButtons[HoleID].Find("UnlockBG").gameObject.SetActive(false);

                    UnlockedSkinNumber++;
                    CountSkinNumber();
                }
            }
        }

        // Tested again after the purchase branch, so a successful purchase also selects the hole
        // in the same call.
        if (!AllHoleButtons[HoleID].Find("Lock").gameObject.activeSelf)
        {
            // Holes 2, 11, 13, 16 and 17 play the outline's DOTween animation. The others pause it
            // and snap the outline to 90 degrees on x with a zero-length tween.
            if (HoleID == 2 || HoleID == 11 || HoleID == 13 || HoleID == 16 || HoleID == 17)
            {
                HoleSkin.transform.GetComponent<DOTweenAnimation>().DOPlay();
            }

            else
            {
                HoleSkin.transform.GetComponent<DOTweenAnimation>().DOPause();
                HoleSkin.transform.DOLocalRotate(new Vector3(90f, 0f, 0f), 0f);

            }
            // Passes the skin type and hole ID to YomobGame.MarkPoint as one tagged string.
            YomobGame.MarkPoint("select_hero&hero_type|黑洞皮肤&hero_name|" + HoleID.ToString());

            HoleSkin.sprite = AllHoleSkins[HoleID];

            // The mark moves to the chosen button at local (100, -100), and NowHoleID is written
            // only after the hole is unlocked and shown.
            HoleChoosedSign.SetParent(AllHoleButtons[HoleID]);
            HoleChoosedSign.localPosition = new Vector2(100f, -100f);

            PlayerPrefs.SetInt("NowHoleID", HoleID);
        }
    }

    //--- 小球模型 ---
    GameObject[] PlayerModels = new GameObject[9];
    GameObject PlayerFirstModel;
    GameObject HorseModel;
    GameObject BallModel;

    SkinnedMeshRenderer[] PlayerMat = new SkinnedMeshRenderer[5];

    /// <summary>
    /// 选择小球皮肤按钮
    /// </summary>
    Transform[] AllBallButtons;
    Transform BallChoosedSign;
    public void ChooseBallSkin(int BallID)
    {

        // Characters 18 to 20 and 22 to 26 cost 30 diamonds, 27 costs 60 and 28 costs 5. Character
        // 21 has no price because it starts unlocked, and material skins below 18 cannot be bought
        // here.
        if (AllBallButtons[BallID].Find("Lock").gameObject.activeSelf)
        {
            int DiamondPrice = 0;

            switch (BallID)
            {
                case 18: DiamondPrice = 30; break;
                case 19: DiamondPrice = 30; break;
                case 20: DiamondPrice = 30; break;
                case 22: DiamondPrice = 30; break;
                case 23: DiamondPrice = 30; break;
                case 24: DiamondPrice = 30; break;
                case 25: DiamondPrice = 30; break;
                case 26: DiamondPrice = 30; break;
                case 27: DiamondPrice = 60; break;

                case 28: DiamondPrice = 5; break;
            }

            if (DiamondPrice != 0)
            {
                if (DiamondPrice <= Manager._Manager.Diamond)
                {
                    Manager._Manager.CountDiamond(-DiamondPrice);
                    PlayerPrefs.SetInt("Unlock_Ball_" + BallID.ToString(), 1);


                    AllBallButtons[BallID].Find("Lock").gameObject.SetActive(false);
                    AllBallButtons[BallID].Find("Image").GetComponent<Image>().color = Color.white;
                    AllBallButtons[BallID].Find("UnlockBG").gameObject.SetActive(false);

                    UnlockedSkinNumber++;
                    CountSkinNumber();
                }
            }
        }

        if (!AllBallButtons[BallID].Find("Lock").gameObject.activeSelf)
        {
            // Each branch hides the other models and hands BallCtrl the shown model and its
            // Animator, so BallCtrl drives the visible character.
            if (BallID != 28)
            {
                if (BallID != 27)
                {
                    // IDs below 18 keep the first model and only change its look:
                    // AllBallSkins[BallID] goes onto all five renderers.
                    if (BallID < 18)
                    {
                        _BallCtrl.PlayerModel = PlayerFirstModel.transform;
                        _BallCtrl._Animator = PlayerFirstModel.GetComponent<Animator>();

                        if (!PlayerFirstModel.activeSelf)
                        {
                            PlayerFirstModel.SetActive(true);
                        }

                        if (HorseModel.activeSelf)
                        {
                            HorseModel.SetActive(false);
                        }

                        if (BallModel.activeSelf)
                        {
                            BallModel.SetActive(false);
                        }

                        for (int i = 0; i < PlayerModels.Length; i++)
                        {
                            if (PlayerModels[i].activeSelf)
                            {
                                PlayerModels[i].SetActive(false);
                            }
                        }

                        for (int i = 0; i < PlayerMat.Length; i++)
                        {
                            PlayerMat[i].material = AllBallSkins[BallID];
                        }
                    }

                    else
                    {
                        if (PlayerFirstModel.activeSelf)
                        {
                            PlayerFirstModel.SetActive(false);
                        }

                        if (HorseModel.activeSelf)
                        {
                            HorseModel.SetActive(false);
                        }

                        if (BallModel.activeSelf)
                        {
                            BallModel.SetActive(false);
                        }

                        for (int i = 0; i < PlayerModels.Length; i++)
                        {
                            if (PlayerModels[i].activeSelf)
                            {
                                PlayerModels[i].SetActive(false);
                            }
                        }

                        // IDs 18 to 26 map to PlayerModels 0 to 8; for example, the default 21
                        // selects PlayerModels[3].
                        PlayerModels[BallID - 18].SetActive(true);
                        _BallCtrl.PlayerModel = PlayerModels[BallID - 18].transform;
                        _BallCtrl._Animator = PlayerModels[BallID - 18].GetComponent<Animator>();
                    }
                }

                else
                {
                    _BallCtrl.PlayerModel = HorseModel.transform;
                    _BallCtrl._Animator = HorseModel.GetComponent<Animator>();

                    if (PlayerFirstModel.activeSelf)
                    {
                        PlayerFirstModel.SetActive(false);
                    }

                    for (int i = 0; i < PlayerModels.Length; i++)
                    {
                        if (PlayerModels[i].activeSelf)
                        {
                            PlayerModels[i].SetActive(false);
                        }
                    }

                    if (BallModel.activeSelf)
                    {
                        BallModel.SetActive(false);
                    }

                    if (!HorseModel.activeSelf)
                    {
                        HorseModel.SetActive(true);
                    }
                }
            }

            else
            {
                _BallCtrl.PlayerModel = BallModel.transform;
                // The ball model has no Animator here, so BallCtrl is given null.
                _BallCtrl._Animator = null;

                if (PlayerFirstModel.activeSelf)
                {
                    PlayerFirstModel.SetActive(false);
                }

                for (int i = 0; i < PlayerModels.Length; i++)
                {
                    if (PlayerModels[i].activeSelf)
                    {
                        PlayerModels[i].SetActive(false);
                    }
                }

                if (HorseModel.activeSelf)
                {
                    HorseModel.SetActive(false);
                }

                if (!BallModel.activeSelf)
                {
                    BallModel.SetActive(true);
                }
            }

            YomobGame.MarkPoint("select_hero&hero_type|玩家皮肤&hero_name|" + BallID.ToString());

            BallChoosedSign.SetParent(AllBallButtons[BallID]);
            BallChoosedSign.localPosition = new Vector2(100f, -100f);

            // As with holes, NowBallID is written only after the character is unlocked and shown.
            PlayerPrefs.SetInt("NowBallID", BallID);

        }
    }

    //--- 环境 ---
    GameObject Environment_BG;
    GameObject Environment_Water;

    GameObject Environment_Desert;
    GameObject Environment_Forest;
    GameObject Environment_Box;
    GameObject Environment_City;

    /// <summary>
    /// 赛道皮肤
    /// </summary>
    public void ChooseEnvironmentSkin(int EnvironmentID)
    {
        // IDs are 0 water, 1 desert, 2 forest, 3 box and 4 city; other values change nothing. Only
        // water keeps UnderWater and RockMove's rocks visible. IDs 0 to 2 turn on fog and the BG
        // backdrop, while 3 and 4 turn both off. In reward levels each scenery moves to a fixed
        // local position and BG ends hidden; the box is repositioned in every level.
        switch (EnvironmentID)
        {
            case 0:
                RenderSettings.fog = true;
                Environment_BG.SetActive(true);
                Environment_Water.SetActive(true);

                Environment_Desert.SetActive(false);
                Environment_Forest.SetActive(false);
                Environment_Box.SetActive(false);
                Environment_City.SetActive(false);
                _RockMove.ShowOrHideRocks(true);

                if (RewardLevel._RewardLevel.IsRewardLevel)
                {
                    Environment_BG.transform.localPosition = new Vector3(0f, 5.6f, 34f);
                    Environment_Water.transform.localPosition = new Vector3(0f, 2.2f, 12f);

                    Environment_BG.SetActive(false);
                }
                break;

            case 1:
                RenderSettings.fog = true;
                Environment_BG.SetActive(true);
                Environment_Water.SetActive(false);

                Environment_Desert.SetActive(true);
                Environment_Forest.SetActive(false);
                Environment_Box.SetActive(false);
                Environment_City.SetActive(false);
                _RockMove.ShowOrHideRocks(false);

                if (RewardLevel._RewardLevel.IsRewardLevel)
                {
                    Environment_Desert.transform.localPosition = new Vector3(0f, -7.6f, 116f);

                    Environment_BG.SetActive(false);
                }
                break;

            case 2:
                RenderSettings.fog = true;
                Environment_BG.SetActive(true);
                Environment_Water.SetActive(false);

                Environment_Desert.SetActive(false);
                Environment_Forest.SetActive(true);
                Environment_Box.SetActive(false);
                Environment_City.SetActive(false);
                _RockMove.ShowOrHideRocks(false);

                if (RewardLevel._RewardLevel.IsRewardLevel)
                {
                    Environment_Forest.transform.localPosition = new Vector3(0f, -6f, 111f);

                    Environment_BG.SetActive(false);
                }
                break;

            case 3:
                RenderSettings.fog = false;
                Environment_BG.SetActive(false);
                Environment_Water.SetActive(false);

                Environment_Desert.SetActive(false);
                Environment_Forest.SetActive(false);
                Environment_Box.SetActive(true);
                Environment_City.SetActive(false);
                _RockMove.ShowOrHideRocks(false);

                Environment_Box.transform.localPosition = new Vector3(0f, -18f, 105f);
                break;

            case 4:
                RenderSettings.fog = false;
                Environment_BG.SetActive(false);
                Environment_Water.SetActive(false);

                Environment_Desert.SetActive(false);
                Environment_Forest.SetActive(false);
                Environment_Box.SetActive(false);
                Environment_City.SetActive(true);
                _RockMove.ShowOrHideRocks(false);

                if (RewardLevel._RewardLevel.IsRewardLevel)
                {
                    Environment_City.transform.localPosition = new Vector3(0f, -35f, 150f);
                }
                break;
        }
    }
    GameObject NewSkinTip;
}
