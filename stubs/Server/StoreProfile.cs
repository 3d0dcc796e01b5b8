// Part of the stand-in for the app's web API: the data of the account, child profile and settings routes.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Server
{
    public sealed partial class Store
    {
        // The SMS codes sent and not yet used, by phone: sign-up codes for new phones, reset codes for accounts.
        [JsonIgnore]
        public ConcurrentDictionary<string, string> Codes { get; } = new ConcurrentDictionary<string, string>();

        // The children's messages, the app's released versions, and the feedback sent from the help page.
        public List<Notify> Notifies { get; set; } = new List<Notify>();
        public List<BuildVersion> Versions { get; set; } = new List<BuildVersion>();
        public List<JsonElement> Feedbacks { get; set; } = new List<JsonElement>();
    }

    // A message to a child.
    public sealed class Notify
    {
        public int Id { get; set; }
        public int InfantId { get; set; }
        public string Title { get; set; }
        public string Contents { get; set; }
        public string AddDateTime { get; set; }
        public bool IsRead { get; set; }
    }

    // A released version of the app; the one with the highest VersionCode is the newest.
    public sealed class BuildVersion
    {
        public int VersionCode { get; set; }
        public string VersionName { get; set; }
        public bool UpgradeForced { get; set; }
        public string DownloadUrl { get; set; }
        public string UpgradeMsgs { get; set; }
    }
}
