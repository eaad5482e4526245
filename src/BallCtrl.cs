/*
 * Drives the player ball. It fills the distance bar toward the finish line and counts deaths in
 * PlayerPrefs when it hits a roadblock, then ends the game. It also fires obstacle triggers and
 * wins on leaving the finish line, after which it keeps moving forward. Part-based counters use
 * GetPartID, which picks the nearest entry in MapCtrl.AllBornedPart and sets NowPartID.
 * ReadyCheckEnterTime must run before CheckEnterTime because it allocates the arrays indexed by
 * NowPartID. AnimCtrl either sets animator states or, for certain ball IDs, swaps models or frees
 * the nine mesh pieces.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class BallCtrl : MonoBehaviour {
    /// <summary>
    /// Assigned by other code; CountDistence compares its z with the ball's and measures the
    /// distance to it.
    /// </summary>
    [HideInInspector]
    public Transform FinishLine;
    /// <summary>
    /// Total track length used as the divisor for the distance bar fill.
    /// </summary>
    [HideInInspector]
    public float AllDistence;
    /// <summary>
    /// When null, AnimCtrl skips animator states and uses the piece-breaking branch instead.
    /// </summary>
    [HideInInspector]
    public Animator _Animator;
    [HideInInspector]
    public Transform PlayerModel;

    private MapCtrl _MapCtrl;   //地图脚本
    private float DistenceFillAmount;       //距离图填充值
    private Image DistenceTipFill;  //距离图片

    private bool IsWin;     //是否已经赢了
    private Transform MyTransform;      //自身物体

    /// <summary>
    /// Fixed at nine; Start fills it from children Pieces/Piece0 to Piece8, so the ball must have
    /// all of those children.
    /// </summary>
    private GameObject[] AllBallPiece = new GameObject[9];  //所有碎片物体
    /// <summary>
    /// Indexed like MapCtrl.AllBornedPart and allocated in ReadyCheckEnterTime.
    /// </summary>
    private int[] EnterTime;    //进入次数记录
    private bool[] CanCheckEnterTime;   //是否能检测进入次数
    /// <summary>
    /// Set by GetPartID to the index of the nearest spawned part.
    /// </summary>
    private int NowPartID;      //当前路面Part的ID
    private bool IsNoEnemy;      //是否无敌
    private GameObject NoEnemyEffect;   //无敌特效

    /// <summary>
    /// Resting local pose of each piece, captured in Start so AnimCtrl's Stand branch can tween the
    /// pieces back.
    /// </summary>
    private Vector3[] AllBallPiecePos;  //所有碎片位置
    private Vector3[] AllBallPieceRote; //所有碎片旋转

    void Start () {
        //初始化
        _MapCtrl = GameObject.Find("Map").GetComponent<MapCtrl>();

        // LevelID mod 3 picks the bar: 0 hides it, 1 fills Fill_A, and 2 fills Fill_B. For
        // example, LevelID 5 gives 2, so Fill_B.
        if (PlayerPrefs.GetInt("LevelID") % 3 == 0)
        {
            //无尽模式不需要距离条
            Manager._Manager.transform.Find("GamePanel/DistenceTip").gameObject.SetActive(false);
        }
        if (PlayerPrefs.GetInt("LevelID") % 3 == 1)
        {
            DistenceTipFill = Manager._Manager.transform.Find("GamePanel/DistenceTip/Fill_A").GetComponent<Image>();
        }
        else if (PlayerPrefs.GetInt("LevelID") % 3 == 2)
        {
            DistenceTipFill = Manager._Manager.transform.Find("GamePanel/DistenceTip/Fill_B").GetComponent<Image>();
            // Fill_A is shown full, so only Fill_B advances on these levels.
            Manager._Manager.transform.Find("GamePanel/DistenceTip/Fill_A").GetComponent<Image>().fillAmount = 1;
        }

        // Cached transform, read by GetPartID and moved by Move.
        MyTransform = transform;
        NoEnemyEffect = transform.Find("NoEnemyEffect").gameObject;

        AllBallPiecePos = new Vector3[AllBallPiece.Length];
        AllBallPieceRote = new Vector3[AllBallPiece.Length];
        for (int i = 0; i < AllBallPiece.Length; i++)
        {
            AllBallPiece[i] = transform.Find("Pieces/Piece" + i).gameObject;
            AllBallPiecePos[i] = AllBallPiece[i].transform.localPosition;
            AllBallPieceRote[i] = AllBallPiece[i].transform.localEulerAngles;
        }
    }

    void Update () {
        // The distance bar updates only while a normal, non-reward level is running.
        if (Manager._Manager.IsStart && !RewardLevel._RewardLevel.IsRewardLevel)
        {
            CountDistence();
        }
        // Once IsWin is set, the ball keeps translating forward every frame whatever IsStart is.
        if (IsWin)
        {
            Move();
        }
    }

    //计算距离
    private void CountDistence()
    {
        //大于终点说明已经穿过终点了
        if (FinishLine.position.z > transform.position.z)
        {
            //距离图填充值（1 - 现在所在点和终点的距离  /  场景所有距离）
            DistenceFillAmount = 1 - (Vector3.Distance(transform.position, FinishLine.position) / AllDistence);
            // Updated only while the finish line is still ahead in z. For example, AllDistence 100
            // with 25 units left gives 1 - 0.25 = 0.75.
            DistenceTipFill.fillAmount = DistenceFillAmount;
        }
    }

    //碰撞
    private void OnCollisionEnter(Collision other)
    {
        // A hit counts only while the game runs, the ball is not invincible and the level is not a
        // reward level.
        if (Manager._Manager.IsStart && !IsNoEnemy && !RewardLevel._RewardLevel.IsRewardLevel)
        {     
            if (other.gameObject.CompareTag("Roadblock") || other.gameObject.CompareTag("Roadblock_Color"))//碰到了黑色或者有色的颜色块
            {
                //无尽模式不是从0开始计数的
                if (PlayerPrefs.GetInt("LevelID") > 100)
                {
                    // Endless levels count deaths per part, keyed by the nearest part's trimmed
                    // name; the call also updates NowPartID.
                    string PartID = GetPartID();
                    int DieTime = PlayerPrefs.GetInt("DieTime" + PartID);
                    DieTime++;
                    PlayerPrefs.SetInt("DieTime" + PartID, DieTime);
                }
                else
                {
                    if (!PlayerPrefs.HasKey("DieLevelTime" + PlayerPrefs.GetInt("LevelID")))
                    {
                        PlayerPrefs.SetInt("DieLevelTime" + PlayerPrefs.GetInt("LevelID"), 0);
                    }
                    // For example, the first death on level 4 stores DieLevelTime4 = 1, and the
                    // next stores 2.
                    int DieLevelTime = PlayerPrefs.GetInt("DieLevelTime" + PlayerPrefs.GetInt("LevelID"));
                    DieLevelTime++;
                    PlayerPrefs.SetInt("DieLevelTime" + PlayerPrefs.GetInt("LevelID"), DieLevelTime);
                }
                // The count is saved before GameEnd(false) is called.
                Manager._Manager.GameEnd(false);
            }
        }
    }

    //准备检测移动次数
    public void ReadyCheckEnterTime()
    {
        // Sizes both arrays to the current spawned list and loads stored counts, so it must be
        // called again whenever AllBornedPart changes length.
        EnterTime = new int[_MapCtrl.AllBornedPart.Count];
        CanCheckEnterTime = new bool[_MapCtrl.AllBornedPart.Count];
        for(int i=0;i< _MapCtrl.AllBornedPart.Count; i++)
        {
            string PartName = _MapCtrl.AllBornedPart[i].name;
            // Removes the first 5 and last 7 characters to get the key suffix. For example, a
            // 15-character name keeps 3 characters, and names shorter than 12 make Remove throw.
            PartName = PartName.Remove(0, 5);
            PartName = PartName.Remove(PartName.Length-7, 7);
            EnterTime[i] = PlayerPrefs.GetInt("EnterTime" + PartName);
            // Re-arms every part so each can count one entry until the next call.
            CanCheckEnterTime[i] = true;
        }
    }

    //检测移动次数
    private void CheckEnterTime()
    {
        // Sets NowPartID to the nearest part as a side effect, so the index below refers to that
        // part.
        string PartID = GetPartID();       
        // Each spawned part counts at most one entry per ReadyCheckEnterTime call, however often
        // it is checked.
        if (CanCheckEnterTime[NowPartID])
        {
            CanCheckEnterTime[NowPartID] = false;
            EnterTime[NowPartID]++;
            PlayerPrefs.SetInt("EnterTime" + PartID, EnterTime[NowPartID]);
        }
    }

    //获取路径ID
    private string GetPartID()
    {
        float[] AllPartDistence = new float[_MapCtrl.AllBornedPart.Count];
        for (int i = 0; i < _MapCtrl.AllBornedPart.Count; i++)
        {
            // Distance from each spawned part's pivot to the ball.
            AllPartDistence[i] = Vector3.Distance(_MapCtrl.AllBornedPart[i].transform.position, MyTransform.position);
        }
        // On an empty list Mathf.Min returns 0, no index matches, PartName stays empty and Remove
        // below throws.
        float FinalDistence = Mathf.Min(AllPartDistence);

        string PartName = string.Empty;
        for (int i = 0; i < _MapCtrl.AllBornedPart.Count; i++)
        {
            // Matches against the minimum itself, so on equal distances the earliest part in the
            // list wins.
            if (Mathf.Approximately(AllPartDistence[i], FinalDistence))
            {
                PartName = _MapCtrl.AllBornedPart[i].name;
                NowPartID = i;
                break;
            }
        }
        // Same trimming as ReadyCheckEnterTime, so both produce the same key suffix.
        PartName = PartName.Remove(0, 5);
        PartName = PartName.Remove(PartName.Length - 7, 7);

        return PartName;
    }
    private void OnTriggerEnter(Collider other)
    {
        // Obstacle triggers fire only while the game is running.
        if (Manager._Manager.IsStart)
        {
            if (other.CompareTag("TriggerAnim"))
            {
                // Plays the DOTween animation set up on the entered trigger object.
                other.GetComponent<DOTweenAnimation>().DOPlay();
            }
            if (other.CompareTag("TriggerRigidbody"))
            {
                other.GetComponent<TriggerRigidbody>().StartMove();
            }
        }
    }

    //高速跑动
    public void HighSpeed()
    {
        // Overwrites MapCtrl.Speed with 8 and switches to the run state; CheckForward calls this
        // once nothing is left ahead.
        _MapCtrl.Speed = 8;
        AnimCtrl("Run");
    }

    //触发离开
    private void OnTriggerExit(Collider other)
    {
        //如果物体在离开Ground终点板的时候，赢了
        if (Manager._Manager.IsStart && other.gameObject.CompareTag("FinishLine"))
        {
            // From here Update calls Move every frame.
            IsWin = true;
            Manager._Manager.GameEnd(true);
        }
    }

    //旋转
    public void Rote()
    {
        // Incremental loops add another (45, 0, 90) every 0.1 s with linear ease, so the pieces
        // spin without end.
        transform.Find("Pieces").DOLocalRotate(new Vector3(45, 0, 90), 0.1f).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
    }

    //移动
    private void Move()
    {
        // Moves forward in local space at 8 units per second, scaled by frame time.
        MyTransform.Translate(Vector3.forward * 8 * Time.deltaTime);
    }

    //死亡
    public void Die()
    {
        // Haptics play only when the game's IsTaptic flag is on.
        if (Manager._Manager.IsTaptic)
        {
            MultiHaptic.HapticHeavy();
        }
        // Collider off while dying; ReStart turns it back on after a delay.
        GetComponent<SphereCollider>().enabled = false;
        AnimCtrl("Die");
    }

    //重新开始
    public void ReStart()
    {
        //检测附近物体
        Collider[] Cols = Physics.OverlapSphere(transform.position, 3);
        // Within radius 3, every collider not tagged BallPiece, Player, Ground, DownCheck or Ball
        // is destroyed, clearing the spot around the ball.
        for (int i = 0; i < Cols.Length; i++)
        {
            if (!Cols[i].transform.CompareTag("BallPiece")
                && !Cols[i].transform.CompareTag("Player")
                && !Cols[i].transform.CompareTag("Ground")
                && !Cols[i].transform.CompareTag("DownCheck")
                && !Cols[i].transform.CompareTag("Ball"))
            {
                Destroy(Cols[i].gameObject);
            }
        }
        AnimCtrl("Stand");
        // The collider comes back 0.2 s after the clear rather than at once.
        Invoke("ShowCollider", 0.2f);
    }

    private void ShowCollider()
    {
        GetComponent<SphereCollider>().enabled = true;
    }

    //动画控制
    public void AnimCtrl(string AnimName, bool TurnAround = false)
    {
        //玩家前面的模型只需要动画
        if (_Animator != null)
        {
            //转过头
            if (TurnAround)
            {
                PlayerModel.DOLocalRotate(Vector3.zero, 1);
            }
            //刷新动画组件
            _Animator.SetBool("Walk", false);
            _Animator.SetBool("Run", false);
            _Animator.SetBool("Stand", false);
            _Animator.SetBool("Die", false);
            //输入相应参数，并播放
            _Animator.SetBool(AnimName, true);
            // Ball ID 27 swaps HorseModel for DieModel on Die and back on Stand. In both cases the
            // capsule effect rises for 1 s, then HideHorseModel hides it.
            if (PlayerPrefs.HasKey("NowBallID"))
            {
                //关于马的动作的设置
                if (PlayerPrefs.GetInt("NowBallID") == 27 && AnimName == "Die")
                {
                    PlayerModel.Find("HorseModel").gameObject.SetActive(false);
                    PlayerModel.Find("DieModel").gameObject.SetActive(true);
                    PlayerModel.Find("DieModel").DOLocalMoveY(-0.004f, 1);
                    PlayerModel.Find("DieModel").DOScale(new Vector3(0.03f, 0.03f, 0.03f), 1).SetEase(Ease.InOutBack);
                    transform.Find("HorseDieEffect/Capsule").gameObject.SetActive(true);
                    transform.Find("HorseDieEffect/Capsule").localPosition = new Vector3(0, -0.158f, 0);
                    transform.Find("HorseDieEffect/Capsule").DOLocalMoveY(0.11f, 1);
                    Invoke("HideHorseModel", 1);
                }
                else if (PlayerPrefs.GetInt("NowBallID") == 27 && AnimName == "Stand")
                {
                    PlayerModel.Find("HorseModel").gameObject.SetActive(true);
                    PlayerModel.Find("DieModel").gameObject.SetActive(false);
                    // Resets DieModel to scale zero at y -0.07 so the next Die tween grows it from
                    // nothing.
                    PlayerModel.Find("DieModel").localPosition = new Vector3(0, -0.07f, 0);
                    PlayerModel.Find("DieModel").localScale = Vector3.zero;
                    transform.Find("HorseDieEffect/Capsule").gameObject.SetActive(true);
                    transform.Find("HorseDieEffect/Capsule").localPosition = new Vector3(0, -0.158f, 0);
                    transform.Find("HorseDieEffect/Capsule").DOLocalMoveY(0.11f, 1);
                    Invoke("HideHorseModel", 1);
                }
            }
        }
        else if (PlayerPrefs.HasKey("NowBallID"))
        {
            // Without an animator, ball ID 28 breaks apart. Die hands the pieces to physics, and
            // Stand makes them kinematic again and tweens them over 2 s to the pose saved in
            // Start.
            if (PlayerPrefs.GetInt("NowBallID") == 28 && AnimName == "Die")
            {
                //门球碎片
                for (int i = 0; i < AllBallPiece.Length; i++)
                {
                    AllBallPiece[i].GetComponent<MeshCollider>().enabled = true;
                    // Non-kinematic bodies with colliders let gravity and collisions scatter the
                    // pieces.
                    AllBallPiece[i].GetComponent<Rigidbody>().isKinematic = false;
                }
            }
            else if (PlayerPrefs.GetInt("NowBallID") == 28 && AnimName == "Stand")
            {
                //门球碎片
                for (int i = 0; i < AllBallPiece.Length; i++)
                {
                    AllBallPiece[i].GetComponent<MeshCollider>().enabled = false;
                    AllBallPiece[i].GetComponent<Rigidbody>().isKinematic = true;
                    AllBallPiece[i].transform.DOLocalMove(AllBallPiecePos[i], 2);
                    AllBallPiece[i].transform.DOLocalRotate(AllBallPieceRote[i], 2);
                }
            }
        }
    }

    private void HideHorseModel()
    {
        transform.Find("HorseDieEffect/Capsule").gameObject.SetActive(false);
    }

    //无敌模式切换
    public void NoEnemy(bool Value)
    {
        // OnCollisionEnter reads this flag; the effect object's visibility mirrors it.
        IsNoEnemy = Value;
        if (IsNoEnemy)
        {
            NoEnemyEffect.SetActive(true);
        }
        else
        {
            NoEnemyEffect.SetActive(false);
        }
    }
}
