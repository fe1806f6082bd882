/*
 * Holds the colors and paired float values for the ground, the background, fixed blocks and
 * movable blocks.
 */
using UnityEngine;
public class ColorInfo {
    //地面颜色
    public Color GroundColor;
    public float GroundMet;
    //背景颜色
    public Color BGColor;
    //固定图块颜色
    public Color NoMoveRoadBlockColor;
    public float NoMoveRoadBlockMet;
    //可移动图块颜色
    public Color RoadBlockColor;
    public float RoadBlockMet;
}
