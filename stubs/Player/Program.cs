// Stand-in for the phone running the app: boots it through the Unity stand-in's player loop, reads one
// user action a line from standard input, runs until idle and prints the screen as text.
using System;
using System.Linq;
using JPush;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main()
        {
            PlayerLoop.LogSink = (line, error) =>
            {
                if (error)
                {
                    Console.Error.WriteLine("error: " + line);
                }
            };
            PlayerLoop.Boot();
            int nativeSeen = 0;
            PlayerLoop.RunUntilIdle();
            Show(ref nativeSeen);
            string line;
            while (!PlayerLoop.QuitRequested && (line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                if (words[0] == "quit")
                {
                    break;
                }
                string error = Do(words);
                if (error != null)
                {
                    Console.WriteLine(error);
                    continue;
                }
                if (words[0] != "wait" && words[0] != "screen")
                {
                    PlayerLoop.RunUntilIdle();
                }
                Show(ref nativeSeen);
            }
            return 0;
        }

        // Carries out one command; returns what went wrong, or null.
        static string Do(string[] words)
        {
            string arg = words.Length > 1 ? words[1] : null;
            string rest = words.Length > 2 ? words[2] : string.Empty;
            switch (words[0])
            {
                case "click":
                    return PlayerLoop.Click(arg) ? null : "nothing to click named " + arg;
                case "type":
                    return PlayerLoop.Type(arg, rest) ? null : "no input named " + arg;
                case "toggle":
                    return PlayerLoop.Toggle(arg) ? null : "no toggle named " + arg;
                case "key":
                    KeyCode key;
                    if (!Enum.TryParse(arg, true, out key))
                    {
                        return "unknown key " + arg;
                    }
                    PlayerLoop.Key(key);
                    return null;
                case "drag":
                    return PlayerLoop.Drag(arg, rest == "up") ? null : "no list named " + arg;
                case "swipe":
                    FingerGestures.SwipeDirection direction;
                    if (!Enum.TryParse(rest, true, out direction))
                    {
                        return "unknown direction " + rest;
                    }
                    return FingerGestures.Swipe(arg, direction) ? null : "nothing to swipe named " + arg;
                case "send":
                    string[] parts = rest.Split(' ', 2);
                    return PlayerLoop.Send(arg, parts[0], parts.Length > 1 ? parts[1] : null) ? null : "no object named " + arg;
                case "scan":
                    return EasyAR.CameraDeviceBaseBehaviour.Show(string.Join(" ", words.Skip(1))) ? null : "the camera is off";
                case "push":
                    return JPushBinding.Deliver(string.Join(" ", words.Skip(1))) ? null : "push is not set up";
                case "page":
                    return UniWebView.ReceivePageMessage(arg) ? null : "no open page takes " + arg;
                case "wait":
                    float seconds;
                    if (!float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
                    {
                        return "wait needs seconds";
                    }
                    PlayerLoop.Run(seconds);
                    return null;
                case "screen":
                    return null;
                default:
                    return "commands: click, type, toggle, key, drag, swipe, send, scan, push, page, wait, screen, quit";
            }
        }

        // The screen, then what the app asked of the phone's native side since the last time.
        static void Show(ref int nativeSeen)
        {
            Console.Write(PlayerLoop.ScreenText());
            foreach (string call in PlayerLoop.NativeCalls.Skip(nativeSeen))
            {
                Console.WriteLine("native: " + call);
            }
            nativeSeen = PlayerLoop.NativeCalls.Count;
            Console.WriteLine("--");
        }
    }
}
