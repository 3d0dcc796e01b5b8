/*
 * Covers the account, child profile and settings flows, each on a fresh Phone. Forms are filled
 * through Phone.Type and Click, and refusals are checked as toasts or message boxes. Results are
 * checked both in the server host's store and in the ConfigManager object the app saves. The
 * phone's native side is played by sending answers to the Plugins object through PlayerLoop.Send,
 * and the calls the app makes outwards are read back from PlayerLoop.NativeCalls. Photos are
 * written into the phone's data folder from a seeded store object, so what the server receives can
 * be compared byte for byte.
 */
using System.IO;
using System.Linq;
using Server;
using UnityEngine;
using Xunit;

namespace PriveRia.Tests
{
    // The account, child profile and settings (J3, J5-J11, J19, J23, J24).
    [Collection("app")]
    public class ProfileTests
    {
        // A tap that shows a toast; the toast is gone before the next one.
        static void Toast(Phone phone, string button, string text)
        {
            phone.Click(button);
            Assert.Contains("Toast_Text: \"" + text + "\"", phone.Screen);
            // The five-second run lets the toast go, so a later Contains check cannot match a
            // toast left over from this tap.
            PlayerLoop.Run(5f);
        }

        // The phone's native side answering the app.
        static void Native(string method, string arg)
        {
            // The assertion fails the test at once if Send reports false, rather than leaving the
            // screen unchanged and failing later.
            Assert.True(PlayerLoop.Send("Plugins", method, arg));
            // Running until idle lets the app finish handling the native answer before the caller
            // reads the screen.
            PlayerLoop.RunUntilIdle();
        }

        // A picture on the phone, as the album hands it over.
        static string Photo(Phone phone)
        {
            string path = Path.Combine(phone.DataDir, "photo.jpg");
            // The file holds the bytes of a seeded store object, so an upload made from it can be
            // checked against what the server stored.
            File.WriteAllBytes(path, phone.Server.Store.Objects["childmaker/Images/Works/3.png"]);
            return path;
        }

        /// <summary>
        /// Logs in and taps the profile button from Home; unlike Phone.LoggedIn, it taps no
        /// GuideMask first, and it asserts the side page is open.
        /// </summary>
        static void OpenProfile(Phone phone, string number, string password)
        {
            phone.LogIn(number, password);
            phone.Click("UIHome_ARBtn");
            Assert.Contains("[UISideLine(Clone)]", phone.Screen);
        }

        [Fact]
        public void J3_CountryCode_ShowsTheNativeAnswer()
        {
            using (Phone phone = new Phone())
            {
                phone.Click("UICountryCode_Btn");
                // The app sends 0 from the login screen; the answer carries the code and, after
                // the tilde, that same index.
                Assert.Contains("selectCountryCode(0)", PlayerLoop.NativeCalls.Last());
                Native("setCountryCode", "852~0");
                Assert.Contains("UICountryCode_Text: \"+852\"", phone.Screen);
                phone.Click("UILogin_RegisterAccount");
                phone.Click("UICountryCode_Btn");
                Native("setCountryCode", "853~1");
                // The answer with index 1 arrives while the register screen is open, and it
                // updates that screen's code field.
                Assert.Contains("[UIRegister(Clone)]", phone.Screen);
                Assert.Contains("UICountryCode_Text: \"+853\"", phone.Screen);
                phone.Click("Button_back");
                phone.Click("UILogin_FindSec");
                phone.Click("UICountryCode_Btn");
                // From the password-reset screen the app sends index 2.
                Assert.Contains("selectCountryCode(2)", PlayerLoop.NativeCalls.Last());
                Native("setCountryCode", "886~2");
                Assert.Contains("UICountryCode_Text: \"+886\"", phone.Screen);
            }
        }

