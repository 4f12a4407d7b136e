/*
 * Adapts Appodeal's rewarded video to the RewardedVideoAd base. Show clears the reward flag,
 * onRewardedVideoFinished sets it, and onRewardedVideoClosed uses it to decide whether the game is
 * told a reward was earned. Loads, failures and expiry go straight to the base.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using Dalmevan.Sauce.Internal.Analytics;

namespace Dalmevan.Sauce.Internal.Ads.AppodealMediation
{
    public class AppodealRewardedVideo : RewardedVideoAd, IRewardedVideoAdListener
    {
        private static bool _rewardedVideoInitialized;
        private bool _shouldReceivedReward;

        public AppodealRewardedVideo()
            : base("Appodeal", string.Empty, true)
        {
            Appodeal.setRewardedVideoCallbacks(this);
        }

        public override void Show()
        {
            base.Show();
            _shouldReceivedReward = false;
            Appodeal.show(Appodeal.REWARDED_VIDEO);
        }

        #region IRewardedVideoAdListener implementation

        public void onRewardedVideoLoaded(bool precache)
        {
            OnAdLoadedCallback();
        }

        public void onRewardedVideoFailedToLoad()
        {
            OnAdFailedCallback("onRewardedVideoFailedToLoad");
        }

        public void onRewardedVideoShown()
        {
            DebugLog("onRewardedVideoShown");
        }

        public void onRewardedVideoFinished(double amount, string name)
        {
            DebugLog(string.Format("onRewardedVideoFinished: {0}, {1}", name, amount));
            _shouldReceivedReward = true;
        }

        /// <summary>
        /// With a reward pending, Complete(true) runs and clears OnComplete. The close that follows
        /// still refetches but finds no listener, so the game hears true only once. Without a
        /// reward, the game hears false.
        /// </summary>
        public void onRewardedVideoClosed(bool finished)
        {
            if (_shouldReceivedReward)
            {
                OnAdReceivedRewardCallback();
            }
            OnAdClosedCallback();
        }

        public void onRewardedVideoExpired()
        {
            OnAdExpiredCallback();
        }
        #endregion

        public override bool IsLoaded()
        {
            return Appodeal.isLoaded(Appodeal.REWARDED_VIDEO);
        }
    }
}
