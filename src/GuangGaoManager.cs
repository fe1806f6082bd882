/*
 * Initializes the TGSDK in Awake and registers its preload and show callbacks, so the SDK is set
 * up before Start shows the banner. Interstitials are rate-limited by a credit count kept in
 * PlayerPrefs: callers add credits, and each time the total reaches 3 one interstitial is
 * attempted and the count resets. The rewarded path points AdCloseCallback at OnAdClose, which
 * hands the outcome back to Manager._Manager as a revive or a return to scene 0. Interstitial and
 * banner display are both skipped while a "NoAds" key exists.
 */
using UnityEngine;


/// <summary>
/// Wraps the TGSDK calls for interstitial, rewarded and banner ads. The rewarded ad's close callback
/// handles both the revive result and the return to the start scene; an interstitial's close does nothing.
/// </summary>
public class GuangGaoManager : MonoBehaviour {

    /// <summary>
    /// Interstitial credits, saved under "ChaPingAddUp" after each change so the count carries
    /// across scene reloads and app restarts.
    /// </summary>
    private int ChaPingAddUp;   //统计插屏次数

    private void Awake()
    {
        //TGSDK初始化
        Together.TGSDK.Initialize("YOUR_TGSDK_APP_ID");
        //预加载广告
        Together.TGSDK.PreloadAd();
        //广告预加载成功的回调函数
        Together.TGSDK.PreloadAdSuccessCallback = OnPreloadAdSuccess;
        //广告预加载失败的回调函数
        Together.TGSDK.PreloadAdFailedCallback = OnPreloadAdFailed;
        //广告播出成功的回调函数
        Together.TGSDK.AdShowSuccessCallback = OnAdShowSuccess;
        //广告播出失败的回调函数
        Together.TGSDK.AdShowFailedCallback = OnAdShowFailed;

    }

    void Start ()
    {
        //读取插屏广告统计次数
        ChaPingAddUp = PlayerPrefs.GetInt("ChaPingAddUp");
        ShowBanner();
    }

    //广告预加载成功
    public void OnPreloadAdSuccess(string ret)
    {
        print("广告初始化成功");
    }
    //预加载广告失败
    public void OnPreloadAdFailed(string error)
    {
        print("广告初始化失败");
    }

    //广告播出成功
    public void OnAdShowSuccess(string scene, string name)
    {
        print("广告播放成功");
    }
    //广告播出失败
    public void OnAdShowFailed(string scene, string name, string error)
    {
        print("广告播放失败");
    }


    #region 插屏广告

    //统计插屏广告次数
    public void ChaPingAddUpCount(int AddUp)
    {
        //统计次数
        ChaPingAddUp += AddUp;

        //如果总次数大于等于3 显示插屏广告
        if (ChaPingAddUp >= 3)
        {
            // Example: a count of 2 plus 2 gives 4, which passes the threshold, so one ad is
            // attempted and the count becomes 0; the credit above 3 is dropped.
            ShowChaPingGuangGao();
            // The reset happens whether or not an ad was actually shown, including when "NoAds"
            // blocks it or CouldShowAd is false.
            ChaPingAddUp = 0;
        }

        //记入PlayerPrefs
        PlayerPrefs.SetInt("ChaPingAddUp", ChaPingAddUp);
    }

    //显示插屏广告
    private void ShowChaPingGuangGao()
    {
        // With "NoAds" set, nothing is shown and AdCloseCallback is left as it was.
        if (PlayerPrefs.HasKey("NoAds") == false)
        {
            print("准备播放插屏广告");
            //可以播出广告
            if (Together.TGSDK.CouldShowAd("YOUR_INTERSTITIAL_SCENE_ID"))
            {
                print("插屏广告播放成功");
                //播出广告
                Together.TGSDK.ShowAd("YOUR_INTERSTITIAL_SCENE_ID");

            }

            //广告关闭的回调函数
            Together.TGSDK.AdCloseCallback = null;
        }
            
    }

    #endregion

    //广告关闭
    public void OnAdClose(string scene, string name, bool award)
    {

        print("关闭广告");


        //如果广告成功播放
        if (award)
        {
            // A finished rewarded ad revives in place: Manager.ReStart cancels the countdown,
            // hides the die panel and resumes play.
            print("复活成功");
            //获得奖励：
            Manager._Manager.ReStart();
        }
        else
        {
            print("复活失败");

            // A skipped ad is treated like the NoThanks button after a loss: the score is deleted,
            // 1 interstitial credit is added and scene 0 reloads.
            Manager._Manager.NoThanksButtonFunction(false);
        }
    }

    //激励广告
    public void ShowGuangGao()
    {
        print("按下激励广告按钮");


        //可以播出广告
        if (Together.TGSDK.CouldShowAd("YOUR_REWARD_SCENE_ID"))
        {
            // The death countdown is stopped only when an ad can actually play; otherwise it keeps
            // running and can still reload scene 0 by itself.
            Manager._Manager.CancelInvoke("TimeGoBack_Text");
            print("激励广告播放成功");
            //播出广告
            Together.TGSDK.ShowAd("YOUR_REWARD_SCENE_ID");

        }


        //广告关闭的回调函数
        Together.TGSDK.AdCloseCallback = OnAdClose;
    }


    #region Banner广告


    //显示banner广告
    private void ShowBanner()
    {
        if (PlayerPrefs.HasKey("NoAds") == false)
        {
            // The banner config below spans the full screen width and is Screen.height / 12 tall
            // (integer division), placed at y = height minus that; on a 1920-pixel-tall screen
            // that is 160 pixels at y 1760.
            print("准备播放Banner");
            //创建banner广告
            Together.TGSDK.SetBannerConfig("YOUR_BANNER_SCENE_ID", "TGBannerNormal", 0f, Screen.height - Screen.height / 12, Screen.width, Screen.height / 12, 30);

            if (Together.TGSDK.CouldShowAd("YOUR_BANNER_SCENE_ID"))
            {
                //显示banner广告，此处id须和当前创建的banner广告ID一致
                Together.TGSDK.ShowAd("YOUR_BANNER_SCENE_ID");
                print("Banner播放成功");
            }
        }
    }
    //关闭Banner广告
    public void ColseBanner()
    {
        // Closes the banner by the same scene id that ShowBanner configured and showed.
        print("关闭Banner广告");
        //关闭Banner广告，此处id须和当前创建的banner广告ID一致
        Together.TGSDK.CloseBanner("YOUR_BANNER_SCENE_ID");
    }



    #endregion


}
