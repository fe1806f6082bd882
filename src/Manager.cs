/*
 * Acts as the game's central controller, reached by other scripts through the static _Manager set
 * in Awake, which also picks the language. Start finds scene objects and UI by name, then loads HP
 * and the vibration setting from PlayerPrefs. StartButtonFunction begins play; GameEnd(true)
 * completes the level, saves the score and shows WinPanel, while GameEnd(false) stops ball, hole
 * and check, fades a mask and shows the die panel a second later with a 5-second countdown. From
 * there a spent HP or a rewarded ad restarts in place, while NoThanks or the countdown reaching 0
 * reload scene 0 and add interstitial credits.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Manager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so other scripts can use it from their Start onward.
    /// </summary>
    public static Manager _Manager;

    /// <summary>
    /// HoleCtrl reads this each frame to decide whether input moves the hole.
    /// </summary>
    [HideInInspector]
    public bool IsStart;
    [HideInInspector]
    public bool IsChinese;// 是中文语言

    /// <summary>
    /// Expected on this same GameObject, fetched in Start with GetComponent.
    /// </summary>
    private GuangGaoManager _GuangGaoManager; //广告管理器

    private MapCtrl _MapCtrl;
    private BallCtrl _BallCtrl;
    private HoleCtrl _HoleCtrl;
    private DownCheck _DownCheck;


    private GameObject StartPanel;
    [HideInInspector]
    public bool IsTaptic = true;
    private Text TaptipButtonText;


    //gamepanel
    private GameObject GamePanel;

    private GameObject WinPanel;

    private GameObject DiePanel;
    private Image DieMask;
    private Text Level_Continue;  
    private Text TimeGoBackNumber;
    private Image TimeGoBackImage;
    /// <summary>
    /// Seconds left on the death countdown; TimeGoBack_Text lowers it and ReStart puts it back to
    /// 5.
    /// </summary>
    private int GoBackTime = 5;

    /// <summary>
    /// Lives, kept in sync with the "HP" PlayerPrefs key by CountHp.
    /// </summary>
    private int HP;

    private GameObject HpButton;//HP按钮
    private GameObject NoThanksButton;//拒绝按钮

    void Awake()
    {
        _Manager = this;
        Application.targetFrameRate = 60;
        ChineseOrEnglish();
    }

    void Start()
    {
        //初始化
        BaseTenjin instance = Tenjin.getInstance("YOUR_TENJIN_API_KEY");
        instance.Connect();

        _GuangGaoManager = GetComponent<GuangGaoManager>();

        // GameObject.Find only finds active objects with these exact names.
        _MapCtrl = GameObject.Find("Map").GetComponent<MapCtrl>();
        _BallCtrl = GameObject.Find("Ball").GetComponent<BallCtrl>();
        _HoleCtrl = GameObject.Find("Hole").GetComponent<HoleCtrl>();
        _DownCheck = GameObject.Find("DownCheck").GetComponent<DownCheck>();


        StartPanel = transform.Find("StartPanel").gameObject;
        TaptipButtonText = StartPanel.transform.Find("SetPanel/TapticButton/Text").GetComponent<Text>();

        GamePanel = transform.Find("GamePanel").gameObject;

        WinPanel = transform.Find("WinPanel").gameObject;

        DiePanel = transform.Find("DiePanel").gameObject;
        DieMask = transform.Find("DieMask").GetComponent<Image>();
        Level_Continue = DiePanel.transform.Find("Level_Continue").GetComponent<Text>();
        TimeGoBackNumber = DiePanel.transform.Find("TimeGoBack/Number").GetComponent<Text>();
        TimeGoBackImage = DiePanel.transform.Find("TimeGoBack/FillBG/Fill").GetComponent<Image>();
        

        HpButton = DiePanel.transform.Find("RestartButtons/HPButton").gameObject;
        NoThanksButton = DiePanel.transform.Find("NoThanksButton").gameObject;

        // Both loaders write to UI texts, so they must run after the lookups above.
        LoadHP();
        LoadSet();
    }

    void Update()
    {

        // Pressing C wipes every saved key, including HP, level, score and settings.
        if (Input.GetKeyDown(KeyCode.C))
        {
            PlayerPrefs.DeleteAll();
            Debug.Log("清除存档");
        }
       
    }
    //判断是不是中文简体
    void ChineseOrEnglish()
    {
        // Only Simplified Chinese counts as Chinese; every other language, Traditional Chinese
        // included, gets English.
        if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
        {
            IsChinese = true;
        }
        else
        {
            IsChinese = false;
        }

    }

    //start按钮
    public void StartButtonFunction()
    {
        IsStart = true;
        StartPanel.SetActive(false);
        GamePanel.SetActive(true);
        _BallCtrl.ShowOrHideEffect(true);
        _BallCtrl.Rote();
    }

    //重开
    public void ReStart()
    {
        _BallCtrl.ReStart();
        _HoleCtrl.ReStart();
        _DownCheck.ReStart();

        // Cancelling pending countdown ticks keeps a revive from reloading scene 0 a few seconds
        // later.
        CancelInvoke("TimeGoBack_Text");
        GoBackTime = 5;
        DiePanel.SetActive(false);
        NoThanksButton.SetActive(false);

        StartButtonFunction();

    }

    //关卡结束 
    public void GameEnd(bool IsWin)
    {
        // Clearing IsStart first stops HoleCtrl input before any end handling runs.
        IsStart = false;       
        if (IsWin)
        {
            _MapCtrl.LevelComplete();
            _DownCheck.SaveScore();
            Win();
        }
        else
        {
            _BallCtrl.Die();
            _BallCtrl.ShowOrHideEffect(false);
            _DownCheck.Die();
            _HoleCtrl.Die();
            ShowDieMask();
            // The die panel appears 1 second later, after the 0.8-second mask fade has finished.
            Invoke("Die", 1);
        }
    }

    //胜利
    void Win()
    {

        if (IsChinese)
        {         
            // Shows the saved LevelID minus one, read after _MapCtrl.LevelComplete ran in GameEnd;
            // a stored 4 shows as stage 3.
            WinPanel.transform.Find("Tip/StageTip").GetComponent<Text>().text = "关卡 " + (PlayerPrefs.GetInt("LevelID") - 1).ToString();
            WinPanel.transform.Find("Tip/BestTip").GetComponent<Text>().text = "最高分: " +  PlayerPrefs.GetInt("BestScore").ToString();

        }
        else
        {        
            WinPanel.transform.Find("Tip/StageTip").GetComponent<Text>().text = "STAGE " + (PlayerPrefs.GetInt("LevelID") - 1).ToString();
            WinPanel.transform.Find("Tip/BestTip").GetComponent<Text>().text = "BEST: " + PlayerPrefs.GetInt("BestScore").ToString();
        }
        WinPanel.transform.Find("Tip/ScoreTip").GetComponent<Text>().text = PlayerPrefs.GetInt("Score").ToString();

        WinPanel.SetActive(true);
    }

    //失败
    void Die()
    {

        if (IsChinese)
        {
            Level_Continue.text = "关卡 " + PlayerPrefs.GetInt("LevelID") + "\n继续游戏？";
        }
        else
        {
            Level_Continue.text = "STAGE " + PlayerPrefs.GetInt("LevelID") + "\nCONTINUE?";
        }
               

        DiePanel.SetActive(true);

        TimeGoBack_Image();
        // Schedules five ticks at 1 to 5 seconds: GoBackTime goes 5, 4, 3, 2, 1, 0, and the tick
        // that hits 0 reloads scene 0, matching the bar TimeGoBack_Image shrinks over 5 seconds.
        for (int i = 1; i < 6; i++)
        {
            Invoke("TimeGoBack_Text", i);
        }
 
        // NoThanks appears only after 2 seconds of the countdown.
        Invoke("ShowNoThanksButton", 2);
    }

    //显示NoThanks按钮
    void ShowNoThanksButton()
    {
        NoThanksButton.SetActive(true);
    }
    //点击NoThanks按钮

    public void NoThanksButtonFunction(bool IsWin)
    {
        // A loss deletes the score and adds 1 interstitial credit; a win adds 2. Either way scene
        // 0 reloads.
        if (!IsWin) {
            _DownCheck.DeleteScore();
            _GuangGaoManager.ChaPingAddUpCount(1);
        }
        else
        {
            _GuangGaoManager.ChaPingAddUpCount(2);
        }
        SceneManager.LoadScene(0);

    }

    //死亡返回时长
    void TimeGoBack_Text()
    {
        GoBackTime--;
        TimeGoBackNumber.text = GoBackTime.ToString();
        if (GoBackTime == 0)
        {
            // SceneManager.LoadScene finishes loading on a later frame, so the credit call after
            // it still runs.
            SceneManager.LoadScene(0);
            _GuangGaoManager.ChaPingAddUpCount(1);
        }
    }
    //死亡返回时长进度条
    void TimeGoBack_Image()
    {
        // Resets the bar to full before the linear 5-second shrink, so a second death starts from
        // full width.
        TimeGoBackImage.transform.localScale = Vector2.one;
        TimeGoBackImage.transform.DOScaleX(0, 5).SetEase(Ease.Linear);
    }

    //死亡遮罩渐显
    void ShowDieMask()
    {
        // The mask starts as opaque white and fades to transparent over 0.8 seconds.
        DieMask.color = new Color(1, 1, 1, 1);
        DieMask.DOFade(0, 0.8f);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        //pauseStatus值为flase则APP从后台调至前台
        if (pauseStatus == false)
        {
            BaseTenjin instance = Tenjin.getInstance("YOUR_TENJIN_API_KEY");
            instance.Connect();
        }
    }

    //TaptipButton
    public void TaptipButtonFunction()
    {
        IsTaptic = !IsTaptic;

        if (IsTaptic)
        {
            if (IsChinese)
            {
                TaptipButtonText.text = "震动 : 开";
            }
            else
            {
                TaptipButtonText.text = "VIBRATION : ON";
            }
           

            // Stored under "Tiptic" as 1 for on and 2 for off.
            PlayerPrefs.SetInt("Tiptic", 1);

        }
        else
        {
            if (IsChinese)
            {
                TaptipButtonText.text = "震动 : 关";
            }
            else
            {
                TaptipButtonText.text = "VIBRATION : OFF";
            }
            PlayerPrefs.SetInt("Tiptic", 2);
        }
    }

    //读取设置
    void LoadSet()
    {
        // Without the key, IsTaptic keeps its default of true and the button text keeps its scene
        // value; any value other than 1 or 2 also leaves IsTaptic unchanged.
        if (PlayerPrefs.HasKey("Tiptic"))
        {
            if (PlayerPrefs.GetInt("Tiptic") == 1)
            {
                IsTaptic = true;
            }
            else if (PlayerPrefs.GetInt("Tiptic") == 2)
            {
                IsTaptic = false;
            }
            if (IsTaptic)
            {
                TaptipButtonText.text = IsChinese ? "震动 : 开" : "VIBRATION : ON";
            }
            else
            {
                TaptipButtonText.text = IsChinese ? "震动 : 关" : "VIBRATION : OFF";
            }
        }

    }

    //计算HP数量
    public void CountHp(int ChangedHP)
    {
        // Adds the change, updates the start panel label and saves at once, so spent or gained
        // lives persist even if the scene reloads.
        HP += ChangedHP;
        StartPanel.transform.Find("HP/Text").GetComponent<Text>().text = HP.ToString();
        PlayerPrefs.SetInt("HP", HP);
    }

    //读取HP数量
    void LoadHP()
    {
        if (!PlayerPrefs.HasKey("HP"))
        {
            // A first run is seeded with 1 life.
            PlayerPrefs.SetInt("HP", 1);

        }

        // HP starts at 0, so adding the saved value sets HP to it; a saved 3 gives 0 + 3 = 3.
        CountHp(PlayerPrefs.GetInt("HP"));
    }

    //HP按钮
    public void HpButtonFunction()
    {
        // Spending a life revives the player, as the rewarded ad does; with no life left it does nothing.
        if (HP > 0)
        {
            CountHp(-1);
            // ReStart cancels the countdown, hides the die panel and resumes play, the same path a
            // rewarded ad takes.
            ReStart();
        }
    }
}
