/*
 * Calls the native _GoToAppStore function only the first time ever; later calls are skipped.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class AppStoreManager : MonoBehaviour {

    //打开评价
    public static void GoToAppStore() //点击mainmenu界面的“5星评价”后，调用本方法
    {
        print("打开评价窗口");

        //仅第一次点击时才会向iOS发送请求
        if (!PlayerPrefs.HasKey("GoedAppStore"))
        {
            _GoToAppStore();
        }
        // Written after the check on every call, so only the very first call reaches the native
        // side.
        PlayerPrefs.SetInt("GoedAppStore", 1);
    }

    [DllImport("__Internal")]
    private static extern void _GoToAppStore();
}
