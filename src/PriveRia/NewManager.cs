/*
 * Stores news titles by integer id in one lazily created instance; Additem replaces any title
 * already under that id.
 */
using System.Collections.Generic;

namespace PriveRia
{
    // 首页新闻标题数据，按编号
    public class NewManager
    {
        private static NewManager instance;

        private readonly Dictionary<int, NewTitle> items = new Dictionary<int, NewTitle>();

        public static NewManager GetInstance()
        {
            if (instance == null)
            {
                instance = new NewManager();
            }
            return instance;
        }

        // 没有时为 null
        public NewTitle GetItem(int id)
        {
            NewTitle item;
            return items.TryGetValue(id, out item) ? item : null;
        }

        public void Additem(int id, NewTitle item)
        {
            items[id] = item;
        }

        public Dictionary<int, NewTitle> GetAll()
        {
            // The live dictionary is returned, so callers that change it change the stored titles.
            return items;
        }
    }
}
