/*
 * Starts the game as soon as the pointer goes down, without waiting for release, then hides
 * StartPanel/SetPanel under Manager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class StartButton : MonoBehaviour, IPointerDownHandler
{
    public void OnPointerDown(PointerEventData eventData)
    {
        Manager._Manager.StartButtonFunction();
        Manager._Manager.transform.Find("StartPanel/SetPanel").gameObject.SetActive(false);
    }

}
