using System;
using System.IO;
using System.Linq;
using AppodealAds.Unity.Api;
using Dalmevan.Sauce.Internal.Ads;
using Dalmevan.Sauce.Internal.Ads.VidCoinMediation;
using OriginalGame;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>One short test for each of the game's jobs, driven as the start drives it.</summary>
    public class JobTests
    {
        /// <summary>
        /// Must equal the id the game buys, because PayNextPurchaseForTests marks only that exact
        /// id as paying.
        /// </summary>
        const string NoAds = "com.moonlight.cube.iap.noads";

        [Fact]
        public void StartRestoresTheSavesBuildsTheBlockAndShowsTheBanner()
        {
            Reset();
            // Seeded between Reset and Start so the scene loads from it: saved level 2 shows as
            // Level 3 and gives a 7×7×7 block.
            PlayerPrefs.SetInt("level", 2);
            PlayerPrefs.SetInt("cubeForLevel", 3);
            PlayerPrefsX.SetBool("vibrate", false);
            Start();

            Assert.Equal("Level 3", Text("LevelText"));
            Assert.Equal(3, Manager.CubeForLevel);
            Assert.Equal(0.2f, UIManager.instance.ProgressBar.fillAmount, 3);
            Assert.Equal("Vibration off", Text("VibrationText"));
            Assert.Equal(7 * 7 * 7, Cubes());
            Do("wait 2");
            Assert.True(Appodeal.bannerShowing);
        }

        [Fact]
        public void TapsAndDragsBreakCubesAndPay()
        {
            Fresh();
            // A fresh game has a 5×5×5 block, so one tap in the middle breaks one of its 125
            // cubes, leaving 124, and pays one coin.
            Do(Centre);
            Assert.Equal(124, Cubes());
            Assert.Equal(1, Coins);
            Assert.Contains("[phone] vibrates", Log.ToString());

            // Touch bonus 2 hits three neighbours as well.
            Manager.TouchBonusLevel = 2;
            Do("tap 460 880");
            Assert.Equal(120, Cubes());

            Manager.TouchBonusLevel = 0;
            // The drag starts at (300, 1040) and moves 400 pixels across, ending at x 700, which
            // is where the trail's position must be.
            Do("drag 300 1040 400 0");
            Assert.True(Cubes() < 120);
            Assert.Equal(Manager.GameCamera.ScreenToWorldPoint(new Vector3(700, 1040, 1)).x, Manager.Trail.transform.position.x, 3);
            Assert.Equal(0, Manager.Trail.positionCount);
        }

        [Fact]
        public void TwoFingersTurnTheBlockUnlessTheyStartOverTheUI()
        {
            Fresh();
            Transform block = GameObject.Find("Block").transform;
            // The second finger starts at y 1900, over the UI near the top edge, so the block must
            // stay upright.
            Do("rotate 0 100 540 1900");
            Assert.Equal(1f, block.up.y, 4);
            Do("rotate 0 100");
            Assert.True(block.up.y < 0.9f);
        }

        [Fact]
        public void TheFirstCoreOpensAChestThatUnlocksTheFirstTool()
        {
            Fresh();
            // For the 5-wide fresh block, BreakCore taps the centre three times, for i from 0
            // through 5 / 2 = 2, reaching the core.
            BreakCore();
            Assert.True(Shown("Chest"));
            Assert.Equal(100, BonusManager.instance.GetPlayerBonusList().Single().index);
            Assert.Equal("Tool 100 (level 1)", Text("ToolList"));

            Do(Centre, "wait 2");
            Assert.False(Shown("Chest"));
            Assert.Equal(1, Manager.CubeForLevel);
            Assert.Equal(125, Cubes());
        }

        [Fact]
        public void ALotteryPaysOneBigRewardThenCoinsForAVideoPick()
        {
            Reset();
            PlayerPrefs.SetInt("level", 2);
            PlayerPrefs.SetInt("cubeForLevel", 1);
            Start();
            BreakCore();
            // This saved state makes breaking the core open the lottery.
            Assert.True(Shown("LotteryUI"));

            // Past tool 100's last level, the big reward is that tool.
            Do("click LotteryChest1", "wait 1");
            Assert.Equal(1, Tools());
            Assert.True(Shown("OneMorePickButton"));

            // The four-second wait lets the rewarded video for the extra pick finish before the
            // second chest is opened.
            Do("click OneMorePickButton", "wait 4");
            long coins = Coins;
            int cubes = Cubes();
            Do("click LotteryChest2");
            // The second chest pays 7·7·3·4 = 588 coins plus 3 for each cube broken between the
            // count taken before the click and the count after it.
            Assert.Equal(7 * 7 * 3 * 4 + (cubes - Cubes()) * 3, Coins - coins);

            Do("wait 3");
            Assert.False(Shown("LotteryUI"));
            Assert.Equal(2, Manager.CubeForLevel);
            Assert.Equal(7 * 7 * 7, Cubes());
        }

        [Fact]
        public void LevelingUpPaysNormallyOrTripleForAVideo()
        {
            Reset();
            PlayerPrefs.SetInt("cubeForLevel", 5);
            Start();
            // With cubeForLevel 5 the level-up button can be used at once. The first run takes the
            // normal 200 coins and the second run the 600 triple.
            Do("click LevelUpButton");
            Assert.Equal("200", Text("LevelUpRewardText"));
            Do("click LevelUpPopUpButton");
            Assert.Equal(1, Manager.Level);
            Assert.Equal(200, Coins);
            Assert.False(Shown("LevelUpButton"));

            Reset();
            PlayerPrefs.SetInt("cubeForLevel", 5);
            Start();
            // The video takes the app to the background: the triple reward alone is paid.
            Do("wait 1", "click LevelUpButton", "click SuperLevelUpPopUpButton", "pause", "resume", "wait 4");
            Assert.Equal(600, Coins);
        }

        [Fact]
        public void BoostersDoubleTheSpeedOrTheCubeValueForTheirTime()
        {
            Fresh();
            Do("wait 2", "click BigBonusButton", "wait 4");
            Assert.True(Manager.BigBonus);
            Assert.Equal(2, Time.timeScale);
            // Waiting 180 s outlasts the big booster, which then sets Time.timeScale back to 1.
            Do("wait 180");
            Assert.False(Manager.BigBonus);
            Assert.Equal(1, Time.timeScale);

            Do("click SmallBonusButton", "wait 4", Centre);
            Assert.True(Manager.SmallBonus);
            // Under the small booster one centre tap pays 2 coins, double the 1 coin of an
            // unboosted cube.
            Assert.Equal(2, Coins);
            Do("wait 60");
            Assert.False(Manager.SmallBonus);
        }

        [Fact]
        public void TheGoldenBonusComesEveryMinuteAndPaysAWatchedVideo()
        {
            Fresh();
            // At 59 s the golden bonus has not yet appeared; the next two seconds pass the minute.
            Do("wait 59");
            Assert.False(Shown("GoldenBonus"));
            Do("wait 2", "click GoldenBonus", "wait 4");
            // 5·5·1·5/4 in integer arithmetic is 125/4 = 31, which matches the reward text.
            Assert.Equal(5 * 5 * 1 * 5 / 4, Coins);
            Assert.Equal("31", Text("GoldenRewardText"));
        }

        [Fact]
        public void UnlockedToolsBreakCubesOnTheirTimers()
        {
            Fresh();
            // In 4.1 s with no taps, the unlocked tool breaks two cubes, from 125 down to 123,
            // paying one coin each.
            Do("click UnlockNextButton", "wait 4.1");
            Assert.Equal(123, Cubes());
            Assert.Equal(2, Coins);
        }

        [Fact]
        public void TimeAwayPaysOfflineIncomeOnceNormallyOrDoubled()
        {
            // Away saves the last action an hour back. 1.8K is the 1800 coins this pays, half a
            // coin per second.
            Away(TimeSpan.FromHours(1));
            Assert.Equal("1.8K", Text("RewardText"));
            Do("click RewardButton");
            Assert.Equal(1800, Coins);
            Assert.False(Shown("RewardPopUp"));
            Assert.False(PlayerPrefs.HasKey(PassiveGeneration.PLAYER_PREFS_LAST_ACTION));
            Do("pause");
            Assert.True(PlayerPrefs.HasKey(PassiveGeneration.PLAYER_PREFS_LAST_ACTION));
            // Back within a minute: no reward, and the next pause saves its own time.
            PlayerPrefs.SetString(PassiveGeneration.PLAYER_PREFS_LAST_ACTION, (DateTime.UtcNow - TimeSpan.FromSeconds(30)).ToString());
            Do("resume", "pause");
            Assert.False(Shown("RewardPopUp"));
            // An elapsed time under 5 s shows that the pause replaced the 30-second-old value.
            Assert.True(PassiveGeneration.instance.GetElapsedTime().TotalSeconds < 5);
            // Back after an hour: focus and unpause both fire, and the hour breaks its 14 blocks once.
            int blocks = Manager.CubeForLevel;
            PlayerPrefs.SetString(PassiveGeneration.PLAYER_PREFS_LAST_ACTION, (DateTime.UtcNow - TimeSpan.FromHours(1)).ToString());
            Do("resume");
            Assert.Equal(blocks + 14, Manager.CubeForLevel);

            Away(TimeSpan.FromHours(1));
            int cubes = Cubes();
            Do("click SuperRewardButton", "wait 4");
            // The doubled reward is 3600, twice the 1800, plus one coin for each cube broken
            // during the four-second wait.
            Assert.Equal(3600 + cubes - Cubes(), Coins);
        }

        [Fact]
        public void DiamondPacksShowTheStorePricesAndPayOnlyWhenPaid()
        {
            Fresh();
            Assert.Equal("$0.99", Text("Diamonds_20Price"));
            Assert.Equal("(300 free)", Text("Diamonds_1300Subtitle"));
            // An unpaid purchase is answered a frame later as declined: the price stays, the
            // button stays usable and no diamonds arrive.
            Do("click BuyDiamonds_20", "wait 0.1");
            Assert.Equal("$0.99", Text("Diamonds_20Price"));
            Assert.True(Interactable("BuyDiamonds_20"));
            Assert.Equal(0, Diamonds);

            // Only the next purchase of this id pays, because that purchase uses up the mark.
            UnityPurchasing.PayNextPurchaseForTests("com.moonlight.cube.iap.1300diamonds");
            Do("click BuyDiamonds_1300", "wait 0.1");
            Assert.Equal(1300, Diamonds);
            Assert.Equal("1.3K", Text("DiamondsText"));
        }

        [Fact]
        public void NoAdsIsOwnedOnlyWhenPaidAndComesBackOnRestore()
        {
            Fresh();
            Do("wait 2", "click NoAdsButton", "wait 0.1");
            Assert.Equal("$2.99", Text("NoAdsPrice"));
            Assert.False(DalmevanSauce.IsPremium());

            UnityPurchasing.PayNextPurchaseForTests(NoAds);
            Do("click NoAdsButton", "wait 0.1");
            Assert.Equal("Owned", Text("NoAdsPrice"));
            // Once the product is owned, the button locks, the banner goes, and the small booster
            // starts on the click itself without any wait.
            Assert.False(Interactable("NoAdsButton"));
            Assert.False(Appodeal.bannerShowing);
            Do("click SmallBonusButton");
            Assert.True(Manager.SmallBonus);

            PlayerPrefs.DeleteKey("DalmevanSauce_Premium");
            Do("click RestoreButton", "wait 0.1");
            Assert.True(DalmevanSauce.IsPremium());
        }

        [Fact]
        public void DiamondsBuyAPermanentMultiplierOrATimeWarpWithThreeTools()
        {
            Fresh();
            // From 20 diamonds, the multiplier and the time warp together leave 5. Together with
            // the restart test's 70 to 60, this puts the multiplier at 10 and the warp at 5.
            IAPManager.instance.GiveDiamonds(20);
            Do("click BuyMultiplier1", Centre);
            Assert.Equal(1, IAPManager.instance.PermanentMultiplier);
            Assert.Equal("x2", Text("MultiplierText"));
            Assert.Equal(2, Coins);

            // Do returns what the start prints, which for a locked button is this message; three
            // unlocked tools then make the warp usable.
            Assert.Equal("BuyTimeWarp1h is not interactable", Do("click BuyTimeWarp1h"));
            Do("click UnlockNextButton", "click UnlockNextButton", "click UnlockNextButton", "click BuyTimeWarp1h");
            Assert.Equal(5, Diamonds);
            Assert.True(Shown("TimeWarpPopUp"));
            long warp = (long)Math.Ceiling(PassiveGeneration.instance.GetIncomePerSecond() * 3600);
            // The warp pays the income per second times 3600, rounded up and multiplied by the
            // unboosted cube value, on top of the 2 coins already held.
            Assert.Equal(2 + warp * BonusManager.instance.NoBoosterCubeValue, Coins);
            Do("click TimeWarpCloseButton");
            Assert.False(Manager.ShowingReward);
        }

        [Fact]
        public void VibrationTurnsOffAndStaysOff()
        {
            Fresh();
            Do("click VibrationButton", Centre);
            Assert.Equal("Vibration off", Text("VibrationText"));
            // The log must not contain the phone's vibration line once vibration is off, and the
            // off state must also be saved.
            Assert.DoesNotContain("[phone] vibrates", Log.ToString());
            Assert.False(PlayerPrefsX.GetBool("vibrate", true));
        }

        [Fact]
        public void CheatsSetTheLevelAndUnlockTheNextTool()
        {
            Fresh();
            // cheat 5 shows as Level 6, just as a saved 2 shows as Level 3, with a 9×9×9 block of
            // 729 cubes.
            Do("cheat 5", "click UnlockNextButton");
            Assert.Equal("Level 6", Text("LevelText"));
            Assert.Equal(9 * 9 * 9, Cubes());
            Assert.Equal(1, Tools());
        }

        [Fact]
        public void TheAdsSdkShowsTheBannerAndPlaysVideosFromAppodealThenVidCoin()
        {
            Fresh();
            // Before Appodeal has loaded, VidCoin serves the rewarded video.
            Do("click BigBonusButton", "wait 0.5");
            Assert.Contains("[VidCoin] view will appear", Log.ToString());
            Do("close-ad");
            Assert.False(Manager.BigBonus);
            // Another placement's instance hears the same events but is not paid for this video.
            bool? other = null;
            // other records any completion callback, so a null value means the callback never
            // fired.
            new VidcoinRewardedVideo("other-placement").OnComplete = complete => other = complete;
            // Four seconds outlast the 3 s video, which ends with success, validates the view and
            // grants the booster.
            Do("click BigBonusButton", "wait 4");
            Assert.True(Manager.BigBonus);
            Assert.Null(other);

            // A banner click prints nothing and reaches Tenjin as banner_click.
            Assert.Equal(string.Empty, Do("click-banner"));
            Assert.Contains("banner_click", Tenjin.sentEvents);
            // A hide before the SDK reports the banner shown still hides it.
            Appodeal.setBannerCallbacks(null);
            DalmevanAds.ShowBanner();
            DalmevanAds.HideBanner();
            Assert.False(Appodeal.bannerShowing);

            Do("click SmallBonusButton", "wait 1");
            // This time an Appodeal interstitial plays, and it must be closed with close-ad before
            // the booster starts.
            Assert.Contains("[Appodeal] interstitial shown", Log.ToString());
            Do("close-ad");
            Assert.True(Manager.SmallBonus);
        }

        [Fact]
        public void AnalyticsGoToTenjin()
        {
            Reset();
            PlayerPrefs.SetInt("cubeForLevel", 6);
            Start();
            BreakCore();
            Do(Centre, "wait 2", "click LevelUpButton");
            // The list must hold exactly these four events, in this order.
            Assert.Equal(new[] { "CubeDestroyed", "game_started", "game_finished", "LevelUp" }, Tenjin.sentEvents);
        }

        [Fact]
        public void SavesSurviveARestart()
        {
            // A temp file backs PlayerPrefs for both starts, so the second Start reads what the
            // first run saved.
            string file = Path.GetTempFileName();
            Reset();
            PlayerPrefs.UseFile(file);
            Start();
            IAPManager.instance.GiveDiamonds(70);
            // Seventy diamonds less the multiplier's 10 leave the 60 that is checked after the
            // restart.
            Do("click BuyMultiplier1", "click UnlockNextButton", "click VibrationButton", "cheat 3");
            BreakCore();
            Do(Centre, "wait 2");
            UnityPurchasing.PayNextPurchaseForTests(NoAds);
            // The 0.1 s wait lets the store's next-frame answer arrive before quit.
            Do("click NoAdsButton", "wait 0.1", "quit");
            long coins = Coins;

            Reset();
            PlayerPrefs.UseFile(file);
            Start();
            // The file is deleted as soon as the second Start has read it, before any assertion
            // can fail.
            File.Delete(file);
            Assert.Equal(3, Manager.Level);
            Assert.Equal(1, Manager.CubeForLevel);
            Assert.Equal(coins, Coins);
            Assert.Equal(60, Diamonds);
            Assert.Equal(1, IAPManager.instance.DiamondEarned + 1);
            Assert.Equal(1, IAPManager.instance.PermanentMultiplier);
            Assert.Equal(2, Tools());
            Assert.Equal("Vibration off", Text("VibrationText"));
            Assert.Equal("Owned", Text("NoAdsPrice"));
        }

        [Fact]
        public void TallScreensWidenTheCamerasAndInsetTheUI()
        {
            Reset();
            // Set between Reset and Start so the scene lays out for a screen 2340 pixels high.
            Screen.height = 2340;
            Start();
            Assert.Equal(12 * 1.214f, Manager.LotteryCamera.orthographicSize, 3);
            Assert.Equal(50, Manager.canvasContent[1].offsetMin.y);
            Assert.Equal(-117, Manager.canvasContent[0].offsetMax.y, 3);
        }
    }
}