        [Fact]
        public void J5_SignUp_ChecksTheForm_ThenAddsTheChildAndOpensHome()
        {
            using (Phone phone = new Phone())
            {
                phone.Click("UILogin_RegisterAccount");
                phone.Type("UIRegister_InputMF_Text", "13800000001");
                // This number already has an account in the store, so asking for a code is
                // refused.
                Toast(phone, "UIRegister_GetSignUpCode", "手机号码已存在");
                Toast(phone, "UIRegister_OKBtn", "请输入验证码!");
                phone.Type("UIRegister_InputMF_Text", "");
                // With the number cleared, the number check fires instead of the code check, so
                // the number is checked first.
                Toast(phone, "UIRegister_OKBtn", "请输入手机号!");
                phone.Type("UIRegister_InputMF_Text", "13900000009");
                phone.Click("UIRegister_GetSignUpCode");
                // Once a code has been requested, the button's countdown label starts with a 5.
                Assert.Contains("UIRegister_GetSignUpCode_Sec: \"5", phone.Screen);
                // The store keeps the issued code under the phone number; this is the only place
                // the test can read it from.
                string code = phone.Server.Store.Codes["13900000009"];
                // A wrong six-digit code passes the form's own checks, which lets the password
                // checks below be reached.
                phone.Type("UIRegister_InputNum_Text", "000000");
                Toast(phone, "UIRegister_OKBtn", "请输入密码!");
                phone.Type("UIRegister_InputSec", "pw1234");
                phone.Type("UIRegister_InputSec2", "pw4321");
                Toast(phone, "UIRegister_OKBtn", "两次密码输入不一致!");
                phone.Type("UIRegister_InputSec2", "pw1234");
                // The server checks the code; the app is never sent it.
                Toast(phone, "UIRegister_OKBtn", "注册失败！");
                // The refused sign-up must leave no account behind for that number.
                Assert.DoesNotContain(phone.Server.Store.Accounts, a => a.Phone == "13900000009");
                phone.Type("UIRegister_InputNum_Text", code);
                phone.Click("UIRegister_OKBtn");
                Assert.Contains("[UIAddKidMsg(Clone)]", phone.Screen);
                Account account = phone.Server.Store.Accounts.Single(a => a.Phone == "13900000009");
                // The account's stored password must equal HTTPClient.GetSHA1 of the typed one.
                Assert.Equal(HTTPClient.GetSHA1("pw1234"), account.Password);
                // A successful sign-up also saves the new account id locally, before any child
                // exists.
                Assert.Equal(account.Id.ToString(), ConfigManager.GetInstance().obj.AccountId);

                phone.Type("UIAddKidMsg_InputName", "陈小乐");
                phone.Type("UIAddKidMsg_InputNickname", "乐乐");
                // Toggle reports whether a toggle with that name was found; choosing girl here is
                // what yields gender 2 below.
                Assert.True(PlayerLoop.Toggle("UIAddKidMsg_Girl"));
                phone.Click("UIAddKidMsg_ChangeIcon");
                // The native side answers the icon request with the photo file's path, as the
                // album would.
                Native("AddUserIcon", Photo(phone));
                // The screen lists a loaded image with its size; 101x57 is the size shown for this
                // photo in J30, so it marks the new icon.
                Assert.Contains("101x57", phone.Screen);
                phone.Click("UIAddKidMsg_OKBtn");
                Assert.Contains("[UIIndex(Clone)]", phone.Screen);
                Assert.Contains("[UIMainMenu(Clone)]", phone.Screen);
                Infant child = phone.Server.Store.Infants.Single(i => i.AccountId == account.Id);
                Assert.Equal("陈小乐", child.Name);
                Assert.Equal(2, child.Gender);
                // The avatar is saved as a URL under the server's oss upload path, which shows the
                // photo went through the upload.
                Assert.StartsWith(phone.Server.BaseUrl + "oss/childmaker/Upload/Avatar/", child.Avatar);
                // The new child's id becomes the locally saved child id.
                Assert.Equal(child.Id.ToString(), ConfigManager.GetInstance().obj.InfantId);
            }
        }

