/*
 * Gives the game one entry point for in-app purchases, a saved premium flag, ads and event
 * tracking. The store side uses Unity IAP: RegisterPurchaseDelegate registers every product from
 * the settings and starts initialization, and the nested listener keeps the controller and
 * extension provider in static fields once the store is ready, then relays each store event to the
 * delegate. Until then prices read empty, purchases fail at once and restores do nothing. Ad calls
 * pass straight to DalmevanAds, and the premium flag lives in PlayerPrefs, read there on each
 * check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalmevan.Sauce;
using Dalmevan.Sauce.Internal.Ads;
using Dalmevan.Sauce.Internal.Analytics;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The SDK's facade: store, premium, ads and analytics.
/// </summary>
public static class DalmevanSauce
{
    private const string TAG = "DalmevanSauce";
    private const string PREMIUM_KEY = "DalmevanSauce_Premium";
    /// <summary>
    /// Set before initialization starts so the listener can answer it; it may stay null, and every
    /// relay checks for that.
    /// </summary>
    private static IPurchaseDelegate _purchaseDelegate;
    /// <summary>
    /// Null until OnInitialized; the methods that need the store test it before use.
    /// </summary>
    private static IStoreController _store;
    private static IExtensionProvider _storeExtensions;

    /// <summary>
    /// Starts the store with the settings' products; the delegate gets every answer.
    /// </summary>
    public static void RegisterPurchaseDelegate(IPurchaseDelegate purchaseDelegate)
    {
        _purchaseDelegate = purchaseDelegate;
        ConfigurationBuilder builder = new ConfigurationBuilder();
        foreach (KeyValuePair<string, ProductType> product in DalmevanSettings.Products)
            builder.AddProduct(product.Key, product.Value);
        // Initialization does not finish inside this call; its outcome comes back through the
        // StoreListener.
        UnityPurchasing.Initialize(new StoreListener(), builder);
    }

    /// <summary>
    /// Empty before the store is up and for an unknown product.
    /// </summary>
    public static string GetLocalizedProductPrice(string productId)
    {
        Product product = _store?.products.WithID(productId);
        return product != null ? product.metadata.localizedPriceString : string.Empty;
    }

    public static void Purchase(string productId)
    {
        DalmevanLog.Log(TAG, "Purchase " + productId);
        if (_store != null)
            _store.InitiatePurchase(productId);
        else
            _purchaseDelegate?.OnPurchaseFailure(productId, PurchaseFailureReason.PurchasingUnavailable);
    }

    /// <summary>
    /// Each owned product comes back through OnPurchaseComplete.
    /// </summary>
    public static void RestorePurchases()
    {
        DalmevanLog.Log(TAG, "RestorePurchases");
        // Without an initialized store there is no extension provider, so nothing happens, not
        // even a failure callback.
        _storeExtensions?.RestoreTransactions(result => DalmevanLog.Log(TAG, "Restore finished: " + result));
    }

    private class StoreListener : IStoreListener
    {
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            DalmevanLog.Log(TAG, "Store initialized");
            _store = controller;
            _storeExtensions = extensions;
            _purchaseDelegate?.OnInitializeSuccess();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            DalmevanLog.Log(TAG, "Store initialization failed: " + error);
            _purchaseDelegate?.OnInitializeFailure(error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            DalmevanLog.Log(TAG, "Purchase complete: " + e.purchasedProduct.definition.id);
            _purchaseDelegate?.OnPurchaseComplete(e.purchasedProduct.definition.id);
            // Complete tells the store the purchase is finished as soon as the delegate returns,
            // so the store does not deliver it again.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            DalmevanLog.Log(TAG, "Purchase failed: " + product.definition.id + ", " + reason);
            _purchaseDelegate?.OnPurchaseFailure(product.definition.id, reason);
        }
    }

    /// <summary>
    /// Saved; hides the banner at once, and no interstitial shows from then on.
    /// </summary>
    public static void EnablePremium()
    {
        DalmevanLog.Log(TAG, "EnablePremium");
        // Stored as 1 under PREMIUM_KEY; IsPremium reads 0 when the key is absent.
        PlayerPrefs.SetInt(PREMIUM_KEY, 1);
        // DalmevanAds checks IsPremium before each banner and interstitial, so later ones stay
        // hidden too.
        DalmevanAds.HideBanner();
    }

    public static bool IsPremium()
    {
        return PlayerPrefs.GetInt(PREMIUM_KEY, 0) == 1;
    }

    public static void ShowBanner()
    {
        DalmevanAds.ShowBanner();
    }

    public static void ShowInterstitial(Action onComplete)
    {
        DalmevanAds.ShowInterstitial(onComplete);
    }

    public static bool IsRewardedVideoAvailable()
    {
        return DalmevanAds.IsRewardedVideoAvailable();
    }

    public static void ShowRewardedVideo(Action<bool> onComplete)
    {
        DalmevanAds.ShowRewardedVideo(onComplete);
    }

    public static void TrackCustomEvent(string eventName)
    {
        TrackCustomEvent(eventName, new Dictionary<string, object>());
    }

    public static void TrackCustomEvent(string eventName, Dictionary<string, object> parameters)
    {
        // Parameters only reach the log, e.g. " level=3"; only the event name is passed to the
        // Tenjin wrapper.
        DalmevanLog.Log(TAG, "TrackCustomEvent " + eventName + string.Concat(parameters.Select(p => " " + p.Key + "=" + p.Value)));
        TenjinWrapper.TrackTenjinCustomEvent(eventName);
    }

    public static void OnGameStarted()
    {
        DalmevanLog.Log(TAG, "OnGameStarted");
        TenjinWrapper.TrackTenjinCustomEvent("game_started");
    }

    /// <summary>
    /// Counts the game towards the next interstitial.
    /// </summary>
    public static void OnGameFinished(float score)
    {
        DalmevanLog.Log(TAG, "OnGameFinished, score: " + score);
        TenjinWrapper.TrackTenjinCustomEvent("game_finished");
        // Only this call raises the interstitial count; OnGameStarted leaves it alone.
        DalmevanAds.OnGamePlayed();
    }
}
