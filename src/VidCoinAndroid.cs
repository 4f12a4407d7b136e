using System.Collections.Generic;
using UnityEngine;

#if UNITY_ANDROID
public class VidCoinAndroid : MonoBehaviour
{
  public static void StartWithGameId (string GameId)
  {
    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
    {
      AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
      if (currentActivity == null)
      {
        UnityEngine.Debug.LogError ("[VidCoin][ERROR] ACTIVITY INSTANCE IS NULL");
      }
      using (AndroidJavaClass VidJC = new AndroidJavaClass ("com.vidcoin.sdkandroid.extensions.VidCoin"))
      {
        AndroidJavaObject vidCoinInstance = VidJC.CallStatic<AndroidJavaObject> ("getInstance");
        using (AndroidJavaClass bridgeJC = new AndroidJavaClass("com.vidcoin.unitybridge.VCUnityBridge")) {
          bridgeJC.CallStatic ("InitializeInstance");
          AndroidJavaObject bridge = bridgeJC.GetStatic<AndroidJavaObject> ("INSTANCE");
          vidCoinInstance.Call ("init", currentActivity, GameId);
          vidCoinInstance.Call ("setVidCoinCallBack", bridge);
        }
      }
    }
  }

  public static bool VideoIsAvailableForPlacement (string placementCode)
  {
    bool result = false;
    using (AndroidJavaClass VidJC = new AndroidJavaClass ("com.vidcoin.sdkandroid.extensions.VidCoin"))
    {
      AndroidJavaObject vidCoinInstance = VidJC.CallStatic<AndroidJavaObject> ("getInstance");
      result = vidCoinInstance.Call<bool> ("videoIsAvailableForPlacement", placementCode);
    }
    return result;
  }

  public static void PlayAdForPlacementCode (string placementCode, int animation)
  {
    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
    {
      AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject> ("currentActivity");
      using (AndroidJavaClass VidJC = new AndroidJavaClass ("com.vidcoin.sdkandroid.extensions.VidCoin"))
      {
        AndroidJavaObject vidCoinInstance = VidJC.CallStatic<AndroidJavaObject> ("getInstance");
        vidCoinInstance.Call ("playAdForPlacement", currentActivity, placementCode, animation);
      }
    }
  }

  public static void SetVerboseTag (bool verbose)
  {
    using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
    {
      using (AndroidJavaClass VidJC = new AndroidJavaClass ("com.vidcoin.sdkandroid.extensions.VidCoin"))
      {
        AndroidJavaObject vidCoinInstance = VidJC.CallStatic<AndroidJavaObject> ("getInstance");
        vidCoinInstance.Call ("setVerboseTag", verbose);
      }
    }
  }

  public static void UpdateUserDictionary (Dictionary<string, string> userDictionary)
    {
      using (AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
      {
        using (AndroidJavaClass bridgeJC = new AndroidJavaClass ("com.vidcoin.unitybridge.VCUnityBridge"))
        {
          string userID = string.Empty;
          string gender = string.Empty;
          string birthYear = string.Empty;
          if (userDictionary.ContainsKey ("userGameId")) {
            userID = userDictionary ["userGameId"];
          }
          if (userDictionary.ContainsKey ("birthYear")) {
            birthYear = userDictionary ["birthYear"];
          }
          if (userDictionary.ContainsKey ("gender")) {
            gender = userDictionary ["gender"];
          }
          bridgeJC.CallStatic ("UpdateUserInfos", userID, birthYear, gender);
        }
      }
    }
}
#endif
