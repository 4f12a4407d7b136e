/*
 * Drives the Appodeal bottom banner through the BannerAd base. Show asks the SDK to display the
 * banner if one is loaded; otherwise it records a pending show, which onBannerLoaded carries out
 * once the SDK reports a load. Hide either hides a banner already handed to the SDK or cancels
 * that pending show. The two flags are shared between these public calls and the SDK listener
 * methods, which the constructor registers with Appodeal.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using Dalmevan.Sauce.Internal.Analytics;

namespace Dalmevan.Sauce.Internal.Ads.AppodealMediation
{
    public class AppodealBanner : BannerAd, IBannerAdListener
    {
        private bool _showAfterLoad;
        private bool _shown;

        public AppodealBanner()
            : base("Appodeal", string.Empty)
        {
            Appodeal.setBannerCallbacks(this);
        }

        public override void Show()
        {
            base.Show();

            // _shown is cleared on every Show and set again once the SDK is asked to show, so a
            // Hide before onBannerShown still hides; while the banner waits for a load, a Hide
            // cancels the pending show instead.
            _shown = false;

            if (Appodeal.isLoaded(Appodeal.BANNER_BOTTOM))
            {
                Appodeal.show(Appodeal.BANNER_BOTTOM);
                _shown = true;
            }
            else
            {
                _showAfterLoad = true;
            }
        }

        public override void Hide()
        {
            base.Hide();

            if (_shown)
            {
                Appodeal.hide(Appodeal.BANNER);
            }
            else
            {
                _showAfterLoad = false;
            }
        }

        #region IBannerAdListener implementation

        /// <summary>
        /// Reports the loaded height to the base first, then replays a Show that was waiting. The
        /// flag is cleared before Show, so the replay cannot queue itself again.
        /// </summary>
        public void onBannerLoaded(float height, bool isPrecache)
        {
            OnAdLoadedCallback(height);

            if (_showAfterLoad)
            {
                _showAfterLoad = false;
                Show();
            }
        }

        public void onBannerFailedToLoad()
        {
            OnAdFailedCallback("onBannerFailedToLoad");
        }

        public void onBannerShown()
        {
            _shown = true;
            DebugLog("onBannerShown");
        }

        public void onBannerClicked()
        {
            TenjinWrapper.TrackTenjinCustomEvent("banner_click");
            OnAdClickedCallback();
        }

        public void onBannerExpired()
        {
            DebugLog("onBannerExpired");
        }
        #endregion
    }
}
