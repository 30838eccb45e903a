// Stand-in for Unity's UnityEngine.Application: data folder (GAME_DATA_DIR), platform, network reachability, log event;
// Quit ends the player's loop.
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8, LinuxPlayer = 13
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), productName);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Stand-in only, for tests: when set, the answer of internetReachability. Only a test's own call may set it;
        /// the game and the player never do.
        /// </summary>
        public static NetworkReachability? TestReachability;

        /// <summary>Reachable while a network interface other than loopback is up (none is under unshare -rn).</summary>
        public static NetworkReachability internetReachability => TestReachability ??
            (NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
                && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable);

        public static string productName => "FightingGame";

        public static void Quit() => Engine.QuitRequested = true;

        public static void OpenURL(string url) => Console.WriteLine("open url: " + url);

        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        internal static void ClearEvents() => logMessageReceived = null;
    }
}
