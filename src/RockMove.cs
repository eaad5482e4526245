/*
 * Spawns a set number of random rock prefabs under Environment/MoveGo when the scene starts, then,
 * while a run is going, slides that parent backward with the map. Rocks are laid out along both
 * sides, and the farther ones start sunk and rise as they pass a band of depth. Reward levels skip
 * both spawning and movement, so their rock slots stay empty.
 */
using UnityEngine;

public class RockMove : MonoBehaviour
{
    public int BornRockNumber;
    public GameObject[] AllRockPrefabs;

    private MapCtrl _MapCtrl;

    private Transform RocksParent;

    void Start()
    {
        RocksParent = GameObject.Find("Environment/MoveGo").transform;
        _MapCtrl = GameObject.Find("Map").GetComponent<MapCtrl>();

        // Sized from BornRockNumber before BornRock fills it; in reward levels every entry stays
        // null, which is why ShowOrHideRocks checks each one.
        BornedRocks = new Transform[BornRockNumber];

        if (!RewardLevel._RewardLevel.IsRewardLevel)
        {
            BornRock();
        }
    }

    void Update()
    {
        if (Manager._Manager.IsStart)
        {
            if (!RewardLevel._RewardLevel.IsRewardLevel)
            {
                Move();
            }
        }

    }

    void Move()
    {
        // The parent moves along -z at 0.8 of MapCtrl.Speed, so a speed of 10 moves the rocks 8
        // units per second.
        RocksParent.Translate(Vector3.back * _MapCtrl.Speed * 0.8f * Time.deltaTime);

        for (int i = 0; i < BornedRocks.Length; i++)
        {
            RockPos = BornedRocks[i].position;
            // A sunk rock climbs 1 unit per second only while its world z is between 40 and 70 and
            // its world y is below -4.88.
            if (RockPos.z < 70f)
            {
                if (RockPos.z > 40f)
                {
                    if (RockPos.y < -4.88f)
                    {
                        BornedRocks[i].Translate(Vector3.up * Time.deltaTime * 1f);
                    }
                }
            }
        }
    }

    int BornedNumber;
    Transform[] BornedRocks;
    void BornRock()
    {
        for (int i = 0; i < BornRockNumber; i++)
        {
            GameObject RockGo = Instantiate(AllRockPrefabs[Random.Range(0, AllRockPrefabs.Length)]);
            RockGo.transform.SetParent(RocksParent);
            RockGo.transform.localPosition = SetRockPos();

            float RandScale = Random.Range(0.6f, 1f);
            RockGo.transform.localScale = new Vector3(RandScale, RandScale, RandScale);

            Vector3 RandRotate = new Vector3(0f, Random.Range(0, 360), 0f);
            RockGo.transform.localEulerAngles = RandRotate;

            BornedNumber++;
            BornedRocks[i] = RockGo.transform;
        }
    }

    Vector3 RockPos;
    Vector3 SetRockPos()
    {
        Vector3 Pos = Vector3.zero;

        float offset = 0f;

        int RandLeftAndRight = Random.Range(0, 2);
        if (RandLeftAndRight == 0)
        {
            Pos.x = -12;
        }

        else
        {
            Pos.x = 12;
        }

        offset = Random.Range(-2f, 2f);
        Pos.x += offset;


        // BornedNumber is incremented after this call, so rock i gets z = 8i ± 4: rocks 0 and 1
        // stay at height 0, rock 2 may, and every rock from 3 on starts at -7.12.
        Pos.z = BornedNumber * 8;

        offset = Random.Range(-4f, 4f);
        Pos.z += offset;

        if (Pos.z > 18f)
        {
            Pos.y = -7.12f;
        }

        return Pos;
    }
    public void ShowOrHideRocks(bool ShowOrHide)
    {
        if (ShowOrHide)
        {
            for (int i = 0; i < BornRockNumber; i++)
            {
                if (BornedRocks[i] != null)
                {
                    BornedRocks[i].gameObject.SetActive(true);
                }
            }
        }
        else
        {
            for (int i = 0; i < BornRockNumber; i++)
            {
                if (BornedRocks[i] != null)
                {
                    BornedRocks[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
