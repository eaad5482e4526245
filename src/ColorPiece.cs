/*
 * At start, outside reward levels, a block either becomes a Roadblock_Color block with MapCtrl's
 * ChangeMat_CanEat material or keeps its tag and takes ChangeMat_NoEat.
 */
using UnityEngine;

public class ColorPiece : MonoBehaviour
{
    private MapCtrl _MapCtrl;
    //判断是否有颜色的方块
    public bool IsColor = true;

    void Start()
    {
        _MapCtrl = GameObject.Find("Map").GetComponent<MapCtrl>();
        AddToManager();
    }

    //添加到Manager中
    private void AddToManager()
    {
        if (!RewardLevel._RewardLevel.IsRewardLevel)
        {
            //有彩色的板块
            if (IsColor)
            {
                //吃颜色的板块
                transform.tag = "Roadblock_Color";
                GetComponent<MeshRenderer>().material = _MapCtrl.ChangeMat_CanEat;
            }
            else //不吃颜色的板块
            {
                GetComponent<MeshRenderer>().material = _MapCtrl.ChangeMat_NoEat;
            }
        }
    }
}
