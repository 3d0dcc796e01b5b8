// Part of the stand-in for the app's web API: publishing routes.
using Microsoft.AspNetCore.Routing;

namespace Server
{
    public static class PublishRoutes
    {
        public static void Map(IEndpointRouteBuilder app, Store store)
        {
        }
    }
}
