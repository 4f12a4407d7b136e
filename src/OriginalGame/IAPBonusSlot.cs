/*
 * Shop slot that sells a bonus for diamonds. Refresh sets the button's state and colors from the
 * current balance, and PurchaseBonus spends Price through IAPManager, then applies either a
 * permanent multiplier or a time-warp payout.
 */
using UnityEngine;
using UnityEngine.UI;

namespace OriginalGame
{
	public class IAPBonusSlot : MonoBehaviour
	{

		public IAPBonusType Type;
		public int BonusValue;
		public long Price;
		public Text PurchaseButtonText;
		public Button PurchaseButton;
		public Image PurchaseButtonShadow;
		public Color AvailableColor;
		public Color AvailableShadowColor;
		public Color UnavailableColor;
		public Color UnavailableShadowColor;

		private void Start()
		{

		}

		public void Refresh()
		{
			if (IAPManager.instance.CanSpendDiamonds(Price))
			{
				// A booster stays disabled while the player's bonus list holds fewer than three
				// entries, even when the player can afford it.
				if (Type == IAPBonusType.BOOSTER && BonusManager.instance.GetPlayerBonusList().Count < 3)
				{
					PurchaseButton.interactable = false;
					PurchaseButton.image.color = UnavailableColor;
					PurchaseButtonShadow.color = UnavailableShadowColor;
				}
				else
				{
					PurchaseButton.interactable = true;
					PurchaseButton.image.color = AvailableColor;
					PurchaseButtonShadow.color = AvailableShadowColor;
				}
			}
			else
			{
				PurchaseButton.interactable = false;
				PurchaseButton.image.color = UnavailableColor;
				PurchaseButtonShadow.color = UnavailableShadowColor;
			}
		}

		public void PurchaseBonus()
		{
			// Affordability is checked again here because the button state only reflects the last
			// Refresh.
			if (!IAPManager.instance.CanSpendDiamonds(Price))
			{
				return;
			}

			IAPManager.instance.SpendDiamonds(Price);

			if (Type == IAPBonusType.MULTIPLIER)
			{
				// The PermanentMultiplier setter saves the new value and updates the UI.
				IAPManager.instance.PermanentMultiplier += BonusValue;
			}
			else if (Type == IAPBonusType.BOOSTER)
			{
				// For a booster, BonusValue counts hours of passive income.
				PassiveGeneration.instance.TimeWarpReward(BonusValue);
			}
		}

	}
}
