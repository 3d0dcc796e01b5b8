// Stand-in for the Unity engine: Application and Screen, as on a desktop player with a phone-shaped screen.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsEditor = 7,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4
    }

    public static class Application
    {
        // The app's data folder on the phone's storage, as on Android: <storage>/Android/data/<package>/files,
        // the storage being the setting PRIVERIA_DATA, else a folder in the user's local data.
        public static string persistentDataPath { get; private set; }

        public static RuntimePlatform platform
        {
            // Always LinuxPlayer in this stub, whatever machine it runs on; Unity reports the
            // platform actually running.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
        }

        public static string unityVersion
        {
            get { return "2017.4.0f1"; }
        }

        public static int targetFrameRate { get; set; }

        public static NetworkReachability internetReachability
        {
            // Fixed at a local network here; Unity reports the device's current connection,
            // including none.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static void Quit()
        {
            // Only sets a flag for the player loop; Unity closes the running player.
            PlayerLoop.QuitRequested = true;
        }

        // The phone's browser is not here: the request is shown as a native call.
        public static void OpenURL(string url)
        {
            PlayerLoop.NativeCalls.Add("OpenURL(" + url + ")");
            Debug.Log("[native] OpenURL(" + url + ")");
        }

        internal static void Reset()
        {
            string path = Environment.GetEnvironmentVariable("PRIVERIA_DATA");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PriveRia");
            }
            string storage = Path.GetFullPath(path);
            persistentDataPath = Path.Combine(storage, "Android", "data", "com.priveria.app", "files");
            Directory.CreateDirectory(persistentDataPath);
            // the phone's camera folder
            Directory.CreateDirectory(Path.Combine(storage, "DCIM", "Camera"));
        }
    }

    public static class Screen
    {
        static ScreenOrientation current;

        public static ScreenOrientation orientation
        {
            get { return current; }
            set { current = value; }
        }

        public static int width
        {
            get { return current == ScreenOrientation.LandscapeLeft || current == ScreenOrientation.LandscapeRight ? 1920 : 1080; }
        }

        public static int height
        {
            get { return current == ScreenOrientation.LandscapeLeft || current == ScreenOrientation.LandscapeRight ? 1080 : 1920; }
        }

        internal static void Reset()
        {
            current = ScreenOrientation.Portrait;
        }
    }
}
