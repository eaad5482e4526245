/*
 * Fills the attached Text with the stored WatchAdTime count over the WatchAdNumber target, in
 * Chinese or English according to Manager.IsChinese.
 */
using UnityEngine;
using UnityEngine.UI;

public class Skin_Ad_Text : MonoBehaviour
{
    public string WatchAdNumber;
    void ChangeText()
    {
        if (Manager._Manager.IsChinese)
        {
            GetComponent<Text>().text = "观看广告 " + PlayerPrefs.GetInt("WatchAdTime").ToString() + "/" + WatchAdNumber;
        }

        else
        {
            GetComponent<Text>().text = "Watch Video " + PlayerPrefs.GetInt("WatchAdTime").ToString() + "/" + WatchAdNumber;
        }
    }
}
