/*
 * Supplies the single-sample RNA report's control-panel options, row filters, per-gene chart data
 * and update step, built on the Report base class. Its filters have the same shape as the repeat
 * report's, but they test each group's own _NRC_Log2 column. No expression built here contains a
 * p-value term, even where a p-value argument is accepted. The GO graph and Venn expressions have
 * no outer parentheses, and the total expression is empty for an empty GO name. The gene graph
 * members search the table for a Gene Symbol and read one value per sample or per distinct group.
 * UpdateReport writes every column of the table to workbook properties as JSON and then builds the
 * column layout of a new table from the sample list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace ExcelAddIn1.Reports.Version2
{
    /// <summary>
    /// Every interface is implemented explicitly, so these members can be reached only through an
    /// interface reference, apart from the public GetSignificantExpression override.
    /// </summary>
    public class RNASingleReport : Report, IReportInfo, IReportController, IReportGOGraph, IReportGeneGraph, IReportVennController_2, IReportVennController_1, IReportVennController, IReportUpdater
    {
        public RNASingleReport(ReportInfo ri) : base(ri)
        {
            // The gene graph lookups and Report.Update identify rows by this column.
            PrimaryKey = "Gene Symbol";
        }

        #region interface IReportController
        string IReportInfo.FC_Title_Values { get { return "Fold change"; } }
        string IReportInfo.B_Controller_Title { get { return "Normalized RC (log2)"; } }
        string IReportInfo.C_Controller_Title { get { return "p-value"; } }

        string[] IReportInfo.FC_Values { get { return new string[] { "1.3", "1.5", "2", "3", "4" }; } }
        int IReportInfo.Default_FC_Index { get { return 2; } }

        string[] IReportInfo.NRC_Values { get { return new string[] {"0", "0.2", "0.4", "0.6", "0.8", "1", "1.5", "2", "3", "4", "5", "6", "7", "8", "9", "10" }; } }
        int IReportInfo.Default_NRC_Index { get { return 5; } }

        string[] IReportInfo.PV_Values { get { return new string[] { "-", "0.001", "0.005", "0.01", "0.05", "0.1" }; } }
        /// <summary>
        /// Index 0 selects "-", unlike the repeat report's default of "0.01".
        /// </summary>
        int IReportInfo.Default_PV_Index { get { return 0; } }

        string IReportInfo.GeneGraphTitle { get { return "Selected Gene Plot (Gene Symbol)"; } }

        /// <summary>
        /// The pValue argument is accepted but not used. The result depends only on the fold-change
        /// and expression thresholds.
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float normalizedRC, float pValue, FoldType foldType = FoldType.Both)
        {
            string expression = string.Empty;
            string cName = GetControlName(sample);
            string eName = GetExternalName(sample);

            if (foldType == FoldType.Both)
            {
                expression += "([" + sample + "_FC] > " + upfold.ToString(CultureInfo.InvariantCulture) + "OR[" + sample + "_FC] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Up)
            {
                expression += "([" + sample + "_FC] > " + upfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Dn)
            {
                expression += "([" + sample + "_FC] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            expression += " AND (";
            // The expression test reads each group's own log2 normalized value, not an average. A
            // gene passes if either group exceeds normalizedRC.
            expression += "[" + cName + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + eName + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            // The outer parentheses let Report.Update join this expression to a GO filter with "
            // AND ".
            return "(" + expression + ")";
        }
        #endregion // interface IReportControllor

        #region interface IReportGOGraph
        /// <summary>
        /// Returns "[go] = 'O'" without parentheses, or an empty string when go is null or empty.
        /// </summary>
        string IReportGOGraph.GetTotalExpression(string go)
        {
            string totalExpression = "";
            if (!string.IsNullOrEmpty(go))
            {
                totalExpression += "[" + go + "] = 'O'";
            }
            return totalExpression;
        }

        string IReportGOGraph.GetUpExpression(string sample, float p1, float p2, float p3, string go)
        {
            string expression = string.Empty;
            string cName = GetControlName(sample);
            string eName = GetExternalName(sample);
            // An argument equal to float.MinValue falls back to the report's UPFoldchange or
            // NormalizedRC. p3 is ignored.
            float upfoldValue = (float.MinValue == p1 ? UPFoldchange : p1);
            float normalizedRCValue = (float.MinValue == p2 ? NormalizedRC : p2);

            // A GO column narrows the rows to those marked "O" in it, joined by AND before the
            // fold test.
            if (!string.IsNullOrEmpty(go))
            {
                expression += "[" + go + "] = 'O'";
                expression += " AND ";
            }

            expression += "[" + sample + "_FC] > " + upfoldValue.ToString(CultureInfo.InvariantCulture);
            expression += " AND (";
            expression += "[" + cName + "_NRC_Log2] > " + normalizedRCValue.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + eName + "_NRC_Log2] > " + normalizedRCValue.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            // The expression is returned without outer parentheses. Whoever combines it with other
            // terms sees its bare AND chain.
            return expression;
        }

        /// <summary>
        /// Works the same way as GetUpExpression, with DNFoldchange as the fallback and a less-than
        /// test on _FC.
        /// </summary>
        string IReportGOGraph.GetDnExpression(string sample, float p1, float p2, float p3, string go)
        {
            string expression = string.Empty;
            string cName = GetControlName(sample);
            string eName = GetExternalName(sample);
            float dnfoldValue = (float.MinValue == p1 ? DNFoldchange : p1);
            float normalizedRCValue = (float.MinValue == p2 ? NormalizedRC : p2);

            if (!string.IsNullOrEmpty(go))
            {
                expression += "[" + go + "] = 'O'";
                expression += " AND ";
            }

            expression += "[" + sample + "_FC] < " + dnfoldValue.ToString(CultureInfo.InvariantCulture);
            expression += " AND (";
            expression += "[" + cName + "_NRC_Log2] > " + normalizedRCValue.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + eName + "_NRC_Log2] > " + normalizedRCValue.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            return expression;
        }

        /// <summary>
        /// None of the three gene-symbol list variants is supported. Each one throws
        /// NotSupportedException.
        /// </summary>
        List<string> IReportGOGraph.GetTotalWithGeneSymbol(string go)
        {
            throw new NotSupportedException();
        }

        List<string> IReportGOGraph.GetUpWithGeneSymbol(string sample, string go, Hashtable options)
        {
            throw new NotSupportedException();
        }

        List<string> IReportGOGraph.GetDnWithGeneSymbol(string sample, string go, Hashtable options)
        {
            throw new NotSupportedException();
        }
        #endregion // interface IReportGOGraph
        
        #region interface IReportVennController_1
        /// <summary>
        /// Compares _FC_Log2 with fvlog2 as given. The pValue argument is not used here either.
        /// </summary>
        string IReportVennController_1.GetUpExpression(string sample, float fvlog2, float normalizedRC, float pValue)
        {
            string expression = string.Empty;
            string cName = GetControlName(sample);
            string eName = GetExternalName(sample);

            expression += "[" + sample + "_FC_Log2] > " + fvlog2.ToString(CultureInfo.InvariantCulture);
            expression += "AND (";
            expression += "[" + cName + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + eName + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ")";
            return expression;
        }

        string IReportVennController_1.GetDnExpression(string sample, float fvlog2, float normalizedRC, float pValue)
        {
            string expression = string.Empty;
            string cName = GetControlName(sample);
            string eName = GetExternalName(sample);

            // For the down set the caller supplies the negative bound. For example, fvlog2 -1
            // keeps rows whose _FC_Log2 is below -1.
            expression += "[" + sample + "_FC_Log2] < " + fvlog2.ToString(CultureInfo.InvariantCulture);
            expression += "AND (";
            expression += "[" + cName + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + eName + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ")";
            return expression;
        }
        #endregion // interface IReportVennController_1


        #region interface IReportGeneGraph
        Dictionary<string, string> IReportGeneGraph.AxisYTitle
        {
            get
            {
                // A new dictionary is built on every read, keyed by chart name.
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("Chart1", "Normalized RC (log2)");
                dict.Add("Chart2", "Fold Change (log2)");
                return dict;
            }
        }

        /// <summary>
        /// The _FC_Log2 cells must be boxed doubles, or the cast throws.
        /// </summary>
        string IReportGeneGraph.GetFoldchange(string key)
        {
            string symbolString;
            // int.MinValue means "not found". Only a row whose Gene Symbol equals key sets the
            // index.
            int index = int.MinValue;
            for (int j = 0; j < table.Rows.Count; j++)
            {
                // The scan stops at the first match, so any later duplicate symbol is never read.
                symbolString = table.Rows[j][PrimaryKey] as string;
                if (symbolString == key)
                {
                    index = j;
                    break;
                }
            }

            if (index >= 0)
            {
                DataRow dr = table.Rows[index];
                List<float> values = new List<float>();

                foreach (string s in compareList)
                {
                    double doubleValue = (double)dr[s + "_FC_Log2"];
                    values.Add((float)doubleValue);
                }

                // Produces one value per compareList entry, joined in that order. For example,
                // "1.5,-0.75".
                return string.Join(",", values.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));
            }
            else
            {
                // A missing key gives an empty string.
                return string.Empty;
            }
        }


        string IReportGeneGraph.GetExpressionValue(string key)
        {
            string symbolString;
            int index = int.MinValue;
            for (int j = 0; j < table.Rows.Count; j++)
            {
                // This is the same first-match scan as GetFoldchange, on the primary key column.
                symbolString = table.Rows[j][PrimaryKey] as string;
                if (symbolString == key)
                {
                    index = j;
                    break;
                }
            }

            if (index >= 0)
            {
                DataRow dr = table.Rows[index];
                List<string> headerList = new List<string>();
                foreach (string s in compareList)
                {
                    string cName = GetControlName(s);
                    string eName = GetExternalName(s);
                    headerList.Add(cName);
                    headerList.Add(eName);
                }

                // Groups shared between samples would otherwise be listed twice. Distinct keeps
                // the first occurrence and preserves order.
                headerList = headerList.Distinct().ToList();

                List<string> values = new List<string>();
                foreach (string s in headerList)
                {
                    // The _NRC_Log2 cell must hold a boxed double, or the cast throws.
                    double doubleValue = (double)dr[s + "_NRC_Log2"];
                    // Each entry is "group|value", for example "C1|3.25", and the entries are
                    // joined by commas.
                    values.Add(s + "|" + doubleValue.ToString(CultureInfo.InvariantCulture));
                }

                return string.Join(",", values.ToArray());
            }
            else
            {
                return string.Empty;
            }
        }

        string IReportGeneGraph.ErrorMessage
        {
            // Builds the message around the primary key column name in square brackets.
            get { return "[" + PrimaryKey + "] 값을 사용해야 합니다."; }
        }
        #endregion // interface IReportGeneGraph

        #region interface IUpdater
        bool IReportUpdater.IsUpdateable()
        {
            // This report always reports itself as not updateable. UpdateReport does not consult
            // this value.
            return false;
        }

        bool IReportUpdater.UpdateReport()
        {
            Dictionary<string, List<object>> dict = new Dictionary<string, List<object>>();

            // Builds one list per column, in column order, holding that column's value from every
            // row in row order.
            for (int i = 0; i < table.Columns.Count; i++)
            {
                // Field<object>(i) reads each cell by column index. A DBNull cell comes back as
                // null.
                List<object> list = table.AsEnumerable().Select(r => r.Field<object>(i)).ToList();
                dict.Add(table.Columns[i].ColumnName, list);
            }

            // The column names go into the sheet property DataHeaders as a JSON array. Each
            // column's values are stored through ri.SetProperties under the column's own name.
            ExcelUtils.SetProperties(Sheet, "DataHeaders", JsonConvert.SerializeObject(dict.Keys));
            foreach (KeyValuePair<string, List<object>> kv in dict)
            {
                ri.SetProperties(kv.Key, JsonConvert.SerializeObject(kv.Value));
            }

            // The new table's columns are, in order: ID and Gene Symbol as strings, then _FC and
            // _FC_Log2 decimals for each sample, then one _Tags_Log2 decimal for each distinct
            // group.
            DataTable dataTable = new DataTable();
            List<string> keys = new List<string>();
            foreach (string s in compareList)
            {
                string cName = GetControlName(s);
                string eName = GetExternalName(s);
                keys.Add(cName);
                keys.Add(eName);
            }

            // Distinct is needed because DataColumnCollection rejects a second column with the
            // same name.
            keys = keys.Distinct().ToList();

            DataColumn column;
            column = new DataColumn();
            // Type.GetType("System.String") resolves to the same type as typeof(string).
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "ID";
            dataTable.Columns.Add(column);

            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "Gene Symbol";
            dataTable.Columns.Add(column);

            foreach (string s in compareList)
            {
                column = new DataColumn();
                column.DataType = System.Type.GetType("System.Decimal");
                column.ColumnName = s + "_FC";
                dataTable.Columns.Add(column);

                column = new DataColumn();
                column.DataType = System.Type.GetType("System.Decimal");
                column.ColumnName = s + "_FC_Log2";
                dataTable.Columns.Add(column);
            }

            foreach (string s in keys)
            {
                column = new DataColumn();
                column.DataType = System.Type.GetType("System.Decimal");
                column.ColumnName = s + "_Tags_Log2";
                dataTable.Columns.Add(column);
            }

            // The key lists and the fDict and pDict arrays are filled in here but not placed into
            // dataTable.
            List<string> aKeys = GetKeyData("ID", false);
            List<string> sKeys = GetKeyData("Gene Symbol", false);

            Dictionary<string, float[]> fDict = new Dictionary<string, float[]>();
            Dictionary<string, float[]> pDict = new Dictionary<string, float[]>();
            foreach (string s in compareList)
            {
                // The keys follow the column naming above: s_FC for each sample and
                // group_Tags_Log2 for each distinct group.
                fDict.Add(s + "_FC", GetKeyData<float>("Fold change", s).ToArray());
            }
            foreach (string s in keys)
            {
                pDict.Add(s + "_Tags_Log2", GetKeyData<float>("Tags (log2)", s).ToArray());
            }

            // The method returns true whenever none of the steps above throws.
            return true;
        }
        #endregion // interface IUpdater

    }
}
