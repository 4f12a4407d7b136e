/*
 * Computes offline earnings. Pausing, losing focus or quitting saves a UTC timestamp in
 * PlayerPrefs. On return, a coroutine waits up to five seconds for a rewarded video, then
 * DisplayReward turns the elapsed time into a cube count. That count is played out by calling
 * GameManager.PassiveCubeDestroyed once per full layer and hitting single cubes for the rest; the
 * total is then scaled by cube value and offered in a popup. The rewardedInProgess flag stops new
 * timestamps from replacing the one being paid out until GiveReward deletes it.
 */
using System;
using System.Collections;
using UnityEngine;

namespace OriginalGame
{
	public class PassiveGeneration : MonoBehaviour
	{
		public static string PLAYER_PREFS_LAST_ACTION = "PLAYER_PREFS_LAST_ACTION";
		public static PassiveGeneration instance;

		public bool CanShowPopUp = true;

		private double _lastScore;
		private long _currentReward;
		/// <summary>
		/// False until DisplayReward first runs; until then, pause and focus events are ignored.
		/// </summary>
		private bool isReady = false;
		private bool rewardedInProgess = false;

		Coroutine DisplayCheck;

		private float startCheckTime;
		private float displayMaxDelay = 5f;
		private bool displayDone = false;

        private void Awake()
        {
			instance = this;
        }

        public IEnumerator CheckDisplay()
		{
			if (CanShowPopUp)
			{
				startCheckTime = Time.time;
				displayDone = false;

				// Polls every 0.1 s; the first poll that finds a video shows the popup, and after
				// five seconds it is shown anyway.
				while (Time.time - startCheckTime < displayMaxDelay && !displayDone)
				{
					if (DalmevanSauce.IsRewardedVideoAvailable())
					{
						DisplayReward();
					}
					yield return new WaitForSeconds(0.1f);
				}

				if (!displayDone)
				{
					DisplayReward();
				}
			}
		}

		public void LaunchDisplay()
		{
			// Focus and unpause both fire on one resume: the check that the first launched serves
			// both, until a pause or focus loss stops it.
			if (DisplayCheck == null)
				DisplayCheck = StartCoroutine(CheckDisplay());
		}

		public void DisplayReward()
        {
			isReady = true;
			displayDone = true;
			// Elapsed time is capped at 172800 seconds, which is 48 hours.
			int seconds = Mathf.Min((int)GetElapsedTime().TotalSeconds, 172800);

			// With no saved timestamp, nothing is paid.
			if (!PlayerPrefs.HasKey(PLAYER_PREFS_LAST_ACTION))
			{
				return;
			}

			// Absences under one minute earn nothing, and the next pause or focus loss saves a
			// new timestamp.
			if(GetElapsedTime().TotalSeconds < 60)
            {
				rewardedInProgess = false;
				return;
            }

			rewardedInProgess = true;
			// e.g. 0.5 cubes per second over 3 hours (10800 s) gives 5400 cubes.
			_currentReward = (long) Mathf.Ceil(GetIncomePerSecond() * seconds);

            //Detruire les cubes au lieu de les depop un par un
            long cubesLeft = _currentReward;
            long cubeMaxByLayer = GameManager.instance.GetSizeForLevel(GameManager.instance.Level) * GameManager.instance.GetSizeForLevel(GameManager.instance.Level) * GameManager.instance.GetSizeForLevel(GameManager.instance.Level);

            // With size 10 a layer holds 1000 cubes, so 5400 cubes clears 5 layers and then hits
            // 400 single cubes.
            if (_currentReward > cubeMaxByLayer)
            {
                long layerToPop = _currentReward / cubeMaxByLayer;

                for (long i = 0; i < layerToPop; i++)
                {
					GameManager.instance.PassiveCubeDestroyed();
					cubesLeft -= cubeMaxByLayer;
                }
            }

            for (long i = 0; i < cubesLeft; i++)
            {
				Cube c = CubeBuilder.instance.GetRandomExternalCube();
				if (c)
				{
					//hit from passive
					c.HitFromPassive();
				}
			}
			CubeBuilder.instance.ResethitByBonus();
			BonusManager.instance.ResetBonuses();

            // The cube destruction above uses the raw count; only the coin payout is scaled.
            _currentReward *= BonusManager.instance.NoBoosterCubeValue;

			if (_currentReward >= 1)
			{
				UIManager.instance.ShowReward(_currentReward.ToShortString(), DalmevanSauce.IsRewardedVideoAvailable());
			}
			else
			{
                // Nothing to show, so the flag is cleared and the next pause can save a fresh
                // timestamp.
                rewardedInProgess = false;
			}
		}

