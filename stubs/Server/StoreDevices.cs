// Part of the stand-in for the app's web API: the push devices it knows.
using System.Collections.Generic;

namespace Server
{
    public sealed partial class Store
    {
        public List<Device> Devices { get; set; } = new List<Device>();
    }

    // A phone's push registration id bound to a child.
    public sealed class Device
    {
        public string UniqueId { get; set; }
        public int InfantId { get; set; }
        public int PlatformType { get; set; }
    }
}
