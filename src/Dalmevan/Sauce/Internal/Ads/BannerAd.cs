/*
 * Holds a banner's mediation name and ad unit, logs Show and Hide, and gives subclasses callbacks
 * that log an SDK event and then raise the matching public Action if one is set.
 */
using System;

namespace Dalmevan.Sauce.Internal.Ads
{
    /// <summary>
    /// Base class for banners. Subclasses report SDK events through the protected callbacks.
    /// </summary>
    public class BannerAd
    {
        private const string TAG = "BannerAd";
        public Action OnAdLoaded;
        public Action OnAdFailed;
        public Action OnAdClicked;

        protected string _adUnit;
        /// <summary>
        /// Used only in log lines.
        /// </summary>
        private string _mediation;

        public BannerAd(string mediation, string adUnit)
        {
            DebugLog("Creating a banner for ad unit " + adUnit);
            _mediation = mediation;
            _adUnit = adUnit;
        }

        public virtual void Show()
        {
            DebugLog("Show");
        }

        public virtual void Hide()
        {
            DebugLog("Hide");
        }

        /// <summary>
        /// The height is logged but not passed on, since OnAdLoaded takes no arguments.
        /// </summary>
        protected void OnAdLoadedCallback(float height)
        {
            DebugLog("OnAdLoadedCallback, height: " + height);
            if (OnAdLoaded != null)
                OnAdLoaded();
        }

        protected void OnAdFailedCallback(string message)
        {
            DebugLog("OnAdFailedCallback, error: " + message);
            if (OnAdFailed != null)
                OnAdFailed();
        }

        protected void OnAdClickedCallback()
        {
            DebugLog("OnAdClickedCallback");
            if (OnAdClicked != null)
                OnAdClicked();
        }

        protected void DebugLog(string message)
        {
            // Every line carries the mediation and unit, so logs from several banners can be told
            // apart.
            DalmevanLog.Log(TAG, string.Format("BannerAd - Mediation: {0} - AdUnit: {1} - {2}", _mediation, _adUnit, message));
        }
    }
}
