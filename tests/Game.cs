using System;
using System.IO;
using System.Linq;
using System.Reflection;
using OriginalGame;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the game as the start does, from a fresh scene and empty saves: the statics of the
    /// game, the SDK and the stand-ins are reset, as a new process would have them.
    /// </summary>
    public static class Game
    {
        public const string Centre = "tap 540 960";

        public static StringWriter Log;

        public static GameManager Manager { get { return GameManager.instance; } }
        public static long Coins { get { return BonusManager.instance.coins; } }
        public static long Diamonds { get { return IAPManager.instance.Diamonds; } }

        /// <summary>Fresh statics and empty saves, which a test may fill before Start.</summary>
        public static void Reset()
        {
            foreach (Type type in typeof(GameManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!field.IsLiteral && !field.IsInitOnly)
                        field.SetValue(null, null);
                }
                if (type.TypeInitializer != null)
                {
                    unsafe
                    {
                        // The initializer runs again as a plain method: reflection would not rerun it.
                        ((delegate*<void>)type.TypeInitializer.MethodHandle.GetFunctionPointer())();
                    }
                }
            }
            Console.SetOut(Log = new StringWriter());
        }

        public static void Start()
        {
            Scene.Load();
        }

        public static void Fresh()
        {
            Reset();
            Start();
        }

        /// <summary>Runs the commands as the start does and gives what they print.</summary>
        public static string Do(params string[] commands)
        {
            return string.Join("\n", commands.Select(Commands.Run)).Trim();
        }

        /// <summary>
        /// Starts with the first tool, after that much time away, and lets the offline check run.
        /// The save drops the fraction of a second and the start takes real time, so the time is
        /// saved a second short: the check then finds it within a second of what was asked.
        /// </summary>
        public static void Away(TimeSpan time)
        {
            Reset();
            PlayerPrefs.SetInt(BonusManager.PLAYER_PREFS_BONUS_LEVEL + 100, 1);
            PlayerPrefs.SetString(PassiveGeneration.PLAYER_PREFS_LAST_ACTION, (DateTime.UtcNow - time + TimeSpan.FromSeconds(1)).ToString());
            Start();
            Do("wait 1");
        }

        /// <summary>Taps through the middle of the block until its core breaks.</summary>
        public static void BreakCore()
        {
            for (int i = 0; i <= Manager.GetSizeForLevel(Manager.Level) / 2; i++)
                Do(Centre);
        }

        public static string Text(string name)
        {
            return GameObject.Find(name).GetComponent<Text>().text;
        }

        public static bool Shown(string name)
        {
            return GameObject.Find(name) != null;
        }

        public static bool Interactable(string name)
        {
            return GameObject.Find(name).GetComponent<Button>().interactable;
        }

        /// <summary>The unbroken cubes of the block.</summary>
        public static int Cubes()
        {
            return EngineLoop.Objects().Count(o => o.activeInHierarchy && (o.CompareTag("Cube") || o.CompareTag("CoreCube")));
        }

        public static int Tools()
        {
            return BonusManager.instance.GetPlayerBonusList().Count;
        }
    }
}
