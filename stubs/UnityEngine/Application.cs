// Stand-in for the Unity engine: Application, Screen, Time, Debug, platform enums and inspector attributes.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WP8Player = 20
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        // Settings UNITY_DATA_PATH / UNITY_CACHE_PATH (default <cwd>/data/persistent, <cwd>/data/cache); safe from any thread.
        public static string persistentDataPath { get { return Folder("UNITY_DATA_PATH", "persistent"); } }
        public static string temporaryCachePath { get { return Folder("UNITY_CACHE_PATH", "cache"); } }

        static string Folder(string variable, string fallback)
        {
            string path = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.Combine(Directory.GetCurrentDirectory(), "data"), fallback);
            path = Path.GetFullPath(path);
            Directory.CreateDirectory(path);
            path = path.Replace('\\', '/');
            return path.Length > 1 ? path.TrimEnd('/') : path;
        }

        /// <summary>
        /// Always LinuxPlayer in this stub, whereas Unity reports the platform the player actually
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        /// <summary>
        /// Fixed at local-network reachability here, while Unity reports the device's current
        /// network state.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static bool runInBackground { get; set; }

        // There is no browser: the URL is logged and kept as the last one opened.
        public static string LastOpenedURL;
        public static void OpenURL(string url) { LastOpenedURL = url; Debug.Log("Application.OpenURL: " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size is fixed at 1280 by 720 in this stub, unlike Unity, which gives the real
        /// screen or window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Time
    {
        public static float deltaTime { get; private set; } = 0.02f;
        /// <summary>
        /// Read-only and fixed at 0.02 here, whereas Unity lets fixedDeltaTime be set.
        /// </summary>
        public static float fixedDeltaTime { get; } = 0.02f;
        static double s_Time;
        public static float time { get { return (float)s_Time; } }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt;
            s_Time += dt;
        }

        internal static void ResetTime()
        {
            frameCount = 0;
            s_Time = 0;
            deltaTime = 0.02f;
        }
    }

    // Prints to standard output; safe from worker threads.
    public static class Debug
    {
        static readonly object s_Lock = new object();

        static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (s_Lock)
            {
                Console.Out.WriteLine(prefix + text);
                Console.Out.Flush();
            }
        }

        public static void Log(object message) { Write("", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        /// <summary>
        /// Empty body: nothing is drawn, unlike Unity, which draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
}