        [Fact]
        public void J6_ResetPassword_ChecksTheForm_ThenTheNewPasswordLogsIn()
        {
            using (Phone phone = new Phone())
            {
                phone.Click("UILogin_FindSec");
                Toast(phone, "UIFindsec_OKBtn", "请输入手机号！");
                phone.Type("UIFindsec_InputMF", "13900000009");
                Toast(phone, "UIFindsec_GetSignUpCode", "请确认手机号后重新输入！");
                phone.Type("UIFindsec_InputMF", "13800000002");
                phone.Click("UIFindsec_GetSignUpCode");
                string code = phone.Server.Store.Codes["13800000002"];
                Toast(phone, "UIFindsec_OKBtn", "请输入验证码！");
                phone.Type("UIFindsec_InputNum", "000000");
                Toast(phone, "UIFindsec_OKBtn", "请输入密码！");
                phone.Type("UIFindsec_InputSec", "newpass");
                phone.Type("UIFindsec_InputSec2", "newpasx");
                Toast(phone, "UIFindsec_OKBtn", "两次密码输入不一致！");
                phone.Type("UIFindsec_InputSec2", "newpass");
                // The server checks the code; the app is never sent it.
                Toast(phone, "UIFindsec_OKBtn", "密码修改失败");
                phone.Type("UIFindsec_InputNum", code);
                phone.Click("UIFindsec_OKBtn");
                Assert.Contains("[UILogin(Clone)]", phone.Screen);
                phone.LogIn("13800000002", "abcdef");
                Assert.Contains("Toast_Text: \"登录失败\"", phone.Screen);
                phone.LogIn("13800000002", "newpass");
                Assert.Contains("[UIIndex(Clone)]", phone.Screen);
            }
        }

        [Fact]
        public void J7_ChangePassword_ChecksTheForm_ThenAsksToLogInAgain()
        {
            using (Phone phone = new Phone())
            {
                OpenProfile(phone, "13800000001", "123456");
                phone.Click("UISideLine_Setting");
                phone.Click("UISetting_ChangePassword");
                Toast(phone, "UIChangeSec_Confirm", "请输入原密码！");
                phone.Type("UIChangesec_OriginalSec", "654321");
                Toast(phone, "UIChangeSec_Confirm", "请输入新密码！");
                phone.Type("UIChangesec_NewSec", "777777");
                Toast(phone, "UIChangeSec_Confirm", "请再一次输入新密码！");
                phone.Type("UIChangesec_NewSecAgain", "777778");
                Toast(phone, "UIChangeSec_Confirm", "您两次输入的密码不一致！");
                phone.Type("UIChangesec_NewSecAgain", "777777");
                phone.Click("UIChangeSec_Confirm");
                Assert.Contains("UIMessageBox_Text: \"修改失败！\"", phone.Screen);
                phone.Click("UIMessageBox_OKBtn");
                phone.Type("UIChangesec_OriginalSec", "123456");
                phone.Click("UIChangeSec_Confirm");
                Assert.Contains("UIMessageBox_Text: \"密码更改成功，请重新登录！\"", phone.Screen);
                phone.Click("UIMessageBox_OKBtn");
                Assert.Contains("[UILogin(Clone)]", phone.Screen);
                phone.LogIn("13800000001", "777777");
                Assert.Contains("[UIIndex(Clone)]", phone.Screen);
            }
        }

        [Fact]
        public void J8_LogOut_ConfirmsThenClearsTheSavedAccount()
        {
            using (Phone phone = new Phone())
            {
                OpenProfile(phone, "13800000001", "123456");
                phone.Click("UISideLine_Setting");
                phone.Click("UISetting_LogOut");
                Assert.Contains("UIMessageBox_Text: \"您确定退出账号吗?\"", phone.Screen);
                phone.Click("UIMessageBox_RightBtn");
                Assert.Contains("[UILogin(Clone)]", phone.Screen);
                Assert.DoesNotContain("[UISetting(Clone)]", phone.Screen);
                phone.Restart();
                Assert.Contains("[UILogin(Clone)]", phone.Screen);
                Assert.Equal(string.Empty, ConfigManager.GetInstance().obj.AccountId);
            }
        }

