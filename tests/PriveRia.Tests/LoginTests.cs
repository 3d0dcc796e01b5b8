/*
 * Drives the app's start and login screens on a fresh Phone per test, each with its own server
 * host and data folder. The tests check two things: the visible screen text, and the account
 * fields the app saves in the ConfigManager object. Every tap, typed value and restart goes
 * through Phone, which runs the player loop until idle, so an assertion right after a call sees
 * the settled screen. Restarting keeps the data folder, so it shows what survives a new launch.
 */
using UnityEngine;
using Xunit;

namespace PriveRia.Tests
{
    // The start and logging in (J1, J2).
    [Collection("app")]
    public class LoginTests
    {
        [Fact]
        public void Start_OpensLogin_ThenHomeOnceAnAccountIsSaved()
        {
            // A new Phone boots on an empty data folder, so no account is saved yet and the login
            // screen comes first.
            using (Phone phone = new Phone())
            {
                Assert.Contains("[UILogin(Clone)]", phone.Screen);
                Assert.DoesNotContain("[UIWelcome(Clone)]", phone.Screen);
                phone.LogIn("13800000001", "123456");
                // Restart boots the loop again on the same data folder, so the account saved by
                // the login above is what sends the app straight to Home.
                phone.Restart();
                Assert.Contains("[UIIndex(Clone)]", phone.Screen);
                Assert.Contains("[UIMainMenu(Clone)]", phone.Screen);
                Assert.DoesNotContain("[UILogin(Clone)]", phone.Screen);
            }
        }

        [Fact]
        public void J1_LogIn_RefusesEmptyInputsAndAWrongPassword()
        {
            using (Phone phone = new Phone())
            {
                phone.Click("UILogin_OKBtn");
                Assert.Contains("Toast_Text: \"请输入手机号码\"", phone.Screen);
                phone.Type("UILogin_InputMF", "13800000001");
                // Five seconds of loop time let the first toast go, so the next Contains check can
                // only match the toast from the next tap.
                PlayerLoop.Run(5f);
                phone.Click("UILogin_OKBtn");
                Assert.Contains("Toast_Text: \"请输入密码\"", phone.Screen);
                PlayerLoop.Run(5f);
                phone.Type("UILogin_InputSec", "654321");
                phone.Click("UILogin_OKBtn");
                Assert.Contains("Toast_Text: \"登录失败\"", phone.Screen);
                Assert.Contains("[UILogin(Clone)]", phone.Screen);
                // A refused login must leave the saved account id empty, just as it is on a fresh
                // start.
                Assert.Equal(string.Empty, ConfigManager.GetInstance().obj.AccountId);
            }
        }

        [Fact]
        public void J1_LogIn_SavesTheAccountAndChildAndOpensHome()
        {
            using (Phone phone = new Phone())
            {
                phone.LogIn("13800000001", "123456");
                ConfigManager.ConfigObj saved = ConfigManager.GetInstance().obj;
                Assert.Equal("1", saved.AccountId);
                // The token saved on the phone must equal the one the server store holds for its
                // first account.
                Assert.Equal(phone.Server.Store.Accounts[0].UserToken, saved.UserToken);
                Assert.Equal("1", saved.InfantId);
                Assert.Equal("王小明", saved.KidName);
                Assert.Equal("阳光幼儿园", saved.OrganName);
                Assert.Contains("[UIIndex(Clone)]", phone.Screen);
                Assert.Contains("[UIMainMenu(Clone)]", phone.Screen);
                Assert.DoesNotContain("[UILogin(Clone)]", phone.Screen);
            }
        }

        [Fact]
        public void J2_EnterAsAGuest()
        {
            using (Phone phone = new Phone())
            {
                phone.Click("UILogin_Unlog");
                // Guest entry saves "-1" as the child id instead of a real one.
                Assert.Equal("-1", ConfigManager.GetInstance().obj.InfantId);
                Assert.Contains("[UIIndex(Clone)]", phone.Screen);
                Assert.Contains("[UIMainMenu(Clone)]", phone.Screen);
                // The profile button sends a guest to the login screen.
                phone.Click("GuideMask");
                phone.Click("UIHome_ARBtn");
                Assert.Contains("[UILogin(Clone)]", phone.Screen);
                Assert.DoesNotContain("[UIIndex(Clone)]", phone.Screen);
            }
        }
    }
}
