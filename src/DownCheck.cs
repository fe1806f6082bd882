/*
 * Scores the pieces that fall into its trigger: white ones add 1, others add 2, and each piece is
 * destroyed 1 to 3 s later. The running total starts from the value saved under Score in
 * PlayerPrefs, so it carries over between runs until DeleteScore removes it. SaveScore writes the
 * total back and raises BestScore when it is beaten. Each score change pulses the UI text and, on
 * some frames, shows a floating "+n" taken from a pool of 30 text meshes built in Start.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DownCheck : MonoBehaviour
{
    public GameObject AddScoreTipPrefab;

    private int Score;
    private Text ScoreText;
    private Transform AddScoreTipPos;
    private Transform AllAddScoreTipParent;

    private bool IsAnim;

    private WaitForSeconds DelayTime = new WaitForSeconds(1f);
    /// <summary>
    /// These are pooled tips, reused instead of created per score: a tip counts as free only while
    /// its object is inactive.
    /// </summary>
    private TextMesh[] AllAddScoreTip = new TextMesh[30];

    //分数文字的放大倍数
    private Vector2 ScoreTextScale = new Vector2(1.3f, 1.3f);
    // Use this for initialization
    void Start()
    {
        ScoreText = Manager._Manager.transform.Find("GamePanel/Score").GetComponent<Text>();
        AllAddScoreTipParent = GameObject.Find("AddScoreTipList").transform;
        AddScoreTipPos = GameObject.Find("Hole/AddScoreTipPos").transform;

        //有保存分数的情况
        if (PlayerPrefs.HasKey("Score"))
        {
            Score += PlayerPrefs.GetInt("Score");
            ScoreText.text = Score.ToString();
        }
        BornAddScoreTip();
    }

    //碰撞到颜料块，减分效果
    private void OnTriggerEnter(Collider other)
    {
        if (other.name != "Hole")
        {
            // Every collider other than Hole must have a MeshRenderer. White means an exact color
            // match; any other color scores 2.
            if (other.GetComponent<MeshRenderer>().material.color == Color.white)
            {
                CountScore(1);
            }
            else
            {
                CountScore(2);
            }

            Destroy(other.gameObject, Random.Range(1f, 3f));

        }
    }

    private void CountScore(int Score)
    {
        this.Score += Score;
        ScoreText.text = this.Score.ToString();

        // Only frames divisible by 3 show a tip, such as frames 3, 6 and 9, which limits how many
        // tips appear in a burst.
        if (Time.frameCount % 3 == 0)
        {
            ShowAddScoreTip(Score);
        }

        //分数变化时，显示一个动画效果
        if (!IsAnim)
        {
            IsAnim = true;
            // Scaling up takes 0.1 s and the yoyo back takes another 0.1 s, 0.2 s in all. The 0.21
            // s unlock lets the pulse finish before the next one starts.
            ScoreText.transform.DOScale(ScoreTextScale, 0.1f).SetLoops(2, LoopType.Yoyo);
            Invoke("CanPlayAnim", 0.21f);
        }
    }

    //可以播放放大动画
    private void CanPlayAnim()
    {
        IsAnim = false;
    }


    /// <summary>
    /// 保存玩家的分数数据
    /// </summary>
    public void SaveScore()
    {
        PlayerPrefs.SetInt("Score", Score);
        //没有本地最高纪录，则当前记录为最高
        if (!PlayerPrefs.HasKey("BestScore"))
        {
            PlayerPrefs.SetInt("BestScore", Score);
        }
        else //如果有，就需要判断一次
        {
            // Only a strictly higher score replaces the stored record.
            if (Score > PlayerPrefs.GetInt("BestScore"))
            {
                PlayerPrefs.SetInt("BestScore", Score);
            }
        }
    }

    /// <summary>
    /// 删除分数记录
    /// </summary>
    public void DeleteScore()
    {
        print("删除分数记录");
        PlayerPrefs.DeleteKey("Score");
    }


    /// <summary>
    /// 产生加分的提醒文字
    /// </summary>
    private void BornAddScoreTip()
    {
        for (int i = 0; i < AllAddScoreTip.Length; i++)
        {
            GameObject AddScoreTip = Instantiate(AddScoreTipPrefab);
            AddScoreTip.transform.SetParent(AllAddScoreTipParent);
            AddScoreTip.transform.position = Vector3.zero;
            AddScoreTip.transform.localScale = new Vector3(0.13f, 0.09f, 0.1f);
            AddScoreTip.transform.eulerAngles = new Vector3(30, 0, 0);

            AllAddScoreTip[i] = AddScoreTip.GetComponent<TextMesh>();
        }
    }

    //显示加分
    private void ShowAddScoreTip(int Score)
    {
        for (int i = 0; i < AllAddScoreTip.Length; i++)
        {
            // The first inactive tip is used. If all 30 are showing, this score gets no tip.
            if (!AllAddScoreTip[i].gameObject.activeSelf)
            {
                AllAddScoreTip[i].transform.position = AddScoreTipPos.position;
                AllAddScoreTip[i].gameObject.SetActive(true);
                StartCoroutine(HideAddScoreTip(AllAddScoreTip[i].gameObject));

                // The tip rises to world height 2.5 over 1 s, which matches the 1 s DelayTime
                // before the coroutine hides it.
                AllAddScoreTip[i].transform.DOMoveY(2.5f, 1f);
                AllAddScoreTip[i].text = "+" + Score.ToString();
                break;
            }
        }
    }

    IEnumerator HideAddScoreTip(GameObject AddScoreTip)
    {
        yield return DelayTime;
        AddScoreTip.SetActive(false);
    }

    /// <summary>
    /// 游戏失败时，关闭分数
    /// </summary>
    public void Die()
    {
        ScoreText.gameObject.SetActive(false);
    }

    /// <summary>
    /// 游戏重来时，开启分数
    /// </summary>
    public void ReStart()
    {
        ScoreText.gameObject.SetActive(true);
    }

}
