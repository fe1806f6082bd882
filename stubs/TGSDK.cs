// Stand-in for the TGSDK ad SDK (namespace Together), a plain one: no ad is fetched or shown. Each call
// prints one line. A banner stays until CloseBanner; any other ad stays open until the host closes it.
using System;

namespace Together
{
    public static class TGSDK
    {
        public static Action<string> PreloadAdSuccessCallback, PreloadAdFailedCallback;
        public static Action<string, string> AdShowSuccessCallback;
        public static Action<string, string, string> AdShowFailedCallback;
        public static Action<string, string, bool> AdCloseCallback;

        /// <summary>The scene of the open full-screen ad and of the shown banner, null when none.</summary>
        public static string OpenAd, Banner;

        static bool preloaded;
        static string bannerScene;

        public static void Initialize(string appId) => Log("Initialize " + appId);

        public static void PreloadAd()
        {
            preloaded = true;
            Log("PreloadAd");
            PreloadAdSuccessCallback?.Invoke("preloaded");
        }

        public static bool CouldShowAd(string scene)
        {
            Log($"CouldShowAd {scene}: {preloaded}");
            return preloaded;
        }

        public static void ShowAd(string scene)
        {
            if (scene == bannerScene) Banner = scene;
            else OpenAd = scene;
            Log("ShowAd " + scene);
            AdShowSuccessCallback?.Invoke(scene, "stand-in");
        }

        public static void SetBannerConfig(string scene, string type, float x, float y, float width, float height, int interval)
        {
            bannerScene = scene;
            Log($"SetBannerConfig {scene} {type} at {x},{y} size {width}x{height}");
        }

        public static void CloseBanner(string scene)
        {
            if (Banner == scene) Banner = null;
            Log("CloseBanner " + scene);
        }

        /// <summary>For the host: the open ad closes, watched to its reward or skipped.</summary>
        public static void CloseAd(bool watched)
        {
            var scene = OpenAd;
            if (scene == null) return;
            OpenAd = null;
            Log($"ad {scene} closed, reward: {watched}");
            AdCloseCallback?.Invoke(scene, "stand-in", watched);
        }

        static void Log(string line) => Console.WriteLine("TGSDK: " + line);
    }
}
