// Part of the stand-in for the app's web API: account, child profile and settings routes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Server
{
    public static class ProfileRoutes
    {
        public static void Map(IEndpointRouteBuilder app, Store store)
        {
            Api.Map(app, "GetSignUpCode", call => SendCode(store, call.Body, false));
            Api.Map(app, "ForgetPassword", call => SendCode(store, call.Body, true));
            Api.Map(app, "SignUpCheck", call => SignUp(store, call.Body));
            Api.Map(app, "CheckForgetPasswordCode", call => ResetPassword(store, call.Body));
            Api.Map(app, "ChangePassword", call => ChangePassword(store, call.Body));
            Api.Map(app, "AddInfant", call => SaveInfant(store, call.Body, true));
            Api.Map(app, "EditInfant", call => SaveInfant(store, call.Body, false));
            Api.Map(app, "BindingOrgan", call => BindOrgan(store, call.Body));
            Api.MapForm(app, "UploadAvatart", (call, file) => UploadAvatar(store, call, file));
            Api.Map(app, "FeedBackAdd", call => Feedback(store, call.Body));
            Api.Map(app, "GetBuildVersion", call => BuildVersion(store, call.Body));
            Api.Map(app, "GetNotifyList", call => Notifies(store, call, null));
            Api.Map(app, "GetNotify", call => Notifies(store, call, Api.Str(call.Body, "NotifyId")));
            // The default avatars of a child without one, kept in object storage.
            app.MapGet("/Static/{**path}", (string path) =>
            {
                byte[] bytes;
                return store.Objects.TryGetValue("childmaker/Static/" + path, out bytes) ? Results.Bytes(bytes, "image/png") : Results.NotFound();
            });
        }

        #region account
        // A random six-digit code for a new phone (sign-up; "001" when registered) or an account (reset; "003" when unknown).
        // The code goes to the phone by SMS only; SignUpCheck and CheckForgetPasswordCode check what the user types.
        static Reply SendCode(Store store, JsonElement body, bool reset)
        {
            string phone = Api.Str(body, "Phone");
            lock (store.Sync)
            {
                bool registered = store.Accounts.Any(a => a.Phone == phone);
                if (string.IsNullOrEmpty(phone) || registered != reset)
                {
                    return Reply.Fail(registered ? "001" : "003");
                }
            }
            string code = RandomNumberGenerator.GetInt32(100000, 1000000).ToString();
            store.Codes[phone] = code;
            // The SMS the phone would get, for whoever plays the app by hand.
            Console.WriteLine("SMS to " + phone + ": " + code);
            return Reply.Ok(null);
        }

        // True once when the code is the one last sent to the phone.
        static bool UseCode(Store store, string phone, string code)
        {
            return phone != null && code != null && store.Codes.TryRemove(new KeyValuePair<string, string>(phone, code));
        }

        // A new user token for the account, as Login gives.
        static object Session(Account account, string succName)
        {
            account.UserToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            return new Dictionary<string, object> { { succName, true }, { "AccountId", account.Id.ToString() }, { "UserToken", account.UserToken } };
        }

        // {Phone, CheckCode, Password (SHA1), RegionCode} -> SignupSucc, AccountId, UserToken.
        static Reply SignUp(Store store, JsonElement body)
        {
            string phone = Api.Str(body, "Phone");
            string password = Api.Str(body, "Password");
            lock (store.Sync)
            {
                if (string.IsNullOrEmpty(password) || store.Accounts.Any(a => a.Phone == phone) || !UseCode(store, phone, Api.Str(body, "CheckCode")))
                {
                    return Reply.Ok(new { SignupSucc = false });
                }
                Account account = new Account { Id = store.Accounts.Max(a => a.Id) + 1, Phone = phone, Password = password.ToLowerInvariant() };
                store.Accounts.Add(account);
                return Reply.Ok(Session(account, "SignupSucc"));
            }
        }

        // {Phone, CheckCode, Password (SHA1)} -> CheckCodeSucc, AccountId, UserToken.
        static Reply ResetPassword(Store store, JsonElement body)
        {
            string phone = Api.Str(body, "Phone");
            string password = Api.Str(body, "Password");
            lock (store.Sync)
            {
                Account account = store.Accounts.FirstOrDefault(a => a.Phone == phone);
                if (account == null || string.IsNullOrEmpty(password) || !UseCode(store, phone, Api.Str(body, "CheckCode")))
                {
                    return Reply.Ok(new { CheckCodeSucc = false });
                }
                account.Password = password.ToLowerInvariant();
                return Reply.Ok(Session(account, "CheckCodeSucc"));
            }
        }

        // {Phone, Password (SHA1 of the old one), NewPassword (SHA1)} -> CheckCodeSucc, AccountId, UserToken.
        static Reply ChangePassword(Store store, JsonElement body)
        {
            string phone = Api.Str(body, "Phone");
            string password = Api.Str(body, "Password");
            string newPassword = Api.Str(body, "NewPassword");
            lock (store.Sync)
            {
                Account account = store.Accounts.FirstOrDefault(a => a.Phone == phone);
                if (account == null || string.IsNullOrEmpty(newPassword) || !string.Equals(account.Password, password, StringComparison.OrdinalIgnoreCase))
                {
                    return Reply.Ok(new { CheckCodeSucc = false });
                }
                account.Password = newPassword.ToLowerInvariant();
                return Reply.Ok(Session(account, "CheckCodeSucc"));
            }
        }
        #endregion

        #region child
        // AddInfant {AccountId, Name, NickName, Gender "1"/"2", Birth, Avatar, OrganCode} -> InfantId, OrganId ("0" for none), OrganName;
        // an unknown kindergarten code is "004". EditInfant {InfantId, the same fields} -> no data; it leaves the kindergarten as it is,
        // which changes through BindingOrgan only (the app sends the code it knew when the profile page opened).
        static Reply SaveInfant(Store store, JsonElement body, bool add)
        {
            string code = Api.Str(body, "OrganCode");
            lock (store.Sync)
            {
                Organ organ = store.Organs.FirstOrDefault(o => o.Code == code);
                Infant infant = add ? null : store.Infant(Api.Int(body, "InfantId"));
                if (add ? !store.Accounts.Any(a => a.Id == Api.Int(body, "AccountId")) : infant == null)
                {
                    return Reply.Fail("002");
                }
                if (add && organ == null && !string.IsNullOrEmpty(code))
                {
                    return Reply.Fail("004");
                }
                if (add)
                {
                    infant = new Infant { Id = store.Infants.Max(i => i.Id) + 1, AccountId = Api.Int(body, "AccountId"), OrganId = organ?.Id ?? 0 };
                    store.Infants.Add(infant);
                }
                infant.Name = Api.Str(body, "Name");
                infant.NickName = Api.Str(body, "NickName");
                infant.Gender = Api.Int(body, "Gender", 1);
                infant.Birth = Api.Str(body, "Birth");
                infant.Avatar = Api.Str(body, "Avatar") ?? "";
                return Reply.Ok(add ? new { InfantId = infant.Id.ToString(), OrganId = infant.OrganId.ToString(), OrganName = organ?.Name ?? "" } : null);
            }
        }

        // {InfantId, OrganCode} -> OrganId, OrganName; "004" for an unknown code.
        static Reply BindOrgan(Store store, JsonElement body)
        {
            string code = Api.Str(body, "OrganCode");
            lock (store.Sync)
            {
                Infant infant = store.Infant(Api.Int(body, "InfantId"));
                Organ organ = store.Organs.FirstOrDefault(o => o.Code == code);
                if (infant == null || organ == null)
                {
                    return Reply.Fail(infant == null ? "002" : "004");
                }
                infant.OrganId = organ.Id;
                return Reply.Ok(new { OrganId = organ.Id.ToString(), OrganName = organ.Name });
            }
        }

        // The picture is kept in object storage; FileUrl serves it back (the child keeps it with its next EditInfant).
        static Reply UploadAvatar(Store store, Call call, byte[] file)
        {
            if (file == null || file.Length == 0)
            {
                return Reply.Fail("002");
            }
            string key = "childmaker/Upload/Avatar/" + Guid.NewGuid().ToString("N") + ".jpg";
            store.Objects[key] = file;
            return Reply.Ok(new { FileUrl = call.BaseUrl + "oss/" + key });
        }

        // The messages of the caller's child (by user token), newest first; with an id, that message, then read.
        static Reply Notifies(Store store, Call call, string id)
        {
            lock (store.Sync)
            {
                Account account = store.Accounts.FirstOrDefault(a => a.UserToken != null && a.UserToken == call.UserToken);
                Infant infant = account == null ? null : store.Infants.LastOrDefault(i => i.AccountId == account.Id);
                if (infant == null)
                {
                    return Reply.Fail("002");
                }
                if (id == null)
                {
                    return Reply.Ok(store.Notifies.Where(n => n.InfantId == infant.Id).OrderByDescending(n => n.AddDateTime)
                        .Select(n => new { n.Id, n.Title, n.AddDateTime, n.IsRead }).ToList());
                }
                Notify notify = store.Notifies.FirstOrDefault(n => n.InfantId == infant.Id && n.Id.ToString() == id);
                if (notify == null)
                {
                    return Reply.Fail("002");
                }
                notify.IsRead = true;
                return Reply.Ok(new { notify.Id, notify.Title, notify.Contents, notify.AddDateTime });
            }
        }
        #endregion

        #region settings
        static Reply Feedback(Store store, JsonElement body)
        {
            lock (store.Sync)
            {
                store.Feedbacks.Add(body);
            }
            return Reply.Ok(null);
        }

        // {CurrentVersion, CurrentPlatform, unityVersion, channel} -> the newest version, Upgrade when it is newer than the caller's.
        static Reply BuildVersion(Store store, JsonElement body)
        {
            double current;
            double.TryParse(Api.Str(body, "CurrentVersion"), NumberStyles.Float, CultureInfo.InvariantCulture, out current);
            lock (store.Sync)
            {
                BuildVersion newest = store.Versions.OrderByDescending(v => v.VersionCode).FirstOrDefault();
                bool upgrade = newest != null && double.Parse(newest.VersionName, CultureInfo.InvariantCulture) > current;
                return Reply.Ok(new
                {
                    Upgrade = upgrade,
                    UpgradeForced = upgrade && newest.UpgradeForced,
                    VersionCode = newest?.VersionCode ?? 0,
                    VersionName = newest?.VersionName ?? "",
                    DownloadUrl = newest?.DownloadUrl ?? "",
                    UpgradeMsgs = newest?.UpgradeMsgs ?? ""
                });
            }
        }
        #endregion
    }
}
