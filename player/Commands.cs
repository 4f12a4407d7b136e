/*
 * Carries out one text command at a time for the headless player. Run splits the line, parses
 * every word after the first as an invariant-culture number, and picks a case by the first word
 * and the count of words or numbers. Touch commands fill LeanTouch.Fingers and the engine's Input
 * touch, call GameManager's tap or drag handler directly, then release every finger. Other
 * commands press UI buttons, drive the ad SDKs, step or pause the engine, or print the active
 * texts and buttons. Touch, click, cheat, close-ad and resume then step one frame so the game
 * reacts before the next line.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using AppodealAds.Unity.Api;
using Lean.Touch;
using OriginalGame;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Turns the typed commands into touches, clicks, frames and the app's focus changes, as the
    /// phone and Unity's Lean Touch components would.
    /// </summary>
    public static class Commands
    {
        public const string Help = "commands: tap X Y | drag X Y DX DY | rotate DX DY [X Y] | click NAME | click-banner | cheat LEVEL | wait SECONDS | close-ad | pause | resume | show | quit";

        /// <summary>
        /// Each frame stepped here lasts 1/60 s, so a drag of DragFrames frames takes 10/60 s,
        /// about 0.17 s, of game time.
        /// </summary>
        const float Frame = 1f / 60;
        /// <summary>
        /// A drag is cut into this many equal steps: drag 0 0 100 50 moves the finger 10 px right
        /// and 5 px up per frame.
        /// </summary>
        const int DragFrames = 10;

        /// <summary>Runs one command and gives what it prints.</summary>
        public static string Run(string line)
        {
            // Runs of spaces count as one separator, so a blank or all-space line yields no words
            // and prints nothing.
            string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return string.Empty;
            // Any word that is not a number becomes NaN instead of throwing, so a wrong argument
            // falls through to the unknown-command reply; the invariant culture makes 1.5 read the
            // same on every locale.
            float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
            // Also true when there are no arguments, which is why each numeric case checks the
            // count as well.
            bool numeric = numbers.All(n => !float.IsNaN(n));

            switch (words[0])
            {
                case "tap" when numeric && numbers.Length == 2:
                    Tap(new Vector2(numbers[0], numbers[1]));
                    return string.Empty;
                case "drag" when numeric && numbers.Length == 4:
                    Drag(new[] { new Vector2(numbers[0], numbers[1]) }, new Vector2(numbers[2], numbers[3]));
                    return string.Empty;
                // Two or four numbers: the delta, then an optional centre that defaults to the
                // middle of the screen.
                case "rotate" when numeric && (numbers.Length == 2 || numbers.Length == 4):
                    Vector2 at = numbers.Length == 4 ? new Vector2(numbers[2], numbers[3]) : new Vector2(Screen.width / 2f, Screen.height / 2f);
                    // Two fingers 200 px apart, 100 px either side of the centre, both moved by
                    // the same delta; on a 1080x1920 screen with no centre given they start at
                    // (440, 960) and (640, 960).
                    Drag(new[] { new Vector2(at.x - 100, at.y), new Vector2(at.x + 100, at.y) }, new Vector2(numbers[0], numbers[1]));
                    return string.Empty;
                case "click" when words.Length == 2:
                    return Click(words[1]);
                case "click-banner" when words.Length == 1:
                    return Appodeal.clickBanner() ? string.Empty : "no banner is showing";
                case "cheat" when numeric && numbers.Length == 1:
                    // The cast drops the fraction, so cheat 3.9 sets level 3.
                    GameManager.instance.SetCheatLevel((int)numbers[0]);
                    EngineLoop.Frame(Frame);
                    return string.Empty;
                case "wait" when numeric && numbers.Length == 1:
                    EngineLoop.Run(numbers[0]);
                    return string.Empty;
                case "close-ad" when words.Length == 1:
                    // The second SDK is asked only when the first closes nothing; a frame runs
                    // either way.
                    bool closed = Appodeal.closeShowingAd() || com.vidcoin.sdkandroid.extensions.VidCoin.closeShowingAd();
                    EngineLoop.Frame(Frame);
                    return closed ? string.Empty : "no ad is playing";
                case "pause" when words.Length == 1:
                    // Focus is lost before the pause here, and on resume it comes back after the
                    // unpause, the reverse order.
                    EngineLoop.SendFocus(false);
                    EngineLoop.SendPause(true);
                    return string.Empty;
                case "resume" when words.Length == 1:
                    EngineLoop.SendPause(false);
                    EngineLoop.SendFocus(true);
                    EngineLoop.Frame(Frame);
                    return string.Empty;
                case "show" when words.Length == 1:
                    return Show();
                case "quit" when words.Length == 1:
                    EngineLoop.SendQuit();
                    return string.Empty;
                default:
                    // Also reached when a known command has the wrong count of words or a
                    // non-numeric argument.
                    return "unknown command: " + line + "\n" + Help;
            }
        }

        /// <summary>A finger down and up at the point: Lean's tap calls GameManager.FingerTap.</summary>
        static void Tap(Vector2 point)
        {
            // The finger is registered with Lean and as the engine's touch before FingerTap runs,
            // so the handler sees a finger at the point; Release then removes it.
            LeanFinger finger = new LeanFinger { StartScreenPosition = point, ScreenPosition = point };
            LeanTouch.Fingers.Add(finger);
            Input.SetTouch(point, false);
            GameManager.instance.FingerTap();
            Release(point);
        }

        /// <summary>
        /// The fingers move together by delta over a few frames, each reported to GameManager.FingerDrag
        /// every frame, then lift.
        /// </summary>
        static void Drag(Vector2[] starts, Vector2 delta)
        {
            // Each finger starts at rest on its own point; all of them move by the same step.
            List<LeanFinger> fingers = starts.Select(s => new LeanFinger { StartScreenPosition = s, ScreenPosition = s }).ToList();
            LeanTouch.Fingers.AddRange(fingers);
            Vector2 step = new Vector2(delta.x / DragFrames, delta.y / DragFrames);
            for (int i = 0; i < DragFrames; i++)
            {
                foreach (LeanFinger finger in fingers)
                {
                    finger.ScreenPosition = new Vector2(finger.ScreenPosition.x + step.x, finger.ScreenPosition.y + step.y);
                    // ScaledDelta carries only this frame's move, not the total so far.
                    finger.ScaledDelta = step;
                    // The engine's single touch follows the first finger; with two fingers it is
                    // set twice per frame to that same point.
                    Input.SetTouch(fingers[0].ScreenPosition, false);
                    GameManager.instance.FingerDrag(finger);
                }
                // The frame runs after every finger has moved, so all moves of one step land
                // within the same frame.
                EngineLoop.Frame(Frame);
            }
            // Lifts at the first finger's final point, which is its start plus the whole delta.
            Release(fingers[0].ScreenPosition);
        }

        static void Release(Vector2 point)
        {
            // Clears every Lean finger, not only the ones this command added, so no finger
            // outlives a command.
            LeanTouch.Fingers.Clear();
            Input.SetTouch(point, true);
            EngineLoop.Frame(Frame);
        }

        static string Click(string name)
        {
            // A name that matches no object and one that names an object without a Button get the
            // same reply.
            GameObject target = GameObject.Find(name);
            Button button = target != null ? target.GetComponent<Button>() : null;
            if (button == null)
                return "no button on screen named " + name;
            if (!button.interactable)
                return name + " is not interactable";
            // Runs the listeners directly, as a press would, but only after the interactable check
            // above.
            button.onClick.Invoke();
            EngineLoop.Frame(Frame);
            return string.Empty;
        }

        /// <summary>The screen: each active text, and each active button with its state.</summary>
        static string Show()
        {
            StringBuilder screen = new StringBuilder();
            // Objects under an inactive parent are skipped, such as the popups that Scene hides.
            foreach (GameObject obj in EngineLoop.Objects().Where(o => o.activeInHierarchy))
            {
                // Empty texts are left out; line breaks become " | " so each object stays on one
                // output line.
                if (obj.GetComponent<Text>() is Text text && text.text.Length > 0)
                    screen.AppendLine(obj.name + ": " + text.text.Replace("\n", " | "));
                if (obj.GetComponent<Button>() is Button button)
                    screen.AppendLine("[" + obj.name + "] " + (button.interactable ? "interactable" : "disabled"));
            }
            // Drops the last line break; a screen with nothing active gives an empty string.
            return screen.ToString().TrimEnd();
        }
    }
}
