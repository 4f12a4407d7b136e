// Stand-in for Appodeal's Unity plug-in (AppodealAds.Unity): each asked-for type loads 1 s of game time after initialize; a full-screen ad plays 3 s.
using System;
using System.Collections;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Common
{
    public interface IBannerAdListener
    {
        void onBannerLoaded(float height, bool isPrecache);
        void onBannerFailedToLoad();
        void onBannerShown();
        void onBannerClicked();
        void onBannerExpired();
    }

    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded(bool isPrecache);
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
        void onInterstitialExpired();
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded(bool precache);
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(double amount, string name);
        void onRewardedVideoClosed(bool finished);
        void onRewardedVideoExpired();
    }
}

namespace AppodealAds.Unity.Api
{
    class AppodealRunner : MonoBehaviour
    {
    }

    public class Appodeal
    {
        public const int INTERSTITIAL = 1;
        public const int BANNER = 2;
        public const int BANNER_BOTTOM = 4;
        public const int REWARDED_VIDEO = 8;

        /// <summary>Whether the banner is on screen now.</summary>
        public static bool bannerShowing;

        static int loaded;
        static int playing;
        static Coroutine playRoutine;
        static AppodealRunner runner;
        static IBannerAdListener banner;
        static IInterstitialAdListener interstitial;
        static IRewardedVideoAdListener rewardedVideo;

        /// <summary>
        /// Each asked-for type loads after 1 s of game time and never fails in this stub. The real
        /// plug-in loads over the network, can fail, and then calls the failed-to-load callbacks.
        /// </summary>
        public static void initialize(string appKey, int adTypes)
        {
            Debug.Log("[Appodeal] initialize " + appKey);
            foreach (int kind in new[] { INTERSTITIAL, BANNER, REWARDED_VIDEO })
            {
                if ((Kind(adTypes) & kind) != 0)
                    Load(kind);
            }
        }

        public static void setBannerCallbacks(IBannerAdListener listener)
        {
            banner = listener;
        }

        public static void setInterstitialCallbacks(IInterstitialAdListener listener)
        {
            interstitial = listener;
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
        {
            rewardedVideo = listener;
        }

        public static bool isLoaded(int adType)
        {
            return (loaded & Kind(adType)) != 0;
        }

        /// <summary>False, and nothing happens, when the type is not loaded or a full-screen ad is playing.</summary>
        public static bool show(int adType)
        {
            int kind = Kind(adType);
            if ((loaded & kind) == 0 || (kind != BANNER && playing != 0))
                return false;
            Debug.Log("[Appodeal] " + Name(kind) + " shown");
            if (kind == BANNER)
            {
                bannerShowing = true;
                banner?.onBannerShown();
                return true;
            }
            loaded &= ~kind;
            playing = kind;
            // In this stub every full-screen ad ends by itself after 3 s as finished. Real ads run
            // for their own length and close when the user closes them.
            playRoutine = After(3f, () => End(true));
            if (kind == INTERSTITIAL)
                interstitial?.onInterstitialShown();
            else
                rewardedVideo?.onRewardedVideoShown();
            return true;
        }

        public static void hide(int adType)
        {
            if (Kind(adType) == BANNER && bannerShowing)
            {
                bannerShowing = false;
                Debug.Log("[Appodeal] banner hidden");
            }
        }

        /// <summary>For the start: closes the playing interstitial or rewarded video as a tap on its close button would.</summary>
        public static bool closeShowingAd()
        {
            if (playing == 0)
                return false;
            End(false);
            return true;
        }

        /// <summary>For the start: a tap on the banner, if it is showing.</summary>
        public static bool clickBanner()
        {
            if (!bannerShowing)
                return false;
            Debug.Log("[Appodeal] banner clicked");
            banner?.onBannerClicked();
            return true;
        }

        /// <summary>BANNER_BOTTOM counts as BANNER.</summary>
        static int Kind(int adType)
        {
            return (adType & BANNER_BOTTOM) != 0 ? (adType & ~BANNER_BOTTOM) | BANNER : adType;
        }

        static string Name(int kind)
        {
            return kind == BANNER ? "banner" : kind == INTERSTITIAL ? "interstitial" : "rewarded video";
        }

        static void Load(int kind)
        {
            After(1f, () =>
            {
                loaded |= kind;
                Debug.Log("[Appodeal] " + Name(kind) + " loaded");
                if (kind == BANNER)
                    banner?.onBannerLoaded(50, false);
                else if (kind == INTERSTITIAL)
                    interstitial?.onInterstitialLoaded(false);
                else
                    rewardedVideo?.onRewardedVideoLoaded(false);
            });
        }

        /// <summary>A rewarded video pays only when it played to its end; the next one loads 1 s later.</summary>
        static void End(bool finished)
        {
            int kind = playing;
            playing = 0;
            runner.StopCoroutine(playRoutine);
            Load(kind);
            if (kind == INTERSTITIAL)
            {
                Debug.Log("[Appodeal] interstitial closed");
                interstitial?.onInterstitialClosed();
                return;
            }
            if (finished)
            {
                Debug.Log("[Appodeal] rewarded video finished");
                // This stub always pays 1 named "reward", whereas the real plug-in reports the
                // amount and name set up for the placement.
                rewardedVideo?.onRewardedVideoFinished(1, "reward");
            }
            Debug.Log("[Appodeal] rewarded video closed");
            rewardedVideo?.onRewardedVideoClosed(finished);
        }

        static Coroutine After(float seconds, Action action)
        {
            if (!runner)
                runner = new GameObject("[Appodeal]").AddComponent<AppodealRunner>();
            return runner.StartCoroutine(Wait(seconds, action));
        }

        static IEnumerator Wait(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }
    }
}
