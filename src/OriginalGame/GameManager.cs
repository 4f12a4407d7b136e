/*
 * Runs the core loop of a cube-breaking game: it loads the saved level and cube count, has
 * CubeBuilder build a cube sized for the level, and turns taps and drags into cube hits, chest
 * hits or cube rotation depending on chestMode. Each finished cube raises cubeForLevel, which is
 * saved to PlayerPrefs. Once it reaches GetCubeForLevel() the level-up button unlocks. LevelUp
 * then shows a coin reward that is paid through an interstitial or rewarded video, or is paid
 * directly if the app is paused first. Chest and lottery screens set chestMode and defer any cube
 * rebuild until they close. Timed boosters and a golden-bonus offer are driven from Update.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using DG.Tweening;
using Dalmevan.Sauce;
using Lean.Touch;
using UnityEngine.UI;
using Dalmevan.Sauce.Internal.Ads;
using Dalmevan.Sauce.Internal.Specifics;
using System;

namespace OriginalGame
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key holding the time string that GetLastTime parses to measure the day since
        /// the last rater check.
        /// </summary>
        public static string PLAYER_PREFS_LAST_RATER = "PLAYER_PREFS_LAST_RATER";

        /// <summary>
        /// Singleton reference, set in Awake, so other components reach this manager as
        /// GameManager.instance.
        /// </summary>
        public static GameManager instance;

        public Camera GameCamera;
        public Camera ChestCamera;
        public Camera LotteryCamera;

        /// <summary>
        /// Current level, loaded from and saved to PlayerPrefs key "level"; it drives cube size,
        /// cube count and rewards.
        /// </summary>
        int level;
        /// <summary>
        /// Cubes finished in the current level, saved under "cubeForLevel" after every change and
        /// reset to 0 on level-up.
        /// </summary>
        int cubeForLevel;

        public Chest Chest;

        /// <summary>
        /// True while the chest or lottery view is up; it routes input to chest hits and defers
        /// cube rebuilds after a level-up.
        /// </summary>
        bool chestMode;
        int currentUnlockIndex;
        public bool ShowingReward;

        /// <summary>
        /// Each step doubles the cubes one touch hits: the number of extra cubes is
        /// 2^TouchBonusLevel - 1.
        /// </summary>
        public int TouchBonusLevel;

        /// <summary>
        /// Multiplies the two-finger drag delta when rotating the cube.
        /// </summary>
        public float DragSensitivity = 10f;

        bool vibrate = true;

        public TrailRenderer Trail;
        private bool trailActivated = true;

        /// <summary>
        /// lasthapticTime and hapticCD limit vibration to one pulse per 0.1 s; lastTimeChest and
        /// chestCD limit drag hits on a chest the same way.
        /// </summary>
        float lasthapticTime;
        float hapticCD = 0.1f;
        float lastTimeChest;
        float chestCD = 0.1f;

        /// <summary>
        /// Set once the cube count (or in-progress fraction) reaches the level goal; LevelUp does
        /// nothing while it is false.
        /// </summary>
        private bool canLevelUp;

        /// <summary>
        /// Records a level-up paid while chestMode was on, so HideChest or EndLotteryPick builds
        /// the new-size cube instead of counting a destroyed cube.
        /// </summary>
        bool leveledOnChest;

        public RectTransform[] canvasContent;
        public Camera[] cameras;

        /// <summary>
        /// True from ShowLevelUp until a reward path runs; while set, losing focus or pausing pays
        /// the plain reward.
        /// </summary>
        private bool givingLevelUpReward;

        bool smallBonus;
        float smallBonusTime;
        bool bigBonus;
        float bigBonusTime;

        /// <summary>
        /// Real seconds each booster has run, counted in Update; the big booster ends at 180 and
        /// the small one at 60.
        /// </summary>
        float currentBigTime;
        float currentSmallTime;

        public int Level { get { return level; } }
        public int CubeForLevel { get { return cubeForLevel; } }

        public bool SmallBonus { get { return smallBonus; } }
        public float SmallBonusTime { get { return smallBonusTime; } }

        public bool BigBonus { get { return bigBonus; } }
        public float BigBonusTime { get { return bigBonusTime; } }

        public float CurrentBigTime { get { return currentBigTime; } }
        public float CurrentSmallTime { get { return currentSmallTime; } }

        int todayCube;
        bool todayRater;
        bool firstRater;

        bool TrickedOnce;

        public GameObject GoldenBonus;
        /// <summary>
        /// Time.time of the last golden-bonus offer; it starts at 0, so the first offer can come 60
        /// s into the session.
        /// </summary>
        float goldenBonusTime;

        private void Awake()
        {
            // Set in Awake so that other components can use the singleton from their own Start.
            instance = this;
            Application.targetFrameRate = 60;
        }

        /// <summary>
        /// Restores the saved state and builds the first cube. CubeProgress(0) runs before
        /// SetLevelUpButton so that a save already at the level goal sets canLevelUp first and the
        /// button shows it.
        /// </summary>
        void Start() 
        {
            TrickedOnce = PlayerPrefsX.GetBool("TrickedOnce", false);

            // Both boosters start off; DeactivateBigBonus also sets Time.timeScale back to 1.
            DeactivateBigBonus();
            DeactivatSmallBonus();

            vibrate = PlayerPrefsX.GetBool("vibrate", true);
            UIManager.instance.SetVibrationButton(vibrate);

            DalmevanSauce.ShowBanner();

            // Aspect is width over height, so below 0.5 means a tall screen, for example 1080x2340
            // gives about 0.46. There every camera's orthographic size grows by 1.214 to show
            // more, and each canvas panel gets a 50-unit bottom inset and a top inset of 5% of the
            // screen height.
            if (cameras[0].aspect < 0.5f)
            {
                foreach (Camera cam in cameras)
                {
                    cam.orthographicSize = cam.orthographicSize * 1.214f;
                }

                for (int i = 0; i < canvasContent.Length; i++)
                {
                    canvasContent[i].offsetMin = new Vector2(canvasContent[i].offsetMin.x, 50);
                    canvasContent[i].offsetMax = new Vector2(canvasContent[i].offsetMax.x, -Screen.height * 0.05f);
                }
            }
            firstRater = PlayerPrefsX.GetBool("FirstRater", false);

            level = PlayerPrefs.GetInt("level", 0);
            cubeForLevel = PlayerPrefs.GetInt("cubeForLevel", 0);

            UIManager.instance.UpdateLevel(level);

            CubeProgress(0);

            // The cube side length comes from the level: level 0 builds a 5-wide cube and level 5
            // a 9-wide cube.
            CubeBuilder.instance.BuildCube(GetSizeForLevel(level));
            PassiveGeneration.instance.LaunchDisplay();

            UIManager.instance.SetLevelUpButton(canLevelUp);


            // Clears the daily rater counters once at least a day has passed since the stored
            // rater time; the same check runs again when focus or play resumes.
            if (TimeSinceLastRater().TotalDays >= 1 && todayCube > 0 && todayRater)
            {
                todayCube = 0;
                todayRater = false;
            }

        }

        /// <summary>
        /// Elapsed time since the stored rater time. GetLastTime falls back to now when the key is
        /// missing, so a fresh install measures about zero and no daily reset happens.
        /// </summary>
        TimeSpan TimeSinceLastRater() { return DateTime.UtcNow - GetLastTime(); }
        DateTime GetLastTime() { return DateTime.Parse(PlayerPrefs.GetString(PLAYER_PREFS_LAST_RATER, DateTime.UtcNow.ToString())); }

        void Update()
        {
            // Clears the swipe trail when the finger lifts, so the next drag does not draw a line
            // from the old spot.
            if (Input.GetMouseButtonUp(0))
                Trail.Clear();

            if (bigBonus)
            {
                // Dividing by timeScale turns scaled frame time back into real seconds: with the
                // big booster setting timeScale to 2, a 0.016 s real frame reports 0.032 s, and
                // 0.032 / 2 adds 0.016 s.
                currentBigTime += Time.deltaTime / Time.timeScale;
            }

            if (smallBonus)
            {
                currentSmallTime += Time.deltaTime / Time.timeScale;
            }


            // Each booster expires on real time: 180 s for the big one and 60 s for the small one.
            if (bigBonus && currentBigTime>= 180)
            {
                DeactivateBigBonus();
            }

            if (smallBonus && currentSmallTime>=60)
                DeactivatSmallBonus();

            // The golden bonus is offered every 60 s while a rewarded video can pay it.
            if (!GoldenBonus.activeSelf && Time.time >= goldenBonusTime + 60 && DalmevanSauce.IsRewardedVideoAvailable())
            {
                goldenBonusTime = Time.time;
                GoldenBonus.SetActive(true);
            }
        }

        /// <summary>
        /// Tap handler. While a reward is showing, input is ignored. Outside chest mode the tap
        /// breaks a cube, with no finger passed, so the trail is not moved. In chest mode it
        /// raycasts from ChestCamera and hits any object tagged "Chest". It also stamps
        /// lastTimeChest, so a drag right after the tap waits out chestCD.
        /// </summary>
        public void FingerTap()
        {
            if (ShowingReward)
            {
                return;
            }
            if (!chestMode)
            {
                DestroyUnderMouse(null);
            }
            else
            {
                lastTimeChest = Time.time;
                RaycastHit hit;
                Ray ray = ChestCamera.ScreenPointToRay(Input.mousePosition);

                if (Physics.Raycast(ray, out hit, 1000f))
                {

                    if (hit.transform.gameObject.CompareTag("Chest"))
                    {
                        Chest chest = hit.transform.GetComponent<Chest>();
                        chest.Hit();
                    }

                }
            }
        }

        /// <summary>
        /// Drag handler: one finger breaks cubes or hits the chest, and two or more fingers rotate
        /// the cube instead.
        /// </summary>
        public void FingerDrag(LeanFinger lean)
        {
            if (ShowingReward)
            {
                return;
            }
            if (LeanTouch.Fingers.Count < 2)
            {
                if (!chestMode)
                {
                    DestroyUnderMouse(lean);
                }
                else if (lastTimeChest == 0 || (Time.time > lastTimeChest + chestCD))
                {
                    lastTimeChest = Time.time;
                    RaycastHit hit;
                    Ray ray = ChestCamera.ScreenPointToRay(Input.mousePosition);
                    if (Physics.Raycast(ray, out hit, 1000f))
                    {
                        if (hit.transform.gameObject.CompareTag("Chest"))
                        {
                            Chest chest = hit.transform.GetComponent<Chest>();
                            chest.Hit();
                        }

                    }
                }


            }
            else
            {
                RotateCube(lean);
            }
        }

        /// <summary>
        /// Drags that began over a UI element are ignored so that swiping a panel does not spin the
        /// cube. Horizontal finger motion turns the cube about its Y axis and vertical motion about
        /// its X axis, scaled by frame time and DragSensitivity.
        /// </summary>
        void RotateCube(LeanFinger lean)
        {
            if (UIUtils.IsPointerOverUIObject(lean.StartScreenPosition))
            {
                return;
            }
            Vector3 pos = lean.ScaledDelta;
            CubeBuilder.instance.RotateCube(new Vector3(pos.y * Time.deltaTime * DragSensitivity, -pos.x * Time.deltaTime * DragSensitivity, 0));
        }

        /// <summary>
        /// Raycasts from GameCamera through the pointer and hits the cube under it, then spreads
        /// extra hits to nearby cubes when TouchBonusLevel is above 0. lean is null for taps, which
        /// skips moving the trail.
        /// </summary>
        void DestroyUnderMouse(LeanFinger lean)
        {

            if (!chestMode)
            {
                RaycastHit hit;
                Ray ray = GameCamera.ScreenPointToRay(Input.mousePosition);


                if (lean != null)
                {
                    // Puts the trail one world unit in front of GameCamera under the finger, so it
                    // follows the drag.
                    Trail.transform.position = lean.GetWorldPosition(1, GameCamera);
                }




                // Computes 2^TouchBonusLevel by repeated doubling; TrueBonus is the number of
                // extra cubes, for example level 2 gives 4 - 1 = 3 extra hits and level 0 gives
                // none.
                int doubleHit = 1;
                for (int i = 0; i < TouchBonusLevel; i++)
                {
                    doubleHit *= 2;
                }
                int TrueBonus = doubleHit - 1;


                if (Physics.Raycast(ray, out hit, 100f))
                {

                    if (hit.transform.gameObject.CompareTag("Cube") || hit.transform.gameObject.CompareTag("CoreCube"))
                    {
                        // Vibration is limited to one pulse per hapticCD (0.1 s) however many
                        // cubes the drag crosses, and is skipped when the player turned vibration
                        // off.
                        if (lasthapticTime == 0 || (Time.time > lasthapticTime + hapticCD))
                        {
                            if (vibrate)
                            {
                                VibrationUtils.Vibrate(VibrationUtils.VibrationType.Medium);
                            }
                            lasthapticTime = Time.time;
                        }

                        Cube cube = hit.transform.GetComponent<Cube>();

                        cube.Hit(true);

                        if (TrueBonus > 0)
                        {

                            // Extra hits go first to the six direct neighbours, found by rays of
                            // length 1 along the hit cube's own up, forward and right axes and
                            // their opposites, and each ray only runs while the budget has room.
                            // The flag passed to Hit is true for the first five extra hits and
                            // false after that.
                            int hiddenBonusGiven = 0;
                            RaycastHit neighbourHit;

                            if (hiddenBonusGiven < TrueBonus && Physics.Raycast(hit.transform.position, hit.transform.up, out neighbourHit, 1))
                            {
                                if (neighbourHit.transform.gameObject.CompareTag("Cube") || neighbourHit.transform.gameObject.CompareTag("CoreCube"))
                                {
                                    Cube secondCube = neighbourHit.transform.GetComponent<Cube>();
                                    secondCube.Hit(hiddenBonusGiven < 5);
                                    hiddenBonusGiven += 1;
                                }
                            }
                            if (hiddenBonusGiven < TrueBonus && Physics.Raycast(hit.transform.position, -hit.transform.up, out neighbourHit, 1))
                            {
                                if (neighbourHit.transform.gameObject.CompareTag("Cube") || neighbourHit.transform.gameObject.CompareTag("CoreCube"))
                                {
                                    Cube secondCube = neighbourHit.transform.GetComponent<Cube>();
                                    secondCube.Hit(hiddenBonusGiven < 5);
                                    hiddenBonusGiven += 1;
                                }
                            }

                            if (hiddenBonusGiven < TrueBonus && Physics.Raycast(hit.transform.position, hit.transform.forward, out neighbourHit, 1))
                            {
                                if (neighbourHit.transform.gameObject.CompareTag("Cube") || neighbourHit.transform.gameObject.CompareTag("CoreCube"))
                                {
                                    Cube secondCube = neighbourHit.transform.GetComponent<Cube>();
                                    secondCube.Hit(hiddenBonusGiven < 5);
                                    hiddenBonusGiven += 1;

                                }
                            }
                            if (hiddenBonusGiven < TrueBonus && Physics.Raycast(hit.transform.position, -hit.transform.forward, out neighbourHit, 1))
                            {
                                if (neighbourHit.transform.gameObject.CompareTag("Cube") || neighbourHit.transform.gameObject.CompareTag("CoreCube"))
                                {
                                    Cube secondCube = neighbourHit.transform.GetComponent<Cube>();
                                    secondCube.Hit(hiddenBonusGiven < 5);
                                    hiddenBonusGiven += 1;

                                }
                            }


                            if (hiddenBonusGiven < TrueBonus && Physics.Raycast(hit.transform.position, hit.transform.right, out neighbourHit, 1))
                            {
                                if (neighbourHit.transform.gameObject.CompareTag("Cube") || neighbourHit.transform.gameObject.CompareTag("CoreCube"))
                                {
                                    Cube secondCube = neighbourHit.transform.GetComponent<Cube>();
                                    secondCube.Hit(hiddenBonusGiven < 5);
                                    hiddenBonusGiven += 1;

                                }
                            }
                            if (hiddenBonusGiven < TrueBonus && Physics.Raycast(hit.transform.position, -hit.transform.right, out neighbourHit, 1))
                            {
                                if (neighbourHit.transform.gameObject.CompareTag("Cube") || neighbourHit.transform.gameObject.CompareTag("CoreCube"))
                                {
                                    Cube secondCube = neighbourHit.transform.GetComponent<Cube>();
                                    secondCube.Hit(hiddenBonusGiven < 5);
                                    hiddenBonusGiven += 1;

                                }
                            }

                            // If the neighbours did not use up the budget, the rest goes to tagged
                            // cubes within radius 5 of the hit cube, in the order OverlapSphere
                            // returns them, until TrueBonus hits are given.
                            if (hiddenBonusGiven < TrueBonus)
                            {
                                Collider[] overlaps = Physics.OverlapSphere(hit.transform.position, 5);
                                foreach (Collider c in overlaps)
                                {
                                    if (c.transform.CompareTag("Cube") || c.transform.gameObject.CompareTag("CoreCube"))
                                    {
                                        if (hiddenBonusGiven < TrueBonus)
                                        {
                                            Cube secondCube = c.transform.GetComponent<Cube>();
                                            secondCube.Hit(hiddenBonusGiven < 5);
                                            hiddenBonusGiven += 1;
                                        }
                                    }
                                }
                            }
                        }

                    }
                }

            }

        }


        /// <summary>
        /// Opens the single-chest view and decides whether this chest unlocks the next bonus. A
        /// fresh save (level 0, no cubes) always unlocks fixed index 100. Otherwise a bonus that
        /// needs this exact level as its max has a chance that grows with progress. A bonus whose
        /// max level is already passed is guaranteed. A bonus whose min level is passed has a 10%
        /// chance. If no branch unlocks, currentUnlockIndex stays 0 and Chest.Bonus is not assigned
        /// here.
        /// </summary>
        public void ShowChest()
        {
            currentUnlockIndex = 0;

            if (level==0 && cubeForLevel ==0)
            {
                currentUnlockIndex = 100;
                Chest.Bonus = BonusManager.instance.GetUnlockObjectForIndex(currentUnlockIndex);
                BonusManager.instance.UnlockBonusFromIndex(currentUnlockIndex);
            }
            else {

            BonusParameter.BonusParam bonus = BonusManager.instance.GetNextBonus();
            if (bonus != null)
            {
                if (bonus.levelMaxToUnlock == level)
                {
                    // Chance scales with progress through the level. At level 1 the goal is 10
                    // cubes, so with 3 cubes done the test is Range(0,100) < 3/9*100 ≈ 33.3, which
                    // passes for values 0 to 33 (34%); with 9 done it reaches 100 and always
                    // passes.
                    if (UnityEngine.Random.Range(0, 100) < cubeForLevel / (GetCubeForLevel() - 1f) * 100)
                    {
                        currentUnlockIndex = bonus.index;
                        BonusManager.instance.UnlockBonusFromIndex(currentUnlockIndex);
                        Chest.Bonus = bonus.unlockObject;
                    }

                }
                else if (bonus.levelMaxToUnlock < level)
                {
                    currentUnlockIndex = bonus.index;
                    BonusManager.instance.UnlockBonusFromIndex(currentUnlockIndex);

                    Chest.Bonus = bonus.unlockObject;
                }
                else if (bonus.levelMinToUnlock < level)
                {
                    if (UnityEngine.Random.Range(0, 100) < 10)
                    {
                        currentUnlockIndex = bonus.index;
                        BonusManager.instance.UnlockBonusFromIndex(currentUnlockIndex);
                        Chest.Bonus = bonus.unlockObject;
                    }
                }
            }
            }

            // Enabling ChestCamera and setting chestMode sends the following taps and drags to the
            // chest.
            ChestCamera.gameObject.SetActive(true);

            Chest.Grow();
            chestMode = true;

        }

        /// <summary>
        /// Unlocks the bonus that GetLotteryReward has won for a lottery chest, unlike
        /// SetLotteryDisplayUnlockBonus, which only shows the next bonus.
        /// </summary>
        public void SetLotteryUnlockBonus(LotteryChest lotteryChest)
        {
            // Same fresh-save case as ShowChest: level 0 with no cubes unlocks fixed index 100.
            currentUnlockIndex = 0;

            if (level == 0 && cubeForLevel == 0)
            {
                currentUnlockIndex = 100;
                Debug.Log("set bonus "+currentUnlockIndex);
                lotteryChest.Bonus = BonusManager.instance.GetUnlockObjectForIndex(currentUnlockIndex);
                BonusManager.instance.UnlockBonusFromIndex(currentUnlockIndex);
            }
            else
            {

                // GetLotteryReward has already rolled this bonus's chance, so it is unlocked
                // without a second roll.
                BonusParameter.BonusParam bonus = BonusManager.instance.GetNextBonus();
                if (bonus != null)
                {
                    currentUnlockIndex = bonus.index;
                    Debug.Log("set bonus " + currentUnlockIndex);
                    BonusManager.instance.UnlockBonusFromIndex(currentUnlockIndex);
                    lotteryChest.Bonus = bonus.unlockObject;
                }
            }
        }

        /// <summary>
        /// Only puts the next bonus's object on the chest for display; nothing is unlocked here.
        /// </summary>
        public void SetLotteryDisplayUnlockBonus(LotteryChest lotteryChest)
        {
            BonusParameter.BonusParam bonus = BonusManager.instance.GetNextBonus();
            if (bonus != null)
            {
                lotteryChest.Bonus = bonus.unlockObject;
            }
        }


        /// <summary>
        /// Starts a lottery round. It clears the end guard, the big-prize flag and the reveal
        /// count, so each round starts with a fresh budget of one 0-or-1 result and up to two
        /// reveals.
        /// </summary>
        public void ShowLottery()
        {
            UIManager.instance.HideLotterButtons();

            endingLottery = false;
            chestMode = true;

            LotteryCamera.gameObject.SetActive(true);

            UIManager.instance.ShowLotteryUI();

            bigBonusGiven = false;

            chestShown = 0;

            canPick = true;
        }

        /// <summary>
        /// Rolls what a picked lottery chest gives: 0 is a bonus unlock, using the same rules as
        /// ShowChest, and 1 or 2 are the other prizes. When no unlock is won, 1 is chosen with odds
        /// set by IAPManager.DiamondEarned against the level, otherwise 2.
        /// </summary>
        public int GetLotteryReward()
        {
            int unlockReward = -1;

            if (level == 0 && cubeForLevel == 0)
            {
                unlockReward = 0;
            }
            else
            {

                BonusParameter.BonusParam bonus = BonusManager.instance.GetNextBonus();

                if (bonus != null)
                {
                    if (bonus.levelMaxToUnlock == level)
                    {
                        if (UnityEngine.Random.Range(0, 100) < cubeForLevel / (GetCubeForLevel() - 1f) * 100)
                        {
                            unlockReward = 0;
                        }

                    }
                    else if (bonus.levelMaxToUnlock < level)
                    {
                        unlockReward = 0;
                    }
                    else if (bonus.levelMinToUnlock < level)
                    {
                        if (UnityEngine.Random.Range(0, 100) < 10)
                        {
                            unlockReward = 0;
                        }
                    }
                }

            }

            if (unlockReward < 0)
            {
                // Example at Level 3: with DiamondEarned 0, 1 is certain; with DiamondEarned 2 it
                // has a 50% chance and, failing that, 2 < 4 gives another 10% chance; with
                // DiamondEarned 3 only the 10% check applies; with 4 or more the result is 2.
                if (IAPManager.instance.DiamondEarned == 0)
                    unlockReward = 1;
                else if (IAPManager.instance.DiamondEarned < instance.Level && UnityEngine.Random.Range(0, 100) < 50)
                {
                    unlockReward = 1;
                }
                else if (IAPManager.instance.DiamondEarned < instance.Level + 1 && UnityEngine.Random.Range(0, 100) < 10)
                {
                    unlockReward = 1;
                }
                else
                {
                    unlockReward = 2;
                }
            }

            // Only one 0 or 1 per round: after one has been given, every later pick returns 2, and
            // bigBonusGiven stays set until ShowLottery clears it.
            if (bigBonusGiven)
                unlockReward = 2;

            if (unlockReward == 0 || unlockReward == 1)
                bigBonusGiven = true;

            return unlockReward;
        }

        /// <summary>
        /// Picks the prize shown on a chest the player did not open. While no 0 or 1 has been given
        /// this round, the result is a random 0 or 1, since Range(0,2) with ints excludes 2; after
        /// that it is 2. A 0 or 1 here also sets bigBonusGiven.
        /// </summary>
        public int GetLotteryDisplayReward()
        {
            int unlockReward = -1;

            if (level == 0 && cubeForLevel == 0)
            {
                unlockReward = 0;
            }
            else
            {

                BonusParameter.BonusParam bonus = BonusManager.instance.GetNextBonus();

                if (bonus != null)
                {
                    if (bonus.levelMaxToUnlock == level)
                    {
                        if (UnityEngine.Random.Range(0, 100) < cubeForLevel / (GetCubeForLevel() - 1f) * 100)
                        {
                            unlockReward = 0;
                        }

                    }
                    else if (bonus.levelMaxToUnlock < level)
                    {
                        unlockReward = 0;
                    }
                    else if (bonus.levelMinToUnlock < level)
                    {
                        if (UnityEngine.Random.Range(0, 100) < 10)
                        {
                            unlockReward = 0;
                        }
                    }
                }

            }

            if (unlockReward < 0)
            {
                if (IAPManager.instance.DiamondEarned == 0)
                    unlockReward = 1;
                else if (IAPManager.instance.DiamondEarned < instance.Level && UnityEngine.Random.Range(0, 100) < 50)
                {
                    unlockReward = 1;
                }
                else if (IAPManager.instance.DiamondEarned < instance.Level + 1 && UnityEngine.Random.Range(0, 100) < 10)
                {
                    unlockReward = 1;
                }
                else
                {
                    unlockReward = 2;
                }
            }

            if (!bigBonusGiven)
            {
                unlockReward = UnityEngine.Random.Range(0,2);
            }
            else
                unlockReward = 2;

            if (unlockReward == 0 || unlockReward == 1)
                bigBonusGiven = true;

            return unlockReward;
        }

        /// <summary>
        /// Number of lottery chests revealed this round. The first reveal offers one more pick
        /// through a rewarded video if one is ready; the second reveal, or no video, ends the
        /// round.
        /// </summary>
        int chestShown;
        public void HideLotteryChest()
        {
            chestShown++;

            if (chestShown >= 2)
            {
                EndLotteryPick();
            }
            else
            {
                if (DalmevanSauce.IsRewardedVideoAvailable())
                {
                    UIManager.instance.ShowLotterButtons();
                }
                else
                {
                    EndLotteryPick();
                }
            }
        }
        /// <summary>
        /// Guards EndLotteryPick so that the reveal and the delayed cleanup run once per round even
        /// if several paths call it.
        /// </summary>
        bool endingLottery;

        /// <summary>
        /// Reveals every unopened chest, then after a one-second DOTween interval hides the lottery
        /// UI and camera, leaves chestMode and resets the chests. It then either builds the
        /// new-size cube for a level-up paid during the lottery or counts the cube as destroyed.
        /// </summary>
        public void EndLotteryPick()
        {
            if (endingLottery)
                return;
            endingLottery = true;

            foreach (var chest in LotteryChests)
            {
                if (!chest.Opened)
                {
                    chest.ShowBonus();
                }
            }

            Sequence seq = DOTween.Sequence();

            seq.AppendInterval(1).OnComplete(() => {
                UIManager.instance.HideLotteryUI();
                LotteryCamera.gameObject.SetActive(false);

                chestMode = false;
                foreach (var chest in LotteryChests)
                {
                    chest.Reset();
                }

                if (leveledOnChest)
                {
                    leveledOnChest = false;
                    CubeBuilder.instance.BuildCube(GetSizeForLevel(level));
                }
                else
                {
                    CubeDestroyed();
                }

            });
        }

        /// <summary>
        /// Passive pop-ups are held off while the rewarded video plays; GotPick turns them back on.
        /// </summary>
        public void GetOneMoreLotteryPick()
        {
            PassiveGeneration.instance.CanShowPopUp = false;

            UIManager.instance.HideLotterButtons();
            DalmevanSauce.ShowRewardedVideo(GotPick);
        }

        /// <summary>
        /// A finished video allows one more pick; a skipped or failed one ends the round.
        /// </summary>
        void GotPick(bool complete)
        {
            PassiveGeneration.instance.CanShowPopUp = true;
            if (!complete)
                EndLotteryPick();
            else
                canPick = true;
        }

        public List<LotteryChest> LotteryChests;

        bool bigBonusGiven;

        bool canPick;


        /// <summary>
        /// Leaves the single-chest view. It builds the new-size cube if a level-up was paid during
        /// the chest, otherwise it goes through CubeDestroyed, which counts the cube and builds the
        /// next one.
        /// </summary>
        public void HideChest()
        {
            ChestCamera.gameObject.SetActive(false);

            chestMode = false;

            if (leveledOnChest)
            {
                leveledOnChest = false;
                CubeBuilder.instance.BuildCube(GetSizeForLevel(level));
            }
            else
            {
                CubeDestroyed();
            }
        }


        //Cube destroyed, add Cube
        public void CubeDestroyed()
        {
            DalmevanSauce.TrackCustomEvent("CubeDestroyed");

            cubeForLevel++;
            PlayerPrefs.SetInt("cubeForLevel", cubeForLevel);

            if (cubeForLevel >= GetCubeForLevel())
            {
                canLevelUp = true;
                UIManager.instance.SetLevelUpButton(canLevelUp);
                CubeBuilder.instance.BuildCube(GetSizeForLevel(level));
            }
            else
            {
                CubeBuilder.instance.BuildCube(GetSizeForLevel(level));

            }

            PassiveGeneration.instance.CanShowPopUp = false;

            DalmevanSauce.OnGameStarted();
            DalmevanSauce.OnGameFinished(float.Parse(level.ToString() + "." + cubeForLevel.ToString(), CultureInfo.InvariantCulture));

            DalmevanSauce.ShowInterstitial(ReactivatePassive);
        }

        //Cube destroyed, add Cube
        public void CubeDestroyedHidden()
        {
            DalmevanSauce.TrackCustomEvent("CubeDestroyed");

            cubeForLevel++;
            PlayerPrefs.SetInt("cubeForLevel", cubeForLevel);

            if (cubeForLevel >= GetCubeForLevel())
            {
                canLevelUp = true;
                UIManager.instance.SetLevelUpButton(canLevelUp);
            }
           
            PassiveGeneration.instance.CanShowPopUp = false;

            DalmevanSauce.OnGameStarted();
            DalmevanSauce.OnGameFinished(float.Parse(level.ToString() + "." + cubeForLevel.ToString(), CultureInfo.InvariantCulture));

            DalmevanSauce.ShowInterstitial(ReactivatePassive);
        }

        /// <summary>
        /// Interstitial callback that turns passive pop-ups back on after the ad.
        /// </summary>
        void ReactivatePassive()
        {
            PassiveGeneration.instance.CanShowPopUp = true;
        }

        /// <summary>
        /// Counts a cube from passive generation: it saves progress and can unlock level-up, with
        /// no analytics, ad or cube rebuild.
        /// </summary>
        public void PassiveCubeDestroyed() 
        {
            cubeForLevel++;
            PlayerPrefs.SetInt("cubeForLevel", cubeForLevel);

            if (cubeForLevel >= GetCubeForLevel())
            {
                canLevelUp = true;
                UIManager.instance.SetLevelUpButton(canLevelUp);
            }
        }

        /// <summary>
        /// Updates the progress bar, counting the cube in play by its fraction. With a goal of 10
        /// cubes, 4 done and progress 0.5, each cube is 0.1, so the bar shows 0.4 + 0.05 = 0.45.
        /// Reaching 1 sets canLevelUp, but the button is refreshed only by the callers that set it.
        /// </summary>
        public void CubeProgress(float progress)
        {
            float perCubePercent = 1f / GetCubeForLevel();
            float currentDestroyPercent = (cubeForLevel * perCubePercent) + perCubePercent * progress;
            if (currentDestroyPercent >= 1)
            {
                canLevelUp = true;
            }

            UIManager.instance.UpdateProgress(currentDestroyPercent);
        }

        /// <summary>
        /// Advances one level, resets and saves the cube count, logs the level, refreshes the bonus
        /// list and opens the reward popup. The cube is rebuilt later, by the reward path.
        /// </summary>
        public void LevelUp()
        {
            if (!canLevelUp)
                return;

            level += 1;
            canLevelUp = false;
            UIManager.instance.SetLevelUpButton(canLevelUp);

            Dictionary<string, object> param = new Dictionary<string, object>();
            param["Level"] = level;

            DalmevanSauce.TrackCustomEvent("LevelUp", param);

            BonusList.instance.UpdateBonusList();

            PlayerPrefs.SetInt("level", level);
            cubeForLevel = 0;
            PlayerPrefs.SetInt("cubeForLevel", cubeForLevel);

            ShowLevelUp();

            UIManager.instance.UpdateLevel(level);

        }

        /// <summary>
        /// Jumps straight to a given level with no reward popup, resets progress and replaces the
        /// cube at once with one sized for the new level.
        /// </summary>
        public void SetCheatLevel(int newLevel)
        {
            level = newLevel;
            canLevelUp = false;
            UIManager.instance.SetLevelUpButton(canLevelUp);

            BonusList.instance.UpdateBonusList();

            PlayerPrefs.SetInt("level", level);
            cubeForLevel = 0;
            PlayerPrefs.SetInt("cubeForLevel", cubeForLevel);

            UIManager.instance.UpdateLevel(level);
            CubeProgress(0);
            CubeBuilder.instance.DeleteCurrentCube();
            CubeBuilder.instance.BuildCube(GetSizeForLevel(level));
        }

        /// <summary>
        /// Reward shown is size² × (level + 1) × 4 for the new level; at level 2 the cube is 7
        /// wide, so 49 × 3 × 4 = 588 coins. The second argument tells the popup whether a rewarded
        /// video can be offered.
        /// </summary>
        public void ShowLevelUp()
        {

            UIManager.instance.ShowLevelUp(GetSizeForLevel(Level) * GetSizeForLevel(Level) * (Level + 1)*4, DalmevanSauce.IsRewardedVideoAvailable() );
            givingLevelUpReward = true;
        }

        /// <summary>
        /// Both popup buttons are disabled first so that a second press cannot start another ad.
        /// The super choice plays a rewarded video paid by tripleReward(bool); the plain choice
        /// plays an interstitial paid by SimpleReward.
        /// </summary>
        public void HideLevelUp(bool super)
        {
            UIManager.instance.LevelUpPopUpButton.interactable = false;
            UIManager.instance.SuperLevelUpPopUpButton.interactable = false;
            PassiveGeneration.instance.CanShowPopUp = false;
            // From here the ad's callback gives the reward, not a pause or focus loss.
            givingLevelUpReward = false;

            if (super)
                DalmevanSauce.ShowRewardedVideo(tripleReward);
            else
            {
                DalmevanAds.OnGamePlayed();
                DalmevanSauce.ShowInterstitial(SimpleReward);
            }
        }

        /// <summary>
        /// Pays the plain level-up coins and closes the popup. In chest mode the cube rebuild is
        /// deferred through leveledOnChest; otherwise the old cube is deleted and one sized for the
        /// new level is built.
        /// </summary>
        void SimpleReward()
        {
            DalmevanSauce.TrackCustomEvent("Give normal levelup");


            PassiveGeneration.instance.CanShowPopUp = true;
            UIManager.instance.HideLevelUp();
            CubeProgress(0);
            givingLevelUpReward = false;
            BonusManager.instance.coins += GetSizeForLevel(Level) * GetSizeForLevel(Level) * (Level + 1) * 4;

            if (chestMode)
            {
                leveledOnChest = true;
            }
            else
            {
                CubeBuilder.instance.DeleteCurrentCube();
                CubeBuilder.instance.BuildCube(GetSizeForLevel(level));
            }
        }

        /// <summary>
        /// Rewarded-video callback for the super level-up; it rebuilds the cube, or defers the
        /// rebuild, the same way as SimpleReward.
        /// </summary>
        void tripleReward(bool complete)
        {
            DalmevanSauce.TrackCustomEvent("Give triple levelup");

            PassiveGeneration.instance.CanShowPopUp = true;
            UIManager.instance.HideLevelUp();
            CubeProgress(0);
            givingLevelUpReward = false;

            if (chestMode)
            {
                leveledOnChest = true;
            }
            else
            {
                CubeBuilder.instance.DeleteCurrentCube();
                CubeBuilder.instance.BuildCube(GetSizeForLevel(level));
            }

            // Triple coins only when the video was completed.
            if (complete)
                BonusManager.instance.coins += GetSizeForLevel(Level) * GetSizeForLevel(Level) * (Level + 1) * 4 * 3;
            else
                BonusManager.instance.coins += GetSizeForLevel(Level) * GetSizeForLevel(Level) * (Level + 1) * 4;
        }

        /// <summary>
        /// Same as the video callback but always pays triple: at level 2 that is 588 × 3 = 1764
        /// coins.
        /// </summary>
        void tripleReward()
        {
            DalmevanSauce.TrackCustomEvent("Give triple levelup NO RV");

            PassiveGeneration.instance.CanShowPopUp = true;
            UIManager.instance.HideLevelUp();
            CubeProgress(0);
            givingLevelUpReward = false;

            if (chestMode)
            {
                leveledOnChest = true;
            }
            else
            {
                CubeBuilder.instance.DeleteCurrentCube();
                CubeBuilder.instance.BuildCube(GetSizeForLevel(level));
            }

            BonusManager.instance.coins += GetSizeForLevel(Level) * GetSizeForLevel(Level) * (Level + 1) * 4 * 3;
        }

        /// <summary>
        /// On regaining focus, runs the same daily rater reset as Start.
        /// </summary>
        private void OnApplicationFocus(bool isFocus)
        {
            if (isFocus)
            {
                if (TimeSinceLastRater().TotalDays >= 1 && todayCube > 0 && todayRater)
                {

                    todayCube = 0;
                    todayRater = false;
                }
            }

            // If the app loses focus or pauses while the level-up popup is up, the plain reward is
            // given so it is not lost. SimpleReward clears givingLevelUpReward, so the second
            // handler of one backgrounding gives nothing.
            if (!givingLevelUpReward)
                return;

            if (!isFocus)
            {
                SimpleReward();
            }
        }

        /// <summary>
        /// Pause version of the focus handler: resuming runs the daily reset, and pausing while the
        /// level-up popup is up pays the plain reward.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {
            if (!paused)
            {
                if (TimeSinceLastRater().TotalDays >= 1 && todayCube > 0 && todayRater)
                {

                    todayCube = 0;
                    todayRater = false;
                }
            }

            if (!givingLevelUpReward)
                return;

            if (paused)
            {

                SimpleReward();
            }
        }

        /// <summary>
        /// Unlocks whatever bonus comes next, if any, with no chance roll and no chest.
        /// </summary>
        public void UnlockNext()
        {
            BonusParameter.BonusParam bonus = BonusManager.instance.GetNextBonus();
            if (bonus != null)
                BonusManager.instance.UnlockBonusFromIndex(bonus.index);
        }


        /// <summary>
        /// Cube side length per level, always odd: levels 0–1 give 5, and from level 2 the size
        /// grows by 2 every three levels (2–4 give 7, 5–7 give 9, up to 14–16 giving 15). Level 17
        /// and above, and any negative level, fall to the else branch and give 17.
        /// </summary>
        public int GetSizeForLevel(int currentLevel)
        {
            int size = 5;

            if (currentLevel == 0)
            {
                size = 5;
            }
            else if (currentLevel == 1)
            {
                size = 5;
            }
            else if (currentLevel == 2)
            {
                size = 7;
            }
            else if (currentLevel == 3)
            {
                size = 7;
            }
            else if (currentLevel == 4)
            {
                size = 7;
            }
            else if (currentLevel == 5)
            {
                size = 9;
            }
            else if (currentLevel == 6)
            {
                size = 9;
            }
            else if (currentLevel == 7)
            {
                size = 9;
            }
            else if (currentLevel == 8)
            {
                size = 11;
            }
            else if (currentLevel == 9)
            {
                size = 11;
            }
            else if (currentLevel == 10)
            {
                size = 11;
            }
            else if (currentLevel == 11)
            {
                size = 13;
            }
            else if (currentLevel == 12)
            {
                size = 13;
            }
            else if (currentLevel == 13)
            {
                size = 13;
            }
            else if (currentLevel == 14)
            {
                size = 15;
            }
            else if (currentLevel == 15)
            {
                size = 15;
            }
            else if (currentLevel == 16)
            {
                size = 15;
            }
            else
            {
                size = 17;
            }

            return size;
        }

        /// <summary>
        /// Cubes needed to finish the current level. The integer division level / 10 raises the
        /// multiplier every ten levels: level 0 needs 5, level 1 needs 10, level 9 needs 50, level
        /// 10 needs 5 + 50 × 2 = 105, and level 20 needs 5 + 100 × 3 = 305.
        /// </summary>
        public int GetCubeForLevel()
        {
            return 5 + level * 5 * (level / 10 + 1);
        }


        /// <summary>
        /// The big booster is paid through a rewarded video and the small one through a forced
        /// interstitial. Passive pop-ups are held off until the ad's callback.
        /// </summary>
        public void WatchBigBonus()
        {
            PassiveGeneration.instance.CanShowPopUp = false;
            DalmevanSauce.ShowRewardedVideo(BigBonusSuccess);

        }

        public void WatchSmallBonus()
        {
            PassiveGeneration.instance.CanShowPopUp = false;
            DalmevanAds.ForceShowInterstitial(SmallBonusSuccess);
        }

        /// <summary>
        /// Only a completed rewarded video activates the big booster; either way, passive pop-ups
        /// come back.
        /// </summary>
        public void BigBonusSuccess(bool complete)
        {
            PassiveGeneration.instance.CanShowPopUp = true;
            if (complete)
                ActivateBigBonus();
        }

        public void BigBonusSuccess()
        {
            PassiveGeneration.instance.CanShowPopUp = true;
            ActivateBigBonus();
        }

        public void SmallBonusSuccess()
        {
            PassiveGeneration.instance.CanShowPopUp = true;
            ActivateSmallBonus();
        }

        /// <summary>
        /// Doubles game speed through Time.timeScale and restarts the real-time counter that Update
        /// uses to end the booster after 180 s.
        /// </summary>
        public void ActivateBigBonus()
        {
            DalmevanSauce.TrackCustomEvent("Activated big booster");
            bigBonus = true;
            bigBonusTime = Time.time;
            currentBigTime = 0;
            Time.timeScale = 2;

        }

        /// <summary>
        /// Setting Time.timeScale back to 1 also restores the normal speed that ActivateBigBonus
        /// doubled.
        /// </summary>
        public void DeactivateBigBonus()
        {
            bigBonus = false;
            Time.timeScale = 1;

        }

        /// <summary>
        /// Restarts the small booster's real-time counter; Update ends it after 60 s.
        /// </summary>
        public void ActivateSmallBonus()
        {
            DalmevanSauce.TrackCustomEvent("Activated small booster");
            smallBonus = true;
            smallBonusTime = Time.time;
            currentSmallTime = 0;

        }

        public void DeactivatSmallBonus()
        {
            smallBonus = false;

        }


        /// <summary>
        /// Toggles vibration, saves the setting under "vibrate" for the next launch and updates the
        /// button.
        /// </summary>
        public void SetVibrate()
        {
            vibrate = !vibrate;
            PlayerPrefsX.SetBool("vibrate", vibrate);
            UIManager.instance.SetVibrationButton(vibrate);
        }


    }
}
