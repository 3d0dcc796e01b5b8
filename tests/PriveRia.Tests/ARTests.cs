using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Server;
using UnityEngine;
using Xunit;

namespace PriveRia.Tests
{
    // AR: a course's AR lesson, scanning a course card, the works of a course group and of the kindergarten,
    // the AR course list (J35, J36, J41, J42). The camera sees what `scan` shows it.
    [Collection("app")]
    public class ARTests
    {
        /// <summary>
        /// A false return from Show means the camera is off, so the test stops here. RunUntilIdle
        /// lets the app finish reacting to the card before anything is asserted.
        /// </summary>
        static void Scan(string what)
        {
            Assert.True(EasyAR.CameraDeviceBaseBehaviour.Show(what), "the camera is off");
            PlayerLoop.RunUntilIdle();
        }

        // A course's page, from the children's menu and the course map at the course's level.
        static void CoursePage(Phone phone, int level, int courseId)
        {
            phone.OpenCourseMap();
            if (level != 1)
            {
                Assert.True(PlayerLoop.Toggle("Toggle_1"));
                Assert.True(PlayerLoop.Toggle("Toggle_" + level));
                PlayerLoop.Run(1f);
            }
            phone.Click("CourseGameItem_" + courseId);
            PlayerLoop.Run(1f);
            if (phone.Screen.Contains("GuideMask_CloseBtn"))
            {
                phone.Click("GuideMask_CloseBtn");
            }
        }

