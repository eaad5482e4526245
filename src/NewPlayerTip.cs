/*
 * Loops a tutorial finger through the local positions of the "MovePos" children. Every 0.3 s it
 * starts a 0.3 s linear tween to the next point, so the motion never pauses. After the last point
 * it wraps back to index 0, and the first target is index 1.
 */
using UnityEngine;
using DG.Tweening;

public class NewPlayerTip : MonoBehaviour
{
    private Transform Finger;
    private Vector2[] MovePos;
    private int MovePosID;

    void Start()
    {
        Finger = transform.Find("Finger");

        MovePos = new Vector2[transform.Find("MovePos").childCount];
        for (int i = 0; i < MovePos.Length; i++)
        {
            MovePos[i] = transform.Find("MovePos").GetChild(i).localPosition;
        }

        InvokeRepeating("ChangeMovePosID", 0, 0.3f);
    }

    private void ChangeMovePosID()
    {
        MovePosID++;
        if (MovePosID >= MovePos.Length)
            MovePosID = 0;
        FingerMove(MovePos[MovePosID]);
    }

    private void FingerMove(Vector2 Pos)
    {
        Finger.DOLocalMove(Pos, 0.3f).SetEase(Ease.Linear);
    }
}
