/*
 * After StartCheck, looks once a second for colliders on layers 9 or 11 in a box around this
 * object. When none are found it calls BallCtrl.HighSpeed and stops checking.
 */
using UnityEngine;

public class CheckForward : MonoBehaviour
{
    public static CheckForward _CheckForward;
    private BallCtrl _BallCtrl;

    private void Awake()
    {
        _CheckForward = this;
    }

    private void Start()
    {
        _BallCtrl = GameObject.Find("Ball").GetComponent<BallCtrl>();
    }

    public void StartCheck()
    {
        InvokeRepeating("Check",1,1);
    }

    private void Check()
    {
        // These are half extents, so the box is 10 by 7 by 20 units.
        Collider[] Cols = Physics.OverlapBox(transform.position, new Vector3(5, 3.5f, 10), Quaternion.identity, (1 << 9) | (1 << 11));
        if (Cols.Length == 0)
        {
            _BallCtrl.HighSpeed();
            CancelInvoke("Check");
        }
    }
}
