/*
 * Base class for rewarded video ads that tracks whether an ad is loaded or being fetched. It
 * reports the outcome of each show through OnComplete, passing true only for a granted reward.
 * Subclasses call the protected callbacks from their SDK listener: a load sets the flags and a
 * failed load refetches. A reward, a close or a failure to play all end in Complete, which
 * notifies once and refetches when autofetch was enabled at construction.
 */
using System;

namespace Dalmevan.Sauce.Internal.Ads
{
    public class RewardedVideoAd
    {
        private const string TAG = "RewardedVideoAd";
        public Action<bool> OnComplete;
        public Action OnAdLoaded;
        public Action OnAdFailed;
        
        protected string _adUnit;
        private string _mediation;
        private bool _loaded;
        private bool _autofetch;
        /// <summary>
        /// True between Fetch and the next load or failed-load callback.
        /// </summary>
        protected bool IsFetching;

        public RewardedVideoAd(string mediation, string adUnit, bool autofetch)
        {
            DebugLog("Creating an rewarded video for ad unit " + adUnit);
            _mediation = mediation;
            _adUnit = adUnit;
            _autofetch = autofetch;
        }

        protected virtual void Fetch()
        {
            DebugLog("Fetch");
            _loaded = false;
            IsFetching = true;
        }

        protected void AutoFetch()
        {
            if (_autofetch)
                Fetch();
            else
                DebugLog("AUTOFETCH IS DISABLED. IF THIS IS FOR TEST PURPOSES, IGNORE THIS MESSAGE");
        }

        /// <summary>
        /// Clears the loaded flag as soon as a show starts, so the same ad is not reported ready
        /// again before a new load arrives.
        /// </summary>
        public virtual void Show()
        {
            DebugLog("Show");
            _loaded = false;
        }

        /// <summary>
        /// Runs OnComplete with the result and then removes it. So when a reward is followed by a
        /// close, true is reported and the close's false goes to no one.
        /// </summary>
        protected void Complete(bool complete)
        {
            _loaded = false;
            if (OnComplete != null)
                OnComplete(complete);
            OnComplete = null;
            AutoFetch();
        }

        public virtual bool IsLoaded()
        {
            return _loaded;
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

        protected virtual void UnregisterEvents()
        {
            DebugLog("UnregisterEvents");
            OnComplete = null;
            OnAdLoaded = null;
            OnAdFailed = null;
        }

        protected void OnAdLoadedCallback()
        {
            DebugLog("OnAdLoadedCallback");
            _loaded = true;
            IsFetching = false;
            
            if (OnAdLoaded != null)
                OnAdLoaded();
        }

        protected void OnAdFailedCallback(string errorMsg)
        {
            DebugLog("OnAdFailedCallback, error: " + errorMsg);
            IsFetching = false;
            AutoFetch();

            if (OnAdFailed != null)
                OnAdFailed();
        }

        /// <summary>
        /// A failure to play ends the show like a close without reward, reporting false.
        /// </summary>
        protected void OnAdFailedToPlayCallback(string errorMsg)
        {
            DebugLog("OnAdFailedToPlayCallback, error: " + errorMsg);
            Complete(false);
        }

        protected void OnAdExpiredCallback()
        {
            DebugLog("OnAdExpiredCallback");
            AutoFetch();
        }

        protected void OnAdClosedCallback()
        {
            DebugLog("OnAdClosedCallback");
            Complete(false);
        }

        protected void OnAdReceivedRewardCallback()
        {
            DebugLog("OnAdReceivedRewardCallback");
            Complete(true);
        }

        protected void DebugLog(string message)
        {
            DalmevanLog.Log(TAG, string.Format("RewardedVideoAd - Mediation: {0} - AdUnit: {1} - {2}", _mediation, _adUnit, message));
        }
    }
}
