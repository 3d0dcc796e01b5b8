using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Server;
using UnityEngine;
using Xunit;

namespace PriveRia.Tests
{
    // The engine is static: every test runs in this one collection, one after another.
    [CollectionDefinition("app", DisableParallelization = true)]
    public sealed class AppCollection
    {
    }

    // A test's phone: its own server stand-in and data folder, the app booted through the player loop.
    public sealed class Phone : IDisposable
    {
        public readonly ServerHost Server;
        public readonly string DataDir;

        public Phone()
        {
            Server = ServerHost.Start();
            // A folder named after a new Guid, so no two phones share saved state. Dispose deletes
            // it.
            DataDir = Path.Combine(Path.GetTempPath(), "priveria-test-" + Guid.NewGuid().ToString("N"));
            // These variables are set before Restart boots the app. Environment variables are
            // process-wide, so each new Phone replaces the previous phone's server and folder.
            Environment.SetEnvironmentVariable("PRIVERIA_SERVER", Server.BaseUrl);
            Environment.SetEnvironmentVariable("PRIVERIA_DATA", DataDir);
            Environment.SetEnvironmentVariable("PRIVERIA_PROXY", Server.BaseUrl);
            Restart();
        }

        // Quits and starts the app again on the same phone.
        public void Restart()
        {
            // The app is booted and then run until idle, so the first Screen read sees a settled
            // screen.
            PlayerLoop.Boot();
            PlayerLoop.RunUntilIdle();
        }

        public string Screen
        {
            // Screen is read afresh on every access, so a string held across a tap goes stale.
            get { return PlayerLoop.ScreenText(); }
        }

        public void Click(string name)
        {
            // The screen text goes into the failure message, so a missing name shows what was on
            // screen instead.
            Assert.True(PlayerLoop.Click(name), "nothing to click named " + name + "\n" + Screen);
            // Every tap, input and drag is followed by running until idle, so an assertion right
            // after sees the result.
            PlayerLoop.RunUntilIdle();
        }

        public void Type(string name, string text)
        {
            Assert.True(PlayerLoop.Type(name, text), "no input named " + name + "\n" + Screen);
            PlayerLoop.RunUntilIdle();
        }

        public void Drag(string list, bool up)
        {
            Assert.True(PlayerLoop.Drag(list, up), "no list named " + list + "\n" + Screen);
            PlayerLoop.RunUntilIdle();
        }

        // A pull for the next page while the server is down, then one after it is back: the loading tip has gone
        // after the first, and the second loads the page.
        public void PullWhileDownThenAgain(string list)
        {
            // The first drag runs until idle while the server is down, so its failed request is
            // over before the server is back.
            Server.Down = true;
            Drag(list, true);
            Server.Down = false;
            Assert.DoesNotContain("加载中", Screen);
            Drag(list, true);
        }

        public void LogIn(string number, string password)
        {
            Type("UILogin_InputMF", number);
            Type("UILogin_InputSec", password);
            Click("UILogin_OKBtn");
        }

        // A phone logged in at Home, the first-use guide closed (and the free course's tip, if asked).
        public static Phone LoggedIn(string number, string password, bool closeCourseTip = false)
        {
            Phone phone = new Phone();
            phone.LogIn(number, password);
            // LoggedIn expects the first-use guide after login. Click asserts, so a phone without
            // the guide fails here.
            phone.Click("GuideMask");
            if (closeCourseTip)
            {
                // This only works for an account that is shown the free course's tip; otherwise
                // the Click assert fails.
                phone.Click("UIReceiveCourseTips_CloseBtn");
            }
            return phone;
        }

        // The children's menu, from Home through the profile page.
        public void OpenChildrensMenu()
        {
            Click("UIHome_ARBtn");
            Click("Button_Back");
            PlayerLoop.Run(1f);
        }

        // The course map of the children's menu, its first-use guide closed.
        public void OpenCourseMap()
        {
            OpenChildrensMenu();
            Click("Home_QsiBtn");
            PlayerLoop.Run(1f);
            Click("GuideMask_CloseBtn");
        }

        // The works a list shows, top to bottom.
        public int[] Works()
        {
            // Ids are returned in screen order. For example, "[UIIndexWorkItem_12]" gives 12.
            return Regex.Matches(Screen, @"\[UIIndexWorkItem_(\d+)\]").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        }

        public void Dispose()
        {
            // The server is stopped and waited for before the folder is removed.
            Server.DisposeAsync().AsTask().Wait();
            Directory.Delete(DataDir, true);
        }
    }
}
