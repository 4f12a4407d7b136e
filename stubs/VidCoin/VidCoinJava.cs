// Stand-in for the Java classes that VidCoinAndroid reaches through AndroidJavaClass: Unity's UnityPlayer, VidCoin's Android SDK and its Unity bridge.
using System;
using System.Collections;
using System.Collections.Generic;
using com.vidcoin.unitybridge;
using UnityEngine;
using Plugin = Vidcoin.VidCoin;

namespace com.unity3d.player
{
    /// <summary>
    /// currentActivity is a bare object here, where Unity's player class gives the game's Android
    /// activity.
    /// </summary>
    public class UnityPlayer
    {
        /// <summary>The game's activity.</summary>
        public static object currentActivity = new object();
    }
}

namespace com.vidcoin.sdkandroid.extensions
{
    class VidCoinRunner : MonoBehaviour
    {
    }

    /// <summary>Once initialised with a game id it has a video for any placement; a video plays 3 s of game time.</summary>
    public class VidCoin
    {
        static VidCoin instance;
        static VidCoinRunner runner;
        string gameId;
        VCUnityBridge callback;
        string playing;
        Coroutine playRoutine;
        bool verbose;

        public static VidCoin getInstance()
        {
            if (instance == null)
                instance = new VidCoin();
            return instance;
        }

        /// <summary>The campaigns come on the next frame.</summary>
        public void init(object activity, string gameId)
        {
            Debug.Log("[VidCoin] init " + gameId);
            this.gameId = gameId;
            After(0, () => callback?.Send(Plugin.OnCampaignsUpdate));
        }

        public void setVidCoinCallBack(VCUnityBridge callback)
        {
            this.callback = callback;
        }

        public void setVerboseTag(bool verbose)
        {
            this.verbose = verbose;
            Debug.Log("[VidCoin] verbose " + this.verbose);
        }

        public bool videoIsAvailableForPlacement(string placementCode)
        {
            return gameId != null;
        }

        public void playAdForPlacement(object activity, string placementCode, int animation)
        {
            if (gameId == null || playing != null)
                return;
            Debug.Log("[VidCoin] view will appear: " + placementCode);
            playing = placementCode;
            playRoutine = After(3f, () => End(Plugin.VCStatusCode.VCStatusCodeSuccess));
            callback?.Send(Plugin.OnViewWillAppear);
        }

        /// <summary>For the start: closes the playing video as a tap on its close button would.</summary>
        public static bool closeShowingAd()
        {
            if (instance == null || instance.playing == null)
                return false;
            instance.End(Plugin.VCStatusCode.VCStatusCodeCancel);
            return true;
        }

        void End(Plugin.VCStatusCode status)
        {
            string placementCode = playing;
            playing = null;
            runner.StopCoroutine(playRoutine);
            Debug.Log("[VidCoin] view did disappear: " + placementCode + ", " + status);
            if (callback == null)
                return;
            callback.Send(Plugin.OnViewDidDisappear, placementCode, (int)status);
            if (status == Plugin.VCStatusCode.VCStatusCodeSuccess)
                callback.Send(Plugin.OnDidValidateView, placementCode, (int)status);
            callback.Send(Plugin.OnCampaignsUpdate);
        }

        static Coroutine After(float seconds, Action action)
        {
            if (!runner)
                runner = new GameObject("[VidCoin]").AddComponent<VidCoinRunner>();
            return runner.StartCoroutine(Wait(seconds, action));
        }

        static IEnumerator Wait(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }
    }
}

namespace com.vidcoin.unitybridge
{
    /// <summary>Sends the SDK's events back to Unity: to the plug-in's handler lists, a status as its VCStatusCode.</summary>
    public class VCUnityBridge
    {
        public static VCUnityBridge INSTANCE;
        static string userId;
        static string birthYear;
        static string gender;

        public static void InitializeInstance()
        {
            if (INSTANCE == null)
                INSTANCE = new VCUnityBridge();
        }

        public static void UpdateUserInfos(string userId, string birthYear, string gender)
        {
            VCUnityBridge.userId = userId;
            VCUnityBridge.birthYear = birthYear;
            VCUnityBridge.gender = gender;
            Debug.Log("[VidCoin] user " + VCUnityBridge.userId + ", born " + VCUnityBridge.birthYear + ", gender " + VCUnityBridge.gender);
        }

        internal void Send(List<Action> handlers)
        {
            foreach (Action handler in handlers.ToArray())
                handler();
        }

        internal void Send(List<Action<Dictionary<string, object>>> handlers, string placementCode, int status)
        {
            Dictionary<string, object> viewInfo = new Dictionary<string, object>
            {
                { "placementCode", placementCode },
                { "statusCode", (Plugin.VCStatusCode)status }
            };
            foreach (Action<Dictionary<string, object>> handler in handlers.ToArray())
                handler(viewInfo);
        }
    }
}
