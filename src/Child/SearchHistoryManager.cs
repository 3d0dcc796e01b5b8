/*
 * Keeps the search history in one in-memory SearchHistoryObj, held by a lazily created singleton,
 * and mirrors it to a JSON file in Unity's persistent data folder. Load replaces the list from
 * that file and then calls back. AddItem and RemoveAll change the list and rewrite the whole file
 * each time.
 */
using System;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Child
{
    /// <summary>
    /// 搜索历史：最近的关键字在前，最多 10 条，存为数据目录的 SearchHistory.json
    /// </summary>
    public class SearchHistoryManager
    {
        private const int MaxCount = 10;

        /// <summary>
        /// IncludeFields makes System.Text.Json read and write public fields as well as properties.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };

        private static SearchHistoryManager instance;

        public SearchHistoryObj historyListObj = new SearchHistoryObj();

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "SearchHistory.json"); }
        }

        public static SearchHistoryManager GetInstance()
        {
            if (instance == null)
            {
                instance = new SearchHistoryManager();
            }
            return instance;
        }

        // 读取保存的历史，然后回调
        public void Load(MonoBehaviour owner, Action onLoaded)
        {
            // When no file exists yet, the history starts empty.
            historyListObj = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<SearchHistoryObj>(File.ReadAllText(FilePath), JsonOptions)
                : new SearchHistoryObj();
            if (onLoaded != null)
            {
                onLoaded();
            }
        }

        // 加到最前；同一关键字只留最新的一条
        public void AddItem(string keyword)
        {
            // Removing matches first moves a repeated keyword to the front instead of duplicating
            // it, e.g. with [a, b, c], adding b gives [b, a, c].
            historyListObj.SearchHistoryList.RemoveAll(x => x.KeyWord == keyword);
            SearchHistory item = new SearchHistory();
            item.KeyWord = keyword;
            historyListObj.SearchHistoryList.Insert(0, item);
            if (historyListObj.SearchHistoryList.Count > MaxCount)
            {
                // Drops everything past the tenth entry, so adding an eleventh keyword removes the
                // oldest one.
                historyListObj.SearchHistoryList.RemoveRange(MaxCount, historyListObj.SearchHistoryList.Count - MaxCount);
            }
            Save();
        }

        public void RemoveAll()
        {
            historyListObj.SearchHistoryList.Clear();
            Save();
        }

        private void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(historyListObj, JsonOptions));
        }
    }
}
