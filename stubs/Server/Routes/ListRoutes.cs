// Part of the stand-in for the app's web API: search, news, and the "me" lists (collections, likes, my works,
// comments), the kindergarten's creative library and a course's award works.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Routing;

namespace Server
{
    public static class ListRoutes
    {
        public static void Map(IEndpointRouteBuilder app, Store store)
        {
            Api.Map(app, "SearchByKeyWord", call => Locked(store, () => Search(store, call)));
            Api.Map(app, "GetNews", call => Locked(store, () => News(store, call)));
            Api.Map(app, "InfantCollectionList", call => Locked(store, () => CollectionList(store, call)));
            Api.Map(app, "InfantCollectionAdd", call => Locked(store, () => Toggle(store, store.Collections, call, w => w.CollectionCount++, w => w.CollectionCount--)));
            Api.Map(app, "InfantLikeAdd", call => Locked(store, () => Toggle(store, store.Likes, call, w => w.LikeCount++, w => w.LikeCount--)));
            Api.Map(app, "GetMyH5WorkList", call => Locked(store, () => MyWorks(store, call)));
            Api.Map(app, "MyArtWorkDelete", call => Locked(store, () => DeleteWork(store, call)));
            Api.Map(app, "CommentMyList", call => Locked(store, () => Comments(store, call)));
            Api.Map(app, "CreativeWork", call => Locked(store, () => Reply.Ok(LibraryWorks(store)
                .Where(w => Api.Int(call.Body, "OrganId") > 0 && store.Infant(w.InfantId).OrganId == Api.Int(call.Body, "OrganId"))
                .Select(w => new
                {
                    w.Id,
                    ImgURL = call.BaseUrl + "oss/" + w.Thumb,
                    CourseTitle = store.Courses.FirstOrDefault(c => c.Id == w.CourseId)?.Title ?? "",
                    InfantName = store.Infant(w.InfantId).Name,
                    OrganName = store.Organs.FirstOrDefault(o => o.Id == store.Infant(w.InfantId).OrganId)?.Name ?? "",
                    w.InfantId,
                    w.CourseId
                }).ToList())));
            Api.Map(app, "GetH5WorkInfo", call => Locked(store, () => WorkInfo(store, call)));
            Api.Map(app, "GetAwardWork", call => Locked(store, () => Reply.Ok(LibraryWorks(store)
                .Where(w => w.CourseId == Api.Int(call.Body, "CourseId"))
                .Select(w => new { Thumb = call.BaseUrl + "oss/" + w.Thumb, Introduce = w.Describ }).ToList())));
        }

        static Reply Locked(Store store, Func<Reply> handler)
        {
            lock (store.Sync)
            {
                return handler();
            }
        }

        // The published works that joined the creative library, of children in a kindergarten.
        static IEnumerable<Work> LibraryWorks(Store store)
        {
            return store.Works.Where(w => w.Published && w.IsCreativeLibrary == 1 && store.Infant(w.InfantId) != null);
        }

        // A page of a list as the lists read it: the paging numbers echoed and the page's rows under rowsName.
        static Dictionary<string, object> Page<T>(Call call, List<T> all, int size, string rowsName, Func<T, object> row)
        {
            int index = Math.Max(1, Api.Int(call.Body, "PageIndex", 1));
            size = Math.Max(1, Api.Int(call.Body, "PageSize", size));
            return new Dictionary<string, object>
            {
                { "PageIndex", index },
                { "PageSize", size },
                { "TotalPages", (all.Count + size - 1) / size },
                { "TotalCount", all.Count },
                { rowsName, all.Skip((index - 1) * size).Take(size).Select(row).ToList() }
            };
        }

