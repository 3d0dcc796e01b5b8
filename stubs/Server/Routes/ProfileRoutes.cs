// Part of the stand-in for the app's web API: account, child profile and settings routes.
using Microsoft.AspNetCore.Routing;

namespace Server
{
    public static class ProfileRoutes
    {
        public static void Map(IEndpointRouteBuilder app, Store store)
        {
        }
    }
}
