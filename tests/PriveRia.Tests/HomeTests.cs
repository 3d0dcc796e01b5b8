/*
 * These tests check the home screen's works feed, its theme filter and sort, the banner carousel,
 * a work's report form, the free-course claim and the privacy page reached from the login screen.
 * Feed checks compare phone.Works(), the ids on the screen, with the works in the server's store.
 * Several steps set phone.Server.Down or edit the store between clicks, so the next request meets
 * a changed server. Banner reads the title of the first banner in the screen text.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Server;
using UnityEngine;
using Xunit;

namespace PriveRia.Tests
{
    // The home screen: the works feed, its filters, the banners, a work's page and its report, the free
    // course, the privacy page (J12, J13, J14, J18, J26, J4).
    [Collection("app")]
    public class HomeTests
    {
        [Fact]
        public void J12_BrowseTheFeedPageByPage()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456"))
            {
                // The first page holds ten works. After the pull helper runs, a second page brings
                // the feed to thirteen.
                Assert.Equal(10, phone.Works().Length);
                phone.PullWhileDownThenAgain("MainScrollView");
                Assert.Equal(13, phone.Works().Length);
                // A further drag must not load any work twice, so all thirteen ids stay distinct,
                // and the empty-feed text stays hidden.
                phone.Drag("MainScrollView", true);
                Assert.Equal(13, phone.Works().Distinct().Count());
                Assert.DoesNotContain("还没有小朋友的作品哦", phone.Screen);
            }
            using (Phone phone = Phone.LoggedIn("13800000002", "abcdef"))
            {
                // The second account's feed is empty and shows the no-works text instead.
                Assert.Empty(phone.Works());
                Assert.Contains("MainArtWork_Empty_Text: \"还没有小朋友的作品哦\"", phone.Screen);
            }
        }

        [Fact]
        public void J13_FilterTheFeedByThemeAndSort()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456"))
            {
                // A copy of the store's works, taken before any filtering, gives the expected
                // lists.
                Work[] all = phone.Server.Store.Works.ToArray();
                phone.Click("MainArtWorkList_Filter_Btn_2");
                phone.Click("UIIndexFilterItem_3");
                // Theme 3 alone is compared without order, since no sort is chosen yet.
                Assert.Equal(all.Where(w => w.Themes.Contains(3)).Select(w => w.Id).OrderBy(id => id), phone.Works().OrderBy(id => id));
                phone.Click("MainArtWorkList_Filter_Btn_1");
                phone.Click("SortItem_2");
                // With sort item 2 the feed must be newest first by AddDateTime. The stored
                // strings are compared as text, which puts them in time order in their
                // year-month-day-time layout.
                Assert.Equal(all.Where(w => w.Themes.Contains(3)).OrderByDescending(w => w.AddDateTime).Select(w => w.Id), phone.Works());
                phone.Click("MainArtWorkList_Filter_Btn_2");
                phone.Click("ThemeItem_0");
                // Theme item 0 drops the theme filter while the sort stays, and only the first
                // page of ten shows.
                Assert.Equal(all.OrderByDescending(w => w.AddDateTime).Take(10).Select(w => w.Id), phone.Works());
            }
            using (Phone phone = Phone.LoggedIn("13800000002", "abcdef"))
            {
                // Works published meanwhile all show once a sort is chosen.
                for (int id = 14; id < 17; id++)
                {
                    // Id minus 13 gives the day digits 1 to 3. Id 16 is therefore the newest, and
                    // the sorted feed reads 16, 15, 14.
                    phone.Server.Store.Works.Add(new Work { Id = id, InfantId = 2, CourseId = 101, Name = "作品" + id, Thumb = "childmaker/Images/Works/2.png", AddDateTime = "2024-12-0" + (id - 13) + " 10:00:00" });
                }
                phone.Click("MainArtWorkList_Filter_Btn_1");
                phone.Click("SortItem_2");
                Assert.Equal(new[] { 16, 15, 14 }, phone.Works());
            }
        }

        // The banner in view.
        static string Banner(Phone phone)
        {
            // Takes the first title_Course on the screen. The lazy group stops at the first
            // closing quote.
            return Regex.Match(phone.Screen, "title_Course: \"(.*?)\"").Groups[1].Value;
        }

        [Fact]
        public void J14_TheBannersAdvanceAndOpenTheirPages()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456"))
            {
                string shown = Banner(phone);
                PlayerLoop.Run(3.5f);
                // After three and a half seconds the banner in view must differ from the one first
                // shown.
                Assert.NotEqual(shown, Banner(phone));
                // One more step is waited only when the event banner is not yet in view. The test
                // expects it to be there after that single step.
                if (Banner(phone) != "创客活动")
                {
                    PlayerLoop.Run(3.5f);
                }
                // The event banner opens a web page, while the work banner further on opens the
                // work preview.
                phone.Click("BannerItem(Clone)");
                Assert.Contains("UniWebView_Page: \"儿童创客节开始报名啦", phone.Screen);
                phone.Click("UIShowWebView_BackBtn");
                if (Banner(phone) != "本周精选")
                {
                    PlayerLoop.Run(3.5f);
                }
                phone.Click("BannerItem(Clone)");
                Assert.Contains("[UIPreView(Clone)]", phone.Screen);
                Assert.Contains("UniWebView_Page: \"太空旅行", phone.Screen);
            }
        }

        [Fact]
        public void J18_OpenAWorkAndReportIt()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456", true))
            {
                phone.Click("UIIndexWorkItem_5");
                Assert.Contains("UniWebView_Page: \"彩色的房子", phone.Screen);
                // Submitting with no category picked gives a toast.
                phone.Click("UIPreView_ReportBtn");
                phone.Click("UIArtworkReport_Submit");
                Assert.Contains("Toast_Text: \"请选择举报内容分类！\"", phone.Screen);
                PlayerLoop.Run(5f);
                // Toggle 2 is the category whose label the stored report carries.
                Assert.True(PlayerLoop.Toggle("UIArtworkReport_Toggle_2"));
                // A five-digit number fails the phone format check.
                phone.Type("UIArtworkReport_Phone", "12345");
                phone.Click("UIArtworkReport_Submit");
                Assert.Contains("Toast_Text: \"手机号码格式错误！\"", phone.Screen);
                PlayerLoop.Run(5f);
                phone.Type("UIArtworkReport_Phone", "13912345678");
                phone.Type("UIArtworkReport_Suggestion", "不适合小朋友");
                phone.Click("UIArtworkReport_Submit");
                Assert.Contains("Toast_Text: \"提交成功！\"", phone.Screen);
                // After success the work's page is still on the screen.
                Assert.Contains("UniWebView_Page: \"彩色的房子", phone.Screen);
                // Single also proves that neither failed submit stored a report.
                System.Text.Json.JsonElement report = phone.Server.Store.Reports.Single();
                Assert.Equal(5, report.GetProperty("ArtworkId").GetInt32());
                Assert.Equal("政治敏感", report.GetProperty("Labels").GetString());
                Assert.Equal("13912345678", report.GetProperty("TelPhone").GetString());
            }
        }

        [Fact]
        public void J26_ClaimTheFreeCourse()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456"))
            {
                // The claim tips appear by themselves right after login.
                Assert.Contains("[UIReceiveCourseTips(Clone)]", phone.Screen);
                phone.Click("UIReceiveCourseTips_ReceiveBtn");
                Assert.Contains("DescText: \"领取后可以学习巧思课程第一级\"", phone.Screen);
                // No network: the claim fails, and the button can be tapped again.
                phone.Server.Down = true;
                phone.Click("ReceiveButton");
                phone.Server.Down = false;
                phone.Click("ReceiveButton");
                Assert.Contains("UIMessageBox_Text: \"领取成功！\"", phone.Screen);
                phone.Click("UIMessageBox_OKBtn");
                // Success shows in three places: the button text, the app config's receive status
                // of 1, and the server's flag together with a level 1 unlock for child 1.
                Assert.Contains("ReceiveButton_Text: \"已领取\"", phone.Screen);
                Assert.Equal(1, ConfigManager.GetInstance().obj.CourseReceiveStatus);
                Assert.True(phone.Server.Store.Infant(1).ReceivedFreeCourse);
                Assert.Contains(phone.Server.Store.Unlocks, u => u.InfantId == 1 && u.Level == 1);
            }
            using (Phone phone = Phone.LoggedIn("13800000004", "222222"))
            {
                // The claim dialog is already open when the store flag is set, so the screen has
                // not seen the earlier claim.
                phone.Click("UIReceiveCourseTips_ReceiveBtn");
                // Claimed meanwhile on another phone: the server refuses the second claim.
                phone.Server.Store.Infant(4).ReceivedFreeCourse = true;
                phone.Click("ReceiveButton");
                Assert.Contains("UIMessageBox_Text: \"您已经领取过免费课程了\"", phone.Screen);
            }
        }

        [Fact]
        public void J4_ThePrivacyPageFromTheLoginScreen()
        {
            // With no login, the privacy link is tapped on the login screen itself.
            using (Phone phone = new Phone())
            {
                phone.Click("Account_Pact_Btn");
                Assert.Contains("UniWebView_Page: \"用户注册及使用APP隐私协议 (http://www.app-vendor.example/Privacy)\"", phone.Screen);
                // Back returns to the login window and leaves no web view window on the screen.
                phone.Click("UIShowWebView_BackBtn");
                Assert.Contains("[UILogin(Clone)]", phone.Screen);
                Assert.DoesNotContain("[UIShowWebView(Clone)]", phone.Screen);
            }
        }
    }
}
