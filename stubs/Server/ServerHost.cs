// Part of the stand-in for the app's web API: builds, starts and stops the server.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;

namespace Server
{
    public sealed class ServerHost : IAsyncDisposable
    {
        readonly WebApplication app;

        // The bound address with a trailing slash, e.g. "http://127.0.0.1:43123/".
        public string BaseUrl { get; private set; }

        // The in-memory data, for tests to read what was stored.
        public Store Store { get; private set; }

        // While a test sets it, the server is down: every request answers 503 Service Unavailable.
        public bool Down { get; set; }

        ServerHost(WebApplication app, Store store)
        {
            this.app = app;
            Store = store;
        }

        // Starts the server in this process; port 0 picks a free port. Logs only warnings.
        public static ServerHost Start(string url = "http://127.0.0.1:0", string seedPath = null)
        {
            ServerHost host = Create(new[] { "--urls", url, "--Logging:LogLevel:Default=Warning" }, seedPath);
            host.app.StartAsync().GetAwaiter().GetResult();
            host.BaseUrl = host.app.Urls.First().TrimEnd('/') + "/";
            return host;
        }

        // The same setup for Program and for tests: args pass through (--urls), seed.json beside the program unless given.
        internal static ServerHost Create(string[] args, string seedPath)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            }
            WebApplication app = builder.Build();
            Store store = Store.Load(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            ServerHost host = new ServerHost(app, store);
            app.Use(async (context, next) =>
            {
                if (host.Down)
                {
                    context.Response.StatusCode = 503;
                    return;
                }
                await next();
            });

            // One line per area of the API.
            AccountRoutes.Map(app, store);
            StorageRoutes.Map(app, store);
            WebRoutes.Map(app, store);
            HomeRoutes.Map(app, store);
            ProfileRoutes.Map(app, store);
            CourseRoutes.Map(app, store);
            ListRoutes.Map(app, store);
            PublishRoutes.Map(app, store);
            ArtworkPageRoutes.Map(app);
            DeviceRoutes.Map(app, store);

            return host;
        }

        internal void Run()
        {
            app.Run();
        }

        public async ValueTask DisposeAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }
    }
}
