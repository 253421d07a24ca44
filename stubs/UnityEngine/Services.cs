// Stand-in for Unity's UnityEngine services (host engine, not rebuilt): Time, Random, Input, Screen,
// Application, Debug (console lines), Resources, TextAsset, JsonUtility (System.Text.Json), SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime => Host.frameTime;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Random
    {
        static System.Random s_Rng = new System.Random(0);

        public static void InitState(int seed) => s_Rng = new System.Random(seed);
        // Uniform in [0, 1], both ends included.
        public static float value => s_Rng.Next(0, 16777217) / 16777216f;
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return s_Rng.Next(minInclusive, maxExclusive);
            return maxExclusive + 1 + s_Rng.Next(0, minInclusive - maxExclusive);
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
    }

    public static class Input
    {
        static HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        /// <summary>
        /// Reads the same set as GetKeyDown, so it is true only on the frame a press is advanced
        /// into; Unity's GetKey stays true on every frame the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out var v) ? v : 0f;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        internal static void Press(KeyCode key) => s_Pressed.Add(key);
        internal static void SetAxis(string name, float value) => s_Axes[name] = value;
        internal static void Advance()
        {
            s_Up = s_Down;
            s_Down = s_Pressed;
            s_Pressed = new HashSet<KeyCode>();
        }
        internal static void Reset()
        {
            s_Pressed.Clear(); s_Down.Clear(); s_Up.Clear(); s_Axes.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080 here, whereas Unity reports the actual screen or
        /// window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// Prints a line and raises quitting, but the process keeps running, whereas a built Unity
        /// player exits.
        /// </summary>
        public static void Quit()
        {
            Console.Out.WriteLine("[engine] Application.Quit");
            try { quitting?.Invoke(); }
            catch (Exception e) { Engine.Report(e); }
        }
        internal static void ClearQuitting() => quitting = null;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine("[log] " + Str(message));
        public static void LogWarning(object message) => Console.Out.WriteLine("[warning] " + Str(message));
        public static void LogError(object message) => Console.Out.WriteLine("[error] " + Str(message));
        public static void LogException(Exception exception) =>
            Console.Out.WriteLine("[exception] " + exception.GetType().Name + ": " + exception.Message);
        static string Str(object message) => message is null ? "Null" : message.ToString();
    }

    public class TextAsset : Object
    {
        readonly string m_Text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text ?? ""; }
        public string text => m_Text;
    }

    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".json", ".txt", ".bytes" };

        public static T Load<T>(string path) where T : Object
        {
            if (Engine.resources.TryGetValue(path, out var list))
            {
                foreach (var o in list) if (o is T t && !o.m_Destroyed) return t;
                if (typeof(Component).IsAssignableFrom(typeof(T)))
                    foreach (var o in list)
                        if (o is GameObject g && !g.m_Destroyed && g.GetComponent(typeof(T)) is T c) return c;
            }
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
                foreach (var ext in s_TextExtensions)
                {
                    var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                    if (File.Exists(file))
                        return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
                }
            return null;
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            Converters = { new JsonStringEnumConverter() },
        };

        /// <summary>
        /// Unlike Unity's JsonUtility, this also fills public properties and accepts enum values
        /// written as names.
        /// </summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, s_Options);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}
