/*
 * Assembles the whole game scene in code and hands it to the engine: Load calls Build, asks
 * EngineLoop to load what was built, then steps one 1/60 s frame. Build creates the managers with
 * their components, three orthographic cameras spaced 100 units apart on x, each with its own
 * chests, and a canvas whose two bars and popups carry labels and buttons wired to the game's
 * methods. Small helpers create, parent and name each object. Art is replaced by empty children,
 * many under an inactive Prefabs root. Popups, the golden bonus and the side cameras are built
 * active so their children can be wired, then switched off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lean.Localization;
using OriginalGame;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds the scene that Unity would load: the game's objects with their real components, the
    /// cameras apart from each other, the UI with each button wired as the scene wires it, and blank
    /// placeholders for the art.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Every shop slot gets white for usable and gray for unusable, for both its button and its
        /// shadow.
        /// </summary>
        static readonly Color Available = Color.white;
        static readonly Color Unavailable = Color.gray;

        /// <summary>Builds the scene, loads it and runs its first frame.</summary>
        public static void Load()
        {
            // Build has to finish before LoadScene so that the loaded scene already holds every
            // object and the references set on them.
            Build();
            EngineLoop.LoadScene();
            // One frame so the first update has run and the screen has content before the first
            // command is read.
            EngineLoop.Frame(1f / 60);
        }

        static void Build()
        {
            // Blank placeholders for the art, kept out of the scene as Unity keeps its prefabs.
            Transform prefabs = new GameObject("Prefabs").transform;
            // Switching the root off leaves each child inactive in the hierarchy, so BreakEffect
            // and the tool objects are created active yet stay out of the running scene, like
            // templates.
            prefabs.gameObject.SetActive(false);

            new GameObject("EventSystem", typeof(EventSystem));
            // The phrases are read from OriginalGame/Phrases.txt beside the built program, not
            // from the working directory.
            new GameObject("LeanLocalization", typeof(LeanLocalization)).GetComponent<LeanLocalization>().PhrasesFile =
                Path.Combine(AppContext.BaseDirectory, "OriginalGame", "Phrases.txt");

            GameManager game = new GameObject("GameManager", typeof(GameManager)).GetComponent<GameManager>();
            // The cameras sit at x 0, 100 and 200, all at z -20; an orthographic size of 12 shows
            // 24 units of height, small next to the 100-unit spacing.
            game.GameCamera = MakeCamera("GameCamera", new Vector3(0, 0, -20));
            game.ChestCamera = MakeCamera("ChestCamera", new Vector3(100, 0, -20));
            game.LotteryCamera = MakeCamera("LotteryCamera", new Vector3(200, 0, -20));
            // Array order is game, chest, lottery.
            game.cameras = new[] { game.GameCamera, game.ChestCamera, game.LotteryCamera };
            game.Trail = new GameObject("Trail", typeof(TrailRenderer)).GetComponent<TrailRenderer>();

            CubeBuilder builder = new GameObject("CubeBuilder", typeof(CubeBuilder)).GetComponent<CubeBuilder>();
            // A child of the inactive Prefabs root, so the effect never shows by itself.
            builder.BreakEffect = Child("BreakEffect", prefabs, true);

            // The chest is built under the chest camera while that camera is still active, then
            // the camera is switched off with the chest inside it.
            game.Chest = MakeChest(game.ChestCamera.transform);
            game.ChestCamera.gameObject.SetActive(false);

            IAPManager iap = new GameObject("IAPManager", typeof(IAPManager)).GetComponent<IAPManager>();
            PassiveGeneration passive = new GameObject("PassiveGeneration", typeof(PassiveGeneration)).GetComponent<PassiveGeneration>();
            BonusManager bonusManager = new GameObject("BonusManager", typeof(BonusManager)).GetComponent<BonusManager>();
            // One inactive placeholder per bonus in the parameters, named Tool plus its index,
            // e.g. Tool3.
            foreach (BonusParameter.BonusParam bp in bonusManager.Parameters.Bonuses)
                bp.unlockObject = Child("Tool" + bp.index, prefabs, true);

            // The UI: a top bar and a bottom bar that the tall-screen insets move; the game shows between them.
            Transform canvas = Ui("Canvas", null).transform;
            // The top bar spans 85% to 100% of the height and the bottom bar 0% to 30%; on a 1920
            // px screen that is y 1632 to 1920 and 0 to 576.
            RectTransform top = Panel("TopBar", canvas, 0.85f, 0.15f);
            RectTransform bottom = Panel("BottomBar", canvas, 0, 0.3f);
            game.canvasContent = new[] { top, bottom };

            UIManager ui = Ui("UIManager", canvas, typeof(UIManager)).GetComponent<UIManager>();
            ui.LevelText = Label("LevelText", top);
            ui.CoinsText = Label("CoinsText", top);
            ui.DiamondsText = Label("DiamondsText", top);
            ui.MultiplierText = Label("MultiplierText", top);
            ui.ProgressBar = Ui("ProgressBar", top, typeof(Image)).GetComponent<Image>();
            // Each button's listener is set here, so a click command on this name reaches the game
            // method given in the call.
            ui.LevelUpButton = MakeButton("LevelUpButton", top, game.LevelUp, "Level up!");
            // The vibration and bonus buttons get no caption; their only text is the UIManager
            // label placed inside them.
            ui.VibrationText = Label("VibrationText", MakeButton("VibrationButton", top, game.SetVibrate).transform);
            ui.BigBonusText = Label("BigBonusText", MakeButton("BigBonusButton", bottom, game.WatchBigBonus, "x2 speed").transform);
            ui.SmallBonusText = Label("SmallBonusText", MakeButton("SmallBonusButton", bottom, game.WatchSmallBonus, "x2 coins").transform);
            MakeButton("UnlockNextButton", bottom, game.UnlockNext, "Cheat: unlock next");

            ui.RewardPopUp = Ui("RewardPopUp", canvas, typeof(Image));
            ui.RewardText = Label("RewardText", ui.RewardPopUp.transform);
            ui.RewardButton = MakeButton("RewardButton", ui.RewardPopUp.transform, passive.GiveNormalReward, "Collect");
            ui.SuperRewardButton = MakeButton("SuperRewardButton", ui.RewardPopUp.transform, passive.GiveSuperReward, "x2 (video)");

            ui.LevelUpPopUp = Ui("LevelUpPopUp", canvas, typeof(Image));
            ui.LevelUpRewardText = Label("LevelUpRewardText", ui.LevelUpPopUp.transform);
            // The two lambdas differ only in the flag: false for the plain collect, true for the
            // video one.
            ui.LevelUpPopUpButton = MakeButton("LevelUpPopUpButton", ui.LevelUpPopUp.transform, () => game.HideLevelUp(false), "Collect");
            ui.SuperLevelUpPopUpButton = MakeButton("SuperLevelUpPopUpButton", ui.LevelUpPopUp.transform, () => game.HideLevelUp(true), "x3 (video)");

            ui.TimeWarpPopUp = Ui("TimeWarpPopUp", canvas, typeof(Image));
            ui.TimeWarpText = Label("TimeWarpText", ui.TimeWarpPopUp.transform);
            // This close button is not stored on UIManager; clicking it reaches HideTimeWarp
            // through its listener.
            MakeButton("TimeWarpCloseButton", ui.TimeWarpPopUp.transform, ui.HideTimeWarp, "OK");

            ui.LotteryUI = Ui("LotteryUI", canvas);
            game.LotteryChests = new List<LotteryChest>();
            // Three chests at local x -5, 0 and 5, 20 units in front of the lottery camera; the
            // button LotteryChest1 calls Hit on the chest made at i = 0, and so on.
            for (int i = 0; i < 3; i++)
            {
                LotteryChest chest = MakeLotteryChest(game.LotteryCamera.transform, new Vector3((i - 1) * 5, 0, 20));
                game.LotteryChests.Add(chest);
                MakeButton("LotteryChest" + (i + 1), ui.LotteryUI.transform, chest.Hit, "Chest " + (i + 1));
            }
            ui.LotteryButtons = Ui("LotteryButtons", ui.LotteryUI.transform);
            MakeButton("OneMorePickButton", ui.LotteryButtons.transform, game.GetOneMoreLotteryPick, "One more (video)");
            MakeButton("NoThanksButton", ui.LotteryButtons.transform, game.EndLotteryPick, "No thanks");
            // As with the chest camera, it is switched off only after its chests are built under
            // it.
            game.LotteryCamera.gameObject.SetActive(false);

            // Built with Ui rather than MakeButton, so its click listener is added by hand on the
            // next lines.
            GameObject golden = Ui("GoldenBonus", canvas, typeof(Image), typeof(Button), typeof(GoldenBonus));
            GoldenBonus goldenBonus = golden.GetComponent<GoldenBonus>();
            golden.GetComponent<Button>().onClick.AddListener(goldenBonus.BonusClicked);
            goldenBonus.Fill = Ui("Fill", golden.transform, typeof(Image)).GetComponent<Image>();
            goldenBonus.FillShadow = Ui("FillShadow", golden.transform, typeof(Image)).GetComponent<Image>();
            goldenBonus.VideoImage = Ui("VideoImage", golden.transform, typeof(Image)).GetComponent<Image>();
            goldenBonus.BonusText = Label("BonusText", golden.transform, "Golden bonus!");
            goldenBonus.RewardText = Label("GoldenRewardText", golden.transform);
            goldenBonus.RewardImage = Ui("RewardImage", golden.transform, typeof(Image)).GetComponent<Image>();
            game.GoldenBonus = golden;

            BonusList list = Ui("BonusList", bottom, typeof(BonusList)).GetComponent<BonusList>();
            list.ToolList = Label("ToolList", bottom);
            list.NoAdsSlot = MakeNoAdsSlot(bottom);
            list.IAPSlots = new List<IAPPurchaseSlot>();
            // Paired with packs by index: Diamonds_20 gets 0, Diamonds_55 gets 5, up to
            // Diamonds_1300 with 300; both arrays need the same length, as the loop reads free[i]
            // for each pack.
            int[] free = { 0, 5, 15, 40, 125, 300 };
            AvailableIAP[] packs = { AvailableIAP.Diamonds_20, AvailableIAP.Diamonds_55, AvailableIAP.Diamonds_115, AvailableIAP.Diamonds_240, AvailableIAP.Diamonds_625, AvailableIAP.Diamonds_1300 };
            for (int i = 0; i < packs.Length; i++)
                list.IAPSlots.Add(MakePurchaseSlot(bottom, packs[i], free[i]));
            // Each entry gives name, bonus type, value and price in diamonds; TimeWarp1h is a
            // booster of 1 costing 5, TimeWarp24h a booster of 24 costing 60.
            list.IAPBonusSlots = new List<IAPBonusSlot>
            {
                MakeBonusSlot(bottom, "Multiplier1", IAPBonusType.MULTIPLIER, 1, 10),
                MakeBonusSlot(bottom, "Multiplier5", IAPBonusType.MULTIPLIER, 5, 40),
                MakeBonusSlot(bottom, "TimeWarp1h", IAPBonusType.BOOSTER, 1, 5),
                MakeBonusSlot(bottom, "TimeWarp24h", IAPBonusType.BOOSTER, 24, 60)
            };
            RestoreSlot restore = Ui("RestoreSlot", bottom, typeof(RestoreSlot)).GetComponent<RestoreSlot>();
            // The restore button lies beside the slot in the bottom bar, not inside it.
            MakeButton("RestoreButton", bottom, restore.Restore, "Restore purchases");

            // Hidden last, once all their children exist and are wired; they stay in the scene for
            // the game to switch on.
            golden.SetActive(false);
            ui.RewardPopUp.SetActive(false);
            ui.LevelUpPopUp.SetActive(false);
            ui.TimeWarpPopUp.SetActive(false);
            ui.LotteryUI.SetActive(false);
        }

        /// <summary>An orthographic camera looking along z; the objects it shows lie in front of it.</summary>
        static Camera MakeCamera(string name, Vector3 position)
        {
            Camera camera = new GameObject(name, typeof(Camera)).GetComponent<Camera>();
            camera.transform.position = position;
            camera.orthographicSize = 12;
            return camera;
        }

        static Chest MakeChest(Transform camera)
        {
            GameObject go = new GameObject("Chest", typeof(BoxCollider));
            go.tag = "Chest";
            go.transform.parent = camera;
            // The camera lies at z -20, so 20 units in front puts the chest at world z 0, with the
            // 4-unit box collider set below centred on it.
            go.transform.localPosition = new Vector3(0, 0, 20);
            go.GetComponent<BoxCollider>().size = new Vector3(4, 4, 4);
            Chest chest = go.AddComponent<Chest>();
            chest.TopChest = Child("TopChest", go.transform, true).transform;
            // The lid sits one unit above the chest's centre.
            chest.TopChest.localPosition = new Vector3(0, 1, 0);
            chest.BonusPop = Child("BonusPop", go.transform, true).transform;
            return chest;
        }

        static LotteryChest MakeLotteryChest(Transform camera, Vector3 position)
        {
            GameObject go = new GameObject("LotteryChest", typeof(BoxCollider));
            go.transform.parent = camera;
            go.transform.localPosition = position;
            LotteryChest chest = go.AddComponent<LotteryChest>();
            chest.TopChest = Child("TopChest", go.transform, true).transform;
            chest.TopChest.localPosition = new Vector3(0, 1, 0);
            chest.BonusPop = Child("BonusPop", go.transform, true).transform;
            // The diamond and coin start hidden, while the lid and bonus pop start active.
            chest.Diamond = Child("Diamond", go.transform, false);
            chest.Coin = Child("Coin", go.transform, false);
            return chest;
        }

        /// <summary>
        /// active sets only the object's own flag; under an inactive parent such as Prefabs it is
        /// still not active in the hierarchy.
        /// </summary>
        static GameObject Child(string name, Transform parent, bool active)
        {
            GameObject go = new GameObject(name);
            go.transform.parent = parent;
            go.SetActive(active);
            return go;
        }

        static GameObject Ui(string name, Transform parent, params Type[] components)
        {
            // RectTransform always comes first, then the given components in order; Ui(name,
            // parent) alone gives a bare container.
            GameObject go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
            go.transform.parent = parent;
            return go;
        }

        /// <summary>A full-width bar from the given share of the screen's height, with an image that catches touches.</summary>
        static RectTransform Panel(string name, Transform canvas, float bottom, float height)
        {
            RectTransform panel = (RectTransform)Ui(name, canvas, typeof(Image)).transform;
            // Fixed in pixels from the screen size when Build runs, so any other screen size has
            // to be set before Load; bottom and height are shares from 0 to 1.
            panel.screenRect = new Rect(0, bottom * Screen.height, Screen.width, height * Screen.height);
            return panel;
        }

        static Text Label(string name, Transform parent, string text = "")
        {
            Text label = Ui(name, parent, typeof(Text)).GetComponent<Text>();
            // Empty unless a text is given, and Show leaves empty texts out.
            label.text = text;
            return label;
        }

        static Button MakeButton(string name, Transform parent, UnityAction onClick, string caption = null)
        {
            Button button = Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
            button.onClick.AddListener(onClick);
            // A captioned button gets a child label named after it plus Caption, e.g.
            // LevelUpButtonCaption; without a caption the button has no text of its own.
            if (caption != null)
                Label(name + "Caption", button.transform, caption);
            return button;
        }

        static NoAdsSlot MakeNoAdsSlot(Transform parent)
        {
            // The price label goes inside the button and the shadow image beside it, both under
            // the slot.
            NoAdsSlot slot = Ui("NoAdsSlot", parent, typeof(NoAdsSlot)).GetComponent<NoAdsSlot>();
            slot.PurchaseButton = MakeButton("NoAdsButton", slot.transform, slot.PurchaseNoAds);
            slot.PurchaseButtonShadow = Ui("NoAdsShadow", slot.transform, typeof(Image)).GetComponent<Image>();
            slot.PurchaseButtonText = Label("NoAdsPrice", slot.PurchaseButton.transform);
            slot.AvailableColor = slot.AvailableShadowColor = Available;
            slot.UnavailableColor = slot.UnavailableShadowColor = Unavailable;
            return slot;
        }

        static IAPPurchaseSlot MakePurchaseSlot(Transform parent, AvailableIAP id, int free)
        {
            string name = id.ToString();
            IAPPurchaseSlot slot = Ui(name, parent, typeof(IAPPurchaseSlot)).GetComponent<IAPPurchaseSlot>();
            slot.id = id;
            slot.Free = free;
            slot.Subtitle = Label(name + "Subtitle", slot.transform);
            // The button takes Buy plus the pack's name, e.g. BuyDiamonds_20, and calls that
            // slot's Purchase.
            slot.PurchaseButton = MakeButton("Buy" + name, slot.transform, slot.Purchase);
            slot.PurchaseButtonShadow = Ui(name + "Shadow", slot.transform, typeof(Image)).GetComponent<Image>();
            slot.PurchaseButtonText = Label(name + "Price", slot.PurchaseButton.transform);
            slot.AvailableColor = slot.AvailableShadowColor = Available;
            slot.UnavailableColor = slot.UnavailableShadowColor = Unavailable;
            return slot;
        }

        static IAPBonusSlot MakeBonusSlot(Transform parent, string name, IAPBonusType type, int value, long price)
        {
            IAPBonusSlot slot = Ui(name, parent, typeof(IAPBonusSlot)).GetComponent<IAPBonusSlot>();
            slot.Type = type;
            slot.BonusValue = value;
            slot.Price = price;
            slot.PurchaseButton = MakeButton("Buy" + name, slot.transform, slot.PurchaseBonus);
            slot.PurchaseButtonShadow = Ui(name + "Shadow", slot.transform, typeof(Image)).GetComponent<Image>();
            // The price shows from the start as, e.g., "40 diamonds"; purchase slots get an empty
            // price label instead.
            slot.PurchaseButtonText = Label(name + "Price", slot.PurchaseButton.transform, price + " diamonds");
            slot.AvailableColor = slot.AvailableShadowColor = Available;
            slot.UnavailableColor = slot.UnavailableShadowColor = Unavailable;
            return slot;
        }
    }
}
