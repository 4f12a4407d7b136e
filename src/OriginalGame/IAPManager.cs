/*
 * Keeps the diamond balance, permanent multiplier and diamonds-earned count in PlayerPrefs and
 * links store purchases to the shop UI. Awake keeps a single persistent instance and registers it
 * as the DalmevanSauce purchase delegate. Start then loads the saved values. The store callbacks
 * fill prices into BonusList's slots, credit diamond packs or unlock no-ads, and reset the slots.
 * Every change to Diamonds goes through its setter, which clamps, saves and pushes the value to
 * UIManager and BonusList, so both must exist before it runs.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace OriginalGame
{
	public class IAPManager : MonoBehaviour, IPurchaseDelegate
	{

		public static IAPManager instance;

		public static string PLAYER_PREFS_DIAMOND = "PLAYER_PREFS_DIAMOND";
		public static string PLAYER_PREFS_DIAMOND_EARNED = "PLAYER_PREFS_DIAMOND_EARNED";
		public static string PLAYER_PREFS_PERMANENT_MULTIPLIER = "PLAYER_PREFS_PERMANENT_MULTIPLIER";

		public long Diamonds
		{
			get
			{
				return diamonds;
			}

			set
			{
				diamonds = value;

				// A negative result is stored as 0, e.g. setting -5 stores 0.
				if (diamonds < 0)
				{
					diamonds = 0;
				}

				// Saved as a string because PlayerPrefs has no long type.
				PlayerPrefs.SetString(IAPManager.PLAYER_PREFS_DIAMOND, diamonds.ToString());
				UIManager.instance.UpdateDiamonds(diamonds);
				BonusList.instance.UpdateIAPBonuses();
			}
		}

		public int PermanentMultiplier
		{
			get
			{
				return permanentMultiplier;
			}

			set
			{
				permanentMultiplier = value;
				// Saved and shown at once; the multiplier has no lower bound.
				PlayerPrefs.SetInt(IAPManager.PLAYER_PREFS_PERMANENT_MULTIPLIER, permanentMultiplier);
				UIManager.instance.UpdatePermanentMultiplier(permanentMultiplier);
			}
		}

		public int DiamondEarned
		{
			get
			{
				return diamondEarned;
			}

			set
			{
				diamondEarned = value;
				// Only saved; nothing here shows this count in the UI.
				PlayerPrefs.SetInt(IAPManager.PLAYER_PREFS_DIAMOND_EARNED, diamondEarned);
			}
		}


		private long diamonds;
		private int permanentMultiplier;
		private int diamondEarned;


		private void Awake()
		{
			// A second copy, e.g. from loading a scene that holds another one, destroys itself, so
			// the delegate is registered only once.
			if (IAPManager.instance != null)
			{
				Destroy(gameObject);
			}
			else
			{
				IAPManager.instance = this;
                DalmevanSauce.RegisterPurchaseDelegate(this);
                DontDestroyOnLoad(gameObject);
			}
		}

		// Use this for initialization
		void Start()
		{
			diamondEarned = PlayerPrefs.GetInt(PLAYER_PREFS_DIAMOND_EARNED, 0);
			permanentMultiplier = PlayerPrefs.GetInt(PLAYER_PREFS_PERMANENT_MULTIPLIER, 0);
			UIManager.instance.UpdatePermanentMultiplier(permanentMultiplier);
			string diamondString = PlayerPrefs.GetString(PLAYER_PREFS_DIAMOND, "0");
			// Assigning through the property rather than the field also saves the value and
			// refreshes the diamond UI and bonus list. long.Parse throws if the stored string is
			// not a whole number.
			Diamonds = long.Parse(diamondString);

		}

		public void OnInitializeSuccess()
		{
			// The price must be set before InitializeSuccess, which shows it as the button text.
			BonusList.instance.NoAdsSlot.price = DalmevanSauce.GetLocalizedProductPrice("com.moonlight.cube.iap.noads");
			BonusList.instance.NoAdsSlot.InitializeSuccess();

			foreach (IAPPurchaseSlot slot in BonusList.instance.IAPSlots)
			{
				slot.InitializeSuccess(DalmevanSauce.GetLocalizedProductPrice(PuchaseBundleFromPurchaseCode(slot.id)));
			}
		}

		public void OnInitializeFailure(UnityEngine.Purchasing.InitializationFailureReason reason)
		{
			BonusList.instance.NoAdsSlot.InitializeFail();

			foreach (IAPPurchaseSlot slot in BonusList.instance.IAPSlots)
			{
				slot.InitializeFail();
			}
		}

		private void EndDiamondPurchase()
		{
			foreach (IAPPurchaseSlot slot in BonusList.instance.IAPSlots)
			{
				slot.PurchaseEnd();
			}
		}

        public void OnPurchaseComplete(string productId)
        {
            Debug.Log("purchase success");
            // No-ads returns early, so the diamond slots are not reset by it.
            if (productId.Equals("com.moonlight.cube.iap.noads"))
            {
				BonusList.instance.NoAdsSlot.PurchaseSuccess();
				DalmevanSauce.EnablePremium();
                return;
			}

			// Every diamond slot is re-enabled before the credit, whichever pack was bought;
			// unknown ids credit nothing.
			EndDiamondPurchase();

			switch (productId)
			{
				case "com.moonlight.cube.iap.20diamonds":
					Diamonds += 20;
					break;

				case "com.moonlight.cube.iap.55diamonds":
					Diamonds += 55;
					break;

				case "com.moonlight.cube.iap.155diamonds":
					Diamonds += 115;
					break;

				case "com.moonlight.cube.iap.240diamonds":
					Diamonds += 240;
					break;

				case "com.moonlight.cube.iap.625diamonds":
					Diamonds += 625;
					break;

				case "com.moonlight.cube.iap.1300diamonds":
					Diamonds += 1300;
					break;

				default:
					break;
			}
		}

		public void OnPurchaseFailure(string productId, PurchaseFailureReason reason)
		{
			Debug.Log("purchase fail : " + reason);
			if (productId.Equals("com.moonlight.cube.iap.noads"))
            {
				BonusList.instance.NoAdsSlot.PurchaseFail();
				return;
			}

			EndDiamondPurchase();
			return;
		}

		public void PurchaseDiamonds(AvailableIAP purchaseCode)
		{
			Debug.Log("Purchase : " + purchaseCode.ToString());
			DalmevanSauce.Purchase(PuchaseBundleFromPurchaseCode(purchaseCode));
		}

		/// <summary>
		/// Maps a pack to its store product id; DEFAULT and unlisted values give an empty string.
		/// </summary>
		private string PuchaseBundleFromPurchaseCode(AvailableIAP purchaseCode)
		{
			switch (purchaseCode)
			{
				case AvailableIAP.Diamonds_20:
					return "com.moonlight.cube.iap.20diamonds";
				case AvailableIAP.Diamonds_55:
					return "com.moonlight.cube.iap.55diamonds";
				case AvailableIAP.Diamonds_115:
					return "com.moonlight.cube.iap.155diamonds";
				case AvailableIAP.Diamonds_240:
					return "com.moonlight.cube.iap.240diamonds";
				case AvailableIAP.Diamonds_625:
					return "com.moonlight.cube.iap.625diamonds";
				case AvailableIAP.Diamonds_1300:
					return "com.moonlight.cube.iap.1300diamonds";
				case AvailableIAP.DEFAULT:
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// The reverse of PuchaseBundleFromPurchaseCode; unrecognized strings map to DEFAULT.
		/// </summary>
		private AvailableIAP PurchaseCodeFromString(string purchaseString)
		{
			switch (purchaseString)
			{
				case "com.moonlight.cube.iap.20diamonds":
					return AvailableIAP.Diamonds_20;
				case "com.moonlight.cube.iap.55diamonds":
					return AvailableIAP.Diamonds_55;
				case "com.moonlight.cube.iap.155diamonds":
					return AvailableIAP.Diamonds_115;
				case "com.moonlight.cube.iap.240diamonds":
					return AvailableIAP.Diamonds_240;
				case "com.moonlight.cube.iap.625diamonds":
					return AvailableIAP.Diamonds_625;
				case "com.moonlight.cube.iap.1300diamonds":
					return AvailableIAP.Diamonds_1300;
				default:
					return AvailableIAP.DEFAULT;
			}
		}

		public bool CanSpendDiamonds(long price)
		{
			// A balance equal to the price is enough, e.g. 20 diamonds can pay a price of 20.
			if (Diamonds >= price)
			{
				return true;
			}

			return false;
		}

		public bool SpendDiamonds(long price)
		{
			// If the player can't pay, the balance is left unchanged and false is returned.
			if (CanSpendDiamonds(price))
			{
				Diamonds -= price;
				return true;
			}

			return false;
		}

		public void GiveDiamonds(int number)
		{
			Diamonds += number;
		}
	}
}
