/*
 * Each test logs a phone in, drives the app by clicking, typing and toggling named screen objects,
 * moves the game loop on with PlayerLoop.Run, and then checks two things: the text dump in
 * phone.Screen and the records in phone.Server.Store. Part cuts the dump down to one object's
 * indented block, so a check binds to a single card or window rather than to the whole screen.
 * SwitchLevel moves the course map from one level to another. The using block disposes each phone
 * when its test ends. The xUnit collection named app keeps these tests from running at the same
 * time as the other classes placed in it.
 */
using System;
using System.Linq;
using Server;
using UnityEngine;
using Xunit;

namespace PriveRia.Tests
{
    // The courses: the children's menu and the course map, a course's page and videos, the drawing course with
    // its AR books and games, the AR game menu, the bought courses, a level's video, and an exchange code
    // (J33, J34, J37, J38, J39, J40, J25, J43).
    [Collection("app")]
    public class CourseTests
    {
        // The map's level toggles: one off, another on, then the map reloads.
        static void SwitchLevel(Phone phone, int from, int to)
        {
            // Both toggle calls must return true, or the test fails here. The first call turns the
            // current level off and the second turns the target on. The one-second run afterwards
            // lets the map load the new level before the caller reads the screen.
            Assert.True(PlayerLoop.Toggle("Toggle_" + from));
            Assert.True(PlayerLoop.Toggle("Toggle_" + to));
            PlayerLoop.Run(1f);
        }

        // What the screen shows of a window or item: its line and the deeper ones below it.
        static string Part(Phone phone, string name)
        {
            string[] lines = phone.Screen.Split('\n');
            // Only the first line whose trimmed text is exactly the bracketed name counts, so a
            // name shown twice yields the first block. The failure message carries the whole
            // screen to show what was there instead.
            int at = Array.FindIndex(lines, l => l.Trim() == "[" + name + "]");
            Assert.True(at >= 0, name + " is not on the screen\n" + phone.Screen);
            // The indent is the number of leading whitespace characters on the header line.
            int indent = lines[at].Length - lines[at].TrimStart().Length;
            int end = at + 1;
            // The block goes on while lines are indented deeper than the header and stops at the
            // first line of the same or a shallower depth. For example, with "  [A]", "    x", "
            // y", "  [B]", Part for A stops at [B] and returns three lines.
            while (end < lines.Length && lines[end].Length - lines[end].TrimStart().Length > indent)
            {
                end++;
            }
            // Joining end - at lines from index at keeps the header line in the result.
            return string.Join("\n", lines, at, end - at);
        }

        [Fact]
        public void J33_TheCourseMapOfALevel()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456", true))
            {
                phone.OpenCourseMap();
                // Courses 101 and 102 carry the unfinished image and 103 the finished one. The
                // later steps rely on this: tapping 103 opens its page, while tapping 101 leads to
                // the code field.
                Assert.Contains("CourseGameItem_BtnRawImage: image Unfinish01-01.png", Part(phone, "CourseGameItem_101"));
                Assert.Contains("CourseGameItem_BtnRawImage: image Unfinish01-02.png", Part(phone, "CourseGameItem_102"));
                Assert.Contains("CourseGameItem_BtnRawImage: image Finish01-03.png", Part(phone, "CourseGameItem_103"));
                // The map has no unlock button until a locked course is tapped.
                Assert.DoesNotContain("UIGameMap_UnlockBtn", phone.Screen);
                // A locked course: its card code does not open it.
                phone.Click("CourseGameItem_101");
                // The typed code gets the same toast that the drawing-course panel gives for an
                // empty field, and no unlock record for child 1 and course 101 is written.
                phone.Type("UIGameMap_InputField", "QS0101");
                phone.Click("UIGameMap_UnlockBtn");
                Assert.Contains("Toast_Text: \"请输入正确的课程兑换码\"", phone.Screen);
                Assert.DoesNotContain(phone.Server.Store.Unlocks, u => u.InfantId == 1 && u.CourseId == 101);
                phone.Click("UIGameMap_CancelBtn");
                // A level with no course open shows its unlock panel.
                SwitchLevel(phone, 1, 3);
                Assert.Contains("CourseGameItem_Name: \"机器人朋友\"", phone.Screen);
                // The title is read inside the map window's block, so it cannot match a text of
                // the same name elsewhere on the screen.
                Assert.Contains("UIGameMap_Title: \"【头脑风暴1】\"", Part(phone, "UIGameMap(Clone)"));
                phone.Click("UIGameMap_CloseBtn");
                // Back on level 1, course 103 is the finished one. After a second, tapping it
                // shows the course page rather than asking for a code.
                SwitchLevel(phone, 3, 1);
                phone.Click("CourseGameItem_103");
                PlayerLoop.Run(1f);
                string page = Part(phone, "UIDetailedCourse(Clone)");
                Assert.Contains("UIDetailedCourse_Title: \"会飞的风筝\"", page);
                Assert.Contains("UIDetailedCourse_ARText: \"开始游戏\"", page);
            }
        }

