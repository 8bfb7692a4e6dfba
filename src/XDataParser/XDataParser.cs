/*
 * Parses comma-separated text into a table of rows, each mapping a column name to a wrapped value.
 * DataReader.Read takes column names and types from the header lines, then adds every field of
 * each following line to a DataCollection under that line's index. The collection keys rows by
 * index and returns them either as the live wrapped dictionary or as a copied name-to-value map.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace XDataParser
{
    public class DataWraper
    {
        public DataWraper(string dataName, string dataType, object dataValue)
        {
            DataName = dataName;
            DataType = dataType;
            DataValue = dataValue;
        }

        public string DataName { set; get; }
        public string DataType { set; get; }
        /// <summary>
        /// Read stores the field's raw string here; DataType travels alongside it, but no
        /// conversion is applied.
        /// </summary>
        public object DataValue { set; get; }
    }

    public class DataCollection
    {
        private Dictionary<int, Dictionary<string, DataWraper>> datas;

        public DataCollection()
        {
            datas = new Dictionary<int, Dictionary<string, DataWraper>>();
        }

        /// <summary>
        /// Counts distinct row indexes, so a collection holding only rows 0 and 5 reports 2, not 6.
        /// </summary>
        public int RowCount
        {
            get
            {
                if (datas == null)
                {
                    return 0;
                }

                return datas.Count;
            }
        }

        /// <summary>
        /// Returns the stored dictionary itself, so edits to it, or a later Clear, show through to
        /// the caller.
        /// </summary>
        public Dictionary<string, DataWraper> GetRow(int rowIndex)
        {
            if (datas == null || !datas.ContainsKey(rowIndex))
            {
                return null;
            }

            return datas[rowIndex];
        }

        public Dictionary<string, object> GetRowObject(int rowIndex)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            Dictionary<string, DataWraper> row = GetRow(rowIndex);
            if (row == null)
            {
                return values;
            }

            foreach (string name in row.Keys)
            {
                values.Add(name, row[name].DataValue);
            }

            return values;
        }

        /// <summary>
        /// The first value for a name in a row is kept; later values with the same name, and any
        /// with a null or empty name, are dropped.
        /// </summary>
        public void Add(int rowIndex, DataWraper data)
        {
            if (datas == null || data == null || string.IsNullOrEmpty(data.DataName))
            {
                return;
            }

            if (!datas.ContainsKey(rowIndex))
            {
                datas.Add(rowIndex, new Dictionary<string, DataWraper>());
            }

            Dictionary<string, DataWraper> row = datas[rowIndex];
            if (!row.ContainsKey(data.DataName))
            {
                row.Add(data.DataName, data);
            }
        }

        public void Clear()
        {
            if (datas == null)
            {
                return;
            }

            foreach (Dictionary<string, DataWraper> row in datas.Values)
            {
                row.Clear();
            }

            datas.Clear();
        }
    }

    public class DataReader
    {
        public DataReader()
        {

        }

        /// <summary>
        /// Row indexes restart at 0 on each call, so reading into a collection that already holds
        /// rows merges fields into them. Contents need at least three lines, and a data row may
        /// have fewer fields than the header but not more.
        /// </summary>
        public static void Read(string contents, DataCollection datas)
        {
            if (string.IsNullOrEmpty(contents) || datas == null)
            {
                return;
            }

            StringReader reader = new StringReader(contents);
            string line = string.Empty;
            string[] attrs;

            DataWraper data;
            int rowIndex = 0;

            reader.ReadLine();//writeMode

            line = reader.ReadLine();
            attrs = line.Split(',');
            List<string> dataNames = new List<string>(attrs);

            line = reader.ReadLine();
            attrs = line.Split(',');
            List<string> dataTypes = new List<string>(attrs);

            reader.ReadLine();//段说明名
            // Reading stops at the first empty line, even if more lines follow it.
            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
            {
                attrs = line.Split(',');
                for (int i = 0; i < attrs.Length; i++)
                {
                    data = new DataWraper(dataNames[i], dataTypes[i], attrs[i]);
                    datas.Add(rowIndex, data);
                }

                rowIndex++;
            }
        }
    }
}
