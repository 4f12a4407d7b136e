/*
 * Runs a timed rewarded-video offer. While DalmevanSauce reports a video is ready, the panel
 * counts down from DisapearTime and drains its fill bars. A click plays the video; when it
 * completes, the panel pays coins and swaps to a reward display that the same countdown, restarted
 * at four seconds, then hides. Any frame with no video available hides the panel, and OnEnable
 * restores the offer layout each time it reappears.
 */
using UnityEngine;
using UnityEngine.UI;

namespace OriginalGame
{
	public class GoldenBonus : MonoBehaviour
	{

		public Image Fill;
		public Image FillShadow;
		public Image VideoImage;
		public Text BonusText;
		public Text RewardText;
		public Image RewardImage;
		public float DisapearTime = 10f;
		/// <summary>
		/// Seconds left before the panel hides itself; starts at DisapearTime and is set to 4 when
		/// the reward is paid.
		/// </summary>
		private float timeLeft;
		private bool rewardDisplayed;

		void OnEnable()
		{
			timeLeft = DisapearTime;
			rewardDisplayed = false;
			Fill.gameObject.SetActive(true);
			FillShadow.gameObject.SetActive(true);
			VideoImage.gameObject.SetActive(true);
			BonusText.gameObject.SetActive(true);
			RewardText.gameObject.SetActive(false);
			RewardImage.gameObject.SetActive(false);
		}

		void Start()
		{

		}

		// Update is called once per frame
		void Update()
		{
			// Hiding here does not end this frame, so the countdown below still runs once.
			if (!DalmevanSauce.IsRewardedVideoAvailable())
			{
				gameObject.SetActive(false);
			}
			if (!rewardDisplayed)
			{
				timeLeft -= Time.deltaTime;

				// The fill shows the fraction of time remaining, e.g. DisapearTime 10 with 2.5 s
				// elapsed gives 0.75.
				Fill.fillAmount = timeLeft / DisapearTime;
				FillShadow.fillAmount = timeLeft / DisapearTime;

				if (timeLeft <= 0)
				{
					gameObject.SetActive(false);
				}
			}
			else
			{
				timeLeft -= Time.deltaTime;

				if (timeLeft <= 0)
				{
					gameObject.SetActive(false);
				}
			}
		}

		public void BonusClicked()
		{
			// Clicks do nothing when no video is ready at that moment.
			if (DalmevanSauce.IsRewardedVideoAvailable())
			{
				DalmevanSauce.ShowRewardedVideo(OnRewardedComplete);
			}
		}

        private void OnRewardedComplete(bool complete)
		{
			if (complete)
			{
				// Update counts these four seconds down and then hides the panel.
				timeLeft = 4f;

				Fill.gameObject.SetActive(false);
				FillShadow.gameObject.SetActive(false);
				VideoImage.gameObject.SetActive(false);
				BonusText.gameObject.SetActive(false);
				RewardText.gameObject.SetActive(true);
                RewardImage.gameObject.SetActive(true);

                // Reward is size squared times (level + 1) times the blocks the level needs, divided
                // by 4; the same expression is paid on the next line, so change both together.
                RewardText.text = (GameManager.instance.GetSizeForLevel(GameManager.instance.Level) * GameManager.instance.GetSizeForLevel(GameManager.instance.Level) * (GameManager.instance.Level + 1) * GameManager.instance.GetCubeForLevel() / 4).ToShortString();
                BonusManager.instance.coins += (GameManager.instance.GetSizeForLevel(GameManager.instance.Level) * GameManager.instance.GetSizeForLevel(GameManager.instance.Level) * (GameManager.instance.Level + 1) * GameManager.instance.GetCubeForLevel() / 4);

            }
			else
			{
				// A skipped or failed video hides the panel without paying.
				gameObject.SetActive(false);
			}
		}
	}
}
