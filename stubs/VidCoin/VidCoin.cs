// Stand-in for VidCoin's Unity plug-in (Vidcoin.VidCoin): on Android its calls go through VidCoinAndroid, and the Java bridge calls its handler lists back.
using System;
using System.Collections.Generic;

namespace Vidcoin
{
    public static class VidCoin
    {
        public enum VCStatusCode
        {
            VCStatusCodeSuccess,
            VCStatusCodeError,
            VCStatusCodeCancel
        }

        public static List<Action> OnCampaignsUpdate = new List<Action>();
        public static List<Action<Dictionary<string, object>>> OnDidValidateView = new List<Action<Dictionary<string, object>>>();
        public static List<Action> OnViewWillAppear = new List<Action>();
        public static List<Action<Dictionary<string, object>>> OnViewDidDisappear = new List<Action<Dictionary<string, object>>>();

        public static void StartWithGameId(string gameId)
        {
#if UNITY_ANDROID
            VidCoinAndroid.StartWithGameId(gameId);
#endif
        }

        public static bool VideoIsAvailableForPlacement(string placementCode)
        {
#if UNITY_ANDROID
            return VidCoinAndroid.VideoIsAvailableForPlacement(placementCode);
#else
            return false;
#endif
        }

        public static void PlayAdForPlacementCode(string placementCode)
        {
#if UNITY_ANDROID
            VidCoinAndroid.PlayAdForPlacementCode(placementCode, 0);
#endif
        }
    }
}
