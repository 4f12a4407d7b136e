/*
 * Base class for interstitial ads that keeps a loaded flag and the game's listener delegates, and
 * turns mediation callbacks into listener calls and refetches. A subclass registers with its SDK
 * and calls the protected On...Callback methods. A close runs Complete, which notifies OnComplete
 * once and then refetches; failure and expiry refetch directly. Whether refetching happens at all
 * is fixed at construction by the autofetch flag.
 */
using System;
using Dalmevan.Sauce.Internal.Analytics;

namespace Dalmevan.Sauce.Internal.Ads
{
    public class InterstitialAd
    {
        private const string TAG = "InterstitialAd";
        public Action OnComplete;
        public Action OnAdClicked;
        public Action OnAdLoaded;
        public Action OnAdFailed;
        
        protected string _adUnit;
        private string _mediation;
        private bool _loaded;
        private bool _autofetch;

        public InterstitialAd(string mediation, string adUnit, bool autofetch)
        {
            DebugLog("Creating an interstitial for ad unit " + adUnit);
            _mediation = mediation;
            _adUnit = adUnit;
            _autofetch = autofetch;
        }

        /// <summary>
        /// The base behaviour only clears the loaded flag.
        /// </summary>
        protected virtual void Fetch()
        {
            DebugLog("Fetch");
            _loaded = false;
        }

        protected void AutoFetch()
        {
            if (_autofetch)
                Fetch();
            else
                DebugLog("AUTOFETCH IS DISABLED. IF THIS IS FOR TEST PURPOSES, IGNORE THIS MESSAGE");
        }

        public virtual void Show()
        {
            DebugLog("Show");
        }

        public virtual bool IsLoaded()
        {
            return _loaded;
        }

        /// <summary>
        /// OnComplete is cleared after it runs, so each handler fires once per close and must be
        /// assigned again before the next Show.
        /// </summary>
        protected void Complete()
        {
            _loaded = false;
            if (OnComplete != null)
                OnComplete();
            OnComplete = null;
            AutoFetch();
        }

        public void Destroy()
        {
            DebugLog("Destroy");
            UnregisterEvents();
        }
			
        protected virtual void RegisterEvents()
        {
            DebugLog("RegisterEvents");
        }

        /// <summary>
        /// Clears all four listener delegates so that SDK callbacks arriving after Destroy reach no
        /// game code.
        /// </summary>
        protected virtual void UnregisterEvents()
        {
            DebugLog("UnregisterEvents");
            OnComplete = null;
            OnAdClicked = null;
            OnAdFailed = null;
            OnAdLoaded = null;
        }

        protected void OnAdLoadedCallback()
        {
            DebugLog("OnAdLoadedCallback");
            _loaded = true;
            
            if (OnAdLoaded != null)
                OnAdLoaded();
        }
			
        protected void OnAdClickedCallback()
        {
            DebugLog("OnAdClickedCallback");
            if (OnAdClicked != null)
                OnAdClicked();
        }

        protected void OnAdClosedCallback()
        {
            DebugLog("OnAdClosedCallback");
            Complete();
        }

        protected void OnAdExpiredCallback()
        {
            DebugLog("OnAdExpiredCallback");
            AutoFetch();
        }

        /// <summary>
        /// The refetch starts before OnAdFailed runs, so when autofetch is on, listeners see a
        /// fetch already under way.
        /// </summary>
        protected void OnAdFailedCallback()
        {
            DebugLog("OnAdFailedCallback");
            AutoFetch();
            if (OnAdFailed != null)
                OnAdFailed();
        }

        protected void DebugLog(string message)
        {
            DalmevanLog.Log(TAG, string.Format("InterstitialAd - Mediation: {0} - AdUnit: {1} - {2}", _mediation, _adUnit, message));
        }
    }
}
