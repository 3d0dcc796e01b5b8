// Part of the stand-in for the app's web API: the home screen's routes (works feed, themes, banners,
// reports, the free course, analytics).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Routing;

namespace Server
{
    public static class HomeRoutes
    {
        public static void Map(IEndpointRouteBuilder app, Store store)
        {
            Api.Map(app, "GetOrganH5WorkList", call => WorkList(store, call));
            Api.Map(app, "GetH5WorkCreativeTheme", call => Reply.Ok(store.Themes.Select(t => new { t.Id, t.Name })));
            Api.Map(app, "GetBanners", call => Banners(store, call));
            Api.Map(app, "FeedBackReportAdd", call => Keep(store, store.Reports, call));
            Api.Map(app, "Api_AddEventAnalytics", call => Keep(store, store.Events, call));
            Api.Map(app, "CheckApplicationTips", call => ApplicationTips(store, call));
            Api.Map(app, "CheckReciveCourse", call => CheckFreeCourse(store, call));
            Api.Map(app, "ReciveCourse", call => ClaimFreeCourse(store, call));
        }

        // The works a child sees: published works of its kindergarten (its own when it has none), a page at a time;
        // of a theme, of courses of a level, of courses of the groups named ("QS01,QS02") when asked.
        static Reply WorkList(Store store, Call call)
        {
            int pageIndex = Math.Max(1, Api.Int(call.Body, "PageIndex", 1));
            int pageSize = Math.Max(1, Api.Int(call.Body, "PageSize", 5));
            int themeId = Api.Int(call.Body, "CreativeThemeId");
            int level = Api.Int(call.Body, "CourseLevelsId");
            string[] groups = (Api.Str(call.Body, "CourseGroups") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            int sort = Api.Int(call.Body, "SortType");
            lock (store.Sync)
            {
                Infant me = store.Infant(Api.Int(call.Body, "InfantId"));
                IEnumerable<Work> works = store.Works.Where(w => w.Published && (me != null && me.OrganId > 0
                    ? store.Infant(w.InfantId)?.OrganId == me.OrganId
                    : w.InfantId == me?.Id));
                if (themeId > 0)
                {
                    works = works.Where(w => w.Themes.Contains(themeId));
                }
                Func<Work, Course> course = w => store.Courses.FirstOrDefault(c => c.Id == w.CourseId);
                if (level > 0)
                {
                    works = works.Where(w => course(w)?.Levels == level);
                }
                if (groups.Length > 0)
                {
                    works = works.Where(w => groups.Contains(course(w)?.CourseGroup));
                }
                // 1: the most active first; else the newest first (a featured work only wears its badge).
                works = sort == 1 ? works.OrderByDescending(w => w.ReadCount + w.LikeCount) : works.OrderByDescending(w => w.AddDateTime);
                List<Work> all = works.ToList();
                return Reply.Ok(new
                {
                    PageIndex = pageIndex,
                    PageSize = pageSize,
                    TotalPages = (all.Count + pageSize - 1) / pageSize,
                    TotalCount = all.Count,
                    Rows = all.Skip((pageIndex - 1) * pageSize).Take(pageSize).Select(w => Row(store, w, call.BaseUrl)).ToList()
                });
            }
        }

        // A work as the lists show it.
        internal static object Row(Store store, Work w, string baseUrl)
        {
            Infant author = store.Infant(w.InfantId);
            Organ organ = author == null ? null : store.Organs.FirstOrDefault(o => o.Id == author.OrganId);
            Course course = store.Courses.FirstOrDefault(c => c.Id == w.CourseId);
            return new
            {
                w.Id,
                Thumb = baseUrl + "oss/" + w.Thumb,
                w.Name,
                AddUser = author?.Name ?? "",
                w.Describ,
                CourseTitle = course?.Title ?? "",
                CourseLevels = course == null ? "" : course.Levels.ToString(),
                w.AddDateTime,
                Avatar = author?.Avatar ?? "",
                OrganName = organ?.Name ?? "",
                w.CollectionCount,
                w.LikeCount,
                w.ReadCount,
                CollectionInfantCount = w.CollectionCount,
                LikeInfantCount = w.LikeCount,
                w.VideoURL,
                CreativeTheme = string.Join("|", w.Themes.Select(id => store.Themes.FirstOrDefault(t => t.Id == id)?.Name)),
                w.IsCreativeLibrary,
                w.IsFeatured
            };
        }

        static Reply Banners(Store store, Call call)
        {
            return Reply.Ok(store.Banners.Select(b => new
            {
                b.ID,
                ImageUrl = call.BaseUrl + "oss/" + b.ImageUrl,
                Url = b.Url.StartsWith("http") ? b.Url : call.BaseUrl + b.Url,
                b.Type,
                b.Title,
                b.Description
            }));
        }

        static Reply Keep(Store store, List<JsonElement> list, Call call)
        {
            lock (store.Sync)
            {
                list.Add(call.Body);
            }
            return Reply.Ok(null);
        }

        // 0 while the child has not claimed the free course, else 1.
        static Reply ApplicationTips(Store store, Call call)
        {
            lock (store.Sync)
            {
                Infant infant = store.Infant(Api.Int(call.Body, "InfantId"));
                return Reply.Ok(new { CourseReceiveStatus = infant == null || infant.ReceivedFreeCourse ? 1 : 0 });
            }
        }

        static Reply CheckFreeCourse(Store store, Call call)
        {
            lock (store.Sync)
            {
                Infant infant = store.Infant(Api.Int(call.Body, "InfantId"));
                if (infant == null)
                {
                    return Reply.Fail("宝宝信息不存在");
                }
                return Reply.Ok(new
                {
                    ReceiveType = store.FreeCourse.CourseType,
                    ReceiveStatus = infant.ReceivedFreeCourse ? 1 : 0,
                    store.FreeCourse.Description
                });
            }
        }

        // Claiming unlocks the free course's level; a child claims it once.
        static Reply ClaimFreeCourse(Store store, Call call)
        {
            lock (store.Sync)
            {
                Infant infant = store.Infant(Api.Int(call.Body, "InfantId"));
                if (infant == null)
                {
                    return Reply.Fail("宝宝信息不存在");
                }
                if (infant.ReceivedFreeCourse)
                {
                    return Reply.Fail("您已经领取过免费课程了");
                }
                infant.ReceivedFreeCourse = true;
                store.Unlocks.Add(new Unlock { InfantId = infant.Id, CourseType = store.FreeCourse.CourseType, Level = store.FreeCourse.Level });
                return Reply.Ok(null);
            }
        }
    }
}
