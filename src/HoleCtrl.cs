/*
 * Moves a hole object from arrow keys or a single-finger drag while Manager._Manager.IsStart is
 * set, and clamps its x position to ±MoveLimit every frame, started or not. Space grows it with a
 * DOTween scale for 5 seconds, narrowing the limit, after which an Invoke shrinks it back. Objects
 * tagged "Roadblock" that enter its trigger get a heavy Rigidbody and an impulse toward the hole
 * and are moved to layer 9, then to layer 11 when they leave. Manager calls Die to stop its motion
 * and ReStart to return it to the position recorded in Start.
 */
using UnityEngine;
using DG.Tweening;

public class HoleCtrl : MonoBehaviour {
    /// <summary>
    /// Multiplies both the per-second translation in MoveCtrl and the force applied when a touch is
    /// released.
    /// </summary>
    public float Speed;


    /// <summary>
    /// Clamps each component of MoveDirection separately, so a diagonal can reach MaxSpeed on both
    /// x and z.
    /// </summary>
    public float MaxSpeed;//最大速度
    private Rigidbody _Rigidbody;
    private bool IsBiged;
    private Vector3 FirstPos;

    /// <summary>
    /// Its y stays 0; the last drag direction is kept here and reused as the release force.
    /// </summary>
    private Vector3 MoveDirection;
    private float MoveLimit = 3.7f;//移动边界

    /// <summary>
    /// Layer given to a roadblock when it enters the trigger; LayerOnExit is given when it leaves.
    /// </summary>
    private int LayerOnEnter = 9;
    private int LayerOnExit = 11;

    void Start()
    {
        _Rigidbody = GetComponent<Rigidbody>();

        FirstPos = transform.position;
    }

    void Update()
    {
        if (Manager._Manager.IsStart)
        {
            TestMove();
            TouchCtrl();
        }
        // Runs outside the IsStart check, so the clamp also holds before play starts and after
        // death.
        MoveLimitCtrl();
    }
    //测试移动
    void TestMove()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            MoveCtrl(Vector2.up);
        }
        if (Input.GetKey(KeyCode.DownArrow))
        {
            MoveCtrl(Vector2.down);
        }
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            MoveCtrl(Vector2.left);
        }
        if (Input.GetKey(KeyCode.RightArrow))
        {
            MoveCtrl(Vector2.right);
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            BecomeBig();
        }
    }
    //触屏控制
    void TouchCtrl()
    {
        // Only exactly one touch is handled; two or more fingers are ignored.
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                // Zeroing velocity on each drag frame stops any glide left from a previous
                // release.
                _Rigidbody.velocity = Vector3.zero;
                if (Input.GetTouch(0).deltaPosition != Vector2.zero)
                {
                    // deltaPosition is the finger's pixel movement this frame; with MaxSpeed 5, a
                    // delta of (12, -3) becomes a direction of (5, 0, -3).
                    MoveCtrl(Input.GetTouch(0).deltaPosition);
                }
            }
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                // Release force is the last clamped drag direction times Speed times 10, so a
                // faster final swipe flings harder, up to the MaxSpeed cap.
                _Rigidbody.AddForce(MoveDirection * Speed * 10);
            }
        }
    }

    //移动控制
    void MoveCtrl(Vector2 FingerDirection)
    {
        // Screen x maps to world x and screen y to world z, so dragging up moves the hole forward.
        MoveDirection.x = FingerDirection.x;//左右
        MoveDirection.z = FingerDirection.y;//前后
        //速度限制
        if (MoveDirection.x > MaxSpeed)
        {
            MoveDirection.x = MaxSpeed;
        }
        else if (MoveDirection.x < -MaxSpeed)
        {
            MoveDirection.x = -MaxSpeed;
        }
        if (MoveDirection.z > MaxSpeed)
        {
            MoveDirection.z = MaxSpeed;
        }
        else if (MoveDirection.z < -MaxSpeed)
        {
            MoveDirection.z = -MaxSpeed;
        }

        // The check uses the current position and gates the whole Translate, z included, so one
        // step may cross the limit and MoveLimitCtrl then pulls it back; Translate moves in local
        // space by default.
        if (MoveDirection.x >= 0)
        {
            if (transform.position.x < MoveLimit)
            {
                transform.Translate(MoveDirection * Time.deltaTime * Speed);
            }
        }
        if (MoveDirection.x < 0)
        {
            if (transform.position.x > -MoveLimit)
            {
                transform.Translate(MoveDirection * Time.deltaTime * Speed);
            }
        }
    }

    //移动边界控制
    void MoveLimitCtrl()
    {
        if (transform.position.x > MoveLimit)
        {
            // The clamp also sets y to 0.43, not only x.
            transform.position = new Vector3(MoveLimit, 0.43f, transform.position.z);
        }
        if (transform.position.x < -MoveLimit)
        {
            transform.position = new Vector3(-MoveLimit, 0.43f, transform.position.z);
        }
    }

    //变大
    void BecomeBig()
    {
        if (!IsBiged)
        {
            IsBiged = true;
            // Grows x and z to 3.5 over 1 second with a bounce; BecomeLittle returns them to 2.5.
            transform.DOScale(new Vector3(3.5f, 0.1f, 3.5f), 1).SetEase(Ease.OutBounce);
            transform.Find("SuckEffect").gameObject.SetActive(true);
            MoveLimit = 3.1f;
            // IsBiged blocks another Space press until BecomeLittle runs 5 seconds later and sets
            // MoveLimit back to 3.7.
            Invoke("BecomeLittle", 5f);
        }

    }
    //变小
    void BecomeLittle()
    {
        IsBiged = false;
        transform.DOScale(new Vector3(2.5f, 0.1f, 2.5f), 1);
        transform.Find("SuckEffect").gameObject.SetActive(false);
        MoveLimit = 3.7f;
    }

    //碰撞检测
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Roadblock"))
        {
            // Reparents the block directly under its topmost ancestor.
            other.transform.SetParent(other.transform.root.transform);
            // Only the first entry adds a Rigidbody and applies the pull; a block that enters
            // again keeps its body and gets no new impulse.
            if (other.GetComponent<Rigidbody>() == null)
            {
                other.gameObject.AddComponent<Rigidbody>();
                other.gameObject.GetComponent<Rigidbody>().mass = 1000;
                // With mass 1000, the impulse of offset times 1000 changes velocity by exactly the
                // offset; a block 0.5 units to the hole's left gets 0.5 units per second toward
                // it.
                other.gameObject.GetComponent<Rigidbody>().AddForce((transform.position - other.transform.position) * 1000, ForceMode.Impulse);
            }

            other.gameObject.layer = LayerOnEnter;
        }

    }
    //离开碰撞检测
    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Roadblock"))
        {
            other.gameObject.layer = LayerOnExit;
        }
    }
    //死亡控制
    public void Die()
    {
        // Only velocity is cleared; position and scale stay as they were.
        _Rigidbody.velocity = Vector3.zero;
    }

    //重开控制
    public void ReStart()
    {
        transform.position = FirstPos;
    }
}
