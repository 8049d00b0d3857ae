// Stand-in for the ad SDK behind TechMgr.Ad (rewarded video, interstitial, banner): no network here.
// Loading makes an ad ready at once; showing one "plays" it at once and prints what a player would see.
using System;

namespace TechMgr
{
    public static class Ad
    {
        public static event Action OnBannerLoaded;
        public static event Action OnVideoClosed;
        public static event Action<string, double> OnVideoRewarded;

        static bool videoReady, interstitialReady;

        public static bool HasVideo() => videoReady;
        public static void LoadVideo() => videoReady = true;

        /// <summary>Plays the loaded video at once: rewarded, then closed.</summary>
        public static void ShowVideo()
        {
            if (!videoReady) { Console.WriteLine("[ad] no video ready"); return; }
            videoReady = false;
            Console.WriteLine("[ad] video shown");
            OnVideoRewarded?.Invoke("", 0);
            OnVideoClosed?.Invoke();
        }

        public static bool HasInterstitial() => interstitialReady;
        public static void LoadInterstitial() => interstitialReady = true;

        public static void ShowInterstitial()
        {
            if (!interstitialReady) { Console.WriteLine("[ad] no interstitial ready"); return; }
            interstitialReady = false;
            Console.WriteLine("[ad] interstitial shown");
        }

        public static void LoadBanner() => OnBannerLoaded?.Invoke();
        public static void ShowBanner() => Console.WriteLine("[ad] banner shown");
    }
}
