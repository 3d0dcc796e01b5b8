// Part of the stand-in for the app's web API: List routes.
using Microsoft.AspNetCore.Routing;

namespace Server
{
    public static class ListRoutes
    {
        public static void Map(IEndpointRouteBuilder app, Store store)
        {
        }
    }
}
