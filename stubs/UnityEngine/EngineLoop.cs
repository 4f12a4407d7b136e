// Stand-in for Unity's player loop (UnityEngine): loads the scene that the start has built, runs the
// frames and sends Unity's messages (Awake, OnEnable, Start, Update, OnApplicationFocus,
// OnApplicationPause, OnApplicationQuit) in Unity's order. The start and the tests drive it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static int frameCount;
        static bool loaded;
        static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Awake and OnEnable for every active behaviour of the scene, before any Start.</summary>
        public static void LoadScene()
        {
            loaded = true;
            foreach (MonoBehaviour behaviour in behaviours.ToList())
                if (behaviour.gameObject.activeInHierarchy)
                    Awaken(behaviour);
        }

        /// <summary>One frame that lasts the given seconds of unscaled time.</summary>
        public static void Frame(float seconds)
        {
            frameCount++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;

            List<MonoBehaviour> running = behaviours.Where(Running).ToList();
            foreach (MonoBehaviour behaviour in running.Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in running.Where(Running))
                Send(behaviour, "Update");
            foreach (MonoBehaviour behaviour in behaviours.Where(Running).ToList())
            {
                foreach (Coroutine coroutine in behaviour.coroutines.ToList())
                    coroutine.Step();
                behaviour.coroutines.RemoveAll(c => c.done);
            }

            foreach (Object obj in destroyQueue.ToList())
                DestroyNow(obj);
            destroyQueue.Clear();
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => !b.Alive);
            Input.EndFrame();
        }

        /// <summary>Frames of a sixtieth of a second for that many seconds.</summary>
        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds * 60); i++)
                Frame(1f / 60);
        }

        /// <summary>The scene's objects, in the order they were made.</summary>
        public static List<GameObject> Objects() { return objects.ToList(); }

        public static void SendFocus(bool focus) { Broadcast("OnApplicationFocus", focus); }

        /// <summary>Unity writes the saves when the application pauses.</summary>
        public static void SendPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
            PlayerPrefs.Save();
        }

        /// <summary>Unity writes the saves when the application quits.</summary>
        public static void SendQuit()
        {
            Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        static bool Running(MonoBehaviour b) { return b.Alive && b.enabled && b.gameObject.activeInHierarchy; }

        static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour behaviour in behaviours.Where(Running).ToList())
                Send(behaviour, message, args);
        }

        internal static void Awaken(Component component)
        {
            if (!loaded || !(component is MonoBehaviour behaviour))
                return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && behaviour.Alive)
                Send(behaviour, "OnEnable");
        }

        /// <summary>Awake (once) and OnEnable for each behaviour of the object and its children.</summary>
        internal static void Activated(GameObject obj)
        {
            foreach (MonoBehaviour behaviour in Below(obj).Where(b => b.gameObject.activeInHierarchy).ToList())
                Awaken(behaviour);
        }

        /// <summary>Coroutines end when their object is deactivated.</summary>
        internal static void Deactivated(GameObject obj)
        {
            foreach (MonoBehaviour behaviour in Below(obj))
                behaviour.coroutines.Clear();
        }

        static IEnumerable<MonoBehaviour> Below(GameObject obj)
        {
            return obj.components.OfType<MonoBehaviour>()
                .Concat(obj.transform.children.ToList().SelectMany(child => Below(child.gameObject)));
        }

        static void DestroyNow(Object obj)
        {
            if (obj is Component component)
            {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                return;
            }
            GameObject gameObject = (GameObject)obj;
            foreach (Transform child in gameObject.transform.children.ToList())
                DestroyNow(child.gameObject);
            gameObject.transform.SetParent(null);
            gameObject.destroyed = true;
        }

        /// <summary>Calls the message on the behaviour when its class declares it, private or not.</summary>
        static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, args.Select(a => a.GetType()).ToArray(), null);
                messages[(type, message)] = method;
            }
            try
            {
                method?.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }

    public static class Time
    {
        /// <summary>Scaled game time since the start, in seconds.</summary>
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1f;
    }
}
