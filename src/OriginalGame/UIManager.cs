/*
 * Drives the HUD from values the game managers push in: level, diamonds, coins, multiplier,
 * progress and the booster countdowns. Level, vibration and time-warp texts come from Lean
 * Localization keys, and counts are shortened by ToShortString. The reward and level-up popups go
 * through ShowPopUp, and the time-warp popup sets GameManager.ShowingReward itself. Closing any of
 * the three recomputes that flag from all of them, so it stays true while another is still open.
 * The lottery panel and its buttons are switched on their own and leave the flag alone.
 */
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace OriginalGame
{
	/// <summary>
	/// The HUD and the popups.
	/// </summary>
	public class UIManager : MonoBehaviour
	{
		public static UIManager instance;

		public Text LevelText;
		public Text DiamondsText;
		public Text CoinsText;
		public Text MultiplierText;
		public Image ProgressBar;
		public Button LevelUpButton;
		public Text VibrationText;
		public Text BigBonusText;
		public Text SmallBonusText;

		public GameObject RewardPopUp;
		public Text RewardText;
		public Button RewardButton;
		public Button SuperRewardButton;

		public GameObject LevelUpPopUp;
		public Text LevelUpRewardText;
		public Button LevelUpPopUpButton;
		public Button SuperLevelUpPopUpButton;

		public GameObject TimeWarpPopUp;
		public Text TimeWarpText;

		public GameObject LotteryUI;
		public GameObject LotteryButtons;

		private void Awake()
		{
			instance = this;
		}

		/// <summary>
		/// Shows the seconds left on each booster while it is on.
		/// </summary>
		void Update()
		{
			// The big booster counts down from 180 s and the small one from 60 s. For example,
			// CurrentSmallTime 12.3 shows "48s", since Ceil(47.7) is 48. A booster that is off
			// shows empty text.
			BigBonusText.text = GameManager.instance.BigBonus ? Mathf.Ceil(180 - GameManager.instance.CurrentBigTime) + "s" : string.Empty;
			SmallBonusText.text = GameManager.instance.SmallBonus ? Mathf.Ceil(60 - GameManager.instance.CurrentSmallTime) + "s" : string.Empty;
		}

		public void UpdateLevel(int level)
		{
			// The level is zero-based here: level 0 shows as 1 in the LEVEL text.
			LevelText.text = LeanLocalization.GetTranslationText("LEVEL").Replace("{X}", (level + 1).ToString());
		}

		public void UpdateDiamonds(long diamonds)
		{
			DiamondsText.text = diamonds.ToShortString();
		}

		public void UpdateCoins(long coins)
		{
			CoinsText.text = coins.ToShortString();
		}

		public void UpdatePermanentMultiplier(int multiplier)
		{
			// The stored value is the bonus above 1, so 0 shows "x1" and 2 shows "x3".
			MultiplierText.text = "x" + (1 + multiplier);
		}

		public void UpdateProgress(float progress)
		{
			ProgressBar.fillAmount = progress;
		}

		public void SetLevelUpButton(bool canLevelUp)
		{
			LevelUpButton.gameObject.SetActive(canLevelUp);
		}

		public void SetVibrationButton(bool vibrate)
		{
			VibrationText.text = LeanLocalization.GetTranslationText(vibrate ? "VIBRATION_ON" : "VIBRATION_OFF");
		}

		public void ShowReward(string reward, bool rewardedVideoAvailable)
		{
			RewardText.text = reward;
			ShowPopUp(RewardPopUp, RewardButton, SuperRewardButton, rewardedVideoAvailable);
		}

		public void HideReward()
		{
			HidePopUp(RewardPopUp);
		}

		public void ShowLevelUp(int reward, bool rewardedVideoAvailable)
		{
			LevelUpRewardText.text = reward.ToShortString();
			ShowPopUp(LevelUpPopUp, LevelUpPopUpButton, SuperLevelUpPopUpButton, rewardedVideoAvailable);
		}

		public void HideLevelUp()
		{
			HidePopUp(LevelUpPopUp);
		}

		public void ShowTimeWarp(long reward, int hours)
		{
			TimeWarpText.text = LeanLocalization.GetTranslationText("TIME_WARP").Replace("{H}", hours.ToString()).Replace("{X}", reward.ToShortString());
			TimeWarpPopUp.SetActive(true);
			GameManager.instance.ShowingReward = true;
		}

		/// <summary>
		/// The time-warp popup's own close button.
		/// </summary>
		public void HideTimeWarp()
		{
			HidePopUp(TimeWarpPopUp);
		}

		public void ShowLotteryUI()
		{
			LotteryUI.SetActive(true);
		}

		public void HideLotteryUI()
		{
			LotteryUI.SetActive(false);
		}

		public void ShowLotterButtons()
		{
			LotteryButtons.SetActive(true);
		}

		public void HideLotterButtons()
		{
			LotteryButtons.SetActive(false);
		}

		/// <summary>
		/// The super button shows only when a rewarded video can play. Taps do not break cubes while
		/// a reward popup is up.
		/// </summary>
		private void ShowPopUp(GameObject popUp, Button button, Button superButton, bool rewardedVideoAvailable)
		{
			// Both buttons are re-enabled on every showing, whatever state an earlier showing left
			// them in.
			button.interactable = true;
			superButton.interactable = true;
			superButton.gameObject.SetActive(rewardedVideoAvailable);
			popUp.SetActive(true);
			GameManager.instance.ShowingReward = true;
		}

		private void HidePopUp(GameObject popUp)
		{
			popUp.SetActive(false);
			// The flag is recomputed rather than cleared, so closing the level-up popup while the
			// reward popup is open keeps it true.
			GameManager.instance.ShowingReward = RewardPopUp.activeSelf || LevelUpPopUp.activeSelf || TimeWarpPopUp.activeSelf;
		}
	}
}
