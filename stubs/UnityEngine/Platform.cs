// Stand-in for the Unity engine: the player's platform, logging and resources. There is no
// network, screen or editor here.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>A player built for this machine; tests may set another.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static bool isEditor
        {
            get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.LinuxEditor; }
        }

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.NotReachable;
        public static string unityVersion { get { return typeof(Application).Assembly.GetName().Version.ToString(); } }
        public static string loadedLevelName { get { return ""; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("Log: " + message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class Resources
    {
        /// <summary>A clip named path when a file Resources/path.* ships beside the program.</summary>
        public static Object Load(string path)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (!Directory.Exists(folder) || Directory.GetFiles(folder, path + ".*").Length == 0)
                return null;
            return new AudioClip { name = path };
        }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        /// <summary>No display here: zero by zero.</summary>
        public static Resolution currentResolution { get { return new Resolution(); } }
    }

    /// <summary>Keeps the URL and sends nothing: there is no network here.</summary>
    public class WWW
    {
        public WWW(string url) { this.url = url; }

        public string url { get; }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
    }
}
