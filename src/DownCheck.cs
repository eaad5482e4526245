/*
 * Scores blocks that fall into the hole. The trigger adds 1 for Roadblock and 2 for
 * Roadblock_Color, grows the hole through HoleCtrl.CountBigFill, and destroys the block 1 to 3 s
 * later. The total starts from the Score stored in PlayerPrefs and shows in the game panel text
 * with a short pulse. SaveScore also updates BestScore. A pool of 30 TextMesh tips, created in
 * Start, shows "+n" popups that hide after a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DownCheck : MonoBehaviour
{
    public GameObject AddScoreTipPrefab;

    private HoleCtrl _HoleCtrl;
    /// <summary>
    /// Public, so any value set on the component is added on top of the stored score in Start.
    /// </summary>
    public int Score;
    private Text ScoreText;     //分数显示TEXT组件
    /// <summary>
    /// With all 30 tips active, a new popup is simply skipped.
    /// </summary>
    private TextMesh[] AllAddScoreTip = new TextMesh[30];  //分数飘动文字

    private Vector2 ScoreTextScale = new Vector2(1.3f, 1.3f);     //分数文字的Scale
    private Transform AddScoreTipPos;   //分数飘动文字的出生地
    private Transform AllAddScoreTipParent; //父级
    /// <summary>
    /// One cached WaitForSeconds is shared by every hide coroutine.
    /// </summary>
    private WaitForSeconds DelayTime = new WaitForSeconds(1f);  //分数播放时间
    /// <summary>
    /// Blocks a new pulse until the current 0.2 s yoyo has ended.
    /// </summary>
    private bool IsAnim;    //分数文字是否可以播放动画

    void Start()
    {
        _HoleCtrl = GameObject.Find("Hole").GetComponent<HoleCtrl>();
        ScoreText = Manager._Manager.transform.Find("GamePanel/Score").GetComponent<Text>();
        AllAddScoreTipParent = GameObject.Find("AddScoreTipList").transform;
        AddScoreTipPos = GameObject.Find("Hole/AddScoreTipPos").transform;

        if (PlayerPrefs.HasKey("Score"))
        {
            // Carries over the score saved by SaveScore, unless DeleteScore has removed it.
            Score += PlayerPrefs.GetInt("Score");
            ScoreText.text = Score.ToString();
        }
        BornAddScoreTip();

    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Roadblock"))//碰到了黑色方块，掉落进洞里面
        {
            CountScore(1);
            _HoleCtrl.CountBigFill(0.005f);
            // The block is removed after a random 1 to 3 s delay rather than at once.
            Destroy(other.gameObject, Random.Range(1f, 3f));
        }
        else if (other.CompareTag("Roadblock_Color"))//碰到了有色的方块，掉落进洞里面
        {
            CountScore(2);
            // Colored blocks grow the hole twice as much as black ones.
            _HoleCtrl.CountBigFill(0.01f);
            Destroy(other.gameObject, Random.Range(1f, 3f));
        }
    }

    //计算分数
    private void CountScore(int Score)
    {
        //加分
        this.Score += Score;
        ScoreText.text = this.Score.ToString();
        //每隔3帧显示一次加分飘动文字
        if (Time.frameCount % 3 == 0)
        {
            ShowAddScoreTip(Score);
        }
        if (Manager._Manager.IsTaptic)
        {
            MultiHaptic.HapticLight();
        }
        if (!IsAnim)
        {
            IsAnim = true;
            //实行动作
            ScoreText.transform.DOScale(ScoreTextScale, 0.1f).SetLoops(2, LoopType.Yoyo);
            Invoke("CanPlayAnim", 0.21f);
        }
    }
    //重置分数动画
    private void CanPlayAnim()
    {
        IsAnim = false;
    }


    //保存分数
    public void SaveScore()
    {
        PlayerPrefs.SetInt("Score", Score);
        //当本地存储不存在时，那么很明显，这局分数就是最好的
        if (!PlayerPrefs.HasKey("BestScore"))
        {
            PlayerPrefs.SetInt("BestScore", Score);
        }
        else//当本地存储存在，那么判断是否此局分数已经大于历史最好得分，如果大于，保存起来，如果小于，放弃
        {
            // A tie keeps the stored best unchanged.
            if (Score > PlayerPrefs.GetInt("BestScore"))
            {
                PlayerPrefs.SetInt("BestScore", Score);
            }
        }
    }

    //删除分数存储字段
    public void DeleteScore()
    {
        print("删除分数记录");
        PlayerPrefs.DeleteKey("Score");
    }

    //生成分数飘动文字
    private void BornAddScoreTip()
    {
        for (int i = 0; i < AllAddScoreTip.Length; i++)
        {
            //生成飘动文字的物体
            GameObject AddScoreTip = Instantiate(AddScoreTipPrefab);
            AddScoreTip.transform.SetParent(AllAddScoreTipParent);
            // Placed at the origin here; ShowAddScoreTip moves each tip to the spawn point before
            // showing it.
            AddScoreTip.transform.position = Vector3.zero;
            AddScoreTip.transform.localScale = new Vector3(0.13f, 0.09f, 0.1f);
            AddScoreTip.transform.eulerAngles = new Vector3(30, 0, 0);
            //获得脚本
            AllAddScoreTip[i] = AddScoreTip.GetComponent<TextMesh>();
        }
    }
    //显示飘动文字
    private void ShowAddScoreTip(int Score)
    {
        for (int i = 0; i < AllAddScoreTip.Length; i++)
        {
            //找出没有显示的那个加分飘动文字
            if (!AllAddScoreTip[i].gameObject.activeSelf)
            {
                //设置好初始位置
                AllAddScoreTip[i].transform.position = AddScoreTipPos.position;
                AllAddScoreTip[i].gameObject.SetActive(true);
                //开启协程
                StartCoroutine(HideAddScoreTip(AllAddScoreTip[i].gameObject));
                //实现动作
                AllAddScoreTip[i].transform.DOMoveY(2.5f, 1);
                //改数值
                AllAddScoreTip[i].text = "+" + Score;
                //退出循环
                break;
            }
        }
    }
    //隐藏飘动文字
    IEnumerator HideAddScoreTip(GameObject AddScoreTip)
    {
        yield return DelayTime;
        AddScoreTip.SetActive(false);
    }

    //死亡
    public void Die()
    {
        ScoreText.gameObject.SetActive(false);
    }

    //重新开始
    public void ReStart()
    {
        ScoreText.gameObject.SetActive(true);
    }
}
