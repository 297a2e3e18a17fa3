// Stand-in for the Unity engine's application services: Application (levels, language,
// reachability, URLs), Time, Resources, PlayerPrefs, Input, Screen, Debug and Gizmos.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SystemLanguage { Chinese, English, French, German, Japanese, Korean, Spanish, Unknown }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        internal static string s_LoadedLevelName;

        /// <summary>Host settings.</summary>
        public static SystemLanguage systemLanguage;
        public static NetworkReachability internetReachability;

        internal static void Reset()
        {
            s_LoadedLevelName = null;
            systemLanguage = SystemLanguage.English;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        public static string loadedLevelName { get { return s_LoadedLevelName; } }

        public static void LoadLevel(string name) { Engine.LoadLevel(name); }

        public static void OpenURL(string url)
        {
            Engine.Log.Add("url " + url);
            Debug.Log("OpenURL " + url);
        }
    }

    public static class Time
    {
        public const float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Every frame of this stub lasts exactly one fixed step, so deltaTime is always 0.02.
        /// Unity's deltaTime in Update is the real length of the last frame. Time here moves only
        /// when Engine steps.
        /// </summary>
        public static float deltaTime { get { return fixedDeltaTime; } }
        public static float time { get { return (float)(Engine.s_Frame * (double)fixedDeltaTime); } }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            Object o;
            return Engine.s_Resources.TryGetValue(path, out o) ? o : null;
        }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        /// <summary>
        /// This stub does nothing and returns nothing. Unity's version frees the assets that
        /// nothing uses and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> s_Values = new Dictionary<string, string>();
        public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
        public static void SetString(string key, string value) { s_Values[key] = value; }
        public static void DeleteKey(string key) { s_Values.Remove(key); }
        public static void DeleteAll() { s_Values.Clear(); }
    }

    public static class Input
    {
        /// <summary>Set by the host's touches.</summary>
        public static Vector3 mousePosition;
    }

    public static class Screen
    {
        /// <summary>Host settings.</summary>
        public static int width = 1024, height = 768;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogException(Exception e) { Console.WriteLine(e); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    /// <summary>Draws nothing: there is no editor.</summary>
    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