        [Fact]
        public void J35_AnARLessonFromACoursePage()
        {
            // Account 13800000004 is infant 4, as the course task asserted below shows.
            using (Phone phone = Phone.LoggedIn("13800000004", "222222", true))
            {
                // The first time the files download behind the loading bar, then the camera looks for the card.
                CoursePage(phone, 3, 401);
                Assert.True(PlayerLoop.Click("UIDetailedCourse_InterActBtn"));
                // A fifth of a second is too short for the downloads to finish, so the loading bar
                // is still on screen.
                PlayerLoop.Run(0.2f);
                Assert.Contains("[UILoading(Clone)]\n  Loading_ProgressBar_Text: ", phone.Screen);
                PlayerLoop.Run(1f);
                Assert.Contains("UIScreen_AutoCapture: \"请对准AR涂涂卡\"", phone.Screen);
                // The skill button appears only once a card has been seen.
                Assert.DoesNotContain("UIScreen_Skill", phone.Screen);
                // The card picture, the bundle and the video are all kept under
                // persistentDataPath/AR, named by the card code.
                foreach (string file in new[] { "QS0301.jpg", "QS0301.assetbundle", "QS0301.mp4" })
                {
                    Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "AR", file)), file);
                }
                // The card seen: the model shows with its skill and replay; a level-3 model fixes its colours.
                Scan("QS0301");
                Assert.Contains("UIScreen_Skill: button", phone.Screen);
                Assert.Contains("UIScreen_ReGameBtn: button", phone.Screen);
                // The model's object takes the card code as its name.
                Transform model = GameObject.Find("QS0301").transform;
                // The skill: the model jumps for a second.
                Assert.True(PlayerLoop.Click("UIScreen_Skill"));
                PlayerLoop.Run(0.5f);
                // Half a second is the middle of the one-second jump, so the model is well above
                // 0.1.
                Assert.True(model.localPosition.y > 0.1f);
                phone.Click("UIScreen_ReGameBtn");
                // No frames run after the replay click, so the model must be back at y = 0 at
                // once.
                Assert.Equal(0f, model.localPosition.y);
                phone.Click("UIScreen_Lock");
                PlayerLoop.Run(1f);
                Assert.Contains("UIScreen_AutoCapture: \"涂色导入完成，可以移开使用！\"", phone.Screen);
                Assert.DoesNotContain("UIScreen_Lock", phone.Screen);
                phone.Click("UIScreen_UnLock");
                // The screenshot goes to the phone's camera folder.
                phone.Click("ScreenButton");
                Assert.Single(Directory.GetFiles(Path.Combine(phone.DataDir, "DCIM", "Camera"), "IMG_*.jpg"));
                phone.Click("ScreenBack");
                PlayerLoop.Run(1f);
                Assert.Contains("UIDetailedCourse_Title: \"机器人朋友\"", phone.Screen);
                // The files are kept: the screen opens at once, and the show counts as the course's AR task.
                phone.Click("UIDetailedCourse_InterActBtn");
                // This is asserted before any frame runs: with every file kept, the loading screen
                // never opens.
                Assert.DoesNotContain("Loading_ProgressBar_Text", phone.Screen);
                PlayerLoop.Run(1f);
                Assert.Contains("[UIScreen(Clone)]", phone.Screen);
                // For infant 4 and course 401, CompleteType 2 is the row the AR show leaves.
                Assert.Contains(phone.Server.Store.CourseTasks, t => t.InfantId == 4 && t.CourseId == 401 && t.CompleteType == 2);
                // The bundle gone from the phone: it downloads again, and the kept video ends the loading.
                string bundle = Path.Combine(Application.persistentDataPath, "AR", "QS0301.assetbundle");
                File.Delete(bundle);
                phone.Click("ScreenBack");
                PlayerLoop.Run(1f);
                phone.Click("UIDetailedCourse_InterActBtn");
                // Two seconds, not one, leave time to download the bundle again.
                PlayerLoop.Run(2f);
                Assert.Contains("UIScreen_AutoCapture: \"请对准AR涂涂卡\"", phone.Screen);
                Assert.True(File.Exists(bundle));
                // A kept bundle file that holds no bundle: the screen still waits for the card.
                phone.Click("ScreenBack");
                PlayerLoop.Run(1f);
                File.WriteAllText(Path.Combine(Application.persistentDataPath, "AR", "QS0301.assetbundle"), "broken");
                phone.Click("UIDetailedCourse_InterActBtn");
                PlayerLoop.Run(1f);
                Assert.Contains("UIScreen_AutoCapture: \"请对准AR涂涂卡\"", phone.Screen);
                // The null bundle must not end in a NullReferenceException in the log.
                Assert.DoesNotContain(PlayerLoop.Log, l => l.StartsWith("NullReferenceException"));
            }
            // A new phone, so nothing from the first session is still kept.
            using (Phone phone = Phone.LoggedIn("13800000004", "222222", true))
            {
                // A course whose card picture is missing on the server.
                phone.Server.Store.Objects.TryRemove("childmaker/CourseResourcesFile/101/client/QS0101.jpg", out _);
                CoursePage(phone, 1, 101);
                phone.Click("UIDetailedCourse_InterActBtn");
                // The toast shows right after the click, before any frame runs.
                Assert.Contains("Toast_Text: \"AR资源不存在\"", phone.Screen);
                PlayerLoop.Run(2f);
                Assert.Contains("UIDetailedCourse_Title: \"小蚂蚁搬家\"", phone.Screen);
                Assert.DoesNotContain("[UIScreen(Clone)]", phone.Screen);
                // A game opens its page for the child; a works show lists the course group's works.
                phone.Click("UIDetailedCourse_BackBtn");
                PlayerLoop.Run(1f);
                phone.Click("CourseGameItem_103");
                PlayerLoop.Run(1f);
                phone.Click("UIDetailedCourse_InterActBtn");
                PlayerLoop.Run(1f);
                // Only the start of the address is matched: the access token that follows differs
                // from run to run.
                Assert.Contains("UniWebView_Page: \"会飞的风筝 - 张小华 (" + phone.Server.BaseUrl + "web/Game/103?infantId=4&courseId=103&access_token=", phone.Screen);
                phone.Click("UIShowWebView_BackBtn");
                PlayerLoop.Run(1f);
                phone.Click("UIDetailedCourse_BackBtn");
                PlayerLoop.Run(1f);
                phone.Click("CourseGameItem_102");
                PlayerLoop.Run(1f);
                phone.Click("UIDetailedCourse_InterActBtn");
                PlayerLoop.Run(1f);
                Assert.Contains("UIARShowList_MainText: \"彩虹桥作品展示\"", phone.Screen);
                Assert.Equal(new[] { 10, 9, 6, 5, 2, 13, 1 }, phone.Works());
            }
        }

        [Fact]
        public void J36_ScanACourseCard()
        {
            // Account 13800000001 is infant 1, whose row is checked below.
            using (Phone phone = Phone.LoggedIn("13800000001", "123456", true))
            {
                phone.Click("UIHome_ScanBtn");
                Assert.Contains("[UIScan(Clone)]", phone.Screen);
                // An unknown code, and the card of a course the child has not unlocked.
                foreach (string code in new[] { "QS9999", "QS0101" })
                {
                    Scan(code);
                    Assert.Contains("UIMessageBox_Text: \"课程二维码错误！\"", phone.Screen);
                    phone.Click("UIMessageBox_OKBtn");
                }
                phone.Click("ScreenBack");
                Assert.Contains("[UIIndex(Clone)]", phone.Screen);
                Assert.DoesNotContain("[UIScan(Clone)]", phone.Screen);
                // From the AR course list: the card of an unlocked course of level 2 opens it.
                phone.Click("UIMainMenu_ARBtn");
                phone.Click("UIAR_ScanBtn");
                Scan("QS0201");
                Assert.Contains("UIMessageBox_Text: \"快来学习课程\n【海底世界】吧\"", phone.Screen);
                phone.Click("UIMessageBox_OKBtn");
                PlayerLoop.Run(1f);
                Assert.Contains("UIDetailedCourse_Title: \"海底世界\"", phone.Screen);
                // Opening the course through its card records it as the child's last course on the
                // server.
                Assert.Equal(201, phone.Server.Store.Infant(1).LastCourseId);
                Assert.True(ConfigManager.GetInstance().LevelDisplayState[2]);
            }
        }

        [Fact]
        public void J41_TheWorksOfACourseGroupAndOfTheKindergarten()
        {
            using (Phone phone = Phone.LoggedIn("13800000004", "222222", true))
            {
                // Four more works of the group 彩虹桥 belongs to, published meanwhile.
                for (int id = 14; id < 18; id++)
                {
                    phone.Server.Store.Works.Add(new Work { Id = id, InfantId = 4, CourseId = 102, Name = "彩虹" + id, Thumb = "childmaker/Images/Works/2.png", AddDateTime = "2023-12-0" + (id - 13) + " 10:00:00" });
                }
                phone.Click("UIMainMenu_ARBtn");
                phone.Click("UIAR_Item_102");
                phone.Click("UIARCreat_ShowGameBtn");
                Assert.Contains("UIARShowList_MainText: \"彩虹桥作品展示\"", phone.Screen);
                // The seven works shown before come first, then the new ones newest first: 17, 16
                // and 15 fill the ten-item first page.
                Assert.Equal(new[] { 10, 9, 6, 5, 2, 13, 1, 17, 16, 15 }, phone.Works());
                // The first page loads twice on opening: the list is as high as its ten works.
                Assert.Equal(10 * 920f, GameObject.Find("UIARShowList_Grid").GetComponent<RectTransform>().sizeDelta.y);
                phone.Drag("UIARShowList_ScrollView", true);
                // A drag past the end loads the next page, which holds only 14.
                Assert.Equal(new[] { 10, 9, 6, 5, 2, 13, 1, 17, 16, 15, 14 }, phone.Works());
                phone.Drag("UIARShowList_ScrollView", true);
                // A further drag finds no more works and says so in a toast.
                Assert.Contains("Toast_Text: \"已经没有更多啦\"", phone.Screen);
                phone.Click("UIIndexWorkItem_10");
                Assert.Contains("UniWebView_Page: \"月亮船", phone.Screen);
                // The kindergarten's works, from the profile page: by level (none at level 3), by level and newest first.
                phone.Click("UIPreView_BackBtn");
                phone.Click("UIARShowList_BackButton");
                phone.Click("ARCreateBackButton");
                phone.Click("UIAr_BackBtn");
                phone.Click("UISideLine_ShowList");
                // Ten to a page: 10 works, then 17 after the second page.
                Assert.Equal(10, phone.Works().Length);
                phone.Drag("UIArtWorkList_ScrollView", true);
                Assert.Equal(17, phone.Works().Length);
                // Swiped up, the list loads again from its first page.
                FingerGestures.Swipe("UIArtWorkList(Clone)", FingerGestures.SwipeDirection.Up);
                PlayerLoop.RunUntilIdle();
                Assert.Equal(10, phone.Works().Length);
                phone.PullWhileDownThenAgain("UIArtWorkList_ScrollView");
                Assert.Equal(17, phone.Works().Length);
                phone.Click("UIArtWorkList_Filter_Btn_Level");
                phone.Click("x_3");
                // Level 3 has no works, so the empty-list message shows.
                Assert.Empty(phone.Works());
                Assert.Contains("No_Message_Text: \"还没有小朋友的作品哦\"", phone.Screen);
                phone.Click("UIArtWorkList_Filter_Btn_Level");
                phone.Click("x_2");
                phone.Click("UIArtWorkList_Filter_Btn_Date");
                phone.Click("x_2");
                Assert.Equal(new[] { 11, 7, 3 }, phone.Works());
                // The empty-list message goes once the filter finds works again.
                Assert.DoesNotContain("No_Message_Text", phone.Screen);
                phone.Click("UIIndexWorkItem_7");
                Assert.Contains("UniWebView_Page: \"踢足球", phone.Screen);
                // Publishing from the list: only the course show is open.
                phone.Click("UIPreView_BackBtn");
                phone.Click("UIArtWorkList_PublishShow");
                phone.Click("UIShowType_LifeBtn");
                Assert.Contains("Toast_Text: \"该功能尚未开启，请进入课程秀\"", phone.Screen);
                phone.Click("UIShowType_CloseBtn");
                Assert.Contains("[UIArtWorkList(Clone)]", phone.Screen);
                Assert.DoesNotContain("[UIShowType(Clone)]", phone.Screen);
            }
        }

        [Fact]
        public void J42_TheARCourseList()
        {
            // Infant 1, whose course map in J33 shows 101 and 102 unfinished and 103 finished.
            using (Phone phone = Phone.LoggedIn("13800000001", "123456", true))
            {
                phone.Click("UIMainMenu_ARBtn");
                Assert.Contains("Toggle_1: toggle on", phone.Screen);
                // The level-1 items, in this order. Two of them carry the lock label.
                Assert.Equal(new[] { "101", "102", "103" }, Regex.Matches(phone.Screen, @"\[UIAR_Item_(\d+)\]").Select(m => m.Groups[1].Value));
                Assert.Equal(2, Regex.Matches(phone.Screen, "Homework_Lock: \"未解锁\"").Count);
                // A locked course asks for its card; an open one shows its page.
                phone.Click("UIAR_Item_101");
                Assert.Contains("[UICourseLock(Clone)]", phone.Screen);
                phone.Click("Close_Btn");
                Assert.DoesNotContain("[UICourseLock(Clone)]", phone.Screen);
                phone.Click("UIAR_Item_103");
                Assert.Contains("UIARCreat_TopBG_Text: \"会飞的风筝\"", phone.Screen);
                Assert.Contains("UIARCreat_Text1: \"做一只能飞上天的小风筝。\"", phone.Screen);
                Assert.Contains("UIARCreat_ShowGameBtn: button", phone.Screen);
                Assert.DoesNotContain("UIARCreat_ParentsVideo", phone.Screen);
                // Its game opens its page, as the app asks for it (with no access token).
                phone.Click("UIARCreat_ShowGameBtn");
                // The match stops at the course id, so the rest of the address is not checked
                // here.
                Assert.Contains("UniWebView_Page: \"会飞的风筝 (" + phone.Server.BaseUrl + "web/Game/103", phone.Screen);
                phone.Click("UINews_MsgBtn");
                phone.Click("ARCreateBackButton");
                // Level 2: both courses open.
                Assert.True(PlayerLoop.Toggle("Toggle_1"));
                Assert.True(PlayerLoop.Toggle("Toggle_2"));
                PlayerLoop.RunUntilIdle();
                Assert.Contains("Text: \"二级课程简介\"", phone.Screen);
                Assert.Equal(new[] { "201", "202" }, Regex.Matches(phone.Screen, @"\[UIAR_Item_(\d+)\]").Select(m => m.Groups[1].Value));
                Assert.DoesNotContain("Homework_Lock", phone.Screen);
                phone.Click("UIAR_Item_201");
                Assert.Contains("UIARCreat_TopBG_Text: \"海底世界\"", phone.Screen);
            }
        }
    }
}
