/*
 * Sends AppsFlyer rich events with the death and entry counts that BallCtrl stores in PlayerPrefs.
 * Both methods build the same kind of dictionary, starting with the user's AppsFlyer ID. For
 * LevelID above 100 they add one entry per part prefab. Otherwise they add a single entry for the
 * current level. _MapCtrl is found in Start, so neither method can run before it.
 */
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyerManager : MonoBehaviour {
    private MapCtrl _MapCtrl;

    void Start () {
        // Needs a GameObject named Map that has a MapCtrl, whose AllPartsPrefab length sets how
        // many part entries are sent.
        _MapCtrl = GameObject.Find("Map").GetComponent<MapCtrl>();
    }

    public void AF_LogEvent_DiePart()
    {
        print("AppsFlyer上传死亡事件");

        Dictionary<string, string> AF_CustomEventData = new Dictionary<string, string>();
        AF_CustomEventData.Add("用户ID", AppsFlyer.getAppsFlyerId());

        //判断是否为无尽模式，无尽关卡存档是从101开始的
        if (PlayerPrefs.GetInt("LevelID") > 100)
        {
            // One entry per prefab index, and a part never recorded reads 0 because GetInt
            // defaults to 0. For example, three prefabs give Part0 to Part2 plus the user ID
            // entry.
            for (int i = 0; i < _MapCtrl.AllPartsPrefab.Length; i++)
            {
                AF_CustomEventData.Add("关卡名称:Part" + i, "死亡次数:" + PlayerPrefs.GetInt("DieTime" + i));
            }
        }
        else
        {
            print("关卡ID:" + PlayerPrefs.GetInt("LevelID") + "  死亡次数:" + PlayerPrefs.GetInt("DieLevelTime" + PlayerPrefs.GetInt("LevelID")));
            // Key and value both carry the level data. For example, LevelID 7 with DieLevelTime7
            // set to 2 gives one entry whose key ends in 7 and whose value ends in 2.
            AF_CustomEventData.Add("关卡ID:" + PlayerPrefs.GetInt("LevelID"), "死亡次数:" + PlayerPrefs.GetInt("DieLevelTime" + PlayerPrefs.GetInt("LevelID")));
        }
        AppsFlyer.trackRichEvent("死亡信息", AF_CustomEventData);
    }
    public void AF_LogEvent_EnterPart()
    {
        print("AppsFlyer上传进入事件");

        Dictionary<string, string> AF_CustomEventData = new Dictionary<string, string>();
        AF_CustomEventData.Add("用户ID", AppsFlyer.getAppsFlyerId());

        //判断是否为无尽模式，无尽关卡存档是从101开始的
        if (PlayerPrefs.GetInt("LevelID") > 100)
        {
            // Same per-part layout as the death event, but it reads the EnterTime keys that
            // BallCtrl writes per part.
            for (int i = 0; i < _MapCtrl.AllPartsPrefab.Length; i++)
            {
                AF_CustomEventData.Add("关卡名称:Part" + i, "进入次数:" + PlayerPrefs.GetInt("EnterTime" + i));
            }
        }
        else
        {
            print("关卡ID:" + PlayerPrefs.GetInt("LevelID") + "  进入次数:" + PlayerPrefs.GetInt("EnterLevelTime" + PlayerPrefs.GetInt("LevelID")));
            AF_CustomEventData.Add("关卡ID:" + PlayerPrefs.GetInt("LevelID"), "进入次数:" + PlayerPrefs.GetInt("EnterLevelTime" + PlayerPrefs.GetInt("LevelID")));
        }
        AppsFlyer.trackRichEvent("进入关卡信息", AF_CustomEventData);
    }
}