        #region search, news
        // Groups of the courses (0), works (1) and news (2) that hold the keyword; a course the child has not
        // unlocked is CourseIsLook -1. Works are those the child's kindergarten shows (its own without one).
        static Reply Search(Store store, Call call)
        {
            string key = Api.Str(call.Body, "KeyWord");
            int infantId = Api.Int(call.Body, "InfantId");
            int organId = Api.Int(call.Body, "OrganId");
            Func<string, bool> hit = s => !string.IsNullOrEmpty(key) && s != null && s.Contains(key, StringComparison.OrdinalIgnoreCase);
            List<object>[] groups =
            {
                store.Courses.Where(c => hit(c.Title)).Select(c => (object)new
                {
                    c.Id,
                    Thumb = call.BaseUrl + "oss/childmaker/CourseResourcesFile/Images/AppCourseThumbs/portrait/" + c.Id + ".png",
                    c.Title,
                    Intro = "",
                    AddUser = "",
                    CourseTitle = c.Title,
                    CourseLevels = c.Levels.ToString(),
                    AddDateTime = "",
                    CourseIsLook = store.Unlocked(infantId, c) ? 0 : -1,
                    SearchType = 0
                }).ToList(),
                store.Works.Where(w => w.Published && (organId > 0 ? store.Infant(w.InfantId)?.OrganId == organId : w.InfantId == infantId)
                    && (hit(w.Name) || hit(w.Describ))).OrderByDescending(w => w.AddDateTime).Select(w => (object)new
                {
                    w.Id,
                    Thumb = call.BaseUrl + "oss/" + w.Thumb,
                    Title = w.Name,
                    Intro = w.Describ,
                    AddUser = store.Infant(w.InfantId)?.Name ?? "",
                    CourseTitle = store.Courses.FirstOrDefault(c => c.Id == w.CourseId)?.Title ?? "",
                    CourseLevels = store.Courses.FirstOrDefault(c => c.Id == w.CourseId)?.Levels.ToString() ?? "",
                    w.AddDateTime,
                    CourseIsLook = 0,
                    SearchType = 1
                }).ToList(),
                store.News.Where(n => hit(n.Title) || hit(n.Contents)).Select(n => (object)new
                {
                    n.Id,
                    Thumb = n.Thumb == "" ? "" : call.BaseUrl + "oss/" + n.Thumb,
                    n.Title,
                    n.Intro,
                    AddUser = "",
                    CourseTitle = "",
                    CourseLevels = "",
                    AddDateTime = n.EditDate,
                    CourseIsLook = 0,
                    SearchType = 2
                }).ToList()
            };
            // Each group pages its rows; TotalPages is that of the longest group.
            int index = Math.Max(1, Api.Int(call.Body, "PageIndex", 1));
            int size = Math.Max(1, Api.Int(call.Body, "PageSize", 100));
            string[] names = { "课程", "作品", "新闻" };
            return Reply.Ok(new
            {
                PageIndex = index,
                PageSize = size,
                TotalPages = (groups.Max(g => g.Count) + size - 1) / size,
                TotalCount = groups.Sum(g => g.Count),
                Groups = Enumerable.Range(0, 3).Where(i => groups[i].Count > (index - 1) * size)
                    .Select(i => new { SearchTypeName = names[i], SearchType = i, Rows = groups[i].Skip((index - 1) * size).Take(size).ToList() }).ToList()
            });
        }

        // A news item by Id; without one, the latest.
        static Reply News(Store store, Call call)
        {
            int id = Api.Int(call.Body, "Id", -1);
            News n = id < 0 ? store.News.OrderByDescending(x => x.EditDate).FirstOrDefault() : store.News.FirstOrDefault(x => x.Id == id);
            return n == null ? Reply.Fail("新闻不存在")
                : Reply.Ok(new { n.Id, n.Title, n.Contents, Thunb = n.Thumb == "" ? "" : call.BaseUrl + "oss/" + n.Thumb, n.EditDate, n.Intro });
        }
        #endregion

        #region collections, likes
        // The child's collections, newest first, with what each one holds.
        static Reply CollectionList(Store store, Call call)
        {
            List<Collection> rows = store.Collections.Where(c => c.InfantId == Api.Int(call.Body, "InfantId")).OrderByDescending(c => c.Id).ToList();
            return Reply.Ok(Page(call, rows, 10, "InfantCollectionList", c =>
            {
                Work w = c.Type == 0 ? store.Works.FirstOrDefault(x => x.Id == c.ContentId) : null;
                News n = c.Type == 0 ? null : store.News.FirstOrDefault(x => x.Id == c.ContentId);
                Infant author = w == null ? null : store.Infant(w.InfantId);
                Course course = w == null ? null : store.Courses.FirstOrDefault(x => x.Id == w.CourseId);
                string thumb = w?.Thumb ?? n?.Thumb ?? "";
                return new
                {
                    c.Id,
                    c.ContentId,
                    Avatar = author?.Avatar ?? "",
                    AddUser = author?.Name ?? "",
                    Levels = course?.Levels.ToString() ?? "",
                    CourseTitle = course?.Title ?? "",
                    OrganName = store.Organs.FirstOrDefault(o => o.Id == author?.OrganId)?.Name ?? "",
                    AddDateTime = w?.AddDateTime ?? n?.EditDate ?? "",
                    Thumb = thumb == "" ? "" : call.BaseUrl + "oss/" + thumb,
                    Title = w?.Name ?? n?.Title ?? "",
                    Intro = w?.Describ ?? n?.Intro ?? "",
                    c.Type
                };
            }));
        }

