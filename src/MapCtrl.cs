/*
 * Builds a level's track from prefab segments laid end to end along Z, adds a finish line and
 * progress markers, scrolls the whole map backward while play runs, and tints ground, road blocks,
 * water, fog and background from a saved colour scheme. Start creates LevelID if needed and finds
 * the scene objects, then calls BornMap, BornDistenceTip and ChangeColor in that order. The order
 * matters: BornMap sets AllDistence for the markers and creates the Roadblock objects that
 * ChangeColor recolours. Every third level is handed to RewardLevel instead. LevelComplete moves
 * the saved segment order into OldPart keys so the next random map leaves those ids out.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MapCtrl : MonoBehaviour
{
    public float Speed;
    public int PartNumber;
    public GameObject[] AllPartsPrefab;
    public GameObject FinishLinePrefab;
    public GameObject DistenceTipPrefab;

    private List<int> PartIDs = new List<int>();
    [HideInInspector]
    public List<GameObject> AllBornedPart = new List<GameObject>();
    [HideInInspector]
    public List<Material> NoMoveRoadBlockMat = new List<Material>();
    [HideInInspector]
    public List<Material> ColorRoadBlockMat = new List<Material>();

    private RewardLevel _RewardLevel;
    private BallCtrl _BallCtrl;
    private SkinManager _SkinManager;
    private TextMesh LevelTip;
    private Text NowLevel, NextLevel;
    public Material ChangeMat_CanEat, ChangeMat_NoEat, ChangeMat_White;
    private GameObject NewPart, NewFinishLine, NewTip;
    private float AllDistence;
    private float BeforePartLength;
    /// <summary>
    /// Z from which the first segment is chained. BeforePartLength starts at 0, so the first
    /// segment's centre is 20 plus half its own length.
    /// </summary>
    private float BeforePartPosZ = 20;
    private Vector3 NewPartRote = new Vector3(0, 180, 0);
    private Vector3 NewPartScale = new Vector3(1.4f, 1.4f, 1.4f);
    private Vector3 NewPartPos;
    private Material[] GroundMat = new Material[3];
    private Material UnderWaterMat, BGMat;
    [System.Serializable]
    public struct ColorInfo
    {
        public Color GroundColor, NoMoveRoadBlockColor, RoadBlockColor, UnderWaterColor, FogColor;
        public Texture BGTexture;
    }
    public ColorInfo[] AllColorInfo;
    [System.Serializable]
    public struct AllLevelOrder
    {
        public int[] LevelOrder;
    }
    public AllLevelOrder[] _LevelOrder;
    private Transform MyTransform;

    private void Start()
    {
        MyTransform = transform;
        _RewardLevel = GetComponent<RewardLevel>();
        _BallCtrl = GameObject.Find("Ball").GetComponent<BallCtrl>();
        _SkinManager = Manager._Manager.GetComponent<SkinManager>();
        if (!PlayerPrefs.HasKey("LevelID"))
        {
            PlayerPrefs.SetInt("LevelID", 1);
        }

        // Two extra segments past level 40. For levels below 100 BornMap replaces PartNumber with
        // the table length, so this only holds for the random and reward branches.
        if (PlayerPrefs.GetInt("LevelID") > 40)
        {
            PartNumber += 2;
        }
        LevelTip = transform.Find("LevelTip").GetComponent<TextMesh>();
        NowLevel = Manager._Manager.transform.Find("GamePanel/DistenceTip/NowLevel").GetComponent<Text>();
        NextLevel = Manager._Manager.transform.Find("GamePanel/DistenceTip/NextLevel").GetComponent<Text>();
        ChangeLevelIDTip();

        for (int i = 0; i < GroundMat.Length; i++)
        {
            GroundMat[i] = transform.Find("Ground" + i.ToString()).GetComponent<MeshRenderer>().material;
        }
        UnderWaterMat = GameObject.Find("Environment/UnderWater").GetComponent<MeshRenderer>().material;
        BGMat = GameObject.Find("BG").GetComponent<MeshRenderer>().material;

        BornMap();
        // Checked after BornMap because BornRewardMap is what sets IsRewardLevel.
        if (!RewardLevel._RewardLevel.IsRewardLevel)
        {
            BornDistenceTip();
        }
        ChangeColor();
        _BallCtrl.Invoke("ReadyCheckEnterTime", 0.1f);
    }

    void Update()
    {
        // The reward level is a fixed scene, so it never scrolls.
        if (Manager._Manager.IsStart && !RewardLevel._RewardLevel.IsRewardLevel)
        {
            Move();
        }
    }

    private void Move()
    {
        MyTransform.Translate(Vector3.back * Speed * Time.deltaTime);
    }

    private void BornMap()
    {
        // The pool holds every prefab index except those recorded as used by the previous level.
        // An id is not removed once picked, so it can appear more than once in one map.
        PartIDs.Clear();
        for (int i = 0; i < AllPartsPrefab.Length; i++)
        {
            PartIDs.Add(i);
        }
        for (int i = 0; i < PartNumber; i++)
        {
            PartIDs.Remove(PlayerPrefs.GetInt("OldPart" + i.ToString()));
        }
        AllBornedPart.Clear();
        // Levels 3, 6, 9 and so on are reward levels and skip the regular track entirely.
        if (PlayerPrefs.GetInt("LevelID") % 3 == 0)
        {
            _RewardLevel.BornRewardMap();
        }
        else
        {
            if (PlayerPrefs.GetInt("LevelID") >= 100)
            {
                // No PartOrder0 means no map has been saved for this level yet. The picks are
                // stored so a retry rebuilds the same map until LevelComplete deletes them.
                if (!PlayerPrefs.HasKey("PartOrder0"))
                {
                    for (int i = 0; i < PartNumber; i++)
                    {
                        int RandomPartID = PartIDs[Random.Range(0, PartIDs.Count)];
                        PlayerPrefs.SetInt("PartOrder" + i.ToString(), RandomPartID);
                        BornMap(AllPartsPrefab[RandomPartID], i);
                    }
                }
                else
                {
                    //生成一个存档的地图
                    for (int i = 0; i < PartNumber; i++)
                    {
                        BornMap(AllPartsPrefab[PlayerPrefs.GetInt("PartOrder" + i.ToString())], i);
                    }
                }
            }
            else
            {
                // Levels 1 to 99 come from a hand-made table indexed by LevelID - 1, so each such
                // level needs an entry.
                PartNumber = _LevelOrder[PlayerPrefs.GetInt("LevelID") - 1].LevelOrder.Length;
                for (int i = 0; i < _LevelOrder[PlayerPrefs.GetInt("LevelID") - 1].LevelOrder.Length; i++)
                {
                    BornMap(AllPartsPrefab[_LevelOrder[PlayerPrefs.GetInt("LevelID") - 1].LevelOrder[i]], i);
                }
            }
        }



    }

    /// <summary>
    /// Parents the instance to the map and places its centre half its own length beyond the
    /// previous segment's far end. The segment's length is read from the Z scale of its "Length"
    /// child.
    /// </summary>
    private void BornMap(GameObject MapPart, int Order)
    {
        NewPart = Instantiate(MapPart);
        AllBornedPart.Add(NewPart);
        NewPart.transform.SetParent(transform);
        NewPart.transform.localEulerAngles = NewPartRote;
        NewPart.transform.localScale = NewPartScale;
        // Example: lengths 10 then 6 give a first centre of 20+5+0=25 and BeforePartLength=5. The
        // second centre is then 25+3+5=33.
        NewPartPos = new Vector3(0, 0, BeforePartPosZ + NewPart.transform.Find("Length").localScale.z / 2 + BeforePartLength);
        NewPart.transform.position = NewPartPos;
        BeforePartPosZ = NewPart.transform.position.z;
        BeforePartLength = NewPart.transform.Find("Length").localScale.z / 2;

        // Only after the last segment is the finish line chained on. The straight distance from
        // the level tip to the finish line is then passed to the ball.
        if (Order == PartNumber - 1)
        {
            NewFinishLine = Instantiate(FinishLinePrefab);
            AllBornedPart.Add(NewFinishLine);
            NewFinishLine.transform.SetParent(transform);
            NewPartPos = new Vector3(0, 1.1f, BeforePartPosZ + NewFinishLine.transform.Find("Length").localScale.z / 2 + BeforePartLength);
            NewFinishLine.transform.position = NewPartPos;

            AllDistence = Mathf.Abs(Vector3.Distance(NewFinishLine.transform.position, LevelTip.transform.position));
            _BallCtrl.FinishLine = NewFinishLine.transform;
            _BallCtrl.AllDistence = AllDistence;
        }
    }

    private void BornDistenceTip()
    {
        // Three markers at 25, 50 and 75 percent. With AllDistence 200 they sit 50, 100 and 150
        // units past the level tip.
        for (int i = 1; i < 4; i++)
        {
            NewTip = Instantiate(DistenceTipPrefab);
            NewTip.transform.SetParent(transform);
            NewTip.transform.localScale = new Vector3(0.1f, 0.15f, 0.01f);
            NewTip.transform.position = new Vector3(0, 0.51f, LevelTip.transform.position.z + AllDistence / 4 * i);
            NewTip.GetComponent<TextMesh>().text = "- - - - - - - - - - - - - - " + (i * 25).ToString() + "%";
        }
    }

    public void LevelComplete()
    {
        // Moves this level's order into OldPart keys and deletes the PartOrder keys, so the next
        // BornMap generates a new map avoiding these ids.
        for (int i = 0; i < PartNumber; i++)
        {
            PlayerPrefs.SetInt("OldPart" + i.ToString(), PlayerPrefs.GetInt("PartOrder" + i.ToString()));
            PlayerPrefs.DeleteKey("PartOrder" + i.ToString());
        }
        PlayerPrefs.SetInt("LevelID", PlayerPrefs.GetInt("LevelID") + 1);
        // Clearing ColorID makes ChangeColor pick a new scheme for the next level.
        PlayerPrefs.DeleteKey("ColorID");
        // Called after the increment, so it receives the new level number.
        _SkinManager.UnlockSkin_Level(PlayerPrefs.GetInt("LevelID"));
    }

    private void ChangeLevelIDTip()
    {
        // Example: LevelID 7 gives group 2 and remainder 1, so the labels read 7 and 8. LevelID 8
        // shows the same pair. A multiple of 3 leaves the labels unchanged.
        int LevelGroup = PlayerPrefs.GetInt("LevelID") / 3;
        int Remainder = PlayerPrefs.GetInt("LevelID") % 3;
        if (Remainder != 0)
        {
            NowLevel.text = (LevelGroup * 3 + 1).ToString();
            NextLevel.text = (LevelGroup * 3 + 2).ToString();
        }

        if (Manager._Manager.IsChinese)
        {
            LevelTip.text = "- - - - - - 关卡 " + PlayerPrefs.GetInt("LevelID").ToString() + "- - - - - -";
        }
        else
        {
            LevelTip.text = "- - - - - - Stage " + PlayerPrefs.GetInt("LevelID").ToString() + "- - - - - -";
        }
    }

    private void ChangeColor()
    {
        int ColorID = 0;
        // The colour scheme is kept across retries of the same level and is only re-rolled after
        // LevelComplete deletes the key.
        if (PlayerPrefs.HasKey("ColorID"))
        {
            ColorID = PlayerPrefs.GetInt("ColorID");
        }
        else
        {
            ColorID = Random.Range(0, AllColorInfo.Length);
            PlayerPrefs.SetInt("ColorID", ColorID);
        }
        for (int i = 0; i < GroundMat.Length; i++)
        {
            GroundMat[i].color = AllColorInfo[ColorID].GroundColor;
        }
        // Road block materials are only retinted and reassigned on regular levels.
        if (!RewardLevel._RewardLevel.IsRewardLevel)
        {
            ChangeMat_NoEat.color = AllColorInfo[ColorID].NoMoveRoadBlockColor;
            ChangeMat_CanEat.color = new Color32(164, 164, 164, 255);
            ChangeMat_White.color = AllColorInfo[ColorID].RoadBlockColor;
            GameObject[] RoadBlock = GameObject.FindGameObjectsWithTag("Roadblock");
            for (int i = 0; i < RoadBlock.Length; i++)
            {
                RoadBlock[i].GetComponent<MeshRenderer>().material = ChangeMat_White;
            }
        }

        UnderWaterMat.color = AllColorInfo[ColorID].UnderWaterColor;
        RenderSettings.fogColor = AllColorInfo[ColorID].FogColor;
        BGMat.SetTexture("_MainTex", AllColorInfo[ColorID].BGTexture);
    }
}
