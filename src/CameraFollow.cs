/*
 * Keeps the camera at its starting offset from the object named Ball, updating in LateUpdate only
 * while the game runs.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {
    private Transform Ball;
    private Vector3 PosToBall;
    void Start () {
        Ball = GameObject.Find("Ball").transform;
        PosToBall = Ball.position - transform.position;
    }

    private void LateUpdate()
    {
        if (Manager._Manager.IsStart)
        {
            transform.position = Ball.position - PosToBall;
        }
    }
}
