/*
 * Keeps in-progress works in a dictionary keyed by int id, loaded once when the singleton is first
 * created. GetItem returns an existing entry or adds a new one. Save writes the whole dictionary
 * with LitJson under string keys, and Load reads the entries back with SimpleJSON by position,
 * taking each key from the work's own Id.
 */
using System.Collections.Generic;
using System.IO;
using LitJson;
using SimpleJSON;
using UnityEngine;

namespace PriveRia
{
    // 旧版创作流程（录音、截图、上传、分享）里正在制作的作品，按编号保存在数据目录的 ClassItems.json
    public class ClassManager
    {
        private static ClassManager instance;

        private readonly Dictionary<int, CourseInfo> items = new Dictionary<int, CourseInfo>();

        // 当前作品编号（4 为地球 AR 课程）
        public int nowId { get; set; }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "ClassItems.json"); }
        }

        public static ClassManager GetInstance()
        {
            if (instance == null)
            {
                instance = new ClassManager();
                instance.Load();
            }
            return instance;
        }

        // 取作品，没有时新建一个
        public CourseInfo GetItem(int id)
        {
            CourseInfo item;
            if (!items.TryGetValue(id, out item))
            {
                item = new CourseInfo();
                // Id holds the number as a string, e.g. 4 gives "4"; Load relies on it to rebuild
                // the key.
                item.Id = id + string.Empty;
                items[id] = item;
            }
            return item;
        }

        // 写入数据目录：{"编号": 作品, ...}
        public void Save()
        {
            Dictionary<string, CourseInfo> all = new Dictionary<string, CourseInfo>();
            foreach (KeyValuePair<int, CourseInfo> pair in items)
            {
                // Keys are converted to strings because JSON object keys are strings.
                all[pair.Key + string.Empty] = pair.Value;
            }
            File.WriteAllText(FilePath, JsonMapper.ToJson(all));
        }

        private void Load()
        {
            if (!File.Exists(FilePath))
            {
                return;
            }
            JSONNode all = JSONNode.Parse(File.ReadAllText(FilePath));
            for (int i = 0; i < all.Count; i++)
            {
                CourseInfo item = ClassRoomManager.ReadCourse(all[i]);
                items[GameUtility.ToInt(item.Id)] = item;
            }
        }
    }
}
