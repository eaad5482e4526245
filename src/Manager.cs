/*
 * Central game controller, reachable through the static _Manager set in Awake. Start finds the
 * map, ball, hole, score checker and UI panels by name and restores HP, diamonds and the vibration
 * setting from PlayerPrefs. StartButtonFunction begins a run. GameEnd then shows a win panel, or
 * after a mask fade and a 2 s delay a death panel with a 5 s countdown that reloads the scene. The
 * player can cut the countdown short by reviving with HP or a rewarded video, both of which end in
 * ReStart, or by tapping No Thanks. Winning and giving up feed GuangGaoManager's interstitial
 * counter.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using UnityEngine.UI;

//总管理
public class Manager : MonoBehaviour
{
    /// <summary>
    /// Overwritten by each Awake, so after a scene reload it points at the new instance.
    /// </summary>
    public static Manager _Manager;
    [HideInInspector]
    public bool IsStart;        //游戏开始
    [HideInInspector]
    public bool IsChinese;      //是否是中文
    [HideInInspector]
    public int Diamond;

    GuangGaoManager _GuangGaoManager;
    MapCtrl _MapCtrl;
    BallCtrl _BallCtrl;
    HoleCtrl _HoleCtrl;
    DownCheck _DownCheck;
    AppsFlyerManager _AppsFlyerManager;

    //开始界面相关
    GameObject StartPanel;                  //开始界面
    [HideInInspector]
    public bool IsTaptic = true;            //是否震动
    Text TapticButtonText;                  //震动按钮Text

    //游戏界面相关
    GameObject GamePanel;                   //游戏界面

    //胜利相关
    GameObject WinPanel;                    //胜利界面

    //失败相关
    GameObject DiePanel;                    //失败界面
    Image DieMask;                          //失败遮罩
    Text Level_Continue;                    //重新游戏Text
    Text TimeGoBackNumber;                  //回去时计时Text
    /// <summary>
    /// Seconds left on the death countdown; each tick queued by Die lowers it by one, and ReStart
    /// sets it back to 5.
    /// </summary>
    int GoBackTime = 5;                    //回去时计时
    Image TimeGoBackImage;                  //回去时计时滑动条
    /// <summary>
    /// Kept in memory here and mirrored to the "HP" key by CountHp.
    /// </summary>
    int HP;                                 //HP数量
    GameObject HpButton;
    GameObject BuyHpButton;
    GameObject NoThanksButton;              //不需要按钮
    
    //奖励相关
    GameObject RewardPanel;

    void Awake()
    {
        _Manager = this;    //赋值对象
        Application.targetFrameRate =  80;   //限制最大帧率
        // Done in Awake so IsChinese is set before LanguageCtrl.Start reads it.
        ChineseOrEnglish();   //判断语言环境
     
    }


    void Start()
    {
        //初始化
        YomobGame.Init();
        //统计开始游戏次数
        YomobGame.MarkPoint("start_game");
        //对象赋值
        _GuangGaoManager = GetComponent<GuangGaoManager>();
        _MapCtrl = GameObject.Find("Map").GetComponent<MapCtrl>();
        _BallCtrl = GameObject.Find("Ball").GetComponent<BallCtrl>();
        _HoleCtrl = GameObject.Find("Hole").GetComponent<HoleCtrl>();
        _DownCheck = GameObject.Find("DownCheck").GetComponent<DownCheck>();
        _AppsFlyerManager = GetComponent<AppsFlyerManager>();
        //控件对象命名
        StartPanel = transform.Find("StartPanel").gameObject;
        TapticButtonText = StartPanel.transform.Find("SetPanel/TapticButton/Text").GetComponent<Text>();
        GamePanel = transform.Find("GamePanel").gameObject;
        WinPanel = transform.Find("WinPanel").gameObject;
        DiePanel = transform.Find("DiePanel").gameObject;
        RewardPanel = transform.Find("RewardPanel").gameObject;
        DieMask = transform.Find("DieMask").GetComponent<Image>();
        Level_Continue = DiePanel.transform.Find("Level_Continue").GetComponent<Text>();
        TimeGoBackNumber = DiePanel.transform.Find("TimeGoBack/Number").GetComponent<Text>();
        TimeGoBackImage = DiePanel.transform.Find("TimeGoBack/FillBG/Fill").GetComponent<Image>();
        HpButton = DiePanel.transform.Find("RestartButtons/HPButton").gameObject;
        BuyHpButton = DiePanel.transform.Find("RestartButtons/BuyHPButton").gameObject;
        NoThanksButton = DiePanel.transform.Find("NoThanksButton").gameObject;

        //初始化
        if (!PlayerPrefs.HasKey("DieTime0"))    //读取该状态判定为首次进入该游戏
        {
            for (int i = 0; i < _MapCtrl.AllPartsPrefab.Length; i++)
            {
                PlayerPrefs.SetInt("EnterTime" + i, 0);
                PlayerPrefs.SetInt("DieTime" + i, 0);

            }
        }
        // HP starts at 0, so CountHp adds the stored value and refreshes the labels; this must
        // follow the panel lookups above. Example: with no key, 1 is stored and HP becomes 1.
        LoadHP();
        // Same pattern with a default of 0; CountDiamond needs the StartPanel, RewardPanel and
        // SkinPanel labels found above.
        LoadDiamond();

        LoadSet();

    }
    //判断语言环境
    void ChineseOrEnglish()
    {
        if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
        {
            IsChinese = true;
        }
        else
        {
            IsChinese = false;
        }
    }

    //开始界面按下开始按钮
    public void StartButtonFunction()
    {
        IsStart = true;
        StartPanel.SetActive(false);
        GamePanel.SetActive(true);
        if (!RewardLevel._RewardLevel.IsRewardLevel)     //非奖励关
        {
            _BallCtrl.AnimCtrl("Walk", true);      //播放Walk动画

            // Levels above 100 start a BallCtrl check every second after 3 s; levels up to 100
            // raise a per-level entry count instead. Example: the first entry to level 7 creates
            // "EnterLevelTime7" = 0 and then stores 1.
            if (PlayerPrefs.GetInt("LevelID") > 100)
            {
                _BallCtrl.InvokeRepeating("CheckEnterTime", 3, 1);
            }
            else
            {
                if (!PlayerPrefs.HasKey("EnterLevelTime" + PlayerPrefs.GetInt("LevelID")))            //判断是否已经读取该关的进入时间
                {
                    PlayerPrefs.SetInt("EnterLevelTime" + PlayerPrefs.GetInt("LevelID"), 0);
                }
                int NowEnterTime = PlayerPrefs.GetInt("EnterLevelTime" + PlayerPrefs.GetInt("LevelID")) + 1;
                PlayerPrefs.SetInt("EnterLevelTime" + PlayerPrefs.GetInt("LevelID"), NowEnterTime);
            }

            _AppsFlyerManager.AF_LogEvent_EnterPart();
            CheckForward._CheckForward.StartCheck();      //使用CheckForward脚本 开始监听地图
        }

    }

    public void ReStart()
    {
        //统计重新开始游戏次数
        YomobGame.MarkPoint("restart_game");
        // Ball, hole and score checker are reset before the UI; HoleCtrl.ReStart moves the hole
        // home and restores the saved meter.
        _BallCtrl.ReStart();
        _HoleCtrl.ReStart();
        _DownCheck.ReStart();
        // Cancels every pending countdown tick and the No Thanks button, otherwise a queued tick
        // could reload the scene after the revive.
        CancelInvoke("TimeGoBack_Text");
        CancelInvoke("ShowNoThanksButton");
        TimeGoBackImage.transform.DOKill();         //倒计时时间条动画清除
        GoBackTime = 5;
        DiePanel.SetActive(false);
        NoThanksButton.SetActive(false);
        // Ball ID 27 resumes after 1 s and any other after 3 s; StartButtonFunction sets IsStart
        // again.
        if (PlayerPrefs.GetInt("NowBallID") == 27)
        {
            Invoke("StartButtonFunction", 1.0f);

        }
        else
        {
            Invoke("StartButtonFunction", 3.0f);
        }
 
    }


    //游戏结束
    public void GameEnd(bool IsWin)
    {
        //统计完成游戏状况
        YomobGame.MarkPoint("quest&is_success|" + (IsWin ? "yes" : "no") + "&quest_type|" + PlayerPrefs.GetInt("LevelID") + "&score|" + _DownCheck.Score);
        // Cleared here, so HoleCtrl stops reading input from its next Update.
        IsStart = false;
        if(IsWin)
        {
            _MapCtrl.LevelComplete();   //地图胜利
            _DownCheck.SaveScore();     //保存分数
            Win();                      //胜利函数
        }
        else
        {
            // On a loss each component records its death state (HoleCtrl saves the meter), the
            // mask fades over 0.8 s, and the death panel follows 2 s later through Die.
            _BallCtrl.Die();
            _AppsFlyerManager.AF_LogEvent_DiePart();
            _DownCheck.Die();           //失败函数
            _HoleCtrl.Die();
            ShowDieMask();              //失败遮罩
            Invoke("Die", 2);          
        }
    }

    //胜利函数
    void Win()
    {
        print("胜利");
        if (IsChinese)
        {
            WinPanel.transform.Find("Tip/StageTip").GetComponent<Text>().text = "关卡 " + (PlayerPrefs.GetInt("LevelID")-1).ToString();
            WinPanel.transform.Find("Tip/BestTip").GetComponent<Text>().text = "最高分: " + PlayerPrefs.GetInt("BestScore").ToString();

        }
        else
        {
            WinPanel.transform.Find("Tip/StageTip").GetComponent<Text>().text = "STAGE " + (PlayerPrefs.GetInt("LevelID")-1).ToString();
            WinPanel.transform.Find("Tip/BestTip").GetComponent<Text>().text = "BEST: " + PlayerPrefs.GetInt("BestScore").ToString();

        }
        if (RewardPanel.activeSelf)
        {
            RewardPanel.SetActive(false);
        }
        WinPanel.transform.Find("Tip/ScoreTip").GetComponent<Text>().text = PlayerPrefs.GetInt("Score").ToString();
        WinPanel.SetActive(true);
    }

    //失败相关函数
    void Die()
    {
        if (IsChinese)
        {
            Level_Continue.text = "关卡 "+ PlayerPrefs.GetInt("LevelID")+"\n继续游戏？";
        }
        else
        {
            Level_Continue.text = "STAGE " + PlayerPrefs.GetInt("LevelID") + "\nCONTINUE?";
        }
        DiePanel.SetActive(true);
        // With HP above 0 the revive button spends HP; otherwise the buy button is shown in its
        // place.
        if(HP>0)
        {
            HpButton.SetActive(true);
            BuyHpButton.SetActive(false);
        }
        else
        {
            HpButton.SetActive(false);
            BuyHpButton.SetActive(true);
        }
        TimeGoBack_Image();
        // Five one-shot invokes at 1 to 5 s each lower GoBackTime; the fifth reaches 0 and
        // reloads. ReStart's CancelInvoke removes every pending one at once.
        for (int i = 1; i <= 5; i++)
        {
            Invoke("TimeGoBack_Text", i);
        }
        // Appears with 3 s of the countdown still left.
        Invoke("ShowNoThanksButton", 2);
    }

    //显示奖励关卡界面
    public void ShowRewardPanel()
    {
        RewardPanel.SetActive(true);
    }

    //显示结束按钮
    void ShowNoThanksButton()
    {
        NoThanksButton.SetActive(true);
    }

    //不需要点击事件
    public void NoThanksButtonFunction(bool IsWin)
    {
        // A loss drops the round's score and adds 1 to the interstitial count, a win adds 2, so
        // one win plus one loss reaches the threshold of 3.
        if (!IsWin)
        {
            YomobGame.MarkPoint("cancel_award&type|继续游戏");
            _DownCheck.DeleteScore();  //删除局部分数
            _GuangGaoManager.ChaPingAddUpCount(1);  //插屏广告计数
        }
        else
        {
            _GuangGaoManager.ChaPingAddUpCount(2);  //插屏广告计数
        }

        // Reloads by name, whereas the countdown reloads build index 0.
        SceneManager.LoadScene("SampleScene");
    }



    
  
    
    //结束界面倒计时Text
    void TimeGoBack_Text()
    {
        GoBackTime--;
        TimeGoBackNumber.text = GoBackTime.ToString();
        // Shows 4, 3, 2, 1, then 0 and loads scene 0. The counter call after LoadScene still runs,
        // because LoadScene takes effect on the next frame.
        if (GoBackTime == 0)
        {
         
            SceneManager.LoadScene(0);
            _GuangGaoManager.ChaPingAddUpCount(1);  //插屏广告计数
        }
    }
    
    //结束界面倒计时滑动条
    void TimeGoBack_Image()
    {
        TimeGoBackImage.transform.localScale = Vector2.one;
        // Scale reset first so a later death starts from a full bar; it shrinks linearly over 5 s
        // to match the five 1 s ticks, and ReStart kills the tween.
        TimeGoBackImage.transform.DOScaleX(0, 5.0f).SetEase(Ease.Linear);
    }
    
    //阴影消失
    void ShowDieMask()
    {
        // Starts as opaque white and fades out over 0.8 s, well before Die runs at 2 s.
        DieMask.color = new Color(1, 1, 1, 1);
        DieMask.DOFade(0, 0.8f);
    }

    
    //开始界面震动按钮
    public void TaptipButtonFunction()
    {
        // Saved as 1 for on and 2 for off under "Tiptic"; LoadSet reads back the same codes.
        IsTaptic = !IsTaptic;

        if (IsTaptic)
        {
            if (IsChinese)
            {
                TapticButtonText.text = "震动 : 开";
            }
            else
            {
                TapticButtonText.text = "VIBRATION : ON";
            }

            PlayerPrefs.SetInt("Tiptic", 1);
        }
        else
        {
            if (IsChinese)
            {
                TapticButtonText.text = "震动 : 关";
            }
            else
            {
                TapticButtonText.text = "VIBRATION : OFF";
            }
            PlayerPrefs.SetInt("Tiptic", 2);
        }
    }

    void LoadSet()
    {
        // Without the key, IsTaptic keeps its default true and the label keeps its scene text.
        if(PlayerPrefs.HasKey("Tiptic"))
        {
            if(PlayerPrefs.GetInt("Tiptic") == 1)
            {
                IsTaptic = true;
            }
            else if(PlayerPrefs.GetInt("Tiptic") == 2)
            {
                IsTaptic = false;
            }

            if (IsTaptic)
            {
                TapticButtonText.text = IsChinese ? "震动 : 开" : "VIBRATION : ON";
            }
            else 
            {
                TapticButtonText.text = IsChinese ? "震动 : 关" : "VIBRATION : OFF";
            }
        }
    }

    /// <summary>
    /// ChangedHP is a delta. Die shows HpButton only while HP is above 0, so the -1 from
    /// HpButtonFunction keeps HP at or above 0 on that path.
    /// </summary>
    public void CountHp(int ChangedHP)
    {
        HP += ChangedHP;
        StartPanel.transform.Find("HP/Text").GetComponent<Text>().text = HP.ToString();
        HpButton.transform.Find("HP/Text").GetComponent<Text>().text = HP.ToString();
        PlayerPrefs.SetInt("HP", HP);
    }
    void LoadHP()
    {
        if (!PlayerPrefs.HasKey("HP"))
        {
            PlayerPrefs.SetInt("HP", 1);
        }
        CountHp(PlayerPrefs.GetInt("HP"));
    }



    /// <summary>
    /// Delta as well; the three diamond labels and the saved total are refreshed on each call.
    /// </summary>
    public void CountDiamond(int ChangedDiamond)
    {
        Diamond += ChangedDiamond;
        StartPanel.transform.Find("Diamond/Text").GetComponent<Text>().text = Diamond.ToString();
        RewardPanel.transform.Find("Diamond/Text").GetComponent<Text>().text = Diamond.ToString();
        transform.Find("SkinPanel/Diamond/Text").GetComponent<Text>().text = Diamond.ToString();
        PlayerPrefs.SetInt("Diamond", Diamond);
    }
    void LoadDiamond()
    {
        if (!PlayerPrefs.HasKey("Diamond"))
        {
            PlayerPrefs.SetInt("Diamond", 0);
        }
        CountDiamond(PlayerPrefs.GetInt("Diamond"));
    }
    

    public void HpButtonFunction()
    {
        // Spends one HP, then revives through the same path as the rewarded video.
        CountHp(-1);
        ReStart();
    }

}
