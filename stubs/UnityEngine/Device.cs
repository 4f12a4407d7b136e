// Stand-in for Unity's cameras, screen, input, saves, log and device (UnityEngine). The start sets
// the screen size, the touch and the save file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An orthographic camera looking along its transform's forward.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float height = orthographicSize, width = orthographicSize * aspect;
            return transform.position
                + transform.right * ((position.x / Screen.width * 2 - 1) * width)
                + transform.up * ((position.y / Screen.height * 2 - 1) * height)
                + transform.forward * position.z;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), transform.forward);
        }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
    }

    public static class Input
    {
        static bool released;

        public static Vector3 mousePosition;

        public static bool GetMouseButtonUp(int button) { return button == 0 && released; }

        /// <summary>The start's touch: the finger is at the point, and lifts in this frame when released.</summary>
        public static void SetTouch(Vector3 position, bool release)
        {
            mousePosition = position;
            released = release;
        }

        internal static void EndFrame() { released = false; }
    }

    /// <summary>Keeps the points its transform moves through, until Clear.</summary>
    public class TrailRenderer : MonoBehaviour
    {
        List<Vector3> points = new List<Vector3>();
        Vector3 last;

        public int positionCount { get { return points.Count; } }

        public void Clear() { points.Clear(); }

        void Update()
        {
            if (Vector3.Distance(last, transform.position) > 1e-4f)
                points.Add(last = transform.position);
        }
    }

    /// <summary>Saves kept in memory, and in a file once the start names one.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();
        static string path;

        /// <summary>Reads the saves of the file, which Save writes.</summary>
        public static void UseFile(string file)
        {
            path = file;
            values.Clear();
            if (!File.Exists(file))
                return;
            foreach (string[] line in File.ReadAllLines(file).Select(l => l.Split('\t')))
                values[line[0]] = line[1] == "int" ? int.Parse(line[2], CultureInfo.InvariantCulture) : (object)line[2];
        }

        public static void Save()
        {
            if (path != null)
                File.WriteAllLines(path, values.Select(v => v.Key + "\t" + (v.Value is int ? "int" : "string") + "\t" + v.Value));
        }

        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    /// <summary>The phone.</summary>
    public static class Handheld
    {
        public static void Vibrate() { Console.WriteLine("[phone] vibrates"); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspectorAttribute : Attribute { }
}
