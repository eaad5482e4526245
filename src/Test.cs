/*
 * Editor helpers run from the component's context menu. ChangeColor copies the MapCtrl palette
 * entry chosen by 配色序号 into four materials and the fog color, and saves it as ColorID. The others
 * clear all PlayerPrefs or add 100 to Hp or diamonds through Manager.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Test : MonoBehaviour
{
    public int 配色序号;

    public Material 地面;
    public Material 水底;
    public Material 彩色;
    public Material 背景;

    [ContextMenu("ChangeColor")]
    public void ChangeColor()
    {
        MapCtrl _MapCtrl = GameObject.Find("Map").GetComponent<MapCtrl>();


        // 配色序号 must be a valid index into AllColorInfo.
        地面.color = _MapCtrl.AllColorInfo[配色序号].GroundColor;

        彩色.color = _MapCtrl.AllColorInfo[配色序号].RoadBlockColor;

        水底.color = _MapCtrl.AllColorInfo[配色序号].UnderWaterColor;

        RenderSettings.fogColor = _MapCtrl.AllColorInfo[配色序号].FogColor;

        背景.SetTexture("_MainTex", _MapCtrl.AllColorInfo[配色序号].BGTexture);

        PlayerPrefs.SetInt("ColorID", 配色序号);
    }

    [ContextMenu("DeletePlayerPrefs")]
    public void DeletePlayerPrefs()
    {
        PlayerPrefs.DeleteAll();
        print("清除存档");
    }

    [ContextMenu("AddHp")]
    public void AddHp()
    {
        Manager._Manager.CountHp(100);
        print("加100命");
    }

    [ContextMenu("AddDiamond")]
    public void AddDiamond()
    {
        Manager._Manager.CountDiamond(100);
        print("加100钻石");
    }
}