        [Fact]
        public void J9_EditChild_ChecksTheForm_ThenSavesAndShowsIt()
        {
            using (Phone phone = new Phone())
            {
                // Clearing the seeded child's gender first makes the missing-gender check
                // reachable.
                phone.Server.Store.Infant(2).Gender = 0;
                OpenProfile(phone, "13800000002", "abcdef");
                phone.Click("Button_EditInfo");
                // The edit form opens filled with the child's current name.
                Assert.Contains("UIKidmsg_InputName: input \"李小红\"", phone.Screen);
                phone.Type("UIKidmsg_InputName", "");
                Toast(phone, "UIKidmsg_OKBtn", "请输入孩子姓名！");
                phone.Type("UIKidmsg_InputName", "李小美");
                phone.Type("UIKidmsg_InputNickname", "");
                Toast(phone, "UIKidmsg_OKBtn", "请输入孩子昵称！");
                phone.Type("UIKidmsg_InputNickname", "美美");
                Toast(phone, "UIKidmsg_OKBtn", "请选择孩子性别！");
                phone.Click("UIKidmsg_InfantSex");
                // The gender picker is native: the app makes a SelectSex call and takes its answer
                // from setInfantSex.
                Assert.Contains("SelectSex", PlayerLoop.NativeCalls.Last());
                Native("setInfantSex", "女");
                phone.Click("UIKidmsg_OKBtn");
                Assert.Contains("UIMessageBox_Text: \"保存资料成功\"", phone.Screen);
                phone.Click("UIMessageBox_OKBtn");
                Assert.Contains("kidName: \"李小美\"", phone.Screen);
                Infant child = phone.Server.Store.Infant(2);
                Assert.Equal("李小美", child.Name);
                Assert.Equal("美美", child.NickName);
                // The text answer from the native side is stored on the server as gender 2, the
                // same value the girl toggle gave in J5.
                Assert.Equal(2, child.Gender);
            }
        }

        [Fact]
        public void J10_ChangeAvatar_UploadsThePhotoAndShowsIt()
        {
            using (Phone phone = new Phone())
            {
                OpenProfile(phone, "13800000001", "123456");
                phone.Click("Button_avatar");
                phone.Click("UIKidmsg_ChangeIcon");
                // The request travels as "1,editUserIcon", and the answer comes back through
                // EditUserIcon.
                Assert.Contains("TakePhoto(\"1,editUserIcon\")", PlayerLoop.NativeCalls.Last());
                Native("EditUserIcon", Photo(phone));
                Assert.Contains("UIKidmsg_UserIcon: image", phone.Screen);
                Assert.Contains("101x57", phone.Screen);
                string url = ConfigManager.GetInstance().obj.KidAvatar;
                // The saved avatar URL is the base URL plus "oss/" plus the store key, so
                // stripping that prefix finds the uploaded bytes, which must equal the photo file.
                Assert.Equal(File.ReadAllBytes(Photo(phone)), phone.Server.Store.Objects[url.Substring((phone.Server.BaseUrl + "oss/").Length)]);
                phone.Click("UIKidmsg_OKBtn");
                phone.Click("UIMessageBox_OKBtn");
                Assert.Contains("[UISideLine(Clone)]", phone.Screen);
                Assert.Contains("101x57", phone.Screen);
                // After saving, the server record holds the same URL the upload produced.
                Assert.Equal(url, phone.Server.Store.Infant(1).Avatar);
            }
        }

