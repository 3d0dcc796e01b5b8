// Part of the stand-in for the app's web API: the web site pages the app opens in its web view.
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Server
{
    public static class WebRoutes
    {
        public static void Map(IEndpointRouteBuilder app, Store store)
        {
            MapSites(app);
            app.MapGet("/web/Artwork/View/{id:int}", (HttpContext context, int id) =>
            {
                lock (store.Sync)
                {
                    Work work = store.Works.FirstOrDefault(w => w.Id == id && w.Published);
                    return work == null ? Results.NotFound()
                        : Page(work.Name, "<img src=\"" + Api.BaseUrl(context) + "oss/" + work.Thumb + "\"><p>" + WebUtility.HtmlEncode(work.Describ) + "</p>");
                }
            });
            app.MapGet("/web/News/View/{id:int}", (int id) =>
            {
                lock (store.Sync)
                {
                    News news = store.News.FirstOrDefault(n => n.Id == id);
                    return news == null ? Results.NotFound() : Page(news.Title, "<p>" + WebUtility.HtmlEncode(news.Contents) + "</p>");
                }
            });
        }

        // The company's sites that the app names (www.app-vendor.example, www.app-site.example) reach this
        // server through the PRIVERIA_PROXY setting; both serve the privacy agreement here.
        static void MapSites(IEndpointRouteBuilder app)
        {
            app.MapGet("/Privacy", () => Page("用户注册及使用APP隐私协议", "<p>我们重视儿童的隐私，只为提供服务收集必要的信息。</p>"));
        }

        // A page with its title (as text) and body (as HTML).
        internal static IResult Page(string title, string body)
        {
            string t = WebUtility.HtmlEncode(title);
            return Results.Content("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + t + "</title></head><body><h1>" + t + "</h1>" + body + "</body></html>", "text/html; charset=utf-8");
        }
    }
}
