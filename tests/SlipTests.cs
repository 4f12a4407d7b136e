/*
 * Tests three GameManager cases around level-ups and extra hits. Each seeds PlayerPrefs, starts
 * through the Tests.Game helpers, drives the game with Do commands and checks counters, cubes or
 * coins.
 */
using OriginalGame;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests
{
    /// <summary>The three slips mended in GameManager.</summary>
    public class SlipTests
    {
        [Fact]
        public void ALevelUpTakenWhileAChestOrTheLotteryIsOpenRebuildsWithoutCountingABlock()
        {
            Reset();
            PlayerPrefs.SetInt("cubeForLevel", 6);
            Start();
            BreakCore();
            // A centre tap while the chest is shown, then a wait, must leave level 1 with no block
            // counted and a full 125-cube block.
            Do("click LevelUpButton", "click LevelUpPopUpButton", Centre, "wait 2");
            Assert.Equal(1, Manager.Level);
            Assert.Equal(0, Manager.CubeForLevel);
            Assert.Equal(125, Cubes());

            Reset();
            PlayerPrefs.SetInt("cubeForLevel", 5);
            Start();
            BreakCore();
            // The lottery is opened from the level-up and then declined. It must close without
            // counting a block.
            Do("click LevelUpButton", "click LevelUpPopUpButton", "click LotteryChest1", "wait 1", "click NoThanksButton", "wait 2");
            Assert.False(Shown("LotteryUI"));
            Assert.Equal(0, Manager.CubeForLevel);
        }

        [Fact]
        public void ExtraHitsFromATappedCoreSkipCollidersThatAreNoCubes()
        {
            Fresh();
            // A collider that is not a cube sits at height 4, in reach of the extra hits.
            new GameObject("Wall", typeof(BoxCollider)).transform.position = new Vector3(0, 4, 0);
            Do("cheat 0", Centre, Centre);
            Manager.TouchBonusLevel = 3;
            Do(Centre);
            Assert.True(Shown("Chest"));
            // The expected 115 cubes is written as 125 - 3 - 7.
            Assert.Equal(125 - 3 - 7, Cubes());
        }

        [Fact]
        public void ATripleLevelUpRewardTakenWhileAChestIsOpenPays()
        {
            Reset();
            PlayerPrefs.SetInt("cubeForLevel", 6);
            Start();
            BreakCore();
            long coins = Coins;
            int cubes = Cubes();
            Do("click LevelUpButton", "click SuperLevelUpPopUpButton", "wait 4");
            // Coins gained must equal 600 plus twice the number of cubes broken during the wait.
            Assert.Equal(600 + (cubes - Cubes()) * 2, Coins - coins);
        }
    }
}
