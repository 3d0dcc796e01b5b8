/*
 * Stores strings in a two-level dictionary keyed first by row name and then by column name.
 * SetString creates a row on first use, GetString reads without creating anything, and Clear drops
 * every row.
 */
using System.Collections.Generic;

namespace Base
{
    /// <summary>
    /// 行列字符串表：按行名、列名存取字符串
    /// </summary>
    public class TabFile
    {
        private readonly Dictionary<string, Dictionary<string, string>> rows = new Dictionary<string, Dictionary<string, string>>();

        public void SetString(string row, string column, string value)
        {
            Dictionary<string, string> cells;
            if (!rows.TryGetValue(row, out cells))
            {
                cells = new Dictionary<string, string>();
                rows[row] = cells;
            }
            // A null value is stored as an empty string, so GetString never returns null.
            cells[column] = value ?? string.Empty;
        }

        // 没有这一格时为空串
        public string GetString(string row, string column)
        {
            Dictionary<string, string> cells;
            string value;
            return rows.TryGetValue(row, out cells) && cells.TryGetValue(column, out value) ? value : string.Empty;
        }

        public void Clear()
        {
            rows.Clear();
        }
    }
}
