using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ExcelAddIn1
{
    class DictionaryToDataTable
    {

        public static DataTable ConvertTo(Dictionary<string, List<object>> list, string dataTableName, bool uniqueID = false)
        {
            DataTable table = new DataTable(dataTableName);
            
            if(uniqueID)
            {
                DataColumn dlumn = table.Columns.Add("uniqueID", typeof(Int64));
                dlumn.AllowDBNull = false;
                dlumn.Unique = true;
            }
            
            foreach (string header in list.Keys)
            {
                DataColumn dc = new DataColumn(header, typeof(object));
                table.Columns.Add(dc);
            }

            long id = 1;
            bool JPed = true;
            foreach (KeyValuePair<string, List<object>> pair in list)
            {
                object[] rows = pair.Value.ToArray();
                if (JPed)
                {
                    foreach (object k in rows) //add rows
                    {
                        DataRow dr = table.NewRow();
                        if (uniqueID)
                        {
                            dr["uniqueID"] = id++;
                        }
                        dr[pair.Key] = k;
                        table.Rows.Add(dr);
                    }
                    JPed = false;
                }
                else
                {
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        DataRow dr = table.Rows[i];
                        dr[pair.Key] = rows[i];
                    }
                }
            }
            return table;

        }
    }
}
