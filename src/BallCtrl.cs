/*
 * Drives the ball made of nine pieces. While the game runs, it updates the distance bar, reports
 * roadblock hits and the finish line to Manager, and fires the speed-up, animation and rigidbody
 * triggers it touches. Die lets the pieces fall apart under physics. ReStart clears obstacles
 * within 5 units, puts every piece back in the local pose cached in Start, and turns the sphere
 * collider back on 0.2 s later. After a win, Update keeps moving the ball forward.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BallCtrl : MonoBehaviour
{
    [HideInInspector]
    public Transform FinishLine;

    [HideInInspector]
    public float AllDistence;

    private MapCtrl _MapCtrl;
    private GameObject MoveEffect;
    private GameObject WinEffect;

    /// <summary>
    /// Start fills this from the children Pieces/Piece0 to Piece8, so the array length sets how
    /// many child names are looked up.
    /// </summary>
    private GameObject[] AllBallPiece = new GameObject[9];
    /// <summary>
    /// Start stores the local poses here, and ReStart reads them back to rebuild the ball.
    /// </summary>
    private Vector3[] AllBallPiecePos;
    private Vector3[] AllBallPieceRote;

    private float DistenceFillAmount;
    private Image DistenceTipFill;

    private bool IsWin;

    // Use this for initialization
    void Start()
    {
        _MapCtrl = GameObject.Find("Map").GetComponent<MapCtrl>();

        MoveEffect = transform.Find("MoveEffect").gameObject;
        WinEffect = transform.Find("WinEffect").gameObject;

        AllBallPiecePos = new Vector3[AllBallPiece.Length];
        AllBallPieceRote = new Vector3[AllBallPiece.Length];
        for (int i = 0; i < AllBallPiece.Length; i++)
        {
            AllBallPiece[i] = transform.Find("Pieces/Piece" + i).gameObject;
            AllBallPiecePos[i] = AllBallPiece[i].transform.localPosition;
            AllBallPieceRote[i] = AllBallPiece[i].transform.localEulerAngles;
        }

        DistenceTipFill = Manager._Manager.transform.Find("GamePanel/DistenceTip/Fill").GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Manager._Manager.IsStart)
        {
            CountDistence();
        }

        if (IsWin)
        {
            Move();
        }
    }

    //计算距离终点线的距离
    private void CountDistence()
    {
        //没有过线的时候才计算距离
        if (FinishLine.position.z > transform.position.z)
        {
            // The fill is the progress fraction: with AllDistence 100 and 25 units left, it is 1 -
            // 0.25 = 0.75. Once the ball is past the line, the bar keeps its last value.
            DistenceFillAmount = 1 - (Vector3.Distance(transform.position, FinishLine.position) / AllDistence);
            DistenceTipFill.fillAmount = DistenceFillAmount;
        }
    }

    //碰撞到了路障
    private void OnCollisionEnter(Collision other)
    {
        if (Manager._Manager.IsStart)
        {
            if (other.gameObject.CompareTag("Roadblock"))
            {
                Manager._Manager.GameEnd(false);
            }
        }
    }

    //碰到触发器
    private void OnTriggerEnter(Collider other)
    {
        if (Manager._Manager.IsStart)
        {
            //碰到加速触发器
            if (other.name == "SpeedUp")
            {
                _MapCtrl.Speed = 8f;
            }

            //碰到播放Transform触发器
            if (other.CompareTag("TriggerAnim"))
            {
                other.GetComponent<DOTweenAnimation>().DOPlay();
            }

            //碰到刚体触发器
            if (other.CompareTag("TriggerRigidbody"))
            {
                other.GetComponent<TriggerRigidbody>().StarMove();
            }
        }
    }

    //碰到终点线
    private void OnTriggerExit(Collider other)
    {
        if (Manager._Manager.IsStart)
        {
            if (other.gameObject.CompareTag("FinishLine"))
            {
                // The win fires when the ball leaves the finish trigger, not when it enters. IsWin
                // then makes Update call Move every frame.
                IsWin = true;
                Manager._Manager.GameEnd(true);
                WinEffect.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 开始旋转运动员部分
    /// </summary>
    public void Rote()
    {
        // Each 0.1 s loop adds another (45, 0, 90) to the rotation, so the pieces spin without end
        // until Die kills the tween.
        transform.Find("Pieces").DOLocalRotate(
            new Vector3(45, 0, 90), 0.1f)
            .SetLoops(-1, LoopType.Incremental)
            .SetEase(Ease.Linear);
    }

    /// <summary>
    /// 运动员移动时的移动方向
    /// </summary>
    private void Move()
    {
        // Moves 8 units per second along the ball's own forward axis, scaled by frame time.
        transform.Translate(Vector3.forward * 8f * Time.deltaTime);
    }

    /// <summary>
    /// 显示或者隐藏运动特效
    /// </summary>
    public void ShowOrHideEffect(bool IsShow)
    {
        MoveEffect.SetActive(IsShow);
    }

    /// <summary>
    /// 运动员死亡
    /// </summary>
    public void Die()
    {
        // The collider stays off until ShowCollider runs, which ReStart schedules.
        GetComponent<SphereCollider>().enabled = false;

        //关闭上下运动效果
        transform.Find("Pieces").DOKill();

        //散开运动员
        for (int i = 0; i < AllBallPiece.Length; i++)
        {
            // With colliders on and kinematic off, each piece becomes a free physics body and the
            // ball falls apart.
            AllBallPiece[i].GetComponent<MeshCollider>().enabled = true;
            AllBallPiece[i].GetComponent<Rigidbody>().isKinematic = false;
        }
    }

    /// <summary>
    /// 重开运动员恢复
    /// </summary>
    public void ReStart()
    {
        //运动员周围5尺范围
        var AllColliders = Physics.OverlapSphere(transform.position, 5f);

        //一个循环，摧毁所有路障，特效，加速平台，刚体触发器
        for (int i = 0; i < AllColliders.Length; i++)
        {
            //除去运动员3部分，开关碰撞区域，脚下的地面
            if (!AllColliders[i].transform.CompareTag("BallPiece") &&
                !AllColliders[i].transform.CompareTag("Player") &&
                !AllColliders[i].transform.CompareTag("Ground") &&
                !AllColliders[i].transform.CompareTag("DownCheck") &&
                !AllColliders[i].transform.CompareTag("Ball"))
            {
                // Anything within the 5-unit sphere that carries none of the five listed tags is
                // removed, which clears the spot where the ball resumes.
                Destroy(AllColliders[i].gameObject);
            }
        }

        // Destroy only takes effect at the end of the frame, so the 0.2 s delay keeps the sphere
        // collider off until the cleared obstacles are gone.
        Invoke("ShowCollider", 0.2f);

        //恢复Ball格子
        for (int i = 0; i < AllBallPiece.Length; i++)
        {
            // The pieces are made kinematic before their pose is restored, so gravity no longer
            // pulls them out of place.
            AllBallPiece[i].GetComponent<MeshCollider>().enabled = false;
            AllBallPiece[i].GetComponent<Rigidbody>().isKinematic = true;
            AllBallPiece[i].transform.localPosition = AllBallPiecePos[i];
            AllBallPiece[i].transform.localEulerAngles = AllBallPieceRote[i];

        }

    }

    private void ShowCollider()
    {
        GetComponent<SphereCollider>().enabled = true;
    }

}
