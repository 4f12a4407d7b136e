/*
 * Button for the no-ads purchase. Its state follows DalmevanSauce's premium status and
 * IAPManager's callbacks: it shows OWNED once premium, the localized price when the store is
 * ready, UNAVAILABLE when setup failed, and a loading label while a purchase runs. Premium checks
 * at the start of most methods keep an owned button from being reopened.
 */
using UnityEngine;
using UnityEngine.UI;
namespace OriginalGame
{
	public class NoAdsSlot : MonoBehaviour
	{
		public Button PurchaseButton;
		public Image PurchaseButtonShadow;
		public Text PurchaseButtonText;
        public Color AvailableColor;
        public Color AvailableShadowColor;
        public Color UnavailableColor;
        public Color UnavailableShadowColor;
		[HideInInspector]
		public string price = string.Empty;

		void Start()
		{
			if (DalmevanSauce.IsPremium())
            {
				// Owned is shown in the available colors, but the button can't be pressed.
				PurchaseButton.interactable = false;
				PurchaseButton.image.color = AvailableColor;
				PurchaseButtonShadow.color = AvailableShadowColor;
				PurchaseButtonText.text = Lean.Localization.LeanLocalization.GetTranslationText("OWNED");
				return;
			}
		}

		public void InitializeSuccess()
		{
			if(DalmevanSauce.IsPremium())
			{
				return;
			}

			PurchaseButton.interactable = true;
			PurchaseButton.image.color = AvailableColor;
			PurchaseButtonShadow.color = AvailableShadowColor;
			PurchaseButtonText.text = price;
		}

		public void InitializeFail()
		{
			if (DalmevanSauce.IsPremium())
			{
				return;
			}

			PurchaseButton.interactable = false;
			PurchaseButton.image.color = UnavailableColor;
			PurchaseButtonShadow.color = UnavailableShadowColor;
			PurchaseButtonText.text = Lean.Localization.LeanLocalization.GetTranslationText("UNAVAILABLE");
		}

		public void PurchaseNoAds()
		{
			if (DalmevanSauce.IsPremium())
			{
				return;
			}

            DalmevanSauce.Purchase("com.moonlight.cube.iap.noads");
			// Only the colors and label change here; the button stays interactable until
			// PurchaseSuccess or PurchaseFail.
			PurchaseButton.image.color = UnavailableColor;
			PurchaseButtonShadow.color = UnavailableShadowColor;
			PurchaseButtonText.text = Lean.Localization.LeanLocalization.GetTranslationText("LOADING") + "...";
		}

		public void PurchaseSuccess()
		{
			// There is no premium check here because IAPManager calls EnablePremium right after
			// this.
			PurchaseButton.interactable = false;
			PurchaseButton.image.color = AvailableColor;
			PurchaseButtonShadow.color = AvailableShadowColor;
			PurchaseButtonText.text = Lean.Localization.LeanLocalization.GetTranslationText("OWNED");
		}

		public void PurchaseFail()
		{
			if (DalmevanSauce.IsPremium())
			{
				return;
			}

			PurchaseButton.interactable = true;
			PurchaseButton.image.color = AvailableColor;
			PurchaseButtonShadow.color = AvailableShadowColor;
			PurchaseButtonText.text = price;
		}
	}
}