        [Fact]
        public void J34_ACoursePageAndItsVideos()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456", true))
            {
                phone.OpenCourseMap();
                // Level 2's course 201 is used. A guide mask covers its page on opening and is
                // closed before the page is read.
                SwitchLevel(phone, 1, 2);
                phone.Click("CourseGameItem_201");
                PlayerLoop.Run(1f);
                phone.Click("GuideMask_CloseBtn");
                string page = Part(phone, "UIDetailedCourse(Clone)");
                Assert.Contains("UIDetailedCourse_Title: \"海底世界\"", page);
                Assert.Contains("UIDetailedCourse_SubTitleDes: \"认识海底的小动物，画一幅海底世界。\"", page);
                Assert.Contains("UIDetailedCourse_ARText: \"开始AR游戏\"", page);
                // This AR course page has no manual-tutorials button, unlike the drawing course
                // page checked in J37.
                Assert.DoesNotContain("UIDetailedCourse_ManualTutorialsBtn", page);
                // The animation, two seconds long, then the review, which has no video of its own.
                phone.Click("ChildVideoPalyer_PlayBtn");
                PlayerLoop.Run(2f);
                // The timer shows played time over total time, so after a two-second run both
                // halves equal the clip's length.
                Assert.Contains("ChildVideoPalyer_TimeText: \"00:02 / 00:02\"", phone.Screen);
                phone.Click("UIDetailedCourse_ReViewBtn");
                phone.Click("ChildVideoPalyer_PlayBtn");
                PlayerLoop.Run(1f);
                Assert.Contains("ChildVideoPalyer_TimeText: \"00:01 / 00:01\"", phone.Screen);
                // Each play leaves one task record for child 1 and course 201. The completion
                // types are sorted before comparing, so the order the server stored them in does
                // not matter, but a third record or a repeated type fails.
                Assert.Equal(new[] { 0, 1 }, phone.Server.Store.CourseTasks.Where(t => t.InfantId == 1 && t.CourseId == 201).Select(t => t.CompleteType).OrderBy(t => t));
                phone.Click("UIDetailedCourse_BackBtn");
                PlayerLoop.Run(1f);
                // After a second back on the map, course 201's own card block must show the star
                // image.
                Assert.Contains("CourseGameItem_Star: image Star02-2", Part(phone, "CourseGameItem_201"));
            }
        }

        [Fact]
        public void J37_TheDrawingCourseLevelsAndBooks()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456", true))
            {
                phone.OpenChildrensMenu();
                phone.Click("Home_CreatedReadBtn");
                // Level 2 of the drawing course is locked for this child, so tapping it opens the
                // unlock panel.
                phone.Click("Level_2");
                Assert.Contains("UIChildrenDraw_UnlockPanel_Title: \"【神笔童画2级】\"", phone.Screen);
                // An empty field gives the prompt toast, and a typed but unknown code gives the
                // invalid-or-used toast. Neither writes an unlock with course type 1 and level 2.
                phone.Click("UIChildrenDraw_UnlockPanel_UnlockBtn");
                Assert.Contains("Toast_Text: \"请输入正确的课程兑换码\"", phone.Screen);
                phone.Type("UIChildrenDraw_UnlockPanel_InputField", "SB0201");
                phone.Click("UIChildrenDraw_UnlockPanel_UnlockBtn");
                Assert.Contains("Toast_Text: \"兑换码无效或已被使用\"", phone.Screen);
                Assert.DoesNotContain(phone.Server.Store.Unlocks, u => u.InfantId == 1 && u.CourseType == 1 && u.Level == 2);
                phone.Click("UIChildrenDraw_UnlockPanel_CancelBtn");
                phone.Click("Level_1");
                // Level 1 lists stories 301 and 302, and each title is checked inside its own
                // content block.
                Assert.Contains("storyName: \"01 神笔画太阳\"", Part(phone, "UIChildrensStory_Content_301"));
                Assert.Contains("storyName: \"02 小雨点\"", Part(phone, "UIChildrensStory_Content_302"));
                // Two books fill one row of the grid (360 + 70 high).
                Assert.Equal(430f, GameObject.Find("UIChildrensStory_Content_301").transform.parent.GetComponent<RectTransform>().sizeDelta.y);
                phone.Click("UIChildrensStory_Content_301");
                PlayerLoop.Run(1f);
                string page = Part(phone, "UIDetailedCourse(Clone)");
                Assert.Contains("UIDetailedCourse_Title: \"神笔画太阳\"", page);
                // Unlike the AR course page in J34, this drawing course page has a
                // manual-tutorials button.
                Assert.Contains("UIDetailedCourse_ManualTutorialsBtn: button", page);
            }
        }

        [Fact]
        public void J38_ARPictureBooks()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456", true))
            {
                phone.OpenChildrensMenu();
                phone.Click("Home_CreatedReadBtn");
                phone.Click("LinkAR");
                // The list mixes open books, whose title is in storyName, with locked ones, whose
                // title is in storyLockName.
                Assert.Contains("storyName: \"神笔画太阳\"", phone.Screen);
                Assert.Contains("storyLockName: \"大象的鼻子\"", phone.Screen);
                // Two books fill one row of the grid (360 + 40 high).
                Assert.Equal(400f, GameObject.Find("UIChildrensStory_AR_Grid").GetComponent<RectTransform>().sizeDelta.y);
                // Tapping the locked book gives only the unlock toast and leaves the child's last
                // course id on the server at 0.
                phone.Click("storyLockBg");
                Assert.Contains("Toast_Text: \"请先解锁神笔童画二级课程\"", phone.Screen);
                Assert.Equal(0, phone.Server.Store.Infant(1).LastCourseId);
                // The open book's course starts its AR show.
                phone.Click("UIChildrensStory_AR_Content(Clone)");
                // The server now records course 301 as the child's last course.
                Assert.Equal(301, phone.Server.Store.Infant(1).LastCourseId);
            }
        }

        [Fact]
        public void J39_H5StoryGames()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456", true))
            {
                phone.OpenChildrensMenu();
                phone.Click("Home_CreatedReadBtn");
                phone.Click("LinkGame");
                Assert.Contains("gameName: \"小雨点\"", phone.Screen);
                phone.Click("UIChildrensStory_H5_Content(Clone)");
                // After a second the web view shows the game page. Its address joins the server's
                // base URL, the game path for course 302, and a query with the infant and course
                // ids. The check stops at access_token=, so any token value passes.
                PlayerLoop.Run(1f);
                // The game's page knows the child from the access token.
                Assert.Contains("UniWebView_Page: \"小雨点 - 王小明 (" + phone.Server.BaseUrl + "web/Game/302?infantId=1&courseId=302&access_token=", phone.Screen);
            }
        }

        [Fact]
        public void J40_TheARGameMenuAndItsLists()
        {
            // The child has only level 2 open: its one cover opens that level.
            using (Phone phone = Phone.LoggedIn("13800000001", "123456", true))
            {
                // One of the level's courses is a works show, not an AR game.
                phone.Server.Store.Courses.Single(c => c.Id == 202).ARShowMode.Type = 2;
                // Course 202 is changed in the store before the menu opens, so every list built
                // afterwards sees the new show mode.
                phone.Click("UIMainMenu_ARGameBtn");
                Assert.Contains("CoverImage: image 1_2.png", phone.Screen);
                Assert.DoesNotContain("CoverImage: image 1_1.png", phone.Screen);
                // Tapping the cover opens the level's game list, and the list is read from its own
                // window block.
                phone.Click("btn");
                string list = Part(phone, "UIARGameList(Clone)");
                Assert.Contains("UIARGameList_Text: \"创造力发展2级\"", list);
                // Only the level's AR courses.
                Assert.Contains("Item_Title: \"海底世界\"", list);
                // Both titles must stay out of the list. One of them is course 101's title, as the
                // exchange-code test shows, and course 101 is on level 1's map.
                Assert.DoesNotContain("森林音乐会", list);
                Assert.DoesNotContain("小蚂蚁搬家", list);
                phone.Click("UIARGameList_Item(Clone)");
                // Opening the game records course 201 as the child's last course.
                Assert.Equal(201, phone.Server.Store.Infant(1).LastCourseId);
            }
        }

        [Fact]
        public void J25_BoughtCourses()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456", true))
            {
                // The side line's course entry lists bought courses as numbered cards. The first
                // tab shows three cards with their states.
                phone.Click("UIHome_ARBtn");
                phone.Click("UISideLine_QiaoSi");
                Assert.Contains("BoughtCourseItem_State: \"未解锁\"", Part(phone, "BoughtCourseItem_1"));
                Assert.Contains("BoughtCourseItem_State: \"已购买\"", Part(phone, "BoughtCourseItem_2"));
                Assert.Contains("BoughtCourseItem_Name: \"头脑风暴1\"", Part(phone, "BoughtCourseItem_3"));
                // The drawing-course tab fills the cards again, and its level 2 card is second and
                // locked.
                phone.Click("UIBoughtCourse_Btn_XCRead");
                Assert.Contains("BoughtCourseItem_State: \"已购买\"", Part(phone, "BoughtCourseItem_1"));
                Assert.Contains("BoughtCourseItem_Name: \"神笔童画2级\"", Part(phone, "BoughtCourseItem_2"));
                Assert.Contains("BoughtCourseItem_State: \"未解锁\"", Part(phone, "BoughtCourseItem_2"));
                // Tapping the locked card opens an unlock panel titled with that level.
                phone.Click("BoughtCourseItem_2");
                Assert.Contains("UIBoughtCourses_UnlockPanel_Title: \"【神笔童画2级】\"", phone.Screen);
                // As on the other panels, an empty field and then an unknown code give their two
                // toasts. The card stays locked afterwards.
                phone.Click("UIBoughtCourses_UnlockBtn");
                Assert.Contains("Toast_Text: \"请输入正确的课程兑换码\"", phone.Screen);
                phone.Type("UIBoughtCourses_InputField", "GIFT-2024");
                phone.Click("UIBoughtCourses_UnlockBtn");
                Assert.Contains("Toast_Text: \"兑换码无效或已被使用\"", phone.Screen);
                Assert.Contains("BoughtCourseItem_State: \"未解锁\"", Part(phone, "BoughtCourseItem_2"));
            }
        }

        [Fact]
        public void J43_ALevelsIntroductionVideo()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456", true))
            {
                phone.Click("UIMainMenu_ARBtn");
                // Another level and back: the list loads again, and the introduction opens one player.
                SwitchLevel(phone, 1, 2);
                // Each level switch reloads the introduction text, so switching back shows level
                // 1's text again.
                Assert.Contains("Text: \"二级课程简介\"", phone.Screen);
                SwitchLevel(phone, 2, 1);
                Assert.Contains("Text: \"一级课程简介\"", phone.Screen);
                phone.Click("UIAR_ViewLevelDescBtn");
                PlayerLoop.Run(1f);
                // Exactly one player line may be on the screen; a second player opened over the
                // first fails this check.
                Assert.Single(phone.Screen.Split('\n'), l => l.Trim() == "[ChildVideoPalyer(Clone)]");
                // Full screen, the level's video three seconds long.
                Assert.Contains("_TopBG_Text: \"一级课程简介\"", Part(phone, "ChildVideoPalyer(Clone)"));
                // Before any playing, the total already reads three seconds.
                Assert.Contains(" / 00:03\"", phone.Screen);
                PlayerLoop.Run(3f);
                Assert.Contains("ChildVideoPalyer_TimeText: \"00:03 / 00:03\"", phone.Screen);
                Assert.Contains("UIVideoPlayPage_TopBG_Text: \"一级课程简介\"", phone.Screen);
                // Playing stores an event whose EventId, read from the stored JSON, names the
                // level video.
                Assert.Contains(phone.Server.Store.Events, e => e.GetProperty("EventId").GetString() == "Course_Level_VideoPlay");
                // The back button leaves the AR window on the screen with no video page above it.
                phone.Click("UIVideoPlayPage_BackButton");
                Assert.Contains("[UIAR(Clone)]", phone.Screen);
                Assert.DoesNotContain("[UIVideoPlayPage(Clone)]", phone.Screen);
            }
        }

        // Only a code the server was given opens a paid course: here the test gives one for course 101.
        [Fact]
        public void AnExchangeCodeUnlocksItsCourse()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456", true))
            {
                // One code for course 101 is added to the server's store before the map opens.
                phone.Server.Store.ExchangeCodes.Add(new ExchangeCode { Code = "QS101-GIFT", CourseId = 101 });
                phone.OpenCourseMap();
                phone.Click("CourseGameItem_101");
                phone.Type("UIGameMap_InputField", "QS101-GIFT");
                phone.Click("UIGameMap_UnlockBtn");
                // The accepted code switches course 101's card to the finished image.
                Assert.Contains("CourseGameItem_BtnRawImage: image Finish01-01.png", Part(phone, "CourseGameItem_101"));
                // The store's code list ends empty: the code is used up once accepted, and no
                // other code was left in it.
                Assert.Empty(phone.Server.Store.ExchangeCodes);
                // With the course open, tapping it again shows its page instead of the code field.
                phone.Click("CourseGameItem_101");
                PlayerLoop.Run(1f);
                Assert.Contains("UIDetailedCourse_Title: \"小蚂蚁搬家\"", Part(phone, "UIDetailedCourse(Clone)"));
            }
        }
    }
}
