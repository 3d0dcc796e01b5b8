// Part of the stand-in for the app's web API: the data it serves, kept in memory.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Server
{
    // All data of the stand-in, read from seed.json at start. Each collection is a list property
    // named as in seed.json; a new collection is one more property here and one more key there.
    // Seeded accounts (plain passwords; seed.json holds their lowercase SHA1 hex):
    //   1: 13800000001 / 123456 (child 1, in kindergarten K1001)
    //   2: 13800000002 / abcdef (child 2, no kindergarten)
    //   3: 13800000003 / 111111 (no child)
    public sealed partial class Store
    {
        // Lock this while reading or changing the lists: requests come on many threads.
        public readonly object Sync = new object();

        public List<Account> Accounts { get; set; } = new List<Account>();
        public List<Infant> Infants { get; set; } = new List<Infant>();
        public List<Organ> Organs { get; set; } = new List<Organ>();
        public List<Course> Courses { get; set; } = new List<Course>();
        public List<Work> Works { get; set; } = new List<Work>();
        public List<Theme> Themes { get; set; } = new List<Theme>();
        public List<Banner> Banners { get; set; } = new List<Banner>();
        public List<News> News { get; set; } = new List<News>();
        // The free course every child may claim once, and what claiming it unlocks.
        public FreeCourse FreeCourse { get; set; } = new FreeCourse();
        public List<Unlock> Unlocks { get; set; } = new List<Unlock>();
        // What the app sent that is only kept: reports, analytics events.
        public List<JsonElement> Reports { get; set; } = new List<JsonElement>();
        public List<JsonElement> Events { get; set; } = new List<JsonElement>();

        public Infant Infant(int id)
        {
            return Infants.FirstOrDefault(i => i.Id == id);
        }

        // The object storage: "bucket/key" -> bytes, seeded from the folder "oss" beside seed.json.
        [JsonIgnore]
        public ConcurrentDictionary<string, byte[]> Objects { get; } = new ConcurrentDictionary<string, byte[]>();

        public static Store Load(string path)
        {
            Store store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store();
            string objects = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), "oss");
            if (Directory.Exists(objects))
            {
                foreach (string file in Directory.GetFiles(objects, "*", SearchOption.AllDirectories))
                {
                    store.Objects[Path.GetRelativePath(objects, file).Replace('\\', '/')] = File.ReadAllBytes(file);
                }
            }
            return store;
        }
    }

    public sealed partial class Account
    {
        public int Id { get; set; }
        public string Phone { get; set; }
        public string Password { get; set; } // lowercase hex SHA1 of the plain password
        public string UserToken { get; set; } // set by Login
    }

    public sealed partial class Infant
    {
        public int Id { get; set; }
        public int AccountId { get; set; }
        public string Name { get; set; }
        public string NickName { get; set; }
        public int Gender { get; set; } // 1 boy, 2 girl
        public string Birth { get; set; } // yyyy-MM-dd
        public string Avatar { get; set; } = "";
        public int OrganId { get; set; } // 0 = none
        public bool ReceivedFreeCourse { get; set; }
    }

    public sealed partial class Organ
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public sealed partial class Course
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int Levels { get; set; }
        public int CourseType { get; set; } // 0 巧思, 1 神笔
    }

    // A child's work; Thumb is an object storage key, themes are Theme ids.
    public sealed partial class Work
    {
        public int Id { get; set; }
        public int InfantId { get; set; }
        public int CourseId { get; set; }
        public string Name { get; set; }
        public string Describ { get; set; }
        public string Thumb { get; set; }
        public string VideoURL { get; set; } = "";
        public List<int> Themes { get; set; } = new List<int>();
        public string AddDateTime { get; set; }
        public int ReadCount { get; set; }
        public int LikeCount { get; set; }
        public int CollectionCount { get; set; }
        public int IsFeatured { get; set; }
        public int IsCreativeLibrary { get; set; }
        public bool Published { get; set; } = true;
    }

    public sealed partial class Theme
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    // Type 1 shows a work (ID is the work's id), other types a web page (Url, relative to the server).
    public sealed partial class Banner
    {
        public int ID { get; set; }
        public int Type { get; set; }
        public string ImageUrl { get; set; }
        public string Url { get; set; } = "";
        public string Title { get; set; }
        public string Description { get; set; }
    }

    public sealed partial class News
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Contents { get; set; }
    }

    public sealed partial class FreeCourse
    {
        public string Description { get; set; }
        public int CourseType { get; set; }
        public int Level { get; set; }
    }

    // A course level a child may open.
    public sealed partial class Unlock
    {
        public int InfantId { get; set; }
        public int CourseType { get; set; }
        public int Level { get; set; }
    }
}
