/*
 * Adds a Rigidbody to each listed object when StarMove runs, handing them to physics.
 */
using UnityEngine;

public class TriggerRigidbody : MonoBehaviour {

    public GameObject[] MoveObjects;

    public void StarMove()
    {
        for (int i = 0; i < MoveObjects.Length; i++)
        {
            MoveObjects[i].AddComponent<Rigidbody>();
        }
    }
}
