/*
 * Runs the bonus stage that MapCtrl.BornMap hands over on every third level. BornRewardMap hides
 * all but the first map child, moves the camera, narrows the hole's limits and spawns one themed
 * prefab. It then polls each second until no road blocks remain near the spawn point, and then
 * shows the reward panel with three shuffled cards. Picking a card flips it, flips the others
 * later and reveals two buttons. Collecting credits DiamondNumber, which SetDiamondNumber
 * supplies, and ends the game as a win. The static _RewardLevel is set in Awake and read by
 * MapCtrl.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class RewardLevel : MonoBehaviour
{
    public static RewardLevel _RewardLevel;
    public GameObject[] PartsPrefab_Water;
    public GameObject[] PartsPrefab_Desert;
    public GameObject[] PartsPrefab_Forest;
    public GameObject[] PartsPrefab_Box;
    public GameObject[] PartsPrefab_City;
    [HideInInspector]
    public bool IsRewardLevel;

    private MapCtrl _MapCtrl;
    private HoleCtrl _HoleCtrl;
    private GameObject[] MapSons;
    private Transform _Camera;
    private GameObject NewPart;
    private List<Transform> Cards = new List<Transform>();
    private int ChoosedCardID;
    private GameObject ADButton;
    private GameObject GetDiamondButton;
    private int DiamondNumber;

    private void Awake()
    {
        // Set in Awake, which Unity runs before any Start, so MapCtrl.Start can already read it.
        _RewardLevel = this;
    }

    private void Initialization()
    {
        _MapCtrl = GameObject.Find("Map").GetComponent<MapCtrl>();
        _HoleCtrl = GameObject.Find("Hole").GetComponent<HoleCtrl>();
        _Camera = Camera.main.transform;

        for (int i = 0; i < 3; i++)
        {
            Cards.Add(Manager._Manager.transform.Find("RewardPanel/" + i.ToString()));
        }
        ADButton = Manager._Manager.transform.Find("RewardPanel/ADButton").gameObject;
        GetDiamondButton = Manager._Manager.transform.Find("RewardPanel/GetDiamondButton").gameObject;
    }

    public void BornRewardMap()
    {
        IsRewardLevel = true;
        // References are resolved here on demand rather than in a lifecycle method.
        Initialization();
        //摄像头设置到新场景
        _Camera.position = new Vector3(0, 45, -4.2f);
        _Camera.eulerAngles = new Vector3(57, 0, 0);
        _Camera.DOMove(new Vector3(0, 24, -0.7f), 1f);
        _Camera.DORotate(new Vector3(45, 0, 0), 1f);
        MapSons = new GameObject[transform.childCount];
        for (int i = 0; i < MapSons.Length; i++)
        {
            MapSons[i] = transform.GetChild(i).gameObject;
            MapSons[i].SetActive(false);
        }
        MapSons[0].SetActive(true);
        _HoleCtrl.ChangeLimit(new Vector4(11, -11, 33, 10));
        GameObject[] PartsPrefab = null;
        // Themes rotate in blocks of three over 15 levels. Reward levels 3, 6, 9, 12 and 15 get
        // Forest, Desert, Water, Box and City, since 15 % 15 is 0.
        int RemainLevel = PlayerPrefs.GetInt("LevelID") % 15;
        if (RemainLevel == 1 || RemainLevel == 2 || RemainLevel == 3)
            PartsPrefab = PartsPrefab_Forest;
        else if (RemainLevel == 4 || RemainLevel == 5 || RemainLevel == 6)
            PartsPrefab = PartsPrefab_Desert;
        else if (RemainLevel == 7 || RemainLevel == 8 || RemainLevel == 9)
            PartsPrefab = PartsPrefab_Water;
        else if (RemainLevel == 10 || RemainLevel == 11 || RemainLevel == 12)
            PartsPrefab = PartsPrefab_Box;
        else if (RemainLevel == 13 || RemainLevel == 14 || RemainLevel == 0)
            PartsPrefab = PartsPrefab_City;

        // The chosen prefab index is stored, so retrying the reward level spawns the same part.
        if (PlayerPrefs.HasKey("RewardPartID"))
        {
            NewPart = Instantiate(PartsPrefab[PlayerPrefs.GetInt("RewardPartID")]);
        }
        else
        {
            int RandomPartID = Random.Range(0, PartsPrefab.Length);
            PlayerPrefs.SetInt("RewardPartID", RandomPartID);
            NewPart = Instantiate(PartsPrefab[RandomPartID]);
        }
        NewPart.transform.SetParent(transform);
        NewPart.transform.localEulerAngles = Vector3.zero;
        NewPart.transform.localScale = Vector3.one;
        NewPart.transform.position = new Vector3(0, 0, 22);

        InvokeRepeating("CheckWin", 1, 1);
    }

    private void CheckWin()
    {
        // Any collider tagged Roadblock or Roadblock_Color within radius 100 of the spawn point
        // means the stage isn't cleared yet, and the poll continues.
        Collider[] AllListEatObj = Physics.OverlapSphere(new Vector3(0, 0, 22), 100);
        for (int i = 0; i < AllListEatObj.Length; i++)
        {
            if (AllListEatObj[i].CompareTag("Roadblock") || AllListEatObj[i].CompareTag("Roadblock_Color"))
                return;
        }
        // Cancelled before the panel opens, so the reward sequence runs only once.
        CancelInvoke("CheckWin");
        Manager._Manager.ShowRewardPanel();
        CheckCardPos();
    }

    private void CheckCardPos()
    {
        // Shuffles by moving a random card to the end three times. List position then decides the
        // slot: left, centre, right.
        for (int i = 0; i < 3; i++)
        {
            int RandomID = Random.Range(0, 3);
            Transform SwapCard = Cards[RandomID];
            Cards.RemoveAt(RandomID);
            Cards.Add(SwapCard);
        }
        Cards[0].localPosition = new Vector2(-300, 120);
        Cards[1].localPosition = new Vector2(0, 120);
        Cards[2].localPosition = new Vector2(300, 120);
    }

    public void CardButton(string ButtonID)
    {
        // Cards are matched by object name. If no name matches, ChoosedCardID keeps its previous
        // value, which starts at 0.
        for (int i = 0; i < 3; i++)
        {
            if (ButtonID == Cards[i].name)
            {
                ChoosedCardID = i;
                break;
            }
        }

        // The chosen card turns over 1 s and its text appears at 0.5 s. The others start at 0.7 s
        // and reveal at 1.2 s, each the midpoint of its turn. All buttons are disabled so only one
        // pick counts.
        Cards[ChoosedCardID].DOLocalRotate(new Vector3(0, 180, 0), 1).SetEase(Ease.Linear);
        Cards[ChoosedCardID].GetComponent<Button>().enabled = false;
        StartCoroutine(Card_TurnAround(ChoosedCardID, 0.5f));
        for (int i = 0; i < 3; i++)
        {
            if (i != ChoosedCardID)
            {
                Cards[i].GetComponent<Button>().enabled = false;
                Cards[i].DOLocalRotate(new Vector3(0, 180, 0), 1).SetEase(Ease.Linear).SetDelay(0.7f);
                StartCoroutine(Card_TurnAround(i, 1.2f));
            }
        }
        // The ad button appears at 2.5 s and the collect button at 4 s.
        StartCoroutine(ShowButton(ADButton, 2.5f));
        StartCoroutine(ShowButton(GetDiamondButton, 4f));
    }

    private IEnumerator Card_TurnAround(int CardID, float Delay)
    {
        yield return new WaitForSeconds(Delay);
        if (CardID == ChoosedCardID)
        {
            // The green outline marks the picked card.
            Cards[CardID].Find("Outline").GetComponent<Image>().color = new Color32(7, 255, 0, 255);
            Cards[CardID].Find("Text").gameObject.SetActive(true);
        }
        else
        {
            Cards[CardID].Find("Text").gameObject.SetActive(true);
        }
    }

    private IEnumerator ShowButton(GameObject ButtonGo,float Delay)
    {
        yield return new WaitForSeconds(Delay);
        ButtonGo.SetActive(true);
    }

    public void SetDiamondNumber(int Number)
    {
        DiamondNumber = Number;
    }

    public void GetDiamondButtonFunction()
    {
        YomobGame.MarkPoint("cancel_award&type|收集");
        print("点击收集方法");
        Manager._Manager.transform.Find("RewardPanel/Mask").gameObject.SetActive(true);
        // A yoyo with 2 loops scales the icon to 2 and back over 0.8 s. The win panel follows at 1
        // s.
        Manager._Manager.transform.Find("RewardPanel/Diamond").DOScale(new Vector2(2, 2), 0.4f).SetLoops(2, LoopType.Yoyo);
        Manager._Manager.CountDiamond(DiamondNumber);
        Invoke("ToWinPanel", 1);
    }

    private void ToWinPanel()
    {
        Manager._Manager.GameEnd(true);
    }
}
