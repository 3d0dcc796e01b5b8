// Part of the stand-in for the app's web API: account routes (Login, GetAccount).
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using Microsoft.AspNetCore.Routing;

namespace Server
{
    public static class AccountRoutes
    {
        public static void Map(IEndpointRouteBuilder app, Store store)
        {
            Api.Map(app, "Login", call => Login(store, call.Body));
            Api.Map(app, "GetAccount", call => GetAccount(store, call.Body));
        }

        // {Phone, Password (SHA1 hex), RegionCode} -> LoginSucc, AccountId, UserToken.
        static Reply Login(Store store, JsonElement body)
        {
            string phone = Api.Str(body, "Phone");
            string password = Api.Str(body, "Password");
            lock (store.Sync)
            {
                Account account = store.Accounts.FirstOrDefault(a => a.Phone == phone);
                if (account == null || password == null
                    || !string.Equals(account.Password, password, StringComparison.OrdinalIgnoreCase))
                {
                    return Reply.Ok(new { LoginSucc = false });
                }
                account.UserToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
                return Reply.Ok(new { LoginSucc = true, AccountId = account.Id.ToString(), UserToken = account.UserToken });
            }
        }

        // {AccountId} -> the account with its latest child and the child's kindergarten, flat.
        static Reply GetAccount(Store store, JsonElement body)
        {
            int id = Api.Int(body, "AccountId", -1);
            lock (store.Sync)
            {
                Account account = store.Accounts.FirstOrDefault(a => a.Id == id);
                if (account == null)
                {
                    return Reply.Fail("002");
                }
                Infant infant = store.Infants.LastOrDefault(i => i.AccountId == id);
                Organ organ = infant == null ? null : store.Organs.FirstOrDefault(o => o.Id == infant.OrganId);
                return Reply.Ok(new
                {
                    AccountId = account.Id.ToString(),
                    Phone = account.Phone,
                    InfantId = infant == null ? "" : infant.Id.ToString(),
                    Name = infant == null ? "" : infant.Name,
                    NickName = infant == null ? "" : infant.NickName,
                    Gender = infant == null ? 0 : infant.Gender,
                    Birth = infant == null ? "" : infant.Birth,
                    Avatar = infant == null ? "" : infant.Avatar ?? "",
                    OrganId = organ == null ? "0" : organ.Id.ToString(),
                    OrganCode = organ == null ? "" : organ.Code,
                    OrganName = organ == null ? "" : organ.Name,
                    UnReadMsgCount = infant == null ? 0 : store.Notifies.Count(n => n.InfantId == infant.Id && !n.IsRead),
                    UnReadCommentCount = infant == null ? 0 : store.Comments.Count(c => c.ToInfantId == infant.Id && !c.Read),
                    UnReadCreativeLibraryCount = infant == null ? 0 : store.Works.Count(w => w.InfantId == infant.Id && w.IsCreativeLibrary == 1 && !w.LibraryTipRead)
                });
            }
        }
    }
}
