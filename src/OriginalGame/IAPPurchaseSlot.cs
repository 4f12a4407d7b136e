/*
 * Store button for one diamond pack. Purchase asks IAPManager to buy the pack named by id and
 * locks the button behind a loading label. IAPManager calls InitializeSuccess or InitializeFail
 * after store setup, and PurchaseEnd after every diamond purchase succeeds or fails, which unlocks
 * the button again.
 */
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace OriginalGame
{
	public class IAPPurchaseSlot : MonoBehaviour
	{
		public AvailableIAP id;
		public int Free;
		public Text Subtitle;
		public Text PurchaseButtonText;
		public Button PurchaseButton;
		public Image PurchaseButtonShadow;
		public Color AvailableColor;
		public Color AvailableShadowColor;
		public Color UnavailableColor;
		public Color UnavailableShadowColor;

		/// <summary>
		/// The localized price from InitializeSuccess, shown again by PurchaseEnd once a purchase
		/// finishes.
		/// </summary>
		private string priceString = string.Empty;

		void Start()
		{
            // e.g. Free 5 shows the X_FREE text with {X} replaced by 5, inside parentheses; 0 or
            // less leaves the subtitle unchanged.
            if (Free > 0)
            {
                Subtitle.text = "(" + LeanLocalization.GetTranslationText("X_FREE").Replace("{X}", Free.ToString()) + ")";
            }
		}

		public void Purchase()
		{
			IAPManager.instance.PurchaseDiamonds(id);

			// The button stays locked until IAPManager calls PurchaseEnd on every slot, whether
			// the purchase succeeds or fails.
			PurchaseButton.interactable = false;
			PurchaseButton.image.color = UnavailableColor;
			PurchaseButtonShadow.color = UnavailableShadowColor;
			PurchaseButtonText.text = LeanLocalization.GetTranslationText("LOADING") + "...";
		}

		public void PurchaseEnd()
		{
			PurchaseButton.interactable = true;
			PurchaseButton.image.color = AvailableColor;
			PurchaseButtonShadow.color = AvailableShadowColor;
			PurchaseButtonText.text = priceString;
		}

		public void InitializeSuccess(string price)
		{
			priceString = price;
			PurchaseButtonText.text = price;

			// The button only becomes pressable once a price is known.
			PurchaseButton.interactable = true;
			PurchaseButton.image.color = AvailableColor;
			PurchaseButtonShadow.color = AvailableShadowColor;
		}

		public void InitializeFail()
		{
			PurchaseButtonText.text = LeanLocalization.GetTranslationText("UNAVAILABLE");

			PurchaseButton.interactable = false;
			PurchaseButton.image.color = UnavailableColor;
			PurchaseButtonShadow.color = UnavailableShadowColor;
		}
	}
}