        [Fact]
        public void J11_BindKindergarten_FromTheProfileAndFromTheSettings()
        {
            using (Phone phone = new Phone())
            {
                OpenProfile(phone, "13800000002", "abcdef");
                phone.Click("Button_EditInfo");
                phone.Click("UIKidmsg_OrganCodeName");
                phone.Click("UIKidmsg_Pop_Btns_RightBtn");
                // An empty kindergarten code is refused inside the popup itself, not with a toast.
                Assert.Contains("UIKidmsg_Pop_Msg: \"请输入正确的园所码\"", phone.Screen);
                phone.Type("UIKidmsg_Pop_OrganCode", "K9999");
                phone.Click("UIKidmsg_Pop_Btns_RightBtn");
                // An unknown code keeps the popup open and leaves the child unbound, with organ id
                // 0.
                Assert.Contains("UIKidmsg_Pop_OrganCode", phone.Screen);
                Assert.Equal(0, phone.Server.Store.Infant(2).OrganId);
                phone.Type("UIKidmsg_Pop_OrganCode", "K1002");
                phone.Click("UIKidmsg_Pop_Btns_RightBtn");
                Assert.DoesNotContain("UIKidmsg_Pop_OrganCode", phone.Screen);
                Assert.Contains("UIKidmsg_OrganName_Text: \"彩虹幼儿园\"", phone.Screen);
                // A known code closes the popup, shows the kindergarten's name and binds the child
                // on the server.
                Assert.Equal(2, phone.Server.Store.Infant(2).OrganId);

                phone.Click("UIKidmsg_BackBtn");
                phone.Click("UISideLine_Setting");
                phone.Click("UISetting_ChangeKinderGarden");
                Toast(phone, "UIBind_OKBtn", "请输入园所码！");
                phone.Type("UIBind_InputNum_Text", "K9999");
                phone.Click("UIBind_OKBtn");
                // On the settings route an unknown code gets a message box, while an empty one
                // gets a toast.
                Assert.Contains("UIMessageBox_Text: \"园所码错误！\"", phone.Screen);
                phone.Click("UIMessageBox_OKBtn");
                phone.Type("UIBind_InputNum_Text", "K1001");
                phone.Click("UIBind_OKBtn");
                Assert.Contains("[UISetting(Clone)]", phone.Screen);
                Assert.DoesNotContain("[UIBind(Clone)]", phone.Screen);
                Assert.Equal(1, phone.Server.Store.Infant(2).OrganId);
                // The new kindergarten's name is also saved locally in the ConfigManager object.
                Assert.Equal("阳光幼儿园", ConfigManager.GetInstance().obj.OrganName);
            }
        }

        [Fact]
        public void J19_ProfilePage_ShowsTheChild_OpensItsWindowsAndMessages()
        {
            using (Phone phone = new Phone())
            {
                OpenProfile(phone, "13800000001", "123456");
                Assert.Contains("kidName: \"王小明\"", phone.Screen);
                Assert.Contains("kidBirthday: \"05-12\"", phone.Screen);
                Assert.Contains("120x120", phone.Screen);
                // The badge counts unread messages; it matches the two unread markers counted
                // below and falls to 1 once one is read.
                Assert.Contains("BadgeNumber: \"2\"", phone.Screen);
                // Each triple holds the button that opens a window, that window's name and its
                // back button; every window must lead back to the side page.
                foreach (string[] pair in new[] { new[] { "Button_EditInfo", "UIKidmsg", "UIKidmsg_BackBtn" },
                    new[] { "UISideLine_Setting", "UISetting", "UISetting_BackBtn" }, new[] { "UISideLine_Help", "UIHelp", "UIHelp_BackBtn" } })
                {
                    phone.Click(pair[0]);
                    Assert.Contains("[" + pair[1] + "(Clone)]", phone.Screen);
                    phone.Click(pair[2]);
                    Assert.Contains("[UISideLine(Clone)]", phone.Screen);
                }
                phone.Click("UISideLine_MessageBtn");
                Assert.Contains("UIMessageItem_Title: \"作品被评为精选\"", phone.Screen);
                Assert.Contains("UIMessageItem_Title: \"课程更新通知\"", phone.Screen);
                // Split leaves one more piece than there are markers, so subtracting one gives how
                // many times the unread marker appears.
                Assert.Equal(2, phone.Screen.Split("未读").Length - 1);
                phone.Click("UIMessageItem_2");
                Assert.Contains("UIMessage_Detail_Content: \"小明的作品《彩色的房子》被评为本周精选。\"", phone.Screen);
                // Opening a message marks it read on the server, which drops the unread count here
                // to 1 and the side page's badge to 1.
                Assert.True(phone.Server.Store.Notifies.Single(n => n.Id == 2).IsRead);
                phone.Click("UIMessage_BackBtn");
                Assert.Equal(1, phone.Screen.Split("未读").Length - 1);
                phone.Click("UIMessage_BackBtn");
                Assert.Contains("BadgeNumber: \"1\"", phone.Screen);
                phone.Click("UISideLine_BackBtn");
                Assert.Contains("[UIIndex(Clone)]", phone.Screen);
                Assert.DoesNotContain("[UISideLine(Clone)]", phone.Screen);
            }
        }

