// Part of the stand-in for the app's web API: the page the older upload flow previews (UIShare), built from what
// its URL carries: the title, description and introduction, the pictures (the screenshots the flow sends as
// VideoURL, ImgURL, the course's TvThumb), the voice note and the template's background (bg).
using System;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Server
{
    public static class ArtworkPageRoutes
    {
        public static void Map(IEndpointRouteBuilder app)
        {
            app.MapGet("/web/Artwork", (HttpContext context) =>
            {
                IQueryCollection q = context.Request.Query;
                Func<string, string> e = name => WebUtility.HtmlEncode(q[name].ToString());
                string pictures = string.Concat(string.Join("|", q["VideoURL"], q["ImgURL"], q["TvThumb"])
                    .Split('|', StringSplitOptions.RemoveEmptyEntries).Select(u => "<img src=\"" + WebUtility.HtmlEncode(u) + "\">"));
                string audio = string.IsNullOrEmpty(q["AudioURL"]) ? "" : "<audio src=\"" + e("AudioURL") + "\"></audio>";
                return WebRoutes.Page(q["Title"], "<div class=\"" + e("bg") + "\"><p>" + e("Describ") + "</p><p>" + e("Introduce") + "</p>" + pictures + audio + "</div>");
            });
        }
    }
}
