using System.Collections.Generic;
using Dalmevan.Sauce.Internal.Ads;
using UnityEngine.Purchasing;

namespace Dalmevan.Sauce
{
    /// <summary>
    /// The SDK's settings for this game. The keys and ids are placeholders.
    /// </summary>
    public static class DalmevanSettings
    {
        public static string AppodealAppKey = "appodeal-app-key-placeholder";

        /// <summary>
        /// Appodeal needs no unit ids, so its banner and interstitial units only mark the formats as
        /// wanted. The rewarded video unit is a VidCoin placement code.
        /// </summary>
        public static AdUnits AdUnits = new AdUnits("appodeal-banner", "appodeal-interstitial", "vidcoin-placement-placeholder");

        public static string VidCoinGameId = "vidcoin-game-id-placeholder";

        public static string TenjinApiKey = "TENJIN-API-KEY-PLACEHOLDER";

        /// <summary>
        /// Games counted by DalmevanAds.OnGamePlayed before an interstitial may show again.
        /// </summary>
        public static int GamesBetweenInterstitials = 2;

        public static Dictionary<string, ProductType> Products = new Dictionary<string, ProductType>
        {
            { "com.moonlight.cube.iap.noads", ProductType.NonConsumable },
            { "com.moonlight.cube.iap.20diamonds", ProductType.Consumable },
            { "com.moonlight.cube.iap.55diamonds", ProductType.Consumable },
            { "com.moonlight.cube.iap.155diamonds", ProductType.Consumable },
            { "com.moonlight.cube.iap.240diamonds", ProductType.Consumable },
            { "com.moonlight.cube.iap.625diamonds", ProductType.Consumable },
            { "com.moonlight.cube.iap.1300diamonds", ProductType.Consumable }
        };
    }
}
