// Stand-in for Unity's platform services: Application, Screen, Debug, PlayerPrefs (in memory,
// optionally written through to a file) and Input (fed by the example, as the player would).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum SystemLanguage { English, ChineseSimplified }
    public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer, IPhonePlayer }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static SystemLanguage systemLanguage =>
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? SystemLanguage.ChineseSimplified : SystemLanguage.English;

        public static RuntimePlatform platform =>
            OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;
    }

    /// <summary>A phone held upright.</summary>
    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        /// <summary>Keeps the keys in this file: read now, written on every change.</summary>
        public static void UseFile(string path)
        {
            file = path;
            values.Clear();
            if (!File.Exists(path)) return;
            foreach (var line in File.ReadAllLines(path))
            {
                var parts = line.Split('\t');
                if (parts.Length != 3) continue;
                values[parts[0]] = parts[1] == "i" ? (object)int.Parse(parts[2], CultureInfo.InvariantCulture) : float.Parse(parts[2], CultureInfo.InvariantCulture);
            }
        }

        static void Save()
        {
            if (file != null)
                File.WriteAllLines(file, values.Select(kv => kv.Key + "\t" + (kv.Value is int ? "i" : "f") + "\t" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
        }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key) => values.TryGetValue(key, out var v) && v is int i ? i : 0;
        public static float GetFloat(string key) => values.TryGetValue(key, out var v) && v is float f ? f : 0;
        public static void SetInt(string key, int value) { values[key] = value; Save(); }
        public static void SetFloat(string key, float value) { values[key] = value; Save(); }
        public static void DeleteKey(string key) { values.Remove(key); Save(); }
        public static void DeleteAll() { values.Clear(); Save(); }
    }

    public enum KeyCode { UpArrow, DownArrow, LeftArrow, RightArrow, Space }
    public enum TouchPhase { Moved, Ended }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 deltaPosition;
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>();
        static Touch[] touches = new Touch[0];

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];

        /// <summary>The player presses or lets go of a key.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) held.Add(key);
            else held.Remove(key);
        }

        /// <summary>The fingers on the screen for the coming frames.</summary>
        public static void SetTouches(params Touch[] current) => touches = current;

        internal static void EndFrame() => heldBefore = new HashSet<KeyCode>(held);
    }
}
