// Stand-in for the Unity engine: Time, Input and Debug, read from and written to the player loop.
namespace UnityEngine
{
    public static class Time
    {
        public static float time
        {
            get { return PlayerLoop.Time; }
        }

        public static float deltaTime
        {
            get { return PlayerLoop.FrameTime; }
        }
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key)
        {
            return PlayerLoop.keysDown.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return PlayerLoop.keysDown.Contains(key);
        }

        // No mouse on the phone: taps come as clicks on buttons.
        public static bool GetMouseButton(int button)
        {
            return false;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            PlayerLoop.Write(message == null ? "Null" : message.ToString(), false);
        }

        public static void LogWarning(object message)
        {
            Log(message);
        }

        public static void LogError(object message)
        {
            PlayerLoop.Write(message == null ? "Null" : message.ToString(), true);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Home = 278,
        Menu = 319
    }
}
