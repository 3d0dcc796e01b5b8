// Part of the stand-in for the app's web API: Course routes.
using Microsoft.AspNetCore.Routing;

namespace Server
{
    public static class CourseRoutes
    {
        public static void Map(IEndpointRouteBuilder app, Store store)
        {
        }
    }
}
