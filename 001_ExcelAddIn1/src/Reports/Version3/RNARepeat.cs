/*
 * Filters a results table of replicate-averaged normalized values into lists of row IDs for GO
 * graphs, gene plots and Venn diagrams, and supplies the threshold choices the UI offers. Each
 * filter is a DataTable.Select expression made of four parts. These are a fold-change test, a test
 * that either the control's or the external name's _Avg_NRC_Log2 column exceeds a threshold, a
 * nonzero raw fold change and, unless the p-value is NaN, a strict _PV cutoff. Matching rows give
 * their PrimaryKey values, which are then narrowed to a gene group. Gene-graph lookups scan for
 * one row by ID and format its values as text, and the updater members report that the report
 * cannot be updated.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace ExcelAddIn1.Reports.Version3
{
    public class RNARepeat : Report, IReportInfo, IReportController, IReportGOGraph, IReportGeneGraph,
        IReportVennController_3, IReportVennController, IReportUpdater
    {
        public RNARepeat(ReportInfo ri) : base(ri)
        {
            // ID lookups read this column with "as string", so a non-string key reads as null and
            // never matches.
            PrimaryKey = "ID";
        }

        string IReportInfo.FC_Title_Values { get { return "Fold change"; } }
        string IReportInfo.B_Controller_Title { get { return "Average of Normalized Data (log2)"; } }
        string IReportInfo.C_Controller_Title { get { return "p-value"; } }

        string[] IReportInfo.FC_Values
        {
            get { return new string[] { "1.3", "1.5", "2", "3", "4" }; }
        }
        int IReportInfo.Default_FC_Index
        {
            // Index 2 selects "2" from FC_Values as the starting fold-change threshold.
            get { return 2; }
        }

        string[] IReportInfo.NRC_Values
        {
            get { return new string[] { "0", "0.2", "0.4", "0.6", "0.8", "1", "1.5", "2", "3", "4", "5", "6", "7", "8", "9", "10" }; }
        }
        int IReportInfo.Default_NRC_Index
        {
            // Index 5 selects "1" from NRC_Values as the starting log2 threshold.
            get { return 5; }
        }

        string[] IReportInfo.PV_Values
        {
            get { return new string[] { "-", "0.001", "0.005", "0.01", "0.05", "0.1" }; }
        }

        int IReportInfo.Default_PV_Index
        {
            // Index 4 selects "0.05" from PV_Values.
            get { return 4; }
        }

        string IReportInfo.GeneGraphTitle
        {
             get { return "Selected Gene Plot (ID input)"; }
        }

        #region Override Method   
        /// <summary>
        /// Builds the same fold and either-side tests as the tag-based report, but on _Avg_NRC_Log2
        /// columns and with a p-value clause. For sample "S1", FoldType.Dn, dnfold 0.5,
        /// normalizedRC 1, pValue 0.05, control C and external E, the result is "(([S1_FC] &lt;
        /// 0.5) AND ([C_Avg_NRC_Log2] &gt; 1 OR [E_Avg_NRC_Log2] &gt; 1) AND [S1_PV] &lt; 0.05) AND
        /// [S1_FC] &lt;&gt; 0".
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float normalizedRC, float pValue, FoldType foldType)
        {
            string expression = string.Empty;
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            if (foldType == FoldType.Both)
            {
                // Both keeps rows above upfold or below dnfold on the raw fold-change column.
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
            expression += "[" + controlName + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalName + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ")";
            // NaN switches the p-value clause off. Any other value adds a strict < test, so a row
            // whose p-value equals the cutoff is excluded.
            if (!float.IsNaN(pValue))
            {
                expression += " AND [" + sample + "_PV] < " + pValue.ToString(CultureInfo.InvariantCulture);
            }

            // The outer parentheses group every clause before the final test, so zero fold changes
            // are removed regardless of foldType.
            return "(" + expression + ") AND [" + sample + "_FC] <> 0";
        }
        #endregion

        #region go
        /// <summary>
        /// Throws NotSupportedException, as do the other two expression members; callers must use
        /// the list-returning forms.
        /// </summary>
        string IReportGOGraph.GetTotalExpression(string go = "")
        {
            throw new System.NotSupportedException();
        }

        string IReportGOGraph.GetUpExpression(string sample, float p1, float p2, float p3, string go)
        {
            throw new System.NotSupportedException();
        }

        string IReportGOGraph.GetDnExpression(string sample, float p1, float p2, float p3, string go)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// The total for a GO term is the whole gene-group list, with no threshold applied.
        /// </summary>
        List<string> IReportGOGraph.GetTotalWithGeneSymbol(string go)
        {
            return GetGeneListWithGeneGroup(go);
        }

        /// <summary>
        /// Reads the report's current UPFoldchange, NormalizedRC and pValue, not options, which
        /// goes unread. A NaN pValue leaves out the _PV test.
        /// </summary>
        List<string> IReportGOGraph.GetUpWithGeneSymbol(string sample, string go, Hashtable options)
        {
            string expression = string.Empty;
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);
            float foldchange = UPFoldchange;
            float normalizedRC = NormalizedRC;
            float pv = pValue;

            expression += "[" + sample + "_FC] > " + foldchange.ToString(CultureInfo.InvariantCulture);
            expression += " AND (";
            expression += "[" + controlName + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalName + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";
            if (!float.IsNaN(pv))
            {
                expression += " AND [" + sample + "_PV] < " + pv.ToString(CultureInfo.InvariantCulture);
            }

            List<string> result = new List<string>();
            string _id;
            var rows = table.Select(expression);
            // Collects each matched row's primary key in Select's order; a non-string key adds
            // null.
            for (int i = 0; i < rows.Length; i++)
            {
                _id = rows[i][PrimaryKey] as string;
                result.Add(_id);
            }

            // Intersect keeps only IDs found in the GO term's gene list, removes duplicates and
            // keeps the row order.
            result = result.Intersect(GetGeneListWithGeneGroup(go)).ToList();

            return result;
        }

        /// <summary>
        /// Same as the up case, but keeps raw fold changes below DNFoldchange.
        /// </summary>
        List<string> IReportGOGraph.GetDnWithGeneSymbol(string sample, string go, Hashtable options)
        {
            string expression = string.Empty;
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);
            float foldchange = DNFoldchange;
            float normalizedRC = NormalizedRC;
            float pv = pValue;

            expression += "[" + sample + "_FC] < " + foldchange.ToString(CultureInfo.InvariantCulture);
            expression += " AND (";
            expression += "[" + controlName + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalName + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";
            if (!float.IsNaN(pv))
            {
                expression += " AND [" + sample + "_PV] < " + pv.ToString(CultureInfo.InvariantCulture);
            }



            List<string> result = new List<string>();
            string _id;
            var rows = table.Select(expression);
            for (int i = 0; i < rows.Length; i++)
            {
                _id = rows[i][PrimaryKey] as string;
                result.Add(_id);
            }

            result = result.Intersect(GetGeneListWithGeneGroup(go)).ToList();
            return result;
        }
        #endregion

        #region Venn
        /// <summary>
        /// options must hold boxed floats under "FoldChange(Log2)", "ReadCount(Log2)" and "pValue";
        /// a null options, a missing key or another boxed type throws at the cast. The fold test
        /// uses the log2 column, while the nonzero check uses the raw _FC column. A NaN "pValue"
        /// drops the _PV clause.
        /// </summary>
        List<string> IReportVennController_3.GetUp(string sample, List<string> ids, FilterType type, Hashtable options = null)
        {
            string expression = string.Empty;
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            float foldchange = (float)options["FoldChange(Log2)"];
            float normalizedRC = (float)options["ReadCount(Log2)"];
            float pv = (float)options["pValue"];

            expression += "[" + sample + "_FC_Log2] > " + foldchange.ToString(CultureInfo.InvariantCulture);
            expression += " AND (";
            expression += "[" + controlName + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalName + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";
            if (!float.IsNaN(pv))
            {
                expression += " AND [" + sample + "_PV] < " + pv.ToString(CultureInfo.InvariantCulture);
            }

            List<string> result = new List<string>();
            string _id;
            var rows = table.Select(expression);
            for (int i = 0; i < rows.Length; i++)
            {
                // Writes every field of each matched row, and its "Gene symbol" value, to the
                // debug output. The returned list is built only by the next loop.
                foreach (var item in rows[i].ItemArray)
                {
                    Debug.WriteLine(item);
                }
                Debug.WriteLine(rows[i].ItemArray.ToString());
                Debug.WriteLine(rows[i]["Gene symbol"] as string);
            }
            for (int i = 0; i < rows.Length; i++)
            {
                _id = rows[i][PrimaryKey] as string;
                result.Add(_id);
            }
            // An empty ids list means no gene-group restriction. Otherwise the results are
            // narrowed to the genes that GetGeneListWithSelectGeneGroup returns for ids and type.
            if (ids.Count > 0)
            {
                result = result.Intersect(GetGeneListWithSelectGeneGroup(ids, type)).ToList();
            }
            return result;
        }

        /// <summary>
        /// Mirrors GetUp but keeps log2 fold changes below the option value, so the down threshold
        /// is applied on the log2 scale as passed.
        /// </summary>
        List<string> IReportVennController_3.GetDn(string sample, List<string> ids, FilterType type, Hashtable options = null)
        {
            string expression = string.Empty;
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            float foldchange = (float)options["FoldChange(Log2)"];
            float normalizedRC = (float)options["ReadCount(Log2)"];
            float pv = (float)options["pValue"];

            expression += "[" + sample + "_FC_Log2] < " + foldchange.ToString(CultureInfo.InvariantCulture);
            expression += "AND (";
            expression += "[" + controlName + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalName + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";
            if (!float.IsNaN(pv))
            {
                expression += " AND [" + sample + "_PV] < " + pv.ToString(CultureInfo.InvariantCulture);
            }

            List<string> result = new List<string>();
            string _id;
            var rows = table.Select(expression);
            for (int i = 0; i < rows.Length; i++)
            {
                _id = rows[i][PrimaryKey] as string;
                result.Add(_id);
            }
            if (ids.Count > 0)
            {
                result = result.Intersect(GetGeneListWithSelectGeneGroup(ids, type)).ToList();
            }
            return result;
        }

        #endregion

        #region GeneGraph
        /// <summary>
        /// A new dictionary is built on each get; the titles match the units GetExpressionValue and
        /// GetFoldchange return.
        /// </summary>
        Dictionary<string, string> IReportGeneGraph.AxisYTitle
        {
            get
            {
                var result = new Dictionary<string, string>();
                result.Add("Chart1", "Average of Normalized RC (log2)");
                result.Add("Chart2", "Fold Change (log2)");
                return result;
            }
        }

        /// <summary>
        /// Scans rows in order for the first row whose primary key equals key; with no match,
        /// int.MinValue stays and an empty string is returned.
        /// </summary>
        string IReportGeneGraph.GetFoldchange(string key)
        {
            string id;
            int rowIndex = int.MinValue;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                id = table.Rows[i][PrimaryKey] as string;

                if (id == key)
                {
                    rowIndex = i;
                    break;
                }
            }

            if (rowIndex >= 0)
            {
                var row = table.Rows[rowIndex];
                List<float> fc = new List<float>();
                // Gives one log2 fold change per sample in compareList order. The unboxing cast
                // requires a double in each cell, so a DBNull or another type throws.
                foreach (var sample in compareList)
                {
                    double fc_value = (double)row[sample + "_FC_Log2"];
                    fc.Add((float)fc_value);
                }
                // For example, values -1.5 and 0.25 give "-1.5,0.25".
                return string.Join(",", fc.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));

            }
            else return string.Empty;
        }

        /// <summary>
        /// Finds the row as GetFoldchange does. It then returns "name|value" pairs of averaged log2
        /// values for each control and external name the compared samples use.
        /// </summary>
        string IReportGeneGraph.GetExpressionValue(string key)
        {
            string id;
            int rowIndex = int.MinValue;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                id = table.Rows[i][PrimaryKey] as string;

                if (id == key)
                {
                    rowIndex = i;
                    break;
                }
            }

            if (rowIndex >= 0)
            {
                var row = table.Rows[rowIndex];
                List<string> combinedNameList = new List<string>();
                foreach (var sample in compareList)
                {
                    string conName = GetControlName(sample);
                    string tarName = GetExternalName(sample);
                    combinedNameList.Add(conName);
                    combinedNameList.Add(tarName);
                }
                // Distinct keeps first-seen order, so a shared control appears once. For example,
                // names C,A,C,B become C,A,B, giving text such as "C|3.2,A|5.1,B|4".
                combinedNameList = combinedNameList.Distinct().ToList();

                List<string> combinedNRC = new List<string>();
                foreach (var sample in combinedNameList)
                {
                    double nrc_value = (double)row[sample + "_Avg_NRC_Log2"];
                    combinedNRC.Add(sample + "|" + nrc_value.ToString(CultureInfo.InvariantCulture));
                }

                return string.Join(",", combinedNRC.ToArray());
            }

            else return string.Empty;
        }

        string IReportGeneGraph.ErrorMessage
        {
            get
            {
                // The message puts the primary key column name in brackets, here "[ID]".
                return "[" + PrimaryKey + "] 값을 사용해야 합니다.";
            }
        }
        #endregion

        /// <summary>
        /// Both updater members return false: the report is never treated as updatable, and
        /// UpdateReport changes nothing.
        /// </summary>
        bool IReportUpdater.IsUpdateable()
        {
            return false;
        }

        bool IReportUpdater.UpdateReport()
        {
            return false;
        }
    }
}
