// Part of the stand-in for the app's web API: the push devices bound to children (BindingDevice).
using System.Linq;
using Microsoft.AspNetCore.Routing;

namespace Server
{
    public static class DeviceRoutes
    {
        public static void Map(IEndpointRouteBuilder app, Store store)
        {
            Api.Map(app, "BindingDevice", call => Bind(store, call));
        }

        // OpType 0 binds the push registration id to the child, 1 unbinds it.
        static Reply Bind(Store store, Call call)
        {
            string uniqueId = Api.Str(call.Body, "UniqueId");
            int infantId = Api.Int(call.Body, "InfantId");
            lock (store.Sync)
            {
                if (store.Infant(infantId) == null || string.IsNullOrEmpty(uniqueId))
                {
                    return Reply.Fail("宝宝信息不存在");
                }
                store.Devices.RemoveAll(d => d.UniqueId == uniqueId);
                if (Api.Int(call.Body, "OpType") == 0)
                {
                    store.Devices.Add(new Device { UniqueId = uniqueId, InfantId = infantId, PlatformType = Api.Int(call.Body, "PlatformType") });
                }
                return Reply.Ok(null);
            }
        }
    }
}
