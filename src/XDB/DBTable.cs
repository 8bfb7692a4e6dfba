using System.Collections.Generic;

namespace XDB
{
    /// <summary>
    /// One loaded config table, keyed by each row's ID.
    /// </summary>
    public class DBTable<T> where T : DBVOBase
    {
        private Dictionary<int, T> rows = new Dictionary<int, T>();

        public int Count
        {
            get { return rows.Count; }
        }

        /// <summary>
        /// The row with this ID, or null when there is none.
        /// </summary>
        public T Get(int id)
        {
            T row;
            rows.TryGetValue(id, out row);
            return row;
        }

        internal void Clear()
        {
            rows.Clear();
        }

        internal void Add(T row)
        {
            rows[row.ID] = row;
        }
    }
}
