/*
 * Owns the game's ad objects and the rules for when they may show. Initialize runs once, lazily,
 * from the first banner, forced-interstitial or rewarded-video call; it picks formats from the
 * settings' units, starts Appodeal with their flags and, when a rewarded unit is set, also
 * VidCoin. A shared _showing flag is set before a full-screen ad shows and cleared in the
 * completion callback wrapped around the caller's. Interstitials are further held back by a count
 * of played games that resets when one actually shows.
 */
using System;
using AppodealAds.Unity.Api;
using Dalmevan.Sauce.Internal.Ads.AppodealMediation;
using Dalmevan.Sauce.Internal.Ads.VidCoinMediation;
using Vidcoin;

namespace Dalmevan.Sauce.Internal.Ads
{
    /// <summary>
    /// Creates the ads from the settings on first use: a blank unit means that format is not
    /// wanted, empty AdUnits means all three. The rewarded unit is a VidCoin placement, used when
    /// Appodeal has no rewarded video loaded. One full-screen ad shows at a time; when none can
    /// show, the callback runs at once.
    /// </summary>
    public static class DalmevanAds
    {
        private const string TAG = "DalmevanAds";
        private static bool _initialized;
        private static bool _showing;
        /// <summary>
        /// Raised by OnGamePlayed and reset to 0 only when an interstitial really shows, so a
        /// refused show keeps the count and the next request tries again.
        /// </summary>
        private static int _gamesSinceInterstitial;
        private static BannerAd _banner;
        private static InterstitialAd _interstitial;
        private static RewardedVideoAd _rewardedVideo;
        private static RewardedVideoAd _vidcoinRewardedVideo;

        private static void Initialize()
        {
            if (_initialized)
                return;
            _initialized = true;

            AdUnits units = DalmevanSettings.AdUnits;
            // One flag per wanted format, OR-ed together for a single Appodeal.initialize call.
            int adTypes = 0;
            if (units.IsEmpty() || !string.IsNullOrEmpty(units.BannerAdUnit))
            {
                _banner = new AppodealBanner();
                adTypes |= Appodeal.BANNER;
            }
            if (units.IsEmpty() || !string.IsNullOrEmpty(units.InterstitialAdUnit))
            {
                _interstitial = new AppodealInterstitial();
                adTypes |= Appodeal.INTERSTITIAL;
            }
            if (units.IsEmpty() || !string.IsNullOrEmpty(units.RewardedVideoAdUnit))
            {
                _rewardedVideo = new AppodealRewardedVideo();
                adTypes |= Appodeal.REWARDED_VIDEO;
            }
            DalmevanLog.Log(TAG, "Initialize Appodeal, ad types " + adTypes);
            Appodeal.initialize(DalmevanSettings.AppodealAppKey, adTypes);

            // Not tested with IsEmpty, so empty AdUnits gets no VidCoin fallback.
            if (!string.IsNullOrEmpty(units.RewardedVideoAdUnit))
            {
                _vidcoinRewardedVideo = new VidcoinRewardedVideo(units.RewardedVideoAdUnit);
                VidCoin.StartWithGameId(DalmevanSettings.VidCoinGameId);
            }
        }

        public static void ShowBanner()
        {
            Initialize();
            // Premium is checked on each show, not at creation, so a banner object exists for
            // premium players too.
            if (_banner != null && !DalmevanSauce.IsPremium())
                _banner.Show();
        }

        public static void HideBanner()
        {
            Initialize();
            _banner?.Hide();
        }

        public static void OnGamePlayed()
        {
            _gamesSinceInterstitial++;
            DalmevanLog.Log(TAG, "OnGamePlayed: " + _gamesSinceInterstitial + " since the last interstitial");
        }

        /// <summary>
        /// Shows one only once OnGamePlayed has counted the settings' number of games since the last.
        /// </summary>
        public static void ShowInterstitial(Action onComplete)
        {
            // With GamesBetweenInterstitials at 2, one finished game leaves the count at 1 and
            // completes at once; after the second the count is 2 and a show is tried, with
            // ForceShowInterstitial doing the Initialize.
            if (_gamesSinceInterstitial < DalmevanSettings.GamesBetweenInterstitials)
                onComplete?.Invoke();
            else
                ForceShowInterstitial(onComplete);
        }

        /// <summary>
        /// Whatever the count of games; premium players see none.
        /// </summary>
        public static void ForceShowInterstitial(Action onComplete)
        {
            Initialize();
            // Each refusal still runs the callback at once, so callers continue without waiting.
            if (_showing || DalmevanSauce.IsPremium() || _interstitial == null || !_interstitial.IsLoaded())
            {
                DalmevanLog.Log(TAG, "No interstitial to show");
                onComplete?.Invoke();
                return;
            }
            _gamesSinceInterstitial = 0;
            _showing = true;
            // Replaces any earlier handler on the shared interstitial, so only the latest caller
            // is told when it ends.
            _interstitial.OnComplete = () =>
            {
                _showing = false;
                onComplete?.Invoke();
            };
            _interstitial.Show();
        }

        public static bool IsRewardedVideoAvailable()
        {
            return AvailableRewardedVideo() != null;
        }

        public static void ShowRewardedVideo(Action<bool> onComplete)
        {
            RewardedVideoAd rewardedVideo = AvailableRewardedVideo();
            if (_showing || rewardedVideo == null)
            {
                DalmevanLog.Log(TAG, "No rewarded video to show");
                onComplete?.Invoke(false);
                return;
            }
            _showing = true;
            // The ad's own result is passed through unchanged; a refusal above reports false
            // instead.
            rewardedVideo.OnComplete = complete =>
            {
                _showing = false;
                onComplete?.Invoke(complete);
            };
            rewardedVideo.Show();
        }

        private static RewardedVideoAd AvailableRewardedVideo()
        {
            Initialize();
            // Appodeal's rewarded video is preferred; VidCoin's is used only when Appodeal has
            // none loaded.
            if (_rewardedVideo != null && _rewardedVideo.IsLoaded())
                return _rewardedVideo;
            if (_vidcoinRewardedVideo != null && _vidcoinRewardedVideo.IsLoaded())
                return _vidcoinRewardedVideo;
            return null;
        }
    }
}
