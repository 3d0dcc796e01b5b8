/*
 * These tests open lists from the home screen or the side line and check their rows, the rows'
 * order and what a tap opens. They also check what the server's store holds after deletes and
 * reads. Items collects bracketed object names by prefix in screen order, so tests can count rows
 * and compare their order. Several tests remove a record from the store between clicks, so the
 * next request meets changed server state. A second account then checks each list's empty text.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace PriveRia.Tests
{
    // Search, news and help articles, and the "me" lists: collections, my works, comments, the idea library
    // (J15, J16, J20, J21, J22, J44).
    [Collection("app")]
    public class ListTests
    {
        // The names of a list's items on the screen, top to bottom.
        static string[] Items(Phone phone, string prefix)
        {
            // The prefix goes into the pattern unescaped and the match is not anchored at its end,
            // so any name starting with it counts. The bracket before it stops a prefix from
            // matching inside a longer name: MyComment_ does not match [OtherComment_3]. The
            // trailing underscore keeps the OtherComment tab itself out. Matches come in screen
            // order.
            return Regex.Matches(phone.Screen, @"\[(" + prefix + @"[^\]]*)\]").Select(m => m.Groups[1].Value).ToArray();
        }

        [Fact]
        public void J15_SearchByKeyword()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456"))
            {
                phone.Click("UIHome_SearchBtn");
                // An empty query shows the no-history text and no result rows.
                phone.Type("SearchInput", "");
                Assert.Contains("KeyWorkText: \"无搜索历史\"", phone.Screen);
                Assert.Empty(Items(phone, "UIGlobalSearchItem"));
                // A course hit that is still locked is marked as not unlocked. Tapping it gives a
                // toast without opening the course page.
                phone.Type("SearchInput", "机器人");
                Assert.Contains("ItemTitleText: \"课程\"", phone.Screen);
                Assert.Contains("LookImg: \"未解锁\"", phone.Screen);
                phone.Click("UIGlobalSearchSubItem(Clone)");
                Assert.Contains("Toast_Text: \"课程还没有解锁\"", phone.Screen);
                Assert.DoesNotContain("[UIDetailedCourse(Clone)]", phone.Screen);
                // A work hit opens the work preview.
                phone.Type("SearchInput", "太空");
                Assert.Contains("ItemTitleText: \"作品\"", phone.Screen);
                phone.Click("UIGlobalSearchSubItem(Clone)");
                Assert.Contains("UniWebView_Page: \"太空旅行", phone.Screen);
                phone.Click("UIPreView_BackBtn");
                // History lists the keywords newest first. The greedy group stays within one line,
                // because . does not match a newline.
                Assert.Equal(new[] { "太空", "机器人" }, Regex.Matches(phone.Screen, "KeyWorkText: \"(.*)\"").Select(m => m.Groups[1].Value));
                // Tapping a history entry runs its search again, and the hit's title marks the
                // keyword with a color tag.
                phone.Click("UIGlobalSearchHistoryItem(Clone)");
                Assert.Contains("ItemTitleText: \"<color=#24b7c9>太空</color>旅行\"", phone.Screen);
                phone.Type("SearchInput", "创客节");
                Assert.Contains("ItemTitleText: \"新闻\"", phone.Screen);
                phone.Click("UIGlobalSearchSubItem(Clone)");
                Assert.Contains("UniWebView_Page: \"儿童创客节开始报名啦", phone.Screen);
                // The news window's button returns to the search window.
                phone.Click("UINews_MsgBtn");
                Assert.Contains("[UIGlobalSearch(Clone)]", phone.Screen);
                // A keyword with no hits shows the no-content text.
                phone.Type("SearchInput", "恐龙蛋糕");
                Assert.Contains("No_Message_Text: \"没有找到相关内容\"", phone.Screen);
                phone.Click("UIGlobalSearch_CancelBtn");
                phone.Click("UIHome_SearchBtn");
                // Four keywords were typed. Neither the empty query nor the rerun from history
                // added an entry, so the history has four.
                Assert.Equal(4, Items(phone, "UIGlobalSearchHistoryItem").Length);
                // One remove tap clears every entry, and reopening the search shows the history
                // still empty.
                phone.Click("HistoryItemRemoveBtn");
                Assert.Contains("KeyWorkText: \"无搜索历史\"", phone.Screen);
                phone.Click("UIGlobalSearch_CancelBtn");
                phone.Click("UIHome_SearchBtn");
                Assert.Contains("KeyWorkText: \"无搜索历史\"", phone.Screen);
            }
        }

        [Fact]
        public void J16_HelpArticlesOpenInTheNewsWindow()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456"))
            {
                phone.Click("UIHome_ARBtn");
                phone.Click("UISideLine_Help");
                // Buttons and titles are paired by index.
                string[] buttons = { "UIHelp_UnlockCourse", "UIHelp_PublishShow", "UIHelp_ReviewLessons", "UIHelp_UsingAR" };
                string[] titles = { "如何解锁课程", "如何发布创客秀", "家长如何带宝宝复习课程", "如何使用手机播放AR" };
                for (int i = 0; i < 4; i++)
                {
                    phone.Click(buttons[i]);
                    // Each article opens in the news window, titled at the top and loaded in the
                    // web view. The news window's button returns to help and closes the news
                    // window.
                    Assert.Contains("TopMainTitle: \"" + titles[i] + "\"", phone.Screen);
                    Assert.Contains("UniWebView_Page: \"" + titles[i] + " (", phone.Screen);
                    phone.Click("UINews_MsgBtn");
                    Assert.Contains("[UIHelp(Clone)]", phone.Screen);
                    Assert.DoesNotContain("[UINews(Clone)]", phone.Screen);
                }
                // The article is gone from the site: the page does not load.
                phone.Server.Store.News.RemoveAll(n => n.Id == 16);
                phone.Click("UIHelp_UsingAR");
                // With article 16 gone, the UsingAR button ends in the network-error toast.
                Assert.Contains("Toast_Text: \"网络连接错误，请检查网络\"", phone.Screen);
            }
        }

        [Fact]
        public void J20_MyCollections()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456"))
            {
                phone.Click("UIHome_ARBtn");
                phone.Click("UISideLine_MyCollection");
                // Ten collections fill the first page, and the pull helper brings one more.
                Assert.Equal(10, Items(phone, "UICollectionItem").Length);
                phone.PullWhileDownThenAgain("UICollection_ScrollView");
                Assert.Equal(11, Items(phone, "UICollectionItem").Length);
                // Row 0 is a work and opens the preview. Row 1 is a news item and opens the news
                // window.
                phone.Click("UICollectionItem0");
                Assert.Contains("UniWebView_Page: \"彩色的房子", phone.Screen);
                phone.Click("UIPreView_BackBtn");
                Assert.Contains("Collection_CourseTitel: \"暑期巧思课程上新\"", phone.Screen);
                phone.Click("UICollectionItem1");
                Assert.Contains("UniWebView_Page: \"暑期巧思课程上新", phone.Screen);
                phone.Click("UINews_MsgBtn");
                // Edit mode switches the edit button's text to done.
                phone.Click("UICollection_EditBtn");
                Assert.Contains("active: \"完成\"", phone.Screen);
                // The first delete button belongs to row 0. Confirming it removes collection 11
                // from the store and the work's title from the screen.
                phone.Click("collectionDeleteBtn");
                Assert.Contains("UIMessageBox_Text: \"您确定删除吗?\"", phone.Screen);
                phone.Click("UIMessageBox_RightBtn");
                Assert.Contains("Toast_Text: \"删除成功\"", phone.Screen);
                Assert.DoesNotContain("彩色的房子", phone.Screen);
                Assert.DoesNotContain(phone.Server.Store.Collections, c => c.Id == 11);
                // Taken back meanwhile on another phone: the toggle collects it again, the row stays.
                PlayerLoop.Run(5f);
                phone.Server.Store.Collections.RemoveAll(c => c.Id == 10);
                phone.Click("collectionDeleteBtn");
                phone.Click("UIMessageBox_RightBtn");
                // The failed delete keeps the row on the screen.
                Assert.Contains("Toast_Text: \"删除失败\"", phone.Screen);
                Assert.Contains("Collection_CourseTitel: \"暑期巧思课程上新\"", phone.Screen);
            }
            using (Phone phone = Phone.LoggedIn("13800000002", "abcdef"))
            {
                phone.Click("UIHome_ARBtn");
                phone.Click("UISideLine_MyCollection");
                // The second account has no collections and shows the no-content text.
                Assert.Contains("NoContent_Text: \"还没有收藏哦\"", phone.Screen);
                Assert.Empty(Items(phone, "UICollectionItem"));
            }
        }

        [Fact]
        public void J21_MyWorks()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456"))
            {
                phone.Click("UIHome_ARBtn");
                phone.Click("UISideLine_MyShowList");
                // Eight works are listed, with a prize popup for one of them, and the close button
                // dismisses the popup.
                Assert.Equal(8, Items(phone, "UIMyArtWorkItem").Length);
                Assert.Contains("prizeShowTitle: \"《剪纸老虎》\"", phone.Screen);
                phone.Click("close_Btn");
                Assert.DoesNotContain("prizeShowTitle", phone.Screen);
                phone.Click("UIMyArtWorkList_EditBtn");
                // The first delete removes work 12 from the store.
                phone.Click("WorkDeleteBtn");
                phone.Click("UIMessageBox_RightBtn");
                Assert.Contains("Toast_Text: \"删除成功\"", phone.Screen);
                Assert.DoesNotContain("种子发芽", phone.Screen);
                Assert.DoesNotContain(phone.Server.Store.Works, w => w.Id == 12);
                // Deleted meanwhile on another phone: the server no longer holds it.
                PlayerLoop.Run(5f);
                phone.Server.Store.Works.RemoveAll(w => w.Id == 11);
                phone.Click("WorkDeleteBtn");
                phone.Click("UIMessageBox_RightBtn");
                Assert.Contains("Toast_Text: \"删除失败\"", phone.Screen);
                phone.Click("UIMyArtWorkList_BackBtn");
                phone.Click("UISideLine_MyShowList");
                // Reopening gives six rows: eight, less work 12 deleted in the app and work 11
                // taken from the store. The prize popup does not come back.
                Assert.Equal(6, Items(phone, "UIMyArtWorkItem").Length);
                Assert.DoesNotContain("prizeShowTitle", phone.Screen);
                // Five more works make a second page; it loads on the pull after one made while the server was down.
                for (int id = 14; id < 19; id++)
                {
                    // Ids 14 to 18 add five works for child 1, giving eleven: ten on the first
                    // page and one after the pull.
                    phone.Server.Store.Works.Add(new Server.Work { Id = id, InfantId = 1, CourseId = 101, Name = "作品" + id, Thumb = "childmaker/Images/Works/2.png", AddDateTime = "2024-12-0" + (id - 13) + " 10:00:00" });
                }
                phone.Click("UIMyArtWorkList_BackBtn");
                phone.Click("UISideLine_MyShowList");
                Assert.Equal(10, Items(phone, "UIMyArtWorkItem").Length);
                phone.PullWhileDownThenAgain("UIMyArtWorkList_ScrollView");
                Assert.Equal(11, Items(phone, "UIMyArtWorkItem").Length);
            }
            using (Phone phone = Phone.LoggedIn("13800000002", "abcdef"))
            {
                phone.Click("UIHome_ARBtn");
                phone.Click("UISideLine_MyShowList");
                Assert.Contains("No_Message_Text: \"还没有发布作品哦\"", phone.Screen);
                // With no works, the edit button is not shown.
                Assert.DoesNotContain("UIMyArtWorkList_EditBtn", phone.Screen);
            }
        }

        [Fact]
        public void J22_MyComments()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456"))
            {
                phone.Click("UIHome_ARBtn");
                // Before the comments are read, the side line shows the tips image.
                Assert.NotNull(GameObject.Find("commentTipsImage"));
                phone.Click("UISideLine_MyComment");
                // Comments from others are listed in the order 3, 2, 1.
                Assert.Equal(new[] { "OtherComment_3", "OtherComment_2", "OtherComment_1" }, Items(phone, "OtherComment_"));
                Assert.Contains("OtherComment_Content: \"回复 王小明：太空旅行画得真好！\"", phone.Screen);
                // The MyComment tab lists the child's own comments and removes the others' rows.
                phone.Click("MyComment");
                Assert.Equal(new[] { "MyComment_4", "MyComment_5" }, Items(phone, "MyComment_"));
                Assert.Empty(Items(phone, "OtherComment_"));
                phone.Click("OtherComment");
                Assert.Equal(3, Items(phone, "OtherComment_").Length);
                phone.Click("UIComment_BackBtn");
                // Reading the list clears the tips image; GameObject.Find returns null for a
                // missing or inactive object. It also marks every comment to child 1 as read on
                // the server.
                Assert.Null(GameObject.Find("commentTipsImage"));
                Assert.DoesNotContain(phone.Server.Store.Comments, c => c.ToInfantId == 1 && !c.Read);
            }
            using (Phone phone = Phone.LoggedIn("13800000002", "abcdef"))
            {
                phone.Click("UIHome_ARBtn");
                phone.Click("UISideLine_MyComment");
                // The second account has received no comments but has written one, which the
                // MyComment tab shows.
                Assert.Contains("NoContent: \"还没有评论哦\"", phone.Screen);
                phone.Click("MyComment");
                Assert.Contains("MyComment_Content: \"老虎好威风\"", phone.Screen);
            }
        }

        // The idea library opens from an AR course's page (its select button and the confirm).
        static void OpenIdeaLibrary(Phone phone)
        {
            // The route goes through course 103's AR item, and the select button asks for
            // confirmation before the library opens.
            phone.Click("UIMainMenu_ARBtn");
            phone.Click("UIAR_Item_103");
            phone.Click("UIARCreat_SelectBtn");
            phone.Click("UIMessageBox_RightBtn");
            Assert.Contains("[UIIdeaLibrary(Clone)]", phone.Screen);
        }

        [Fact]
        public void J44_TheIdeaLibrary()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456"))
            {
                OpenIdeaLibrary(phone);
                // Only works 7 and 9 appear, in that order.
                Assert.Equal(new[] { "LibItem_7", "LibItem_9" }, Items(phone, "LibItem_"));
                Assert.Contains("text_Content: \"阳光幼儿园  张小华\"", phone.Screen);
                // Opening one shows its preview, and back returns to the library.
                phone.Click("LibItem_9");
                Assert.Contains("UniWebView_Page: \"剪纸老虎", phone.Screen);
                phone.Click("UIPreView_BackBtn");
                Assert.Contains("[UIIdeaLibrary(Clone)]", phone.Screen);
            }
            using (Phone phone = new Phone())
            {
                // The child has left its kindergarten.
                phone.Server.Store.Infant(1).OrganId = 0;
                // The OrganId is set to 0 before login, so the session starts with it, and the
                // library lists nothing.
                phone.LogIn("13800000001", "123456");
                // The guide mask is tapped away before the route to the library is taken.
                phone.Click("GuideMask");
                OpenIdeaLibrary(phone);
                Assert.Empty(Items(phone, "LibItem_"));
            }
        }
    }
}
