// Part of the stand-in for the app's web API: its object storage (the Aliyun OSS the app uploads to and
// downloads course files and images from), path style: /oss/{bucket}/{key}.
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.StaticFiles;

namespace Server
{
    public static class StorageRoutes
    {
        static readonly FileExtensionContentTypeProvider types = new FileExtensionContentTypeProvider();

        public static void Map(IEndpointRouteBuilder app, Store store)
        {
            app.MapMethods("/oss/{**path}", new[] { "GET", "HEAD" }, (HttpContext context, string path) =>
            {
                byte[] bytes;
                if (!store.Objects.TryGetValue(path, out bytes))
                {
                    return Results.NotFound();
                }
                string type;
                return Results.Bytes(bytes, types.TryGetContentType(path, out type) ? type : "application/octet-stream");
            });
            app.MapPut("/oss/{**path}", async (HttpContext context, string path) =>
            {
                using (MemoryStream body = new MemoryStream())
                {
                    await context.Request.Body.CopyToAsync(body);
                    store.Objects[path] = body.ToArray();
                }
                return Results.Ok();
            });
        }
    }
}
