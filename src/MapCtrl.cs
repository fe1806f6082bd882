/*
 * Builds and runs one level's track. On Start it reads the saved level number, then picks or
 * restores a sequence of part prefabs and lays them end to end along z under this object. It then
 * adds a finish line and 25/50/75% distance markers, and applies a saved or random color palette.
 * The finish line's transform and its distance from the level label go to BallCtrl, and Update
 * slides the whole track backward while Manager reports the game started. LevelComplete saves the
 * finished parts as ones to avoid, advances the level, clears the palette choice and unlocks any
 * skin tied to the new level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapCtrl : MonoBehaviour
{
    public float Speed;
    /// <summary>
    /// Base count of generated parts; Start raises it by level before any part is placed.
    /// </summary>
    public int PartNumber;

    public GameObject[] AllPartsPrefab;     //所有map部件
    public GameObject FinishLinePrefab;
    public GameObject DistenceTipPrefab;

    #region Private Params

    private BallCtrl _BallCtrl;
    private SkinManager _SkinManager;
    private TextMesh LevelTip;

    private Text NowLevel;                  //关卡位置提示
    private Text NextLevel;                 //关卡位置提示
    private GameObject NewPart;             //生成的新Part
    private GameObject NewFinishLine;       //生成的结束线
    private GameObject NewTip;              //生成的距离提示
    /// <summary>
    /// Distance from the level label to the finish line, set when the last part is placed and read
    /// by BornDistenceTip.
    /// </summary>
    private float AllDistence;              //全程长度
    /// <summary>
    /// Half the z length of the previously placed part, starting at 0.
    /// </summary>
    private float BeforePartLength;         //之前Part的长度
    private Vector3 NewPartPos;             //Part位置
    [HideInInspector]
    public List<Material> NoMoveRoadBlockMat = new List<Material>();   //不移动的路障材质
    [HideInInspector]
    public List<Material> ColorRoadBlockMat = new List<Material>();   //颜色路障材质
    /// <summary>
    /// Pool of prefab indices still allowed for random picks in the current level.
    /// </summary>
    List<int> PartIDs = new List<int>();                               //生成的Part列表
    Vector3 NewPartRote = new Vector3(0, 180, 0);
    Vector3 NewPartScale = new Vector3(1.4f, 1.4f, 1.4f);
    List<GameObject> AllBornedPart = new List<GameObject>();           //所有生成的Part
    /// <summary>
    /// World z of the previous part's center; the first part is stacked from z = 20.
    /// </summary>
    float BeforePartPosZ = 20;
    /// <summary>
    /// Materials of the child renderers Ground0, Ground1 and Ground2.
    /// </summary>
    Material[] GroundMat = new Material[3];
    Camera _Camera;
    /// <summary>
    /// Palette table; one entry is picked per level, and each Met value is written to the
    /// material's _Metallic property.
    /// </summary>
    ColorInfo[] AllColorInfo = new ColorInfo[] { 

        new ColorInfo
        {
            GroundColor = new Color32(102, 89, 66, 255),
            GroundMet = 0.15f,
            BGColor = new Color32(137, 174, 170, 255),
            NoMoveRoadBlockColor= new Color32(116, 39, 114, 255),
            NoMoveRoadBlockMet = 0.25f,
            RoadBlockColor = new Color32(146, 0, 20, 255),
            RoadBlockMet = 0f,
        },

        new ColorInfo
        {
            GroundColor = new Color32(136, 102, 117, 255),
            GroundMet = 0.15f,
            BGColor = new Color32(203, 135, 175, 255),
            NoMoveRoadBlockColor= new Color32(189, 49, 185, 255),
            NoMoveRoadBlockMet = 0.25f,
            RoadBlockColor = new Color32(166, 10, 56, 255),
            RoadBlockMet = 0f,
        },

        new ColorInfo
        {
            GroundColor = new Color32(4, 4, 4, 255),
            GroundMet = 0f,
            BGColor = new Color32(203, 106, 58, 255),
            NoMoveRoadBlockColor= new Color32(38, 38, 38, 255),
            NoMoveRoadBlockMet = 0.25f,
            RoadBlockColor = new Color32(255, 37, 15, 255),
            RoadBlockMet = 0f,
        },

        new ColorInfo
        {
            GroundColor = new Color32(126, 0, 25, 255),
            GroundMet = 0f,
            BGColor = new Color32(74, 38, 144, 255),
            NoMoveRoadBlockColor= new Color32(122, 0, 24, 255),
            NoMoveRoadBlockMet = 0.25f,
            RoadBlockColor = new Color32(255, 255, 38, 255),
            RoadBlockMet = 0f,
        },

        new ColorInfo
        {
            GroundColor = new Color32(118, 35, 0, 255),
            GroundMet = 0f,
            BGColor = new Color32(27, 27, 27, 255),
            NoMoveRoadBlockColor= new Color32(66, 35, 22, 255),
            NoMoveRoadBlockMet = 0.25f,
            RoadBlockColor = new Color32(255, 255, 25, 255),
            RoadBlockMet = 0f,
        },

        new ColorInfo
        {
            GroundColor = new Color32(144, 113, 28, 255),
            GroundMet = 0f,
            BGColor = new Color32(218, 142, 59, 255),
            NoMoveRoadBlockColor= new Color32(59, 37, 60, 255),
            NoMoveRoadBlockMet = 0.25f,
            RoadBlockColor = new Color32(26, 20, 255, 255),
            RoadBlockMet = 0f,
        },

        new ColorInfo
        {
            GroundColor = new Color32(0, 0, 0, 255),
            GroundMet = 0.15f,
            BGColor = new Color32(202, 66, 96, 255),
            NoMoveRoadBlockColor= new Color32(37, 59, 60, 255),
            NoMoveRoadBlockMet = 0.25f,
            RoadBlockColor = new Color32(76, 28, 197, 255),
            RoadBlockMet = 0f,
        },

        new ColorInfo
        {
            GroundColor = new Color32(152, 134, 112, 255),
            GroundMet = 0.15f,
            BGColor = new Color32(158, 208, 204, 255),
            NoMoveRoadBlockColor= new Color32(67, 73, 65, 255),
            NoMoveRoadBlockMet = 0.25f,
            RoadBlockColor = new Color32(214, 36, 36, 255),
            RoadBlockMet = 0f,
        },

        new ColorInfo
        {
            GroundColor = new Color32(114, 104, 98, 255),
            GroundMet = 0.15f,
            BGColor = new Color32(175, 91, 91, 255),
            NoMoveRoadBlockColor= new Color32(124, 67, 115, 255),
            NoMoveRoadBlockMet = 0.25f,
            RoadBlockColor = new Color32(26, 45, 92, 255),
            RoadBlockMet = 0f,
        },

        new ColorInfo
        {
            GroundColor = new Color32(167, 92, 0, 255),
            GroundMet = 0.15f,
            BGColor = new Color32(30, 33, 42, 255),
            NoMoveRoadBlockColor= new Color32(79, 9, 77, 255),
            NoMoveRoadBlockMet = 0.25f,
            RoadBlockColor = new Color32(27, 110, 204, 255),
            RoadBlockMet = 0f,
        },


    };

    #endregion
    /// <summary>
    /// Order matters: LevelID must exist before PartNumber and the part pool use it, and
    /// BornDistenceTip must follow BornMap because it needs AllDistence.
    /// </summary>
    void Start()
    {
        _BallCtrl = GameObject.Find("Ball").GetComponent<BallCtrl>();
        _SkinManager = Manager._Manager.GetComponent<SkinManager>();

        if (!PlayerPrefs.HasKey("LevelID"))
        {
            // Writing the default means every later read sees level 1 on a first run.
            PlayerPrefs.SetInt("LevelID", 1);
        }

        // Adds one part per ten levels above 10, capped at +4; for example, level 25 adds 2 and
        // level 41 or higher adds 4.
        if (PlayerPrefs.GetInt("LevelID") > 40)
        {
            this.PartNumber += 4;
        }
        else if (PlayerPrefs.GetInt("LevelID") > 30)
        {
            this.PartNumber += 3;
        }
        else if (PlayerPrefs.GetInt("LevelID") > 20)
        {
            this.PartNumber += 2;
        }
        else if (PlayerPrefs.GetInt("LevelID") > 10)
        {
            this.PartNumber += 1;
        }

        LevelTip = transform.Find("LevelTip").GetComponent<TextMesh>();
        NowLevel = Manager._Manager.transform.Find("GamePanel/DistenceTip/NowLevel").GetComponent<Text>();
        NextLevel = Manager._Manager.transform.Find("GamePanel/DistenceTip/NextLevel").GetComponent<Text>();

        ChangeLevelIDTip();

        // 拿到地板材质
        for (int i = 0; i < GroundMat.Length; i++)
        {
            // Renderer.material returns a per-renderer instance, so recoloring here leaves the
            // shared asset unchanged.
            GroundMat[i] = transform.Find("Ground" + i).GetComponent<MeshRenderer>().material;
        }

        _Camera = GameObject.Find("Main Camera").GetComponent<Camera>();

        BornMap();
        BornDistenceTip();

        ChangeColor();
    }

    void Update()
    {
        if(Manager._Manager.IsStart)
        {
            Move();
        }
    }

    /// <summary>
    /// 地图移动
    /// </summary>
    void Move()
    {
        // Translate works in local space by default, so the track moves along its own negative z
        // at Speed units per second.
        transform.Translate(Vector3.back * Speed * Time.deltaTime);
    }

    /// <summary>
    /// 生成地图
    /// </summary>
    private void BornMap()
    {
        // Starts the pool with every prefab index, 0 to AllPartsPrefab.Length - 1.
        PartIDs.Clear();
        for (int i = 0; i < AllPartsPrefab.Length; i++)
        {
            PartIDs.Add(i);
        }

        for (int i = 0; i < PartNumber; i++)
        {
            // Removes the parts used by the previous level so they are not picked again; a missing
            // OldPart key reads as 0, which removes index 0.
            PartIDs.Remove(PlayerPrefs.GetInt("OldPart" + i));
        }

        AllBornedPart.Clear();
        // 轮循关卡之后
        if (PlayerPrefs.GetInt("LevelID") > 3)
        {
            // The first attempt at a level generates and saves an order, and retries rebuild that
            // same saved order until LevelComplete deletes the keys.
            if (!PlayerPrefs.HasKey("PartOrder0"))
            {
                for (int i = 0; i < PartNumber; i++)
                {
                    int PartID = 0;
                    if (PlayerPrefs.GetInt("LevelID") < 10)
                    {
                        // The int overload of Random.Range excludes its maximum, so levels 4 to 9
                        // only pick from the pool's entries before its last 20.
                        PartID = PartIDs[Random.Range(0, PartIDs.Count - 20)];
                    }
                    else
                    {
                        PartID = PartIDs[Random.Range(0, PartIDs.Count)];
                    }

                    // Picks can repeat, because the chosen index stays in the pool.
                    PlayerPrefs.SetInt("PartOrder" + i, PartID);
                    BornMap(AllPartsPrefab[PartID], i);
                }
            }
            else
            {
                for (int i = 0; i < PartNumber; i++)
                {
                    BornMap(AllPartsPrefab[PlayerPrefs.GetInt("PartOrder" + i)], i);
                }
            }
        }
        else if(PlayerPrefs.GetInt("LevelID") == 1)
        {
            // Levels 1 to 3 use fixed five-part layouts with orders 0 to 4, so the finish line
            // appears only when PartNumber is 5.
            BornMap(AllPartsPrefab[45], 0);
            BornMap(AllPartsPrefab[6], 1);
            BornMap(AllPartsPrefab[10], 2);
            BornMap(AllPartsPrefab[17], 3);
            BornMap(AllPartsPrefab[19], 4);
        }
        else if (PlayerPrefs.GetInt("LevelID") == 2)
        {
            BornMap(AllPartsPrefab[24], 0);
            BornMap(AllPartsPrefab[46], 1);
            BornMap(AllPartsPrefab[9], 2);
            BornMap(AllPartsPrefab[28], 3);
            BornMap(AllPartsPrefab[21], 4);
        }
        else if (PlayerPrefs.GetInt("LevelID") == 3)
        {
            BornMap(AllPartsPrefab[14], 0);
            BornMap(AllPartsPrefab[4], 1);
            BornMap(AllPartsPrefab[11], 2);
            BornMap(AllPartsPrefab[16], 3);
            BornMap(AllPartsPrefab[1], 4);
        }

    }

    /// <summary>
    /// 生成地图重载
    /// </summary>
    private void BornMap(GameObject MapPart, int Order)
    {
        // Places one part directly after the previous one, and adds the finish line when Order is
        // the last index.
        NewPart = Instantiate(MapPart);
        AllBornedPart.Add(NewPart);
        NewPart.transform.SetParent(transform);
        NewPart.transform.localEulerAngles = NewPartRote;
        NewPart.transform.localScale = NewPartScale;

        // The new center is the previous center plus the previous half-length plus this part's
        // half-length, taken from the Length child's z scale; for example, 20 + 5 + 0 = 25 for a
        // first part of length 10, then 25 + 5 + 3 = 33 for a next part of length 6.
        NewPartPos = new Vector3(0, 0, BeforePartPosZ + NewPart.transform.Find("Length").transform.localScale.z / 2 + BeforePartLength);
        NewPart.transform.position = NewPartPos;

        // Saves this part's center and half-length for the next call to stack on.
        BeforePartPosZ = NewPart.transform.position.z;
        BeforePartLength = NewPart.transform.Find("Length").transform.localScale.z / 2;

        // 如果是最后一块part
        if (Order == PartNumber - 1)
        {
            //生成小球结束线
            NewFinishLine = Instantiate(FinishLinePrefab);
            AllBornedPart.Add(NewFinishLine);
            NewFinishLine.transform.SetParent(transform);

            // The finish line is stacked with the same rule, raised to y = 1.1.
            NewPartPos = new Vector3(0, 1.1f, BeforePartPosZ + NewFinishLine.transform.Find("Length").transform.localScale.z / 2 + BeforePartLength);
            NewFinishLine.transform.position = NewPartPos;
            // The distance is measured from the level label, which marks the track's start.
            AllDistence = Mathf.Abs(Vector3.Distance(NewFinishLine.transform.position, LevelTip.transform.position));

            // BallCtrl receives the finish line transform and the total distance here.
            _BallCtrl.FinishLine = NewFinishLine.transform;
            _BallCtrl.AllDistence = AllDistence;
        }
    }

    /// <summary>
    /// 生成距离提示
    /// </summary>
    private void BornDistenceTip()
    {
        // Places three markers at quarter steps from the label; with AllDistence 200 they sit at
        // +50, +100 and +150 z.
        for (int i = 1; i < 4; i++)
        {
            NewTip = Instantiate(DistenceTipPrefab);
            NewTip.transform.SetParent(transform);
            NewTip.transform.localScale = new Vector3(0.1f, 0.15f, 0.01f);
            NewTip.transform.position = new Vector3(0, 0.51f, LevelTip.transform.position.z + AllDistence / 4 * i);
            NewTip.GetComponent<TextMesh>().text = "- - - - - - - - - - - - - - " + (i * 25).ToString() + "%";
        }
    }

    /// <summary>
    /// 关卡完成后
    /// </summary>
    public void LevelComplete()
    {
        // Copies this level's saved order into the OldPart keys for the next BornMap, and deletes
        // it so the next level generates a fresh order; levels 1 to 3 saved no order, so their
        // values read as 0.
        for (int i = 0; i < this.PartNumber; i++)
        {
            PlayerPrefs.SetInt("OldPart" + i, PlayerPrefs.GetInt("PartOrder" + i));
            PlayerPrefs.DeleteKey("PartOrder" + i);
        }

        PlayerPrefs.SetInt("LevelID", PlayerPrefs.GetInt("LevelID") + 1);
        // Deleting the saved palette makes the next level roll a new one.
        PlayerPrefs.DeleteKey("ColorID");
        // The skin is unlocked for the level just reached, not the one just finished.
        _SkinManager.UnlockSkin(PlayerPrefs.GetInt("LevelID"));
    }

    /// <summary>
    /// 改变关卡提示文字
    /// </summary>
    private void ChangeLevelIDTip()
    {
        // The UI shows the current level and the one after it, and the in-world label uses Chinese
        // or English according to Manager.
        NowLevel.text = PlayerPrefs.GetInt("LevelID").ToString();
        NextLevel.text = (PlayerPrefs.GetInt("LevelID") + 1).ToString();
        if (Manager._Manager.IsChinese)
        {
            LevelTip.text = "- - - - - - 关卡 " + PlayerPrefs.GetInt("LevelID") + "- - - - - -";
        }
        else
        {
            LevelTip.text = "- - - - - - Stage " + PlayerPrefs.GetInt("LevelID") + "- - - - - -";
        }
    }

    /// <summary>
    /// 改变材质和颜色
    /// </summary>
    private void ChangeColor()
    {
        // The palette is kept across retries of a level and re-rolled only after LevelComplete
        // deletes ColorID.
        int ColorID = 0;
        if (PlayerPrefs.HasKey("ColorID"))
        {
            ColorID = PlayerPrefs.GetInt("ColorID");
        }
        else
        {
            // The int overload of Random.Range returns 0 to Length - 1.
            ColorID = Random.Range(0, AllColorInfo.Length);
            PlayerPrefs.SetInt("ColorID", ColorID);
        }

        // 地板颜色
        for (int i = 0; i < GroundMat.Length; i++)
        {
            GroundMat[i].color = AllColorInfo[ColorID].GroundColor;
            GroundMat[i].SetFloat("_Metallic", AllColorInfo[ColorID].GroundMet);
        }

        // 背景颜色
        _Camera.backgroundColor = AllColorInfo[ColorID].BGColor;


        // 路障1材质
        for (int i = 0; i < NoMoveRoadBlockMat.Count; i++)
        {
            NoMoveRoadBlockMat[i].color = AllColorInfo[ColorID].NoMoveRoadBlockColor;
            NoMoveRoadBlockMat[i].SetFloat("_Metallic", AllColorInfo[ColorID].NoMoveRoadBlockMet);
        }

        // 路障2材质
        for (int i = 0; i < ColorRoadBlockMat.Count; i++)
        {
            ColorRoadBlockMat[i].color = AllColorInfo[ColorID].RoadBlockColor;
            ColorRoadBlockMat[i].SetFloat("_Metallic", AllColorInfo[ColorID].RoadBlockMet);
        }
    }
}