		public void TimeWarpReward(int hours)
        {
			// Pays hours of passive income at once, e.g. 2 cubes/s for 1 hour at cube value 1 gives
			// 7200, scaled by the cube value as the offline reward is.
			long _reward = (long)Mathf.Ceil(GetIncomePerSecond() * hours * 3600f) * BonusManager.instance.NoBoosterCubeValue;
			BonusManager.instance.coins += _reward;

			UIManager.instance.ShowTimeWarp(_reward, hours);
		}

		public void GiveReward()
		{
			CanShowPopUp = true;
			BonusManager.instance.coins += _currentReward;
			rewardedInProgess = false;
			PlayerPrefs.DeleteKey(PLAYER_PREFS_LAST_ACTION);
			UIManager.instance.HideReward();
			DalmevanSauce.OnGameStarted();
		}

		public void GiveNormalReward()
		{
			CanShowPopUp = false;
            UIManager.instance.RewardButton.interactable = false;
            UIManager.instance.SuperRewardButton.interactable = false;
			DalmevanSauce.TrackCustomEvent("Give normal passive");
            Dalmevan.Sauce.Internal.Ads.DalmevanAds.OnGamePlayed();
            // GiveReward pays through the interstitial's callback.
            DalmevanSauce.ShowInterstitial(GiveReward);
        }

		public void GiveSuperReward()
		{
			CanShowPopUp = false;
            UIManager.instance.RewardButton.interactable = false;
            UIManager.instance.SuperRewardButton.interactable = false;
            DalmevanSauce.ShowRewardedVideo(GiveDoubleReward);
		}

		private void GiveDoubleReward(bool complete)
        {
			// A completed video pays the amount once here and GiveReward pays it again, e.g. 500
			// becomes 1000; a skipped video pays only the normal amount.
			if (complete)
			{
				DalmevanSauce.TrackCustomEvent("Give double passive");
				BonusManager.instance.coins += _currentReward;
			}
			GiveReward();

		}

		private void GiveDoubleReward()
		{
			DalmevanSauce.TrackCustomEvent("Give double passive no RV");
			BonusManager.instance.coins += _currentReward;
			GiveReward();
		}

		private void OnApplicationFocus(bool isFocus)
		{
			if (!isReady)
			{
				return;
			}

			if (isFocus)
			{
				LaunchDisplay();
			}
			else
			{
				SetLastTimeAsNow();
				if (DisplayCheck != null)
					StopCoroutine(DisplayCheck);
				DisplayCheck = null;
			}
		}

		private void OnApplicationPause(bool paused)
		{
			if (!isReady)
			{
				return;
			}

			if (paused)
			{
				SetLastTimeAsNow();
				if (DisplayCheck != null)
					StopCoroutine(DisplayCheck);
				DisplayCheck = null;
			}
			else
			{
				LaunchDisplay();
			}
		}

		private void OnApplicationQuit()
		{
			// Quitting also saves the time, subject to the same pending-reward guard.
			SetLastTimeAsNow();
		}

		public float GetIncomePerSecond()
		{
			float cubePerSecond = 0;
			foreach (BonusParameter.BonusParam bp in BonusManager.instance.GetPlayerBonusList())
			{
                // Only bonuses above level 0 with an index of 100 or more produce passive income.
                if (bp.level > 0 && bp.index >= 100)
                {
					float bpTimeToBreak = bp.timeToBreak;

                    // e.g. timeToBreak 2 and reductionPerLevel 0.1 give 1.6 s per break at level
                    // 5, and 2 - 0.9 - 0.2 = 0.9 s at level 12.
                    if (bp.level <= 10)
                    {
                        bpTimeToBreak -= bp.reductionPerLevel * (bp.level - 1);
                    }
                    else
                    {
                        bpTimeToBreak -= bp.reductionPerLevel * 9;
                        bpTimeToBreak -= (0.1f * (bp.level - 10));
                    }

                    // With cubeDestroy 1 and 1.6 s per break, this adds 0.625 cubes per second.
                    cubePerSecond += 1 / bpTimeToBreak * bp.cubeDestroy;
                }
            }
			return cubePerSecond;
		}

		public TimeSpan GetElapsedTime()
		{
			return DateTime.UtcNow - GetLastTime();
		}

		private void SetLastTimeAsNow()
		{
            // A pending reward keeps its timestamp, so a pause during the popup does not restart
            // the clock.
            if (rewardedInProgess)
            {
                return;
            }

            rewardedInProgess = true;
            PlayerPrefs.SetString(PLAYER_PREFS_LAST_ACTION, DateTime.UtcNow.ToString());
		}

		private DateTime GetLastTime()
		{
			// A missing key falls back to now, which gives zero elapsed time.
			return DateTime.Parse(PlayerPrefs.GetString(PLAYER_PREFS_LAST_ACTION, DateTime.UtcNow.ToString()));
		}
    }
}
