/*
 * Xunit tests that drive the app on a simulated Phone against its test server. They feed it push
 * payloads through JPushBinding and page messages through UniWebView, then check the screen dump,
 * the server's store and the native calls PlayerLoop records. The class is in the xunit collection
 * named app, so it does not run in parallel with other classes in that collection. Each test opens
 * its own Phone inside using, so the phone is disposed when the test ends.
 */
using System.Linq;
using JPush;
using UnityEngine;
using Xunit;

namespace PriveRia.Tests
{
    // What runs behind the windows: push notifications, the web page bridge and analytics (J46, J47, J48).
    [Collection("app")]
    public class BackgroundTests
    {
        /// <summary>
        /// Fails the test as soon as Deliver returns false. Running until idle lets the app finish
        /// opening whatever the payload names before the caller reads phone.Screen.
        /// </summary>
        static void Push(Phone phone, string json)
        {
            Assert.True(JPushBinding.Deliver(json));
            PlayerLoop.RunUntilIdle();
        }

        [Fact]
        public void J46_PushBindsTheDeviceAndOpensWhatANotificationNames()
        {
            using (Phone phone = new Phone())
            {
                phone.LogIn("13800000001", "123456");
                phone.Restart();
                // Single throws unless the store holds exactly one device after the log-in and the
                // restart, so a second binding would also fail here.
                Server.Device device = phone.Server.Store.Devices.Single();
                Assert.Equal(JPushBinding.GetRegistrationId(), device.UniqueId);
                Assert.Equal(1, device.InfantId);

                // openType 1 opens the message window and openType 2 opens openContent as a web
                // page. After a payload with only an alert, the home window shows and no web view
                // window is left.
                Push(phone, "{\"extras\":{\"openType\":1}}");
                Assert.Contains("[UIMessage(Clone)]", phone.Screen);
                Push(phone, "{\"extras\":{\"openType\":2,\"openContent\":\"" + phone.Server.BaseUrl + "web/News/View/1\"}}");
                Assert.Contains("UniWebView_Page: \"儿童创客节开始报名啦", phone.Screen);
                Push(phone, "{\"alert\":\"hello\"}");
                Assert.Contains("[UIIndex(Clone)]", phone.Screen);
                Assert.DoesNotContain("[UIShowWebView(Clone)]", phone.Screen);

                // Logging out from settings and confirming with the right button must remove the
                // device binding, leaving the store with no devices.
                phone.Click("GuideMask");
                phone.Click("UIHome_ARBtn");
                phone.Click("UISideLine_Setting");
                phone.Click("UISetting_LogOut");
                phone.Click("UIMessageBox_RightBtn");
                Assert.Empty(phone.Server.Store.Devices);
            }
        }

        /// <summary>
        /// ReceivePageMessage needs an open web view, so each test first opens one with a push
        /// before sending page messages.
        /// </summary>
        static void Page(string url)
        {
            Assert.True(UniWebView.ReceivePageMessage(url), "no open page takes " + url);
            PlayerLoop.RunUntilIdle();
        }

        [Fact]
        public void J47_AWebPageDrivesTheApp()
        {
            using (Phone phone = new Phone())
            {
                phone.LogIn("13800000001", "123456");
                string news = "{\"extras\":{\"openType\":2,\"openContent\":\"" + phone.Server.BaseUrl + "web/News/View/1\"}}";
                Push(phone, news);
                Page("childmakersview://setwindowtitle?title=活动报名");
                Assert.Contains("topMainTitle: \"活动报名\"", phone.Screen);
                // A recording made from the page is uploaded and its address handed back to the page.
                Page("childmakersview://StartRecord?PanelIndex=1");
                PlayerLoop.Run(2f);
                Page("childmakersview://StopRecord?PanelIndex=1");
                // Single requires exactly one stored object whose key holds /Upload/, the first
                // recording's upload. The page callback for panel 1 must carry that same key.
                string uploaded = phone.Server.Store.Objects.Keys.Single(k => k.Contains("/Upload/"));
                Assert.Contains(PlayerLoop.NativeCalls, c => c.StartsWith("js: ToJsPanelsound('1',") && c.Contains(uploaded));
                // No network: a second recording hands the page no address, and the volume poll ends.
                phone.Server.Down = true;
                Page("childmakersview://StartRecord?PanelIndex=2");
                PlayerLoop.Run(2f);
                Page("childmakersview://StopRecord?PanelIndex=2");
                phone.Server.Down = false;
                // Counting the Theplayloop calls before and after one more second of play shows
                // whether any poll was made after the stop.
                int polls = PlayerLoop.NativeCalls.Count(c => c.StartsWith("js: Theplayloop("));
                PlayerLoop.Run(1f);
                Assert.Equal(polls, PlayerLoop.NativeCalls.Count(c => c.StartsWith("js: Theplayloop(")));
                Assert.DoesNotContain(PlayerLoop.NativeCalls, c => c.StartsWith("js: ToJsPanelsound('2',"));
                Page("childmakersview://back");
                Assert.Contains("[UIIndex(Clone)]", phone.Screen);
                Assert.DoesNotContain("[UIShowWebView(Clone)]", phone.Screen);
                // A redirect opens the window it names.
                Push(phone, news);
                Page("childmakersview://redirect?windowid=WindowID_UIPreView&h5workid=5");
                PlayerLoop.Run(1f);
                Assert.Contains("UniWebView_Page: \"彩色的房子", phone.Screen);
            }
        }

        [Fact]
        public void J48_TrackedPagesAndEventsReachTheServer()
        {
            using (Phone phone = new Phone())
            {
                // Logging in alone is enough to reach the server with a DailyUseApp event tagged
                // with infant 1.
                phone.LogIn("13800000001", "123456");
                Assert.Contains(phone.Server.Store.Events, e => e.GetProperty("EventId").GetString() == "DailyUseApp"
                    && e.GetProperty("InfantId").GetInt32() == 1);
            }
        }
    }
}
