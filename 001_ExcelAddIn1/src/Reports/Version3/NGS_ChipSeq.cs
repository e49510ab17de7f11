/*
 * Filters a results table of per-sample fold changes and log2 tag counts into lists of row IDs for
 * GO graphs, gene plots and Venn diagrams, and supplies the threshold choices and titles the UI
 * shows. Each filter is a DataTable.Select expression string. It joins a fold-change test on the
 * sample with a test that either the control or the external name's _Tags_Log2 column exceeds a
 * threshold; GetControlName and GetExternalName supply those two names. Matching rows give their
 * PrimaryKey values, which may then be narrowed to a gene group. The gene-graph methods scan for a
 * single row by ID and format its values as comma-joined text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace ExcelAddIn1.Reports.Version3
{
    public class NGS_ChipSeq : Report, IReportInfo, IReportController, IReportGOGraph, IReportGeneGraph, IReportVennController_3, IReportVennController
    {
        public NGS_ChipSeq(ReportInfo ri) : base(ri)
        {
            // Every ID lookup below reads this column with "as string", so IDs must be stored as
            // strings; a non-string value reads as null and never equals a key.
            PrimaryKey = "ID";
        }

        string IReportInfo.FC_Title_Values { get { return "Fold change"; } }
        string IReportInfo.B_Controller_Title { get { return "Tags (log2)"; } }
        string IReportInfo.C_Controller_Title { get { return "p-value"; } }

        string[] IReportInfo.FC_Values
        {
            get { return new string[] { "1.3", "1.5", "2", "3", "4" }; }
        }
        /// <summary>
        /// Index 2 selects "2" from FC_Values as the starting fold-change threshold.
        /// </summary>
        int IReportInfo.Default_FC_Index
        {
            get { return 2; }
        }

        string[] IReportInfo.NRC_Values
        {
            get { return new string[] { "0", "0.2", "0.4", "0.6", "0.8", "1", "1.5", "2", "3", "4", "5", "6", "7", "8", "9", "10" }; }
        }
        /// <summary>
        /// Index 5 selects "1" from NRC_Values as the starting log2 tag threshold.
        /// </summary>
        int IReportInfo.Default_NRC_Index
        {
            get { return 5; }
        }

        string[] IReportInfo.PV_Values
        {
            get { return new string[] { "-", "0.001", "0.005", "0.01", "0.05", "0.1" }; }
        }

        /// <summary>
        /// Index 4 selects "0.05" from PV_Values.
        /// </summary>
        int IReportInfo.Default_PV_Index
        {
            get { return 4; }
        }

        string IReportInfo.GeneGraphTitle
        {
            get { return "Selected Gene Plot (ID Input)"; }
        }

        #region Overridable Method
        /// <summary>
        /// Builds a column name by appending a suffix chosen by header type; any type not listed
        /// returns an empty string. Both tag types give "_Tags_Log2" for every analysis type, so
        /// "S1" maps to "S1_Tags_Log2" whether NormalizedRC or NormalizedRC_Log2 is asked for.
        /// </summary>
        public override string GetHeaderName(string name, HEADERTYPE type)
        {
            if (type == HEADERTYPE.Foldchange)
            {
                return name + "_FC";
            }
            else if (type == HEADERTYPE.Foldchange_Log2)
            {
                return name + "_FC_Log2";
            }
            else if (type == HEADERTYPE.NormalizedRC)
            {
                if (ri.AnalysisType == AnalysisType.Repeat || ri.AnalysisType == AnalysisType.Repeat_One ||
                    ri.AnalysisType == AnalysisType.Repeat_Two)
                {
                    return name + "_Tags_Log2";
                }
                else
                {
                    return name + "_Tags_Log2";
                }
            }
            else if (type == HEADERTYPE.NormalizedRC_Log2)
            {
                if (ri.AnalysisType == AnalysisType.Repeat || ri.AnalysisType == AnalysisType.Repeat_One ||
                    ri.AnalysisType == AnalysisType.Repeat_Two)
                {
                    return name + "_Tags_Log2";
                }
                else
                {
                    return name + "_Tags_Log2";
                }
            }
            else if (type == HEADERTYPE.pValue)
            {
                return name + "_PV";
            }
            else return "";
        }

        /// <summary>
        /// Returns a Select filter with three parts: a fold-change test picked by foldType, a tag
        /// test that passes if either the control or the external column exceeds normalizedRC, and
        /// a nonzero fold change. pValue is not read. For sample "S1", FoldType.Up, upfold 2,
        /// normalizedRC 1, control C and external E, the result is "(([S1_FC] &gt; 2) AND
        /// ([C_Tags_Log2] &gt; 1 OR [E_Tags_Log2] &gt; 1)) AND [S1_FC] &lt;&gt; 0".
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float normalizedRC, float pValue, FoldType foldType = FoldType.Both)
        {
            string expression = string.Empty;
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            if (foldType == FoldType.Both)
            {
                // Both keeps rows beyond either bound; dnfold is compared with <, so it is the
                // lower bound on the raw fold change.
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

            // The tag test accepts a row when either side of the comparison has enough tags, not
            // both.
            expression += " AND (";
            expression += "[" + controlName + "_Tags_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalName + "_Tags_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            // The outer parentheses keep the fold-change OR grouped inside, so the final test
            // removes every row whose fold change is zero.
            return "(" + expression + ") AND [" + sample + "_FC] <> 0";
        }
        #endregion

        #region Graph
        #region GO
        /// <summary>
        /// Only the list-returning GO members are supported; these three expression members throw
        /// NotSupportedException.
        /// </summary>
        string IReportGOGraph.GetTotalExpression(string go)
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
        /// Uses the report's current UPFoldchange and NormalizedRC, not options, which goes unread.
        /// The filter has the same tests as GetSignificantExpression with FoldType.Up.
        /// </summary>
        List<string> IReportGOGraph.GetUpWithGeneSymbol(string sample, string go, Hashtable options)
        {
            string expression = string.Empty;
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);
            float foldchange = UPFoldchange;
            float normalizedRC = NormalizedRC;


            expression += "[" + sample + "_FC] > " + foldchange.ToString(CultureInfo.InvariantCulture);
            expression += " AND (";
            expression += "[" + controlName + "_Tags_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalName + "_Tags_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";


            List<string> result = new List<string>();
            string _id;
            // Each filter value is joined in with the invariant culture's float format, the one
            // Select parses.
            var rows = table.Select(expression);
            // Collects the primary key of each matched row in Select's order; a non-string key
            // adds null.
            for (int i = 0; i < rows.Length; i++)
            {
                _id = rows[i][PrimaryKey] as string;
                result.Add(_id);
            }

            // Intersect keeps only IDs also in the GO term's gene list, drops duplicates and keeps
            // the order of the selected rows.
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

            expression += "[" + sample + "_FC] < " + foldchange.ToString(CultureInfo.InvariantCulture);
            expression += " AND (";
            expression += "[" + controlName + "_Tags_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalName + "_Tags_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";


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

        #region Gene graph
        /// <summary>
        /// A new dictionary is built on each get; the two titles match the units GetExpressionValue
        /// (log2 tags) and GetFoldchange (log2 fold change) return.
        /// </summary>
        Dictionary<string, string> IReportGeneGraph.AxisYTitle
        {
            get
            {
                var result = new Dictionary<string, string>();
                result.Add("Chart1", "Tags (log2)");
                result.Add("Chart2", "Fold Change (log2)");
                return result;
            }
        }

        /// <summary>
        /// Scans rows in order for the first row whose primary key equals key. int.MinValue marks
        /// no match, which yields an empty string.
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
                // requires each cell to hold a double, so a DBNull or another type throws.
                foreach (var sample in compareList)
                {
                    double fc_value = (double)row[sample + "_FC_Log2"];
                    fc.Add((float)fc_value);
                }
                // For example, samples with values -1.5 and 0.25 give "-1.5,0.25".
                return string.Join(",", fc.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));

            }
            else return string.Empty;
        }

        /// <summary>
        /// Finds the row the same way as GetFoldchange. It then returns "name|value" pairs of log2
        /// tag counts for every control and external name used by the compared samples.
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
                // Distinct keeps first-seen order, so a control shared by several samples appears
                // once. For example, names C,A,C,B become C,A,B, which gives text such as
                // "C|3.2,A|5.1,B|4".
                combinedNameList = combinedNameList.Distinct().ToList();

                List<string> combinedNRC = new List<string>();
                foreach (var sample in combinedNameList)
                {
                    double nrc_value = (double)row[sample + "_Tags_Log2"];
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
        #endregion

        #region Venn
        /// <summary>
        /// options must hold boxed floats under "FoldChange(Log2)" and "ReadCount(Log2)"; a null
        /// options, a missing key or another boxed type throws at the cast. Unlike the GO filters,
        /// the fold test uses the log2 column, while the nonzero check still uses the raw _FC
        /// column.
        /// </summary>
        List<string> IReportVennController_3.GetUp(string sample, List<string> ids, FilterType type, Hashtable options = null)
        {
            string expression = string.Empty;
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            float foldchange = (float)options["FoldChange(Log2)"];
            float normalizedRC = (float)options["ReadCount(Log2)"];

            expression += "[" + sample + "_FC_Log2] > " + foldchange.ToString(CultureInfo.InvariantCulture);
            expression += " AND (";
            expression += "[" + controlName + "_Tags_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalName + "_Tags_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";

            List<string> result = new List<string>();
            string _id;
            var rows = table.Select(expression);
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
        /// is applied on the log2 scale exactly as passed.
        /// </summary>
        List<string> IReportVennController_3.GetDn(string sample, List<string> ids, FilterType type, Hashtable options = null)
        {
            string expression = string.Empty;
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            float foldchange = (float)options["FoldChange(Log2)"];
            float normalizedRC = (float)options["ReadCount(Log2)"];

            expression += "[" + sample + "_FC_Log2] < " + foldchange.ToString(CultureInfo.InvariantCulture);
            expression += "AND (";
            expression += "[" + controlName + "_Tags_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalName + "_Tags_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ") AND [" + sample + "_FC] <> 0";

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


    }
}
