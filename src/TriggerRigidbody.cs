/*
 * Adds a Rigidbody to each listed object when StartMove is called, handing it to physics.
 */
using UnityEngine;

public class TriggerRigidbody : MonoBehaviour
{
    public GameObject[] MoveObjects;

    public void StartMove()
    {
        for (int i = 0; i < MoveObjects.Length; i++)
        {
            MoveObjects[i].AddComponent<Rigidbody>();
        }
    }

}
