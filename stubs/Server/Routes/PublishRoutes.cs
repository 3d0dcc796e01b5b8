// Part of the stand-in for the app's web API: publishing routes (a work published or saved, a file uploaded).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Routing;

namespace Server
{
    public static class PublishRoutes
    {
        public static void Map(IEndpointRouteBuilder app, Store store)
        {
            // 创客秀, and the older upload flow's work.
            Api.Map(app, "PublicH5Work", call => Save(store, call));
            Api.Map(app, "SaveH5Work", call => Save(store, call));
            Api.MapForm(app, "UploadFile", (call, file) => Upload(store, call, file));
        }

        // A new published work of the child: its pictures are the photos ("u1|u2"; the older flow sends its screenshots
        // as VideoURL), the first being its thumb; CreativeTheme is its one theme; no name is the course's title.
        static Reply Save(Store store, Call call)
        {
            JsonElement b = call.Body;
            string video = Api.Str(b, "VideoURL") ?? "";
            List<string> images = Keys(Api.Str(b, "ImgURL"), call.BaseUrl);
            if (images.Count == 0)
            {
                images = Keys(video, call.BaseUrl);
                video = "";
            }
            lock (store.Sync)
            {
                Infant infant = store.Infant(Api.Int(b, "InfantId"));
                if (infant == null || images.Count == 0)
                {
                    return Reply.Fail(infant == null ? "宝宝信息不存在" : "请添加作品照片");
                }
                int courseId = Api.Int(b, "CourseId");
                int theme = Api.Int(b, "CreativeTheme");
                string videoKey = Key(video, call.BaseUrl);
                Work w = new Work
                {
                    Id = store.Works.Max(x => x.Id) + 1,
                    InfantId = infant.Id,
                    CourseId = courseId,
                    Name = Api.Str(b, "Name") ?? store.Courses.FirstOrDefault(c => c.Id == courseId)?.Title ?? "",
                    Describ = Api.Str(b, "Describ") ?? "",
                    ImgURL = images,
                    Thumb = images[0],
                    VideoURL = videoKey == video ? video : call.BaseUrl + "oss/" + videoKey,
                    AudioURL = Api.Str(b, "AudioURL") ?? "",
                    MusicId = Api.Int(b, "MusicId"),
                    TemplateId = Api.Int(b, "TemplateId"),
                    Themes = theme > 0 ? new List<int> { theme } : new List<int>(),
                    AddDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                };
                store.Works.Add(w);
                return Reply.Ok(new { w.Id, Thumb = call.BaseUrl + "oss/" + w.Thumb, w.Describ, w.Name });
            }
        }

        // The storage key of a URL of this server's object storage, as the OSS client makes it ("https://{bucket}.{endpoint}/{key}",
        // the endpoint being this server's /oss) or as UploadFile answers it (/oss/{bucket}/{key}); another URL stays as it is.
        static string Key(string url, string baseUrl)
        {
            string oss = baseUrl + "oss/";
            string client = "https://childmaker." + oss;
            return url.StartsWith(client) ? "childmaker/" + url.Substring(client.Length) : url.StartsWith(oss) ? url.Substring(oss.Length) : url;
        }

        static List<string> Keys(string urls, string baseUrl)
        {
            return (urls ?? "").Split('|', StringSplitOptions.RemoveEmptyEntries).Select(u => Key(u, baseUrl)).ToList();
        }

        // The file is kept in the object storage and served from there.
        static Reply Upload(Store store, Call call, byte[] file)
        {
            if (file == null || file.Length == 0)
            {
                return Reply.Fail("002");
            }
            string key = "childmaker/Upload/" + DateTime.Now.ToString("yyyy/MM/") + Guid.NewGuid().ToString("N");
            store.Objects[key] = file;
            return Reply.Ok(new { FileUrl = call.BaseUrl + "oss/" + key });
        }
    }
}
