/*
 * Adapts Appodeal's interstitial to the InterstitialAd base. The constructor registers this object
 * as Appodeal's interstitial listener, and Show asks the SDK to display the ad. Each SDK callback
 * is forwarded to the base, which updates its state, runs the game's listeners and refetches as
 * configured.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using Dalmevan.Sauce.Internal.Analytics;

namespace Dalmevan.Sauce.Internal.Ads.AppodealMediation
{
    public class AppodealInterstitial : InterstitialAd, IInterstitialAdListener
    {
        public AppodealInterstitial()
            : base("Appodeal", string.Empty, true)
        {
            Appodeal.setInterstitialCallbacks(this);
        }

        public override void Show()
        {
            base.Show();
            Appodeal.show(Appodeal.INTERSTITIAL);
        }

        #region IInterstitialAdListener implementation

        public void onInterstitialLoaded(bool isPrecache)
        {
            OnAdLoadedCallback();
        }

        public void onInterstitialFailedToLoad()
        {
            OnAdFailedCallback();
        }
        
        public void onInterstitialShown()
        {
            DebugLog("onInterstitialShown");
        }

        public void onInterstitialClosed()
        {
            OnAdClosedCallback();
        }
			
        /// <summary>
        /// Tracks the click as a Tenjin custom event before notifying the game's click listener.
        /// </summary>
        public void onInterstitialClicked()
        {
            TenjinWrapper.TrackTenjinCustomEvent("fs_click");
            OnAdClickedCallback();
        }

        public void onInterstitialExpired()
        {
            OnAdExpiredCallback();
        }
        #endregion
        
        /// <summary>
        /// Reads readiness from the SDK rather than from the base class's flag, which only the load
        /// callbacks set.
        /// </summary>
        public override bool IsLoaded()
        {
            return Appodeal.isLoaded(Appodeal.INTERSTITIAL);
        }
    }
}
