/*
 * Drives the hole and ball skin panels. Start greys out every button and replays the level unlocks
 * so a key exists for every milestone reached. LoadSkinPlayerPrefs then reveals the unlocked
 * buttons, counts them and re-applies the saved selections. Choosing a skin works only on an
 * unlocked button; it applies the skin, moves the single selection sign onto that button and saves
 * the choice.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SkinManager : MonoBehaviour {

    public Sprite[] AllHoleSkins;
    public Material[] AllBallSkins;

    Transform HolePanel;
    Transform BallPanel;

    /// <summary>
    /// Counted once in LoadSkinPlayerPrefs and not reset, so it reflects unlocks present at Start.
    /// </summary>
    int UnlockedSkinNumber = 0;

    SpriteRenderer HoleSkin;
    Transform[] AllHoleButtons;
    Transform HoleChoosedSign;
    Transform[] AllBallButtons;
    Transform BallChoosedSign;

    /// <summary>
    /// Renderers of the first nine children of Ball/Pieces, which all get the chosen ball material.
    /// </summary>
    MeshRenderer[] BallPiecesMat = new MeshRenderer[9];

    bool IsMove = true;

    void Start()
    {
        HolePanel = transform.Find("SkinPanel/HolePanel");
        BallPanel = transform.Find("SkinPanel/BallPanel");
        HoleSkin = GameObject.Find("Hole/OutLine").GetComponent<SpriteRenderer>();

        // 读取所有洞
        AllHoleButtons = new Transform[AllHoleSkins.Length];
        for (int i = 0; i < AllHoleButtons.Length; i++)
        {
            // Buttons are matched to skins by child order, so child i of a panel stands for skin
            // i.
            AllHoleButtons[i] = HolePanel.GetChild(i);
            AllHoleButtons[i].Find("Image").GetComponent<Image>().color = new Color32(140, 140, 140, 255);
        }

        HoleChoosedSign = AllHoleButtons[0].Find("Choose");
        for (int i = 0; i < BallPiecesMat.Length; i++)
        {
            BallPiecesMat[i] = GameObject.Find("Ball/Pieces").transform.GetChild(i).GetComponent<MeshRenderer>();
        }

        // 读取所有球
        AllBallButtons = new Transform[AllBallSkins.Length];
        for (int i = 0; i < AllBallButtons.Length; i++)
        {
            AllBallButtons[i] = BallPanel.GetChild(i);
            AllBallButtons[i].Find("Image").GetComponent<Image>().color = new Color32(140,140,140,255);
        }

        BallChoosedSign = AllBallButtons[0].Find("Choose");


        // Replays UnlockSkin for levels 0 through LevelID; for example, at LevelID 12 it sets
        // Hole_1, Hole_2 and Hole_3 and Ball_1 and Ball_2.
        for (int i = 0; i < PlayerPrefs.GetInt("LevelID") + 1; i++)
        {
            UnlockSkin(i);
        }
        // Must follow the unlock loop, since loading reads the keys that the loop writes.
        LoadSkinPlayerPrefs();
        CountSkinNumber();
	}

    /// <summary>
    /// 读取皮肤存储
    /// </summary>
    void LoadSkinPlayerPrefs()
    {
        // Skin 0 of each kind is always unlocked.
        if(!PlayerPrefs.HasKey("Unlock_Hole_0"))
        {
            PlayerPrefs.SetInt("Unlock_Hole_0", 1);
        }

        if (!PlayerPrefs.HasKey("Unlock_Ball_0"))
        {
            PlayerPrefs.SetInt("Unlock_Ball_0", 1);
        }

        for (int i = 0; i < AllHoleButtons.Length; i++)
        {
            if (PlayerPrefs.HasKey("Unlock_Hole_" + i))
            {
                AllHoleButtons[i].Find("Lock").gameObject.SetActive(false);
                AllHoleButtons[i].Find("Image").GetComponent<Image>().color = Color.white;
                AllHoleButtons[i].Find("UnlockBG").gameObject.SetActive(false);
                UnlockedSkinNumber++;
            }
        }

        for (int i = 0; i < AllBallButtons.Length; i++)
        {
            if (PlayerPrefs.HasKey("Unlock_Ball_" + i))
            {
                AllBallButtons[i].Find("Lock").gameObject.SetActive(false);
                AllBallButtons[i].Find("Image").GetComponent<Image>().color = Color.white;
                AllBallButtons[i].Find("UnlockBG").gameObject.SetActive(false);
                UnlockedSkinNumber++;
            }
        }

        // Saved choices are re-applied after the Lock children are hidden, because ChooseHoleSkin
        // and ChooseBallSkin check the Lock child.
        if(PlayerPrefs.HasKey("NowHoleID"))
        {
            ChooseHoleSkin(PlayerPrefs.GetInt("NowHoleID"));
        }

        if (PlayerPrefs.HasKey("NowBallID"))
        {
            ChooseBallSkin(PlayerPrefs.GetInt("NowBallID"));
        }
    }

    /// <summary>
    /// 切换面板
    /// </summary>
    public void ChangeShowedPanel(bool LeftOrRight)
    {
        // Calls during the 0.6 s slide are ignored; IsMove is restored 0.7 s later.
        if (IsMove)
        {
            IsMove = false;
            // True shows the ball panel and shifts the hole panel 1080 units left; false reverses
            // this.
            if (LeftOrRight)
            {
                HolePanel.DOLocalMoveX(-1080, 0.6f);
                BallPanel.DOLocalMoveX(0, 0.6f);
            }
            else
            {
                HolePanel.DOLocalMoveX(0, 0.6f);
                BallPanel.DOLocalMoveX(1080, 0.6f);
            }
            Invoke("CanMovePanel", 0.7f);
        }
    }

    void CanMovePanel()
    {
        IsMove = true;
    }


    /// <summary>
    /// 计算当前皮肤个数
    /// </summary>
    void CountSkinNumber()
    {
        // With, say, 9 hole and 9 ball skins and 5 unlocked, the text reads 5/18 and the fill is
        // about 0.28.
        transform.Find("SkinPanel/Title/SkinNumber/NumberText").GetComponent<Text>().text = UnlockedSkinNumber + "/" + (AllHoleSkins.Length + AllBallSkins.Length);
        transform.Find("SkinPanel/Title/SkinNumber/Fill").GetComponent<Image>().fillAmount = (float)UnlockedSkinNumber / (AllHoleSkins.Length + AllBallSkins.Length);
    }

    /// <summary>
    /// 皮肤解锁存储
    /// </summary>
    public void UnlockSkin(int LevelId)
    {
        // Maps milestone levels to one skin key each; other levels write nothing, and no button
        // changes until the next LoadSkinPlayerPrefs.
        switch (LevelId)
        {
            case 2:
                PlayerPrefs.SetInt("Unlock_Hole_1", 1);
                break;
            case 4:
                PlayerPrefs.SetInt("Unlock_Hole_2", 1);
                break;
            case 10:
                PlayerPrefs.SetInt("Unlock_Hole_3", 1);
                break;
            case 15:
                PlayerPrefs.SetInt("Unlock_Hole_4", 1);
                break;
            case 20:
                PlayerPrefs.SetInt("Unlock_Hole_5", 1);
                break;
            case 30:
                PlayerPrefs.SetInt("Unlock_Hole_6", 1);
                break;
            case 40:
                PlayerPrefs.SetInt("Unlock_Hole_7", 1);
                break;
            case 50:
                PlayerPrefs.SetInt("Unlock_Hole_8", 1);
                break;
            case 6:
                PlayerPrefs.SetInt("Unlock_Ball_1", 1);
                break;
            case 12:
                PlayerPrefs.SetInt("Unlock_Ball_2", 1);
                break;
            case 18:
                PlayerPrefs.SetInt("Unlock_Ball_3", 1);
                break;
            case 24:
                PlayerPrefs.SetInt("Unlock_Ball_4", 1);
                break;
            case 32:
                PlayerPrefs.SetInt("Unlock_Ball_5", 1);
                break;
            case 41:
                PlayerPrefs.SetInt("Unlock_Ball_6", 1);
                break;
            case 48:
                PlayerPrefs.SetInt("Unlock_Ball_7", 1);
                break;
            case 56:
                PlayerPrefs.SetInt("Unlock_Ball_8", 1);
                break;
        }
    }

    /// <summary>
    /// 选择球皮肤
    /// </summary>
    public void ChooseBallSkin(int BallID)
    {
        // A button whose Lock child is still active is locked, and the choice is ignored.
        if (!AllBallButtons[BallID].Find("Lock").gameObject.activeSelf)
        {
            for (int i = 0; i < BallPiecesMat.Length; i++)
            {
                BallPiecesMat[i].material = AllBallSkins[BallID];
            }
            // The sign is reparented to the chosen button and placed at its (100, -100) corner.
            BallChoosedSign.SetParent(AllBallButtons[BallID]);
            BallChoosedSign.localPosition = new Vector2(100, -100);
            PlayerPrefs.SetInt("NowBallID", BallID);
        }
    }

    /// <summary>
    /// 选择洞皮肤
    /// </summary>
    public void ChooseHoleSkin(int HoleID)
    {
        if (!AllHoleButtons[HoleID].Find("Lock").gameObject.activeSelf)
        {
            HoleSkin.sprite = AllHoleSkins[HoleID];
            HoleChoosedSign.SetParent(AllHoleButtons[HoleID]);
            HoleChoosedSign.localPosition = new Vector2(100, -100);
            PlayerPrefs.SetInt("NowHoleID", HoleID);
        }
    }
}
