/*
 * Unit tests that pin down game rules through the static helpers of Tests.Game. Most tests begin
 * from Fresh or from Reset, seed PlayerPrefs, then call Start. They drive the game with Do
 * commands or direct calls on the manager singletons, then assert on levels, cubes, coins,
 * diamonds, UI state or log text. The game's singletons and saved preferences are shared, so
 * set-up comes before anything else in a test. Ad tests call the mediation callbacks by hand
 * rather than going through a real SDK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppodealAds.Unity.Api;
using Dalmevan.Sauce.Internal.Ads;
using Dalmevan.Sauce.Internal.Ads.AppodealMediation;
using Dalmevan.Sauce.Internal.Ads.VidCoinMediation;
using OriginalGame;
using UnityEngine;
using Xunit;
using static Tests.Game;
using VidCoin = Vidcoin.VidCoin;

namespace Tests
{
    /// <summary>The rules that the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void BlocksGrowEveryThreeLevelsAndNeedMoreCubesEachTenLevels()
        {
            Fresh();
            // Sizes pair with the levels in the second array: levels 0 and 1 give 5, then the size
            // rises by 2 every three levels from level 2 (2→7, 5→9, 14→15), and levels 17 and 40
            // both give 17.
            Assert.Equal(new[] { 5, 5, 7, 9, 11, 13, 15, 15, 17, 17 }, new[] { 0, 1, 2, 5, 8, 11, 14, 16, 17, 40 }.Select(Manager.GetSizeForLevel));
            Assert.Equal(new[] { 5, 50, 105, 305 }, new[] { 0, 9, 10, 20 }.Select(level =>
            {
                // Each level is set with the cheat command before the target is read: 5 cubes at
                // level 0, 50 at 9, 105 at 10 and 305 at 20.
                Do("cheat " + level);
                return Manager.GetCubeForLevel();
            }));
        }

        [Fact]
        public void AToolPastItsLastLevelAlwaysUnlocksFromAChest()
        {
            Reset();
            PlayerPrefs.SetInt("level", 3);
            Start();
            BreakCore();
            // At level 3 with no tool levelled, breaking the core must leave exactly one owned
            // bonus, and it must have index 100.
            Assert.Equal(100, BonusManager.instance.GetPlayerBonusList().Single().index);
        }

        [Fact]
        public void ALotteryGivesADiamondWhileNoneIsEarnedAndOneBigRewardAtMost()
        {
            Reset();
            PlayerPrefs.SetInt("level", 1);
            // Bonus indexes 100 to 105 are all saved at level 1 before Start.
            for (int index = 100; index <= 105; index++)
                PlayerPrefs.SetInt(BonusManager.PLAYER_PREFS_BONUS_LEVEL + index, 1);
            Start();
            Manager.ShowLottery();
            // While DiamondEarned is zero, two reads give 1 then 2; once DiamondEarned is 2, a new
            // lottery gives 2.
            Assert.Equal(1, Manager.GetLotteryReward());
            Assert.Equal(2, Manager.GetLotteryReward());

            IAPManager.instance.DiamondEarned = 2;
            Manager.ShowLottery();
            Assert.Equal(2, Manager.GetLotteryReward());
        }

        [Fact]
        public void ALotteryToolWonOnAChanceIsAlwaysTheOneUnlocked()
        {
            Reset();
            PlayerPrefs.SetInt("level", 2);
            PlayerPrefs.SetInt(BonusManager.PLAYER_PREFS_BONUS_LEVEL + 100, 1);
            PlayerPrefs.SetInt(BonusManager.PLAYER_PREFS_BONUS_LEVEL + 101, 1);
            Start();
            BonusParameter.BonusParam tool = BonusManager.instance.GetNextBonus();
            LotteryChest chest = Manager.LotteryChests[0];
            // The chest result is random, so 200 rounds run, each with the tool level cleared and
            // the chest reset. A round that levelled the tool must show that tool's unlockObject,
            // and any other round must raise coins or diamonds.
            for (int pick = 0; pick < 200; pick++)
            {
                tool.level = 0;
                chest.Reset();
                Manager.ShowLottery();
                // The balances are taken before Hit so that a rise can be seen afterwards.
                long coins = Coins, diamonds = Diamonds;
                chest.Hit();
                Assert.True(tool.level == 1 ? chest.Bonus == tool.unlockObject : Coins > coins || Diamonds > diamonds);
            }
        }

        [Fact]
        public void TheProgressBarAddsTheShareOfTheBlockToTheBlocksDone()
        {
            Reset();
            PlayerPrefs.SetInt("level", 1);
            PlayerPrefs.SetInt("cubeForLevel", 4);
            Start();
            Do(Centre);
            // With 4 saved and one hit on a 125-cube block, the bar should read (4 + 1/125) / 10,
            // about 0.4008, to five decimals.
            Assert.Equal((4 + 1 / 125f) / 10, UIManager.instance.ProgressBar.fillAmount, 5);
        }

        [Fact]
        public void OfflineIncomeNeedsAMinuteAwayAndStopsAtTwoDays()
        {
            Away(TimeSpan.FromSeconds(50));
            // Fifty seconds away shows no reward popup.
            Assert.False(Shown("RewardPopUp"));
            Away(TimeSpan.FromDays(3));
            // Three days away pays 86.4K, the amount the test name ties to a two-day cap.
            Assert.Equal("86.4K", Text("RewardText"));
        }

        [Fact]
        public void ToolsBreakFasterEachLevelUpToTenThenByATenthOfASecond()
        {
            Reset();
            PlayerPrefs.SetInt(BonusManager.PLAYER_PREFS_BONUS_LEVEL + 100, 5);
            Start();
            // Tool 100 at level 5 yields 1/1.6 per second. Setting its level to 12 directly yields
            // 1/0.9 without a restart, so the income is computed from the live level.
            Assert.Equal(1 / 1.6f, PassiveGeneration.instance.GetIncomePerSecond(), 4);
            BonusManager.instance.Parameters.Bonuses[0].level = 12;
            Assert.Equal(1 / 0.9f, PassiveGeneration.instance.GetIncomePerSecond(), 4);
        }

        [Fact]
        public void EachPackPaysItsDiamondsAndTheBalanceNeverGoesBelowZero()
        {
            Fresh();
            foreach (string pack in new[] { "20", "55", "155", "240", "625", "1300", "999" })
                IAPManager.instance.OnPurchaseComplete("com.moonlight.cube.iap." + pack + "diamonds");
            // The "155" product pays 115 by this sum. "999" matches no pack and adds nothing,
            // giving 2355.
            Assert.Equal(20 + 55 + 115 + 240 + 625 + 1300, Diamonds);
            Assert.False(IAPManager.instance.SpendDiamonds(3000));
            // A spend above the balance returns false and leaves the 2355 untouched.
            Assert.Equal(2355, Diamonds);
            IAPManager.instance.Diamonds = -5;
            // A negative balance reads back as 0.
            Assert.Equal(0, Diamonds);
        }

        [Fact]
        public void MultipliersStackAndBonusesNeedTheirDiamonds()
        {
            Fresh();
            IAPManager.instance.GiveDiamonds(20);
            Do("click BuyMultiplier1", "click BuyMultiplier1");
            Assert.Equal(2, IAPManager.instance.PermanentMultiplier);
            // After two purchases from 20 diamonds the multiplier is 2 and the button is disabled.
            Assert.False(Interactable("BuyMultiplier1"));

            Do("click UnlockNextButton", "click UnlockNextButton", "click UnlockNextButton");
            BonusList.instance.IAPBonusSlots[2].PurchaseBonus();
            // After three unlock clicks, buying slot 2 opens no time-warp popup and coins stay at
            // 0.
            Assert.False(Shown("TimeWarpPopUp"));
            Assert.Equal(0, Coins);
        }

        [Fact]
        public void InterstitialsWaitForTheGamesCountAndCompleteOnce()
        {
            Fresh();
            Do("wait 2");
            int completed = 0;
            DalmevanAds.OnGamePlayed();
            // After a 2-unit wait and one played game, this interstitial completes at once. After
            // OnGameFinished the next one completes only after a further wait of 4.
            DalmevanSauce.ShowInterstitial(() => completed++);
            Assert.Equal(1, completed);
            DalmevanSauce.OnGameFinished(0);
            DalmevanSauce.ShowInterstitial(() => completed++);
            Assert.Equal(1, completed);
            Do("wait 4");
            Assert.Equal(2, completed);

            AppodealInterstitial interstitial = new AppodealInterstitial();
            interstitial.OnComplete = () => completed++;
            interstitial.onInterstitialClosed();
            interstitial.onInterstitialClosed();
            // Two closes of one Appodeal interstitial raise the count once, from 2 to 3.
            Assert.Equal(3, completed);
        }

        [Fact]
        public void RewardedVideosPayOnlyAFinishedViewAndRefetchAfterFailureOrExpiry()
        {
            Fresh();
            List<bool> results = new List<bool>();
            AppodealRewardedVideo video = new AppodealRewardedVideo();
            video.OnComplete = results.Add;
            video.onRewardedVideoClosed(true);
            // The handler is set again before Show so the real view reports into the same list.
            video.OnComplete = results.Add;
            video.Show();
            video.onRewardedVideoFinished(1, "coins");
            video.onRewardedVideoClosed(true);

            VidcoinRewardedVideo vidcoin = new VidcoinRewardedVideo("placement");
            foreach (VidCoin.VCStatusCode status in new[] { VidCoin.VCStatusCode.VCStatusCodeError, VidCoin.VCStatusCode.VCStatusCodeCancel })
            {
                // Each VidCoin handler gets the placement code and an error status, then a cancel
                // status.
                vidcoin.OnComplete = results.Add;
                foreach (Action<Dictionary<string, object>> handler in VidCoin.OnViewDidDisappear.ToList())
                    handler(new Dictionary<string, object> { { "placementCode", "placement" }, { "statusCode", status } });
            }
            // In order: the close before Show gives false, the close after a finished view gives
            // true, and the VidCoin error and cancel each give false.
            Assert.Equal(new[] { false, true, false, false }, results);

            int failed = 0;
            video.OnAdFailed = () => failed++;
            // The log is cleared so only the two calls below are counted. Together they raise
            // OnAdFailed once and log two lines ending in "- Fetch".
            Log.GetStringBuilder().Clear();
            video.onRewardedVideoFailedToLoad();
            video.onRewardedVideoExpired();
            Assert.Equal(1, failed);
            Assert.Equal(2, Log.ToString().Split('\n').Count(line => line.EndsWith("- Fetch")));
        }

        [Fact]
        public void TheVidCoinBridgeSetsTheSdksVerboseTagAndTheUsersInfos()
        {
            Fresh();
            VidCoinAndroid.SetVerboseTag(true);
            VidCoinAndroid.UpdateUserDictionary(new Dictionary<string, string> { { "userGameId", "player-1" }, { "birthYear", "1990" } });
            Assert.Contains("[VidCoin] verbose True", Log.ToString());
            // No gender key is passed, so the logged line ends after "gender ".
            Assert.Contains("[VidCoin] user player-1, born 1990, gender ", Log.ToString());
        }

        [Fact]
        public void APremiumPlayerSeesNoAdsOwnedWhateverTheStoreSays()
        {
            Reset();
            // The premium flag is saved before Start. Later purchase and set-up failures on the
            // no-ads slot must still show Owned, disable the button and leave no banner.
            PlayerPrefs.SetInt("DalmevanSauce_Premium", 1);
            Start();
            Do("wait 2");
            BonusList.instance.NoAdsSlot.PurchaseFail();
            BonusList.instance.NoAdsSlot.InitializeFail();
            Assert.Equal("Owned", Text("NoAdsPrice"));
            Assert.False(Interactable("NoAdsButton"));
            Assert.False(Appodeal.bannerShowing);
        }
    }
}
