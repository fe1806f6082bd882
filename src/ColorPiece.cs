/*
 * In Awake, adds its MeshRenderer material to a list on the Map's MapCtrl: ColorRoadBlockMat when
 * IsColor is true, NoMoveRoadBlockMat otherwise.
 */
using UnityEngine;

public class ColorPiece : MonoBehaviour
{
    private MapCtrl _MapCtrl;

    public bool IsColor = true;

    void Awake()
    {
        _MapCtrl = GameObject.Find("Map").GetComponent<MapCtrl>();
        AddToManager();
    }

    //将颜料块的自身材质添加到Manager
    private void AddToManager()
    {
        if (IsColor)
        {
            _MapCtrl.ColorRoadBlockMat.Add(GetComponent<MeshRenderer>().material);
        }
        else
        {
            _MapCtrl.NoMoveRoadBlockMat.Add(GetComponent<MeshRenderer>().material);
        }
    }
}