        // {InfantId, Type, ContentID}: collects (or likes) the work or news item, or takes that back when the
        // child already has; answers the row's Id. A work's count follows.
        static Reply Toggle(Store store, List<Collection> list, Call call, Action<Work> added, Action<Work> removed)
        {
            int infantId = Api.Int(call.Body, "InfantId");
            int type = Api.Int(call.Body, "Type");
            int contentId = Api.Int(call.Body, "ContentID");
            Work work = type == 0 ? store.Works.FirstOrDefault(w => w.Id == contentId && w.Published) : null;
            Collection row = list.FirstOrDefault(c => c.InfantId == infantId && c.Type == type && c.ContentId == contentId);
            store.LastCollectionId = Math.Max(store.LastCollectionId, store.Collections.Concat(store.Likes).Select(c => c.Id).DefaultIfEmpty().Max());
            if (row != null)
            {
                list.Remove(row);
                if (work != null)
                {
                    removed(work);
                }
                return Reply.Ok(new { row.Id });
            }
            if (store.Infant(infantId) == null || (work == null && (type == 0 || !store.News.Any(n => n.Id == contentId))))
            {
                return Reply.Fail("内容不存在");
            }
            row = new Collection { Id = ++store.LastCollectionId, InfantId = infantId, Type = type, ContentId = contentId, AddDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") };
            list.Add(row);
            if (work != null)
            {
                added(work);
            }
            return Reply.Ok(new { row.Id });
        }
        #endregion

        #region my works
        // The child's published works, newest first; the tips name its works that joined the creative
        // library since it last looked.
        static Reply MyWorks(Store store, Call call)
        {
            int infantId = Api.Int(call.Body, "InfantId");
            List<Work> works = store.Works.Where(w => w.InfantId == infantId && w.Published).OrderByDescending(w => w.AddDateTime).ToList();
            List<Work> joined = works.Where(w => w.IsCreativeLibrary == 1 && !w.LibraryTipRead).ToList();
            joined.ForEach(w => w.LibraryTipRead = true);
            Dictionary<string, object> page = Page(call, works, 10, "Rows", w => HomeRoutes.Row(store, w, call.BaseUrl));
            page["CreativeLibraryTips"] = new { IsHasTips = joined.Count > 0, H5WorkTitles = joined.Select(w => w.Name).ToList() };
            return Reply.Ok(page);
        }

        // {Id}: a work of the caller's child (by user token) is removed, with the collections of it.
        static Reply DeleteWork(Store store, Call call)
        {
            int id = Api.Int(call.Body, "Id");
            Account account = store.Accounts.FirstOrDefault(a => a.UserToken != null && a.UserToken == call.UserToken);
            Work work = store.Works.FirstOrDefault(w => w.Id == id);
            if (account == null || work == null || store.Infant(work.InfantId)?.AccountId != account.Id)
            {
                return Reply.Fail("作品不存在");
            }
            store.Works.Remove(work);
            store.Collections.RemoveAll(c => c.Type == 0 && c.ContentId == id);
            return Reply.Ok(null);
        }

        // {InfantId, CourseId}: the child's work of the course.
        static Reply WorkInfo(Store store, Call call)
        {
            Work w = store.Works.LastOrDefault(x => x.Published && x.InfantId == Api.Int(call.Body, "InfantId") && x.CourseId == Api.Int(call.Body, "CourseId"));
            return w == null ? Reply.Fail("作品不存在")
                : Reply.Ok(new { w.Name, w.VideoURL, w.AudioURL, w.MusicId, w.TemplateId, w.Describ, Thumb = call.BaseUrl + "oss/" + w.Thumb });
        }
        #endregion

        #region comments
        // SearchType 0: the comments to the child (reading them clears its unread count); 1: those it wrote.
        static Reply Comments(Store store, Call call)
        {
            int infantId = Api.Int(call.Body, "InfantId");
            bool mine = Api.Int(call.Body, "SearchType") == 1;
            List<Comment> list = store.Comments.Where(c => mine ? c.FromInfantId == infantId : c.ToInfantId == infantId).OrderByDescending(c => c.Date).ToList();
            List<object> rows = list.Select(c => (object)new
            {
                c.Id,
                OwnerAvatar = store.Infant(c.FromInfantId)?.Avatar ?? "",
                OwnerUserName = store.Infant(c.FromInfantId)?.Name ?? "",
                OwnerUserId = c.FromInfantId.ToString(),
                ToUserName = store.Infant(c.ToInfantId)?.Name ?? "",
                ToUserId = c.ToInfantId.ToString(),
                ContentTitle = c.ContentType == 0 ? store.Works.FirstOrDefault(w => w.Id == c.ContentId)?.Name ?? "" : store.News.FirstOrDefault(n => n.Id == c.ContentId)?.Title ?? "",
                CommentText = c.Text,
                c.ContentId,
                c.ContentType,
                CommentDate = c.Date
            }).ToList();
            if (!mine)
            {
                list.ForEach(c => c.Read = true);
            }
            return Reply.Ok(new { CommentList = rows });
        }
        #endregion
    }
}
