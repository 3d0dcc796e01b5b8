// Part of the stand-in for the app's web API: the course routes (course lists and pages, unlocking by code,
// progress, the drawing course's AR books and games, the AR game menu), the games' web page and the
// object storage's configuration.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Server
{
    public static class CourseRoutes
    {
        // The key strings the app names: AliyunOssConfig decrypts the storage configuration with the first;
        // the drawing course's games and a course page's game encrypt the access token with the others.
        const string OssKey = "<AES_KEY_PLACEHOLDER>";
        static readonly string[] TokenKeys = { "YOUR_AES_KEY", "<AES_KEY>" };

        static readonly JsonSerializerOptions ModeJson = new JsonSerializerOptions(Api.Json) { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };

        public static void Map(IEndpointRouteBuilder app, Store store)
        {
            Api.Map(app, "SearchCourseCardList", call => Synced(store, () => Reply.Ok(store.Courses
                .Where(c => c.CourseType == Api.Int(call.Body, "CourseType") && c.Levels == Api.Int(call.Body, "LevelId")
                    && (Api.Str(call.Body, "ARFilter") != "true" || c.ARShowMode.Type == 0))
                .Select(c => Card(store, c, Api.Int(call.Body, "InfantId"), call.BaseUrl)).ToList())));
            Api.Map(app, "GetCourseContent", call => Synced(store, () => Content(store, call)));
            Api.Map(app, "CourseTaskComplete", call => Synced(store, () => TaskComplete(store, call)));
            Api.Map(app, "GetUnlockedCourseLevels", call => Synced(store, () => Reply.Ok(Levels(store, call).ToList())));
            Api.Map(app, "GetUnlockedCourseARMenuList", call => Synced(store, () => Reply.Ok(Levels(store, call)
                .SelectMany(l => store.CourseLevels.Where(x => x.CourseType == Api.Int(call.Body, "courseType") && x.Level == l))
                .Select(x => new { x.Theme, x.Level, x.CourseType }).ToList())));
            Api.Map(app, "ScanCourseCard", call => Synced(store, () => ScanCard(store, call)));
            Api.Map(app, "ScanCourseClassifyCard", call => Synced(store, () =>
                store.Redeem(Api.Int(call.Body, "InfantId"), Api.Str(call.Body, "ScanCode"), Api.Int(call.Body, "CourseType"), Api.Int(call.Body, "CourseLevel")) == null
                    ? Reply.Fail("兑换码无效或已被使用") : Reply.Ok(null)));
            Api.Map(app, "GetCourseDrawArList", call => Synced(store, () => Reply.Ok(store.Courses.Where(c => c.CourseType == 1 && c.ARShowMode.Type == 0)
                .Select(c => new
                {
                    c.Title,
                    Thumb = Oss(call.BaseUrl, "ARThumbs/portrait/", c),
                    CourseId = c.Id,
                    CourseLevel = c.Levels,
                    IsUnLock = store.Unlocked(Api.Int(call.Body, "InfantId"), c) ? 1 : 0
                }).ToList())));
            Api.Map(app, "GetCourseDrawH5List", call => Synced(store, () => Reply.Ok(store.Courses.Where(c => c.CourseType == 1 && c.ARShowMode.Type == 1)
                .Select(c => new { CourseId = c.Id, c.Title, GameUrl = Abs(call.BaseUrl, c.ARShowMode.Content), Thumb = Oss(call.BaseUrl, "AppCourseThumbs/portrait/", c) }).ToList())));
            Api.Map(app, "GetAliOssConfig", call => Reply.Ok(Aes(OssKey, JsonSerializer.Serialize(new
            {
                AccessKeyId = "stand-in",
                AccessKeySecret = "stand-in",
                EndPoint = call.BaseUrl + "oss",
                BucketName = "childmaker"
            }), true)));
            app.MapGet("/web/Game/{id:int}", (HttpContext context, int id) => Synced(store, () => Game(store, id, context.Request.Query["access_token"])));
        }

        static T Synced<T>(Store store, Func<T> answer)
        {
            lock (store.Sync)
            {
                return answer();
            }
        }

        static string Abs(string baseUrl, string url)
        {
            return url == null || url.StartsWith("http") ? url : baseUrl + url;
        }

        // The URL of a course's picture in a folder of the course files.
        static string Oss(string baseUrl, string folder, Course c)
        {
            return baseUrl + "oss/childmaker/CourseResourcesFile/Images/" + folder + c.Id + ".png";
        }

        // A course card as the lists and the course page read it. IsSaveH5Work: -1 locked, 0 open, 1 a work of it published.
        static object Card(Store store, Course c, int infantId, string baseUrl)
        {
            Func<int, int> done = type => store.CourseTasks.Any(t => t.InfantId == infantId && t.CourseId == c.Id && t.CompleteType == type) ? 1 : 0;
            ShowMode m = c.ARShowMode;
            return new
            {
                c.Id,
                c.Title,
                c.Levels,
                c.CourseType,
                c.Introduce,
                c.Advice,
                Thumb = Oss(baseUrl, "AppCourseThumbs/portrait/", c),
                TvThumb = Oss(baseUrl, "CourseTvThumbs/", c),
                c.CourseCode,
                ARName = c.CourseCode,
                c.CourseGroup,
                c.IsLib,
                ARShowMode = JsonSerializer.Serialize(new ShowMode { Type = m.Type, Content = Abs(baseUrl, m.Content), Title = m.Title, ScreenOrientation = m.ScreenOrientation }, ModeJson),
                IsSaveH5Work = !store.Unlocked(infantId, c) ? -1 : store.Works.Any(w => w.InfantId == infantId && w.CourseId == c.Id && w.Published) ? 1 : 0,
                CourseLastView = store.Infant(infantId)?.LastCourseId == c.Id ? 1 : 0,
                CourseComplete1 = done(0),
                CourseComplete2 = done(1),
                CourseComplete3 = done(2)
            };
        }

        // A course's page, for a course open to the child; it becomes the child's last viewed course.
        static Reply Content(Store store, Call call)
        {
            Infant infant = store.Infant(Api.Int(call.Body, "InfantId"));
            Course c = store.Courses.FirstOrDefault(x => x.Id == Api.Int(call.Body, "CourseId"));
            if (c == null || infant == null || !store.Unlocked(infant.Id, c))
            {
                return Reply.Fail(c == null ? "课程不存在" : "课程未解锁");
            }
            infant.LastCourseId = c.Id;
            // The parents' explanation video, where the course's files hold one.
            bool explain = store.Objects.ContainsKey("childmaker/CourseResourcesFile/" + c.Id + "/AR/video_explain.mp4");
            return Reply.Ok(new { Course = Card(store, c, infant.Id, call.BaseUrl), IsHasVideoExplain = explain });
        }

        static Reply TaskComplete(Store store, Call call)
        {
            CourseTask task = new CourseTask { InfantId = Api.Int(call.Body, "InfantId"), CourseId = Api.Int(call.Body, "CourseId"), CompleteType = Api.Int(call.Body, "CompleteType") };
            if (store.Infant(task.InfantId) == null || !store.Courses.Any(c => c.Id == task.CourseId))
            {
                return Reply.Fail("课程不存在");
            }
            if (!store.CourseTasks.Any(t => t.InfantId == task.InfantId && t.CourseId == task.CourseId && t.CompleteType == task.CompleteType))
            {
                store.CourseTasks.Add(task);
            }
            return Reply.Ok(null);
        }

        // The levels of a course type unlocked whole for the child.
        static IEnumerable<int> Levels(Store store, Call call)
        {
            return store.Unlocks.Where(u => u.InfantId == Api.Int(call.Body, "infantId") && u.CourseType == Api.Int(call.Body, "courseType") && u.CourseId == 0)
                .Select(u => u.Level).Distinct().OrderBy(l => l);
        }

        // A code read or typed for a course: an exchange code unlocks what it is for; a course's card code
        // answers its course when the child has it open.
        static Reply ScanCard(Store store, Call call)
        {
            int infantId = Api.Int(call.Body, "InfantId");
            ExchangeCode used = store.Redeem(infantId, Api.Str(call.Body, "CourseCode"));
            string code = (Api.Str(call.Body, "CourseCode") ?? "").Trim().ToLower();
            Course c = used == null ? store.Courses.FirstOrDefault(x => x.CourseCode.ToLower() == code)
                : store.Courses.Where(x => used.CourseId == 0 ? x.CourseType == used.CourseType && x.Levels == used.Level : x.Id == used.CourseId).OrderBy(x => x.Id).FirstOrDefault();
            if (c == null)
            {
                return Reply.Fail("课程二维码错误");
            }
            if (!store.Unlocked(infantId, c))
            {
                return Reply.Fail("课程未解锁");
            }
            return Reply.Ok(new { InfantId = infantId, CourseId = c.Id, CourseTitle = c.Title, CourseLevel = c.Levels });
        }

        // A game's page: the course's title, and the child's name when an access token names one.
        static IResult Game(Store store, int id, string token)
        {
            Course c = store.Courses.FirstOrDefault(x => x.Id == id && x.ARShowMode.Type == 1);
            string userToken = null;
            foreach (string key in TokenKeys)
            {
                try
                {
                    userToken = JsonDocument.Parse(Aes(key, token ?? "", false)).RootElement.GetProperty("UserToken").GetString();
                    break;
                }
                catch (Exception e) when (e is CryptographicException || e is FormatException || e is JsonException || e is KeyNotFoundException)
                {
                }
            }
            Account account = store.Accounts.FirstOrDefault(a => a.UserToken != null && a.UserToken == userToken);
            Infant infant = account == null ? null : store.Infants.FirstOrDefault(i => i.AccountId == account.Id);
            if (c == null)
            {
                return Results.NotFound();
            }
            return WebRoutes.Page(infant == null ? c.Title : c.Title + " - " + infant.Name, "");
        }

        // As the app's AesEncryptHelper: AES-256-CBC, key = SHA-256 of the key string, zero IV, PKCS7, Base64.
        static string Aes(string key, string text, bool encrypt)
        {
            using (System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
                return encrypt ? Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), new byte[16]))
                    : Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), new byte[16]));
            }
        }
    }
}
