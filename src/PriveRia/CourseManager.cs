/*
 * Keeps course banner entries in one lazily created instance, keyed by integer id, filled through
 * Additem and read back by id, all at once or by count.
 */
using System.Collections.Generic;

namespace PriveRia
{
    // 首页轮播（课程横幅）数据，按编号
    public class CourseManager
    {
        private static CourseManager instance;

        /// <summary>
        /// Additem overwrites an entry under an existing id; GetAll returns this dictionary itself,
        /// so changes made through it show up here too.
        /// </summary>
        private readonly Dictionary<int, Course> items = new Dictionary<int, Course>();

        public static CourseManager GetInstance()
        {
            if (instance == null)
            {
                instance = new CourseManager();
            }
            return instance;
        }

        // 没有时为 null
        public Course GetItem(int id)
        {
            Course item;
            return items.TryGetValue(id, out item) ? item : null;
        }

        public void Additem(int id, Course item)
        {
            items[id] = item;
        }

        public Dictionary<int, Course> GetAll()
        {
            return items;
        }

        public int GetCount()
        {
            return items.Count;
        }
    }
}
