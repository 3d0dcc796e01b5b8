// Part of the stand-in for the app's web API: the data it serves, kept in memory.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Server
{
    // All data of the stand-in, read from seed.json at start. Each collection is a list property
    // named as in seed.json; a new collection is one more property here and one more key there.
    // Seeded accounts (plain passwords; seed.json holds their lowercase SHA1 hex):
    //   1: 13800000001 / 123456 (child 1, in kindergarten K1001)
    //   2: 13800000002 / abcdef (child 2, no kindergarten)
    //   3: 13800000003 / 111111 (no child)
    public sealed class Store
    {
        // Lock this while reading or changing the lists: requests come on many threads.
        public readonly object Sync = new object();

        public List<Account> Accounts { get; set; } = new List<Account>();
        public List<Infant> Infants { get; set; } = new List<Infant>();
        public List<Organ> Organs { get; set; } = new List<Organ>();

        public static Store Load(string path)
        {
            return JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store();
        }
    }

    public sealed class Account
    {
        public int Id { get; set; }
        public string Phone { get; set; }
        public string Password { get; set; } // lowercase hex SHA1 of the plain password
        public string UserToken { get; set; } // set by Login
    }

    public sealed class Infant
    {
        public int Id { get; set; }
        public int AccountId { get; set; }
        public string Name { get; set; }
        public string NickName { get; set; }
        public int Gender { get; set; } // 1 boy, 2 girl
        public string Birth { get; set; } // yyyy-MM-dd
        public string Avatar { get; set; } = "";
        public int OrganId { get; set; } // 0 = none
    }

    public sealed class Organ
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
