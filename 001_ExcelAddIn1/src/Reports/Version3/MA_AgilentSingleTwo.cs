/*
 * Builds DataTable.Select filter strings that choose significant genes for one comparison sample,
 * and serves the report UI's threshold lists and gene-plot values. GetHeaderName turns a sample
 * name into column names. Each filter requires four things: a fold change past a threshold, the
 * sample's own _Flags column equal to 'P', a raw log2 value above a cutoff in the control or
 * external sample from GetControlName and GetExternalName, and a nonzero fold change. The GO and
 * Venn queries run that filter against the shared table, gather the Systematic key of each
 * matching row and narrow the list to a gene group. The gene-graph members look up a row by the
 * same key.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Linq;

namespace ExcelAddIn1.Reports.Version3
{
    /// <summary>
    /// Apart from GetHeaderName and GetSignificantExpression, every interface member is explicit
    /// and is callable only through the interface type.
    /// </summary>
    public class MA_AgilentSingleTwo : Report, IReportInfo, IReportController, IReportGOGraph, IReportGeneGraph, IReportVennController_3, IReportVennController
    {
        public MA_AgilentSingleTwo(ReportInfo ri)
            : base(ri)
        {
            // Systematic is the key column that every query collects and every gene-graph lookup
            // searches.
            this.PrimaryKey = "Systematic";
        }



        /// <summary>
        /// For "S2", Foldchange gives "S2_FC" and Foldchange_Log2 gives "S2_FC_Log2"; any
        /// HEADERTYPE not tested below returns an empty string.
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
                // Repeat analysis types switch to the averaged columns, for example "S2_Avg_Raw"
                // instead of "S2_Raw".
                if (ri.AnalysisType == AnalysisType.Repeat ||
                    ri.AnalysisType == AnalysisType.Repeat_One ||
                    ri.AnalysisType == AnalysisType.Repeat_Two)
                {
                    return name + "_Avg_Raw";
                }
                else
                {
                    return name + "_Raw";
                }
            }
            else if (type == HEADERTYPE.NormalizedRC_Log2)
            {
                if (ri.AnalysisType == AnalysisType.Repeat ||
                    ri.AnalysisType == AnalysisType.Repeat_One ||
                    ri.AnalysisType == AnalysisType.Repeat_Two)
                {
                    return name + "_Avg_Raw_Log2";
                }
                else
                {
                    return name + "_Raw_Log2";
                }
            }
            else if (type == HEADERTYPE.pValue)
            {
                return name + "_PV";
            }

            return "";
        }

        #region IReportInfo 멤버


        string IReportInfo.FC_Title_Values
        {
            get { return "Fold change"; }
        }

        string[] IReportInfo.FC_Values
        {
            // Default_FC_Index 2 points at "2" in this array.
            get { return new string[] { "1.3", "1.5", "2", "3", "4" }; }
        }

        int IReportInfo.Default_FC_Index
        {
            get { return 2; }
        }

        string IReportInfo.B_Controller_Title
        {
            get { return "Raw (log2)"; }
        }

        string[] IReportInfo.NRC_Values
        {
            // Default_NRC_Index 5 points at "1".
            get { return new string[] { "0", "0.2", "0.4", "0.6", "0.8", "1", "1.5", "2", "3", "4", "5", "6", "7", "8", "9", "10" }; }
        }

        int IReportInfo.Default_NRC_Index
        {
            get { return 5; }
        }

        string IReportInfo.C_Controller_Title
        {
            get { return "p-value"; }
        }

        string[] IReportInfo.PV_Values
        {
            // Index 0 holds "-", so Default_PV_Index 4 points at "0.05".
            get { return new string[] { "-", "0.001", "0.005", "0.01", "0.05", "0.1" }; }
        }

        int IReportInfo.Default_PV_Index
        {
            get { return 4; }
        }

        string IReportInfo.GeneGraphTitle
        {
            get { return "Selected Gene Plot (Systematic)"; }
        }
        #endregion

        #region IReportController 멤버


        /// <summary>
        /// The 'P' test is on the compared sample's own flag column and sits inside the same
        /// parentheses as the fold test. With sample S2, upfold 2, dnfold 0.5 and FoldType.Both,
        /// the first part reads (([S2_FC] &gt; 2 OR [S2_FC] &lt; 0.5) AND [S2_Flags] = 'P'). The
        /// raw log2 cutoff then needs only one of the control or external samples above raw_log2.
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float raw_log2, float pValue, FoldType foldType)
        {
            string expression = string.Empty;

            string fcHeader = GetHeaderName(sample, HEADERTYPE.Foldchange);
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            if (foldType == FoldType.Both)
            {
                expression = "(([" + fcHeader + "] > " + upfold.ToString(CultureInfo.InvariantCulture) + " OR [" + fcHeader + "] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ") AND [" + sample + "_Flags] = 'P')";
            }
            else if (foldType == FoldType.Up)
            {
                expression = "([" + fcHeader + "] > " + upfold.ToString(CultureInfo.InvariantCulture) + " AND [" + sample + "_Flags] = 'P')";
            }
            else if (foldType == FoldType.Dn)
            {
                expression = "([" + fcHeader + "] < " + dnfold.ToString(CultureInfo.InvariantCulture) + " AND [" + sample + "_Flags] = 'P')";
            }
            expression += " AND (";
            expression += "[" + controlName + "_Raw_Log2] > " + raw_log2.ToString(CultureInfo.InvariantCulture);

            expression += " OR ";

            expression += "[" + externalName + "_Raw_Log2] > " + raw_log2.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            // The outer parentheses make the nonzero fold-change check apply to the whole
            // expression.
            return "(" + expression + ") AND " + "[" + fcHeader + "] <> 0";
        }

        #endregion




        #region IReportGOGraph 멤버

        /// <summary>
        /// All three expression members throw; GO gene lists come from the WithGeneSymbol members.
        /// </summary>
        string IReportGOGraph.GetTotalExpression(string go)
        {
            throw new NotSupportedException();
        }

        string IReportGOGraph.GetUpExpression(string sample, float p1, float p2, float p3, string go)
        {
            throw new NotSupportedException();
        }

        string IReportGOGraph.GetDnExpression(string sample, float p1, float p2, float p3, string go)
        {
            throw new NotSupportedException();
        }

        List<string> IReportGOGraph.GetTotalWithGeneSymbol(string go)
        {
            // Returns the full GO group with no expression filter.
            return GetGeneListWithGeneGroup(go);
        }

        /// <summary>
        /// UPFoldchange and NormalizedRC are read from the instance, so they must be set before
        /// this call. With 2 and 1 a row needs [S2_FC] &gt; 2, [S2_Flags] = 'P', a raw log2 value
        /// above 1 on either side and a nonzero fold change.
        /// </summary>
        List<string> IReportGOGraph.GetUpWithGeneSymbol(string sample, string go, Hashtable options)
        {
            string expression = string.Empty;

            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            string fcHeader = GetHeaderName(sample, HEADERTYPE.Foldchange);

            float fc = this.UPFoldchange;
            float nrc = this.NormalizedRC;
            

            // Filter numbers are written in the invariant culture, the format Select reads.
            expression = "([" + fcHeader + "] > " + fc.ToString(CultureInfo.InvariantCulture) + " AND [" + sample + "_Flags] = 'P')";
            expression += " AND (";
            expression += "[" + controlName + "_Raw_Log2] > " + nrc.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalName + "_Raw_Log2] > " + nrc.ToString(CultureInfo.InvariantCulture);
            expression += ")" + " AND " + "[" + fcHeader + "] <> 0";

            List<string> exists = new List<string>();
            string id;
            DataRow[] rows = this.table.Select(expression);
            for (int i = 0; i < rows.Length; i++)
            {
                // A non-string key becomes null through the as cast and is added as null.
                id = rows[i][PrimaryKey] as string;
                exists.Add(id);
            }

            // Intersect restricts the keys to the GO group and drops duplicates.
            exists = exists.Intersect(GetGeneListWithGeneGroup(go)).ToList();
            return exists;
        }

        /// <summary>
        /// Down counterpart: the fold change must be below DNFoldchange, and every other condition
        /// is the same as the up query.
        /// </summary>
        List<string> IReportGOGraph.GetDnWithGeneSymbol(string sample, string go, Hashtable options)
        {
            string expression = string.Empty;

            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            string fcHeader = GetHeaderName(sample, HEADERTYPE.Foldchange);

            float fc = this.DNFoldchange;
            float nrc = this.NormalizedRC;


            expression = "([" + fcHeader + "] < " + fc.ToString(CultureInfo.InvariantCulture) + " AND [" + sample + "_Flags] = 'P')";
            expression += " AND (";
            expression += "[" + controlName + "_Raw_Log2] > " + nrc.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalName + "_Raw_Log2] > " + nrc.ToString(CultureInfo.InvariantCulture);
            expression += ")" + " AND " + "[" + fcHeader + "] <> 0";

            List<string> exists = new List<string>();
            string id;
            DataRow[] rows = this.table.Select(expression);
            for (int i = 0; i < rows.Length; i++)
            {
                id = rows[i][PrimaryKey] as string;
                exists.Add(id);
            }

            exists = exists.Intersect(GetGeneListWithGeneGroup(go)).ToList();
            return exists;
        }

        #endregion





        #region IReportVennController_3 멤버

        /// <summary>
        /// The fold threshold applies to the log2 column, while the nonzero check still reads the
        /// linear [S2_FC] column. The options table must hold boxed floats under FoldChange(Log2),
        /// ReadCount(Log2) and pValue; a missing key or another boxed type makes the cast throw.
        /// </summary>
        List<string> IReportVennController_3.GetUp(string sample, List<string> ids, FilterType type, Hashtable options)
        {
            string expression = string.Empty;

            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            string fcLog2Header = GetHeaderName(sample, HEADERTYPE.Foldchange_Log2);
            string fcHeader = GetHeaderName(sample, HEADERTYPE.Foldchange);

            float fc = (float)options["FoldChange(Log2)"];
            float nrc = (float)options["ReadCount(Log2)"];
            float pvalue = (float)options["pValue"];

            expression = "([" + fcLog2Header + "] > " + fc.ToString(CultureInfo.InvariantCulture) + " AND [" + sample + "_Flags] = 'P')";
            expression += "AND (";

            expression += "[" + controlName + "_Raw_Log2] > " + nrc.ToString(CultureInfo.InvariantCulture);

            expression += " OR ";

            expression += "[" + externalName + "_Raw_Log2] > " + nrc.ToString(CultureInfo.InvariantCulture);
            expression += ")" + " AND " + "[" + fcHeader + "] <> 0";

            List<string> exists = new List<string>();
            string id;
            DataRow[] rows = this.table.Select(expression);
            for (int i = 0; i < rows.Length; i++)
            {
                id = rows[i][PrimaryKey] as string;
                exists.Add(id);
            }


            // With no ids the match list is returned as is; otherwise it is narrowed to the
            // selected gene group with duplicates removed.
            if (ids.Count > 0)
            {
                exists = exists.Intersect(GetGeneListWithSelectGeneGroup(ids, type)).ToList();
            }
            return exists;
        }

        /// <summary>
        /// A row is kept when [S2_FC_Log2] is below the option, so a value of -1 selects linear
        /// fold changes under 0.5.
        /// </summary>
        List<string> IReportVennController_3.GetDn(string sample, List<string> ids, FilterType type, Hashtable options)
        {
            string expression = string.Empty;

            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            string fcLog2Header = GetHeaderName(sample, HEADERTYPE.Foldchange_Log2);
            string fcHeader = GetHeaderName(sample, HEADERTYPE.Foldchange);

            float fc = (float)options["FoldChange(Log2)"];
            float nrc = (float)options["ReadCount(Log2)"];
            float pvalue = (float)options["pValue"];

            expression = "([" + fcLog2Header + "] < " + fc.ToString(CultureInfo.InvariantCulture) + " AND [" + sample + "_Flags] = 'P')";
            expression += "AND (";
            expression += "[" + controlName + "_Raw_Log2] > " + nrc.ToString(CultureInfo.InvariantCulture);

            expression += " OR ";

            expression += "[" + externalName + "_Raw_Log2] > " + nrc.ToString(CultureInfo.InvariantCulture);
            expression += ")" + " AND " + "[" + fcHeader + "] <> 0";

            List<string> exists = new List<string>();
            string id;
            DataRow[] rows = this.table.Select(expression);
            for (int i = 0; i < rows.Length; i++)
            {
                id = rows[i][PrimaryKey] as string;
                exists.Add(id);
            }


            if (ids.Count > 0)
            {
                exists = exists.Intersect(GetGeneListWithSelectGeneGroup(ids, type)).ToList();
            }

            return exists;
        }

        #endregion

        #region IReportGeneGraph 멤버

        Dictionary<string, string> IReportGeneGraph.AxisYTitle
        {
            get
            {
                // Built fresh on each read; Chart1 and Chart2 receive the raw log2 and log2
                // fold-change axis titles.
                Dictionary<string, string> title = new Dictionary<string, string>();
                title.Add("Chart1", "Raw (log2)");
                title.Add("Chart2", "Fold Change (log2)");
                return title;
            }
        }

        /// <summary>
        /// Log2 fold changes for the first row matching the key, in compareList order. Cells must
        /// be boxed doubles. An absent key gives an empty string.
        /// </summary>
        string IReportGeneGraph.GetFoldchange(string key)
        {
            string Systematic;
            int rowIndex = int.MinValue;
            // Scans rows in order and stops at the first key match.
            for (int i = 0; i < table.Rows.Count; i++)
            {
                Systematic = table.Rows[i][PrimaryKey] as string;
                if (Systematic == key)
                {
                    rowIndex = i;
                    break;
                }
            }
            if (rowIndex >= 0)
            {
                
                DataRow dr = table.Rows[rowIndex];
                List<float> valueList = new List<float>();

                foreach (string sample in this.compareList)
                {
                    // A DBNull cell makes this cast throw. Each value is narrowed to float.
                    float fc = (float)(double)dr[sample + "_FC_Log2"];
                    valueList.Add(fc);
                }

                // Invariant formatting keeps the decimal point distinct from the comma separator,
                // for example "1.5,-0.75".
                return string.Join(",", valueList.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));
            }
            else
            {
                return string.Empty;
            }
        }


        string IReportGeneGraph.GetExpressionValue(string key)
        {
            // Uses the same first-match search as GetFoldchange.
            string Systematic;
            int rowIndex = int.MinValue;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                Systematic = table.Rows[i][PrimaryKey] as string;
                if (Systematic == key)
                {
                    rowIndex = i;
                    break;
                }
            }
            if (rowIndex >= 0)
            {

                DataRow dr = table.Rows[rowIndex];
                List<string> sampleNameList = new List<string>();

                // Both samples of each comparison are gathered, then Distinct leaves one entry for
                // a sample that appears in several comparisons.
                foreach (string sample in this.compareList)
                {
                    string controlName = GetControlName(sample);
                    string externalName = GetExternalName(sample);

                    sampleNameList.Add(controlName);
                    sampleNameList.Add(externalName);
                }
                sampleNameList = sampleNameList.Distinct().ToList();


                List<string> listvalue = new List<string>();

                foreach (string sample in sampleNameList)
                {

                    // Produces name|value pairs such as "A|7.5,B|9.25"; each cell must be a boxed
                    // double.
                    double value = (double)dr[sample + "_Raw_Log2"];
                    listvalue.Add(sample + "|" + value.ToString(CultureInfo.InvariantCulture));

                }




                return string.Join(",", listvalue.ToArray());


            }
            else
            {
                return string.Empty;
            }
        }

        string IReportGeneGraph.ErrorMessage
        {
            get
            {
                // The message embeds the primary key column name in brackets.
                return "[" + this.PrimaryKey + "] 값을 사용해야 합니다.";
            }
        }
        #endregion
    }
}
