/*
 * Connects the VidCoin SDK's callbacks to the RewardedVideoAd lifecycle for one placement code
 * held in _adUnit. Handlers are added at construction, and UnregisterEvents removes the same four.
 * A campaign update reports the ad as loaded or failed, depending on whether this placement has a
 * video available. When a view disappears, a reward is reported only on success, followed by a
 * close.
 */
using System;
using System.Collections.Generic;
using Vidcoin;

namespace Dalmevan.Sauce.Internal.Ads.VidCoinMediation
{
    public class VidcoinRewardedVideo : RewardedVideoAd
    {

	    private static bool _rewardedVideoInitialized;

	    /// <summary>
	    /// Each instance adds its own handlers to the SDK's lists during construction, and they
	    /// stay there until UnregisterEvents runs.
	    /// </summary>
	    public VidcoinRewardedVideo(string adUnit) : base("Vidcoin", adUnit, true)
	    {
		    RegisterEvents();
	    }

	    public override void Show()
	    {
		    base.Show();
		    VidCoin.PlayAdForPlacementCode(_adUnit);
	    }

	    public override bool IsLoaded()
	    {
		    return VidCoin.VideoIsAvailableForPlacement(_adUnit);
	    }

	    protected override void RegisterEvents()
	    {
		    base.RegisterEvents();
		    VidCoin.OnCampaignsUpdate.Add(OnCampaignUpdate);
		    VidCoin.OnDidValidateView.Add(OnDidValidateView);
		    VidCoin.OnViewWillAppear.Add(OnViewWillAppear);
		    VidCoin.OnViewDidDisappear.Add(OnViewDidDisappear);
	    }

	    protected override void UnregisterEvents()
	    {
		    base.UnregisterEvents();
		    VidCoin.OnCampaignsUpdate.Remove(OnCampaignUpdate);
		    VidCoin.OnDidValidateView.Remove(OnDidValidateView);
		    VidCoin.OnViewWillAppear.Remove(OnViewWillAppear);
		    VidCoin.OnViewDidDisappear.Remove(OnViewDidDisappear);
	    }

	    /// <summary>
	    /// Every campaign update re-checks this placement, whichever placement the update concerns,
	    /// so loaded or failed can be reported repeatedly.
	    /// </summary>
	    private void OnCampaignUpdate()
	    {
		    if (IsLoaded())
		    {
			    OnAdLoadedCallback();
		    }
		    else
		    {
			    OnAdFailedCallback("OnCampaignUpdate");
		    }
	    }

	    private void OnViewDidDisappear(Dictionary<string, object> viewInfo)
	    {
		    // Every instance's handler is on the static list: only this placement's view is its own.
		    if ((string) viewInfo["placementCode"] != _adUnit)
			    return;

		    // Success reports a reward before the close, and error or cancel close without a
		    // reward; any other status throws, so no close is reported.
		    switch ((VidCoin.VCStatusCode) viewInfo["statusCode"])
		    {
			    case VidCoin.VCStatusCode.VCStatusCodeSuccess:
				    OnAdReceivedRewardCallback();
				    break;
			    case VidCoin.VCStatusCode.VCStatusCodeError:
				    break;
			    case VidCoin.VCStatusCode.VCStatusCodeCancel:
				    break;
			    default:
				    throw new ArgumentOutOfRangeException();
		    }

		    OnAdClosedCallback();
	    }

	    private void OnDidValidateView(Dictionary<string, object> viewInfo)
	    {
		    DebugLog("OnDidValidateView");
	    }

	    private void OnViewWillAppear()
	    {
		    DebugLog("OnViewWillAppear");
	    }

    }
}
