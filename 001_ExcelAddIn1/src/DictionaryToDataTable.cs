/*
 * Turns column-oriented data, with each key a header and its list that column's cells from top to
 * bottom, into a DataTable of object-typed columns. The first pair enumerated creates one row per
 * item, and each later pair fills those rows by index. With uniqueID set, an extra Int64 column
 * numbers the rows from 1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ExcelAddIn1
{
    class DictionaryToDataTable
    {

        public static DataTable ConvertTo(Dictionary<string, List<object>> columns, string dataTableName, bool uniqueID = false)
        {
            DataTable table = new DataTable(dataTableName);
            
            if(uniqueID)
            {
                // This column is added before the data columns, so it comes first, and a data key
                // also named uniqueID would clash with it.
                DataColumn idColumn = table.Columns.Add("uniqueID", typeof(Int64));
                idColumn.AllowDBNull = false;
                idColumn.Unique = true;
            }
            
            foreach (string header in columns.Keys)
            {
                DataColumn dc = new DataColumn(header, typeof(object));
                table.Columns.Add(dc);
            }

            long id = 1;
            bool isFirstColumn = true;
            foreach (KeyValuePair<string, List<object>> pair in columns)
            {
                object[] values = pair.Value.ToArray();
                if (isFirstColumn)
                {
                    foreach (object value in values) //add rows
                    {
                        DataRow dr = table.NewRow();
                        if (uniqueID)
                        {
                            dr["uniqueID"] = id++;
                        }
                        dr[pair.Key] = value;
                        table.Rows.Add(dr);
                    }
                    isFirstColumn = false;
                }
                else
                {
                    // Later lists are read by row index, so each needs at least as many items as
                    // the first list, and any items past that count are not read.
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        DataRow dr = table.Rows[i];
                        dr[pair.Key] = values[i];
                    }
                }
            }
            return table;

        }
    }
}