        [Fact]
        public void J23_Feedback_ChecksTheForm_ThenTheServerKeepsIt()
        {
            using (Phone phone = new Phone())
            {
                OpenProfile(phone, "13800000001", "123456");
                phone.Click("UISideLine_Help");
                Toast(phone, "UIHelp_Submit", "反馈信息不能为空！");
                phone.Type("UIHelp_Suggestion", "希望增加更多绘画课程");
                // The counter reads 390 once the ten-character suggestion is typed, so it follows
                // the typed length.
                Assert.Contains("UIHelp_ChartNumber: \"390\"", phone.Screen);
                phone.Type("UIHelp_Phone", "12345");
                // A five-digit number fails the format check, while the eleven-digit one below
                // passes.
                Toast(phone, "UIHelp_Submit", "手机号码格式错误！");
                phone.Type("UIHelp_Phone", "13912345678");
                phone.Click("UIHelp_Submit");
                Assert.Contains("Toast_Text: \"提交成功！\"", phone.Screen);
                Assert.Contains("[UISideLine(Clone)]", phone.Screen);
                // Exactly one feedback must be stored; Api.Str reads a named field from it.
                Assert.Equal("希望增加更多绘画课程", Api.Str(phone.Server.Store.Feedbacks.Single(), "ContentInfo"));
                Assert.Equal("13912345678", Api.Str(phone.Server.Store.Feedbacks.Single(), "TelPhone"));
            }
        }

        [Fact]
        public void J24_Settings_ShowTheVersionAndCheckForUpdates()
        {
            using (Phone phone = new Phone())
            {
                OpenProfile(phone, "13800000001", "123456");
                // The upgrade window appears on its own on the way to the profile, since the
                // store's first version name differs from the app's 1.0 until it is changed below.
                Assert.Contains("UIVersionUpgrade_Title: \"发现新版本\"", phone.Screen);
                phone.Click("UIVersionUpgrade_CancelBtn");
                Assert.DoesNotContain("[UIVersionUpgrade(Clone)]", phone.Screen);
                phone.Click("UISideLine_Setting");
                phone.Click("UISetting_AboutUs");
                Assert.Contains("UIAboutUS_Version: \"V1.0\"", phone.Screen);
                phone.Click("UIAboutUS_BackBtn");
                phone.Click("UISetting_update");
                Assert.Contains("UIVersionUpgrade_Msg: \"1. 新增作品评论", phone.Screen);
                phone.Click("UIVersionUpgrade_OKBtn");
                Assert.DoesNotContain("[UIVersionUpgrade(Clone)]", phone.Screen);
                // Accepting the upgrade opens the store's download URL through the native side.
                Assert.Contains("OpenURL(" + phone.Server.Store.Versions[0].DownloadUrl + ")", PlayerLoop.NativeCalls.Last());
                // The store is shared with the running server host, so the edit is made under its
                // Sync lock.
                lock (phone.Server.Store.Sync)
                {
                    phone.Server.Store.Versions[0].VersionName = "1.0";
                }
                phone.Click("UISetting_update");
                // With the version name now equal to the app's, the check ends in a toast and no
                // window.
                Assert.Contains("Toast_Text: \"已经是最新版本\"", phone.Screen);
                Assert.DoesNotContain("[UIVersionUpgrade(Clone)]", phone.Screen);
            }
        }
    }
}
