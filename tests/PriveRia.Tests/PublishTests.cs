/*
 * Covers publishing a work from a logged-in Home: the publish form's checks, media handed over by
 * the native side, theme and course choice, the voice recorder and the full-screen preview. It
 * also covers the older three-step upload reached through a course's AR lesson, and sharing from a
 * web page. Media files are written under Application.persistentDataPath from seeded store
 * objects, then handed to the app with PlayerLoop.Send. After publishing, a test reads the newest
 * work in the server store and compares its uploaded keys with the original bytes. Outward calls
 * are read from PlayerLoop.NativeCalls, and log output from PlayerLoop.Log.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Server;
using UnityEngine;
using Xunit;

namespace PriveRia.Tests
{
    // Publishing a work: the checks, the photos, video, theme and course, the voice note, the full-screen
    // preview; the older upload flow; sharing a web page (J27-J32).
    [Collection("app")]
    public class PublishTests
    {
        // Home, the side bar, my works, publish.
        static void OpenPublish(Phone phone)
        {
            phone.Click("UIHome_ARBtn");
            phone.Click("UISideLine_MyShowList");
            phone.Click("UIMyArtWorkList_PublishShow");
        }

        // A file the phone holds (a photo, a video), in its data folder, with the bytes of a seeded object.
        static string Media(Phone phone, string name, string seeded)
        {
            // The file goes under the app's persistent data path, in a subfolder such as DCIM, so
            // the directory must be created before the write.
            string path = Path.Combine(Application.persistentDataPath, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, phone.Server.Store.Objects[seeded]);
            return path;
        }

        /// <summary>
        /// Taps publish and expects a message box with the given text, then closes it so the form
        /// can be used again.
        /// </summary>
        static void Refused(Phone phone, string message)
        {
            phone.Click("UIPublicShow_PublishBtn");
            Assert.Contains("UIMessageBox_Text: \"" + message + "\"", phone.Screen);
            phone.Click("UIMessageBox_OKBtn");
        }

        // The course theme, then a course of level 2.
        static void ThemeAndCourse(Phone phone)
        {
            phone.Click("UIPublicShow_SelThemeBtn");
            phone.Click("ThemeItem(Clone)");
            // Toggle_2 switches the picker to level 2, and running until idle lets that level's
            // course list load before courseNamePrefab_1 is tapped.
            Assert.True(PlayerLoop.Toggle("Toggle_2"));
            PlayerLoop.RunUntilIdle();
            // With level 2 shown, this is the course that J27 later finds on the published work as
            // course 201.
            phone.Click("courseNamePrefab_1");
            phone.Click("UICoursePicker_FinishBtn");
        }

        [Fact]
        public void J27_PublishAWork()
        {
            // This account has no course, so publishing is refused with a message box and the form
            // is not left open.
            using (Phone phone = Phone.LoggedIn("13800000002", "abcdef"))
            {
                OpenPublish(phone);
                Assert.Contains("UIMessageBox_Text: \"领取课程后再来发布创客秀哦\"", phone.Screen);
                phone.Click("UIMessageBox_OKBtn");
                Assert.DoesNotContain("[UIPublicShow(Clone)]", phone.Screen);
            }
            using (Phone phone = Phone.LoggedIn("13800000001", "123456"))
            {
                OpenPublish(phone);
                // The form's checks come in order: name, description, then photos. Each refuses
                // until its field is filled.
                Refused(phone, "请输入创意名称！");
                phone.Type("UIPublicShow_InputName", "纸盒机器人");
                Refused(phone, "请输入创意描述！");
                phone.Type("UIPublicShow_InputNote", "会走路的机器人");
                Refused(phone, "请添加作品照片！");
                // A photo from the album, one from the camera, a video from the camera.
                string[] photos = { Media(phone, "DCIM/a.jpg", "childmaker/Images/Works/3.png"), Media(phone, "DCIM/b.jpg", "childmaker/Images/Works/1.png") };
                string video = Media(phone, "DCIM/v.mp4", "childmaker/CourseResourcesFile/201/AR/video.mp4");
                // The video's cover sits next to it as v.jpg, and that is the image the screen
                // later shows for the video slot.
                Media(phone, "DCIM/v.jpg", "childmaker/Images/Works/2.png");
                phone.Click("ShowPhotoDefault");
                phone.Click("UIPhoto_Photo");
                // The album route calls TakePhoto with an empty argument and the camera route with
                // "takePhoto"; both answers come back as messgae with the file path.
                Assert.Equal("currentActivity.TakePhoto(\"\")", PlayerLoop.NativeCalls.Last());
                Assert.True(PlayerLoop.Send("Plugins", "messgae", photos[0]));
                phone.Click("ShowPhotoDefault");
                phone.Click("UIPhoto_Capture");
                Assert.Equal("currentActivity.TakePhoto(\"takePhoto\")", PlayerLoop.NativeCalls.Last());
                Assert.True(PlayerLoop.Send("Plugins", "messgae", photos[1]));
                phone.Click("ShowShortVideoDefault");
                Assert.Equal("currentActivity.shortvideoRecording()", PlayerLoop.NativeCalls.Last());
                // The video answer has its own callback name, and the run until idle lets both
                // thumbnails appear before the checks.
                Assert.True(PlayerLoop.Send("Plugins", "callback_shortvideoRecording", video));
                PlayerLoop.RunUntilIdle();
                Assert.Contains("ShowPhotoSelected_Image: image b.jpg", phone.Screen);
                Assert.Contains("ShowShortVideoSelected_Image: image v.jpg", phone.Screen);
                // With two photos held, the default add slot is gone from the screen.
                Assert.DoesNotContain("[ShowPhotoDefault]", phone.Screen);
                // With media present, the theme is the next field the form asks for.
                Refused(phone, "请选择创意主题！");

                // Back after the edit, keeping it: all of it is there again.
                phone.Click("UIPublicShow_BackBtn");
                Assert.Contains("UIMessageBox_Text: \"保留此次编辑的内容吗？\"", phone.Screen);
                // RightBtn keeps the draft; the checks below need it to survive leaving for Home
                // and opening the form again.
                phone.Click("UIMessageBox_RightBtn");
                Assert.Contains("[UIIndex(Clone)]", phone.Screen);
                OpenPublish(phone);
                Assert.Contains("UIPublicShow_InputName: input \"纸盒机器人\"", phone.Screen);
                Assert.Contains("UIPublicShow_InputNote: input \"会走路的机器人\"", phone.Screen);
                Assert.Contains("[ShowPhotoSelected_1]", phone.Screen);
                Assert.Contains("[ShowShortVideoSelected]", phone.Screen);

                ThemeAndCourse(phone);
                // No network: the photos' upload fails, and nothing is published.
                phone.Server.Down = true;
                // With the server down, the tap gets as far as the photo upload, which shows every
                // earlier check has passed.
                Refused(phone, "图片上传失败，请重试！");
                phone.Server.Down = false;
                Assert.DoesNotContain(phone.Server.Store.Works, w => w.Name == "纸盒机器人");
                phone.Click("UIPublicShow_PublishBtn");
                // Publishing opens a web view of the new work; the 1.5 seconds let its page load
                // before the check.
                PlayerLoop.Run(1.5f);
                Assert.Contains("UniWebView_Page: \"纸盒机器人", phone.Screen);
                Work work = phone.Server.Store.Works.Last();
                // Expected: child 1, course 201 from ThemeAndCourse, the typed name and
                // description, and theme 1 as the only theme.
                Assert.Equal(new object[] { 1, 201, "纸盒机器人", "会走路的机器人", 1 }, new object[] { work.InfantId, work.CourseId, work.Name, work.Describ, work.Themes.Single() });
                // The photos and the video went to the object storage; the first photo is the work's picture.
                Assert.Equal(photos.Select(File.ReadAllBytes), work.ImgURL.Select(key => phone.Server.Store.Objects[key]));
                Assert.Equal(work.ImgURL[0], work.Thumb);
                // VideoURL is the base URL plus "oss/" plus the store key, so adding 4 to the base
                // length skips "oss/" and leaves the key.
                Assert.Equal(File.ReadAllBytes(video), phone.Server.Store.Objects[work.VideoURL.Substring(phone.Server.BaseUrl.Length + 4)]);

                // First in the feed and in my works.
                phone.Click("UIPreView_BackBtn");
                // Works reads the feed top to bottom, so the new work must come first.
                Assert.Equal(work.Id, phone.Works().First());
                phone.Click("UIHome_ARBtn");
                phone.Click("UISideLine_MyShowList");
                Assert.Equal("纸盒机器人", Regex.Match(phone.Screen, "MyArtWork_Name: \"(.*?)\"").Groups[1].Value);

                // Published, the draft is gone; back after a new edit, not keeping it: nothing is kept.
                phone.Click("UIMyArtWorkList_PublishShow");
                // After a publish, opening the form again shows an empty name and the default
                // photo slot.
                Assert.Contains("UIPublicShow_InputName: input \"\"", phone.Screen);
                Assert.Contains("[ShowPhotoDefault]", phone.Screen);
                phone.Type("UIPublicShow_InputName", "小房子");
                phone.Click("UIPublicShow_BackBtn");
                phone.Click("UIMessageBox_LeftBtn");
                OpenPublish(phone);
                Assert.Contains("UIPublicShow_InputName: input \"\"", phone.Screen);
            }
        }

        [Fact]
        public void J28_ChooseTheThemeAndTheCourse()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456"))
            {
                // A ninth theme is added to the store before the list is fetched, so the list on
                // screen must follow the store.
                phone.Server.Store.Themes.Add(new Theme { Id = 9, Name = "小小建筑师" });
                OpenPublish(phone);
                phone.Click("UIPublicShow_SelThemeBtn");
                // The theme names on screen must match the store's, in the same order.
                Assert.Equal(phone.Server.Store.Themes.Select(t => t.Name), Regex.Matches(phone.Screen, "Theme: \"(.*?)\"").Select(m => m.Groups[1].Value));
                // Nine themes, two a row: the grid is five rows high.
                Assert.Equal(5 * 470f, GameObject.Find("UIAssociatedTheme_Grid").GetComponent<RectTransform>().sizeDelta.y);
                // The course theme asks for a course: finishing without one is refused.
                phone.Click("ThemeItem(Clone)");
                // The first theme item is the course theme, and its picker opens on a level that
                // lists this course.
                Assert.Contains("Course_Titel: \"小蚂蚁搬家\"", phone.Screen);
                phone.Click("UICoursePicker_FinishBtn");
                Assert.Contains("Toast_Text: \"请选择程式巧思课程!\"", phone.Screen);
                Assert.Contains("[UICoursePicker(Clone)]", phone.Screen);
                // Five seconds let the toast go before the next refusal is checked.
                PlayerLoop.Run(5f);
                phone.Click("UICoursePicker_CancelBtn");
                // Finishing the theme window with the course theme picked but no course chosen is
                // refused with the same toast.
                phone.Click("UIAssociatedTheme_FinishBtn");
                Assert.Contains("Toast_Text: \"请选择程式巧思课程!\"", phone.Screen);
                // Level 2's courses; the same course tapped twice is chosen.
                phone.Click("ThemeItem(Clone)");
                Assert.True(PlayerLoop.Toggle("Toggle_2"));
                PlayerLoop.RunUntilIdle();
                // Only the picker's part of the screen is searched, so text from the windows
                // behind it cannot match.
                string picker = phone.Screen.Substring(phone.Screen.IndexOf("[UICoursePicker(Clone)]"));
                Assert.Contains("Course_Titel: \"森林音乐会\"", picker);
                Assert.DoesNotContain("小蚂蚁搬家", picker);
                phone.Click("courseNamePrefab_2");
                phone.Click("courseNamePrefab_2");
                Assert.DoesNotContain("[UICoursePicker(Clone)]", phone.Screen);
                Assert.DoesNotContain("[UIAssociatedTheme(Clone)]", phone.Screen);
                // Once both windows close, the chosen theme's tag shows on the form.
                Assert.Contains("Text: \"#程式巧思#\"", phone.Screen);
            }
        }

        [Fact]
        public void J29_RecordAVoiceNote()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456"))
            {
                OpenPublish(phone);
                phone.Click("UIPublicShow_RecoardBtn");
                phone.Click("UIUpload3_PublishBtn");
                // Finishing before any recording is refused; the three-second run lets that toast
                // go.
                Assert.Contains("Toast_Text: \"还没开始录音呢\"", phone.Screen);
                PlayerLoop.Run(3f);
                phone.Click("UIRecorder_StartRecord");
                PlayerLoop.Run(3f);
                Assert.Contains("UIRecorder_RecordStatus: \"正在录音中哦~\"", phone.Screen);
                // Three seconds of loop time show as 00：03, written with a full-width colon.
                Assert.Contains("ProgressBar_Time: \"00：03\"", phone.Screen);
                phone.Click("UIRecorder_StartRecord");
                // The second tap stops recording, and the note's length shows as 3 with a double
                // prime.
                Assert.Contains("Second: \"3″\"", phone.Screen);
                phone.Click("UIUpload3_PublishBtn");
                // A stopped recording still has to be chosen with Btn_Use before the window can
                // finish.
                Assert.Contains("Toast_Text: \"请选择录音后再完成\"", phone.Screen);
                // Listening: it plays for its three seconds.
                phone.Click("Btn_Audition");
                Assert.Contains("Image_Audition_ing: \"停止\"", phone.Screen);
                PlayerLoop.Run(3f);
                Assert.Contains("Image_Audition: \"试听\"", phone.Screen);
                phone.Click("Btn_Use");
                Assert.Contains("Image_Use_ing: \"已使用\"", phone.Screen);
                phone.Click("UIUpload3_PublishBtn");
                Assert.DoesNotContain("[UIWorkRecord(Clone)]", phone.Screen);
                // The form's record button now shows the note's length of three seconds.
                Assert.Contains("UIPublicShow_RecoardBtn: button\n  Text: \"3秒\"", phone.Screen);
                // Done while a new recording runs: refused; back, it is dropped.
                phone.Click("UIPublicShow_RecoardBtn");
                phone.Click("UIRecorder_StartRecord");
                phone.Click("UIUpload3_PublishBtn");
                // A recording that is still running blocks finishing, and the window stays open.
                Assert.Contains("Toast_Text: \"结束录音后再完成吧\"", phone.Screen);
                Assert.Contains("[UIWorkRecord(Clone)]", phone.Screen);
                phone.Click("UIUpload3_BackBtn");
                Assert.DoesNotContain("[UIWorkRecord(Clone)]", phone.Screen);
                // Published, the work carries the note, uploaded.
                phone.Type("UIPublicShow_InputName", "小鸟");
                phone.Type("UIPublicShow_InputNote", "会唱歌的小鸟");
                Assert.True(PlayerLoop.Send("Plugins", "messgae", Media(phone, "DCIM/a.jpg", "childmaker/Images/Works/3.png")));
                ThemeAndCourse(phone);
                phone.Click("UIPublicShow_PublishBtn");
                Work work = phone.Server.Store.Works.Last();
                Assert.Equal("小鸟", work.Name);
                // AudioURL carries the base URL and "oss/" before the store key, hence the added
                // 4.
                byte[] audio = phone.Server.Store.Objects[work.AudioURL.Substring(phone.Server.BaseUrl.Length + 4)];
                // In a RIFF file, bytes 8 to 11 hold "WAVE", so the uploaded note is a WAV file.
                Assert.Equal("WAVE", System.Text.Encoding.ASCII.GetString(audio, 8, 4));
            }
        }

        [Fact]
        public void J30_PreviewAPhotoAndAVideoFullScreen()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456"))
            {
                OpenPublish(phone);
                Assert.True(PlayerLoop.Send("Plugins", "messgae", Media(phone, "DCIM/a.jpg", "childmaker/Images/Works/3.png")));
                Assert.True(PlayerLoop.Send("Plugins", "callback_shortvideoRecording", Media(phone, "DCIM/v.mp4", "childmaker/CourseResourcesFile/201/AR/video.mp4")));
                PlayerLoop.RunUntilIdle();
                phone.Click("ShowPhotoSelected_0");
                // The preview shows the chosen photo at its size; for the video below, no raw
                // image is drawn at all.
                Assert.Contains("[UIFullPreview(Clone)]\n  ImageComonent_RawImage: image a.jpg 101x57", phone.Screen);
                phone.Click("UIFullPreview_BackBtn");
                Assert.DoesNotContain("[UIFullPreview(Clone)]", phone.Screen);
                Assert.Contains("[ShowPhotoSelected_0]", phone.Screen);
                phone.Click("ShowShortVideoSelected");
                Assert.Contains("[UIFullPreview(Clone)]", phone.Screen);
                Assert.DoesNotContain("ImageComonent_RawImage", phone.Screen);
                phone.Click("UIFullPreview_BackBtn");
                Assert.DoesNotContain("[UIFullPreview(Clone)]", phone.Screen);
                Assert.Contains("[UIPublicShow(Clone)]", phone.Screen);
            }
        }

        [Fact]
        public void J31_TheOlderUploadFlow()
        {
            // The third argument true makes Phone.LoggedIn also close the free course's tip, which
            // this account's Home shows.
            using (Phone phone = Phone.LoggedIn("13800000004", "222222", true))
            {
                // Two screenshots in course 101's AR lesson, from its page.
                phone.OpenCourseMap();
                // The fixed runs between taps move loop time forward, so timed steps in the lesson
                // and map screens can finish before the next Click looks up its target.
                phone.Click("CourseGameItem_101");
                PlayerLoop.Run(1f);
                phone.Click("UIDetailedCourse_InterActBtn");
                // Five seconds let the AR lesson come up before its screenshot button is used.
                PlayerLoop.Run(5f);
                // Two screenshots are taken here, and the published work later has to carry both.
                phone.Click("ScreenButton");
                PlayerLoop.Run(1f);
                phone.Click("ScreenButton");
                PlayerLoop.Run(1f);
                phone.Click("ScreenBack");
                PlayerLoop.Run(1f);
                phone.Click("UIDetailedCourse_BackBtn");
                PlayerLoop.Run(1f);
                phone.Click("UIGameMap_BackBtn");
                PlayerLoop.Run(1f);
                phone.Click("Home_ParentCenterBtn");
                PlayerLoop.Run(1f);
                // The course in the AR tab, then its upload.
                phone.Click("UIMainMenu_ARBtn");
                phone.Click("UIAR_Item_101");
                phone.Click("UIARCreat_ScanBtn");
                Assert.Contains("UIUpload1_Title: \"小蚂蚁搬家\"", phone.Screen);
                phone.Click("UIUpload1_NextBtn");
                phone.Click("UIUpload2_UPLoadBtn");
                // The older flow reports a missing description in a message box, not a toast.
                Assert.Contains("UIMessageBox_Text: \"请输入创意说明！\"", phone.Screen);
                phone.Click("UIMessageBox_OKBtn");
                phone.Type("UIUpload2_InputNote", "小蚂蚁搬豆子");
                phone.Click("UIUpload2_UPLoadBtn");
                Assert.Contains("UIMessageBox_Text: \"上传成功！\"", phone.Screen);
                phone.Click("UIMessageBox_OKBtn");
                // The voice, recorded and uploaded; then the template.
                phone.Click("UIUpload1_NextBtn");
                phone.Click("UIUpload2_RecoardBtn");
                // A recording to the 59 s limit plays back to its end.
                phone.Click("UIRecorder_StartRecord");
                PlayerLoop.Run(65f);
                phone.Click("UIRecorder_StartRecord");
                PlayerLoop.Run(1f);
                phone.Click("UIRecorder_PlayRecord");
                phone.Click("UIRecorder_PlayRecord");
                Assert.Contains("showTitle: \"正在播放\"", phone.Screen);
                // 61 seconds cover the full playback of a recording capped at 59 s, after which
                // the title goes back to its idle text.
                PlayerLoop.Run(61f);
                Assert.Contains("showTitle: \"点击播放\"", phone.Screen);
                // A second, three-second recording is made, and it is what gets saved.
                phone.Click("UIRecorder_StartRecord");
                PlayerLoop.Run(3f);
                phone.Click("UIRecorder_StartRecord");
                PlayerLoop.Run(1f);
                phone.Click("UIRecorder_SaveRecord");
                Assert.Contains("UIUpload3_Describ: \"小蚂蚁搬豆子\"", phone.Screen);
                phone.Click("UIUpload3_TemplateBtn");
                // UIShare_Toggle3 picks template 3, which shows as the image H5_BG_003 and as the
                // work's TemplateId of 3.
                Assert.True(PlayerLoop.Toggle("UIShare_Toggle3"));
                PlayerLoop.RunUntilIdle();
                Assert.Contains("UIUpload3_Template: image H5_BG_003", phone.Screen);
                // The preview opens in the phone's browser.
                phone.Click("UIShare_UpViewBtn");
                // The preview address sits under the server's web/Artwork path, with the work's
                // details in a query string.
                Assert.StartsWith("OpenURL(" + phone.Server.BaseUrl + "web/Artwork?", PlayerLoop.NativeCalls.Last());
                // Published: the course's work, with both screenshots and the voice.
                phone.Click("UIShare_BackBtn");
                phone.Click("UIUpload3_PublishBtn");
                Assert.Contains("UIMessageBox_Text: \"发布成功！\"", phone.Screen);
                Work work = phone.Server.Store.Works.Last();
                // Child 4 belongs to this account, course 101 is the AR lesson's, and the name is
                // the course title shown on the first upload screen.
                Assert.Equal(new object[] { 4, 101, "小蚂蚁搬家", "小蚂蚁搬豆子", 3 }, new object[] { work.InfantId, work.CourseId, work.Name, work.Describ, work.TemplateId });
                // Both screenshots from the lesson become the work's images.
                Assert.Equal(2, work.ImgURL.Count);
                Assert.StartsWith(phone.Server.BaseUrl + "oss/childmaker/Upload/", work.AudioURL);
            }
        }

        [Fact]
        public void J32_ShareAWebPage()
        {
            using (Phone phone = Phone.LoggedIn("13800000001", "123456", true))
            {
                // If the banner does not show the expected title yet, the loop is run on so that
                // the banner moves to it before the tap.
                if (Regex.Match(phone.Screen, "title_Course: \"(.*?)\"").Groups[1].Value != "创客活动")
                {
                    PlayerLoop.Run(3.5f);
                }
                phone.Click("BannerItem(Clone)");
                // The share button stays hidden until the page enables sharing.
                Assert.DoesNotContain("UIShowWebView_ShareBtn", phone.Screen);
                // The page enables sharing and says what to share.
                Assert.True(UniWebView.ReceivePageMessage("childmakersview://setshareconfig?btnenable=1&sharetitle=儿童创客节&sharedesc=快来报名吧&sharethumb="));
                PlayerLoop.RunUntilIdle();
                phone.Click("UIShowWebView_ShareBtn");
                string url = phone.Server.BaseUrl + "web/News/View/1";
                // The expected platform-list call starts with request id 1 and lists the share
                // fields alphabetically, with the page's title and text and the page URL in every
                // link field.
                Assert.Contains("ShareSDK.ShowPlatformList(1: comment=儿童创客, imagePath=" + Path.Combine(Application.persistentDataPath, "share.png")
                    + ", shareType=4, site=儿童创客, siteUrl=" + url + ", text=快来报名吧, title=儿童创客节, titleUrl=" + url + ", url=" + url + ")", PlayerLoop.NativeCalls);
                // The share image is written as share.png under the data path for the share call
                // to use.
                Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "share.png")));
                // Shared to WeChat; then, asked by the page, cancelled.
                Assert.True(PlayerLoop.Send("UIShowWebView(Clone)", "_Callback", "{\"reqID\":1,\"status\":1,\"platform\":22,\"res\":{\"title\":\"儿童创客节\"}}"));
                Assert.Contains("share successfully - share result :", PlayerLoop.Log);
                Assert.Contains("{\"title\":\"\\u513F\\u7AE5\\u521B\\u5BA2\\u8282\"}", PlayerLoop.Log);
                Assert.True(UniWebView.ReceivePageMessage("childmakersview://share"));
                // A share the page asks for starts request 2.
                Assert.StartsWith("ShareSDK.ShowPlatformList(2: ", PlayerLoop.NativeCalls.Last());
                // Status 3 for request 2 is logged as a cancel.
                Assert.True(PlayerLoop.Send("UIShowWebView(Clone)", "_Callback", "{\"reqID\":2,\"status\":3,\"platform\":22}"));
                Assert.Contains("cancel !", PlayerLoop.Log);
            }
        }
    }
}
