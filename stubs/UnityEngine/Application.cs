// Stand-in for the Unity engine: Application, the running player's folders, platform and events.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;

        public static string persistentDataPath { get { return Engine.PersistentDataPath; } }
        public static string dataPath { get { return Engine.DataPath; } }
        public static string streamingAssetsPath { get { return Path.Combine(Engine.DataPath, "StreamingAssets"); } }
        /// <summary>
        /// Here the cache folder lies inside persistentDataPath and is created on every read; in a
        /// Unity player it is a separate temporary folder of the platform.
        /// </summary>
        public static string temporaryCachePath
        {
            get
            {
                string path = Path.Combine(Engine.PersistentDataPath, "Cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string version { get { return Engine.Version; } }
        public static string identifier { get; set; } = "com.casino.client";
        public static string productName { get; set; } = "Casino";
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Fixed at local network unless code sets it; Unity's is read-only and reports the
        /// device's actual connection.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        // Asks the frame loop to stop after the current frame.
        public static void Quit() { Engine.RequestQuit(); }

        // A player opens the browser; the stand-in prints the address.
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        internal static void RaiseQuitting()
        {
            if (quitting != null) quitting();
        }

        internal static void RaiseLog(string condition, LogType type)
        {
            string stackTrace = type == LogType.Exception || type == LogType.Error ? new StackTrace(2, true).ToString() : string.Empty;
            LogCallback threaded = logMessageReceivedThreaded;
            if (threaded != null) threaded(condition, stackTrace, type);
            LogCallback main = logMessageReceived;
            if (main != null) main(condition, stackTrace, type);
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
        WSAPlayerX86 = 18,
        WSAPlayerX64 = 19,
        WSAPlayerARM = 20
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }
}
