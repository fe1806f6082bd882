/*
 * Loops a finger hint through the local positions of the MovePos children, starting a 0.3 s linear
 * tween every 0.3 s so the motion runs without pause.
 */
using UnityEngine;
using DG.Tweening;

public class NewPlayerTip : MonoBehaviour
{
    Transform Finger;
    Vector2[] MovePos;
    int MovePosID = 0;
    void Start ()
    {
        Finger = transform.Find("Finger");
        MovePos = new Vector2[transform.Find("MovePos").transform.childCount];
        for (int i = 0; i < MovePos.Length; i++)
        {
            MovePos[i] = transform.Find("MovePos").transform.GetChild(i).transform.localPosition;
        }

        InvokeRepeating("ChangeMovePosID", 0, 0.3f);
    }

    void ChangeMovePosID()
    {
        MovePosID++;
        // The index wraps after 16, so MovePos needs at least 16 children.
        if (MovePosID >= 16)
        {
            MovePosID = 0;
        }

        FingerMove(MovePos[MovePosID]);
    }

    void FingerMove(Vector2 Pos)
    {
        Finger.DOLocalMove(Pos, 0.3f).SetEase(Ease.Linear);
    }
}
