/*
 * Keeps the camera at the offset it had from the ball at Start, and reapplies it in LateUpdate
 * while the game runs.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    private Transform Ball;

    private Vector3 PosToBall;

    // Use this for initialization
    void Start()
    {
        Ball = GameObject.Find("Ball").transform;

        //初始离运动员的距离
        PosToBall = Ball.position - transform.position;
    }

    void LateUpdate()
    {
        if (Manager._Manager.IsStart)
        {
            transform.position = Ball.position - PosToBall;
        }
    }
}
