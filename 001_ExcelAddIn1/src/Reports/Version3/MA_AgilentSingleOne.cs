/*
 * Builds DataTable.Select filter strings that pick significant genes for one comparison sample,
 * and supplies the report UI with threshold choices and gene-plot values. GetHeaderName turns a
 * sample name into column names. The filters combine that sample's fold-change column with the
 * _Flags and _Raw_Log2 columns of the control and external samples returned by GetControlName and
 * GetExternalName. The GO and Venn queries run a filter against the shared table, collect the
 * Systematic key of each matching row and narrow that list to a gene group. The gene-graph members
 * find a row by the same key and return comma-joined numbers for the samples in compareList.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace ExcelAddIn1.Reports.Version3
{
    /// <summary>
    /// Every interface member except GetHeaderName and GetSignificantExpression is implemented
    /// explicitly, so those members can be reached only through a reference of the interface type.
    /// </summary>
    public class MA_AgilentSingleOne : Report, IReportInfo, IReportController, IReportGOGraph, IReportGeneGraph, IReportVennController_3, IReportVennController
    {
        public MA_AgilentSingleOne(ReportInfo ri)
            : base(ri)
        {
            // Rows are identified by the Systematic column: every query below reads it to build
            // its result list, and the gene-graph lookups compare their key argument against it.
            this.PrimaryKey = "Systematic";
        }



        /// <summary>
        /// Maps a sample name and a column kind to a table column name. For "S1", Foldchange gives
        /// "S1_FC" and pValue gives "S1_PV"; any HEADERTYPE not tested below returns an empty
        /// string.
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
                // The three repeat analysis types read replicate-averaged columns, so NormalizedRC
                // for "S1" becomes "S1_Avg_Raw" there and "S1_Raw" for every other analysis type.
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
                // The log2 variant uses the same repeat split: "S1_Avg_Raw_Log2" for repeat types
                // and "S1_Raw_Log2" otherwise.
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
            // The choices are offered as strings; index 2, the value of Default_FC_Index, is "2".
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
            // Index 5, the value of Default_NRC_Index, is "1".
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
            // The leading "-" sits at index 0, so Default_PV_Index 4 selects "0.05".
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
        /// Returns a filter that keeps a row only when all four parts hold. The fold change must
        /// pass the threshold for foldType, and the sample on the raised side must be flagged 'P'.
        /// Either sample's raw log2 value must exceed raw_log2, and the fold change must be
        /// nonzero. With sample S1, upfold 2, dnfold 0.5 and FoldType.Both, the first part reads
        /// ([S1_FC] &gt; 2 OR [S1_FC] &lt; 0.5).
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float raw_log2, float pValue, FoldType foldType)
        {
            string expression = string.Empty;

            string fcHeader = GetHeaderName(sample, HEADERTYPE.Foldchange);
            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            // If foldType is none of the three values, expression stays empty and the result
            // starts with " AND (", which Select cannot parse.
            if (foldType == FoldType.Both)
            {
                // Floats are concatenated in the invariant culture's format, so a decimal comma
                // culture still gives "1.5".
                expression = "([" + fcHeader + "] > " + upfold.ToString(CultureInfo.InvariantCulture) + "" + " OR [" + fcHeader + "] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Up)
            {
                expression = "([" + fcHeader + "] > " + upfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Dn)
            {
                expression = "([" + fcHeader + "] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            expression += " AND (";

            // The flag checked depends on direction: a fold change above 1 needs the external
            // sample flagged 'P', and one below 1 needs the control flagged 'P'. A fold change of
            // exactly 1 meets neither branch, so that row is excluded.
            expression += "(" + "[" + fcHeader + "] > 1 AND [" + externalName + "_Flags] = 'P')";
            expression += " OR ";

            expression += "([" + fcHeader + "] < 1 AND [" + controlName + "_Flags] = 'P')";

            expression += ")";

            // One sample clearing the raw log2 cutoff is enough. With raw_log2 1, a control at 0.5
            // and an external sample at 3.2 still pass.
            expression += " AND " + "(";
            expression += "[" + controlName + "_Raw_Log2] > " + raw_log2.ToString(CultureInfo.InvariantCulture);

            expression += " OR ";

            expression += "[" + externalName + "_Raw_Log2] > " + raw_log2.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            // The whole expression is wrapped in parentheses before the zero check, so the
            // trailing AND applies to every part, including the OR inside the Both fold test.
            return "(" + expression + ") AND " + "[" + fcHeader + "] <> 0";
        }

        #endregion




        #region IReportGOGraph 멤버

        /// <summary>
        /// These three members always throw. GO gene lists come from the WithGeneSymbol members
        /// below.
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
            // Returns every gene in the GO group, with no expression filter.
            return GetGeneListWithGeneGroup(go);
        }

        /// <summary>
        /// The thresholds come from the instance's UPFoldchange and NormalizedRC, not from
        /// arguments, so they must be set on the report before this call. The filter has the same
        /// shape as GetSignificantExpression with FoldType.Up, with NormalizedRC as the raw log2
        /// cutoff.
        /// </summary>
        List<string> IReportGOGraph.GetUpWithGeneSymbol(string sample, string go, Hashtable options)
        {
            string expression = string.Empty;

            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            string fcHeader = GetHeaderName(sample, HEADERTYPE.Foldchange);

            float fc = this.UPFoldchange;
            float nrc = this.NormalizedRC;

            expression = "([" + fcHeader + "] > " + fc.ToString(CultureInfo.InvariantCulture) + ")";
            expression += " AND (";

            expression += "(" + "[" + fcHeader + "] > 1 AND [" + externalName + "_Flags] = 'P')";
            expression += " OR ";

            expression += "([" + fcHeader + "] < 1 AND [" + controlName + "_Flags] = 'P')";

            expression += ")";

            expression += " AND " + "(";
            expression += "[" + controlName + "_Raw_Log2] > " + nrc.ToString(CultureInfo.InvariantCulture);

            expression += " OR ";

            expression += "[" + externalName + "_Raw_Log2] > " + nrc.ToString(CultureInfo.InvariantCulture);
            expression += ")" + " AND " + "[" + fcHeader + "] <> 0";

            List<string> exists = new List<string>();
            string id;
            DataRow[] rows = this.table.Select(expression);
            for (int i = 0; i < rows.Length; i++)
            {
                // A key that is not a string becomes null through the as cast and is still added.
                id = rows[i][PrimaryKey] as string;
                exists.Add(id);
            }

            // Intersect keeps only keys that are also in the GO group and yields each key once, so
            // repeated Systematic values collapse to one entry.
            exists = exists.Intersect(GetGeneListWithGeneGroup(go)).ToList();
            return exists;
        }

        /// <summary>
        /// Counterpart of the up query: the fold change must be below DNFoldchange, and the flag,
        /// raw-signal and nonzero rules are the same.
        /// </summary>
        List<string> IReportGOGraph.GetDnWithGeneSymbol(string sample, string go, Hashtable options)
        {
            string expression = string.Empty;

            string controlName = GetControlName(sample);
            string externalName = GetExternalName(sample);

            string fcHeader = GetHeaderName(sample, HEADERTYPE.Foldchange);

            float fc = this.DNFoldchange;
            float nrc = this.NormalizedRC;

            expression = "([" + fcHeader + "] < " + fc.ToString(CultureInfo.InvariantCulture) + ")";
            expression += " AND (";

            expression += "(" + "[" + fcHeader + "] > 1 AND [" + externalName + "_Flags] = 'P')";
            expression += " OR ";

            expression += "([" + fcHeader + "] < 1 AND [" + controlName + "_Flags] = 'P')";

            expression += ")";

            expression += " AND " + "(";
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
        /// Here the fold test uses the log2 column, and the thresholds come from options. That
        /// table must hold boxed floats under FoldChange(Log2), ReadCount(Log2) and pValue; a
        /// missing key or a boxed double makes the unboxing cast throw. With a fold option of 1, a
        /// row needs [S1_FC_Log2] &gt; 1, while the flag and nonzero checks still read the linear
        /// [S1_FC] column.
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
            
            expression = "([" + fcLog2Header + "] > " + fc.ToString(CultureInfo.InvariantCulture) + ")";
            expression += " AND ";

            expression += "(" + "(" + "[" + fcHeader + "] > 1 AND [" + externalName + "_Flags] = 'P')";
            expression += " OR ";

            expression += "(" + "[" + fcHeader + "] < 1 AND [" + controlName + "_Flags] = 'P')" + ")";
            expression += " AND ";

            expression += "(" + "[" + controlName + "_Raw_Log2] > " + nrc.ToString(CultureInfo.InvariantCulture);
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

            // An empty ids list leaves the result unrestricted; otherwise Intersect narrows it to
            // the selected gene group and removes duplicate keys.
            if (ids.Count > 0)
            {
                exists = exists.Intersect(GetGeneListWithSelectGeneGroup(ids, type)).ToList();
            }
            return exists;
        }

        /// <summary>
        /// Down-regulated counterpart: [S1_FC_Log2] must fall below the FoldChange(Log2) option.
        /// With -1 it keeps rows whose log2 fold change is under -1, which is a linear change under
        /// 0.5.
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

            expression = "([" + fcLog2Header + "] < " + fc.ToString(CultureInfo.InvariantCulture) + ")";

            expression += " AND ";

            expression += "(" + "(" + "[" + fcHeader + "] > 1 AND [" + externalName + "_Flags] = 'P')";
            expression += " OR ";

            expression += "(" + "[" + fcHeader + "] < 1 AND [" + controlName + "_Flags] = 'P')" + ")";
            expression += " AND ";

            expression += "(" + "[" + controlName + "_Raw_Log2] > " + nrc.ToString(CultureInfo.InvariantCulture);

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
                // A new dictionary is built on every read, mapping the two chart keys to their
                // y-axis titles.
                Dictionary<string, string> title = new Dictionary<string, string>();
                title.Add("Chart1", "Raw (log2)");
                title.Add("Chart2", "Fold Change (log2)");
                return title;
            }
        }

        /// <summary>
        /// Returns the log2 fold changes of the first row with this key, one per compared sample
        /// in compareList order and comma-joined. Returns an empty string if the key is absent.
        /// int.MinValue marks "not found".
        /// </summary>
        string IReportGeneGraph.GetFoldchange(string key)
        {
            string Systematic;
            int rowIndex = int.MinValue;
            // Linear scan in which the first row whose key equals the argument wins.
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
                    // The cell must be a boxed double, so a DBNull or any other type makes the
                    // cast throw. The value is narrowed to float before it is formatted.
                    float fc = (float)(double)dr[sample + "_FC_Log2"];
                    valueList.Add(fc);
                }

                // Invariant formatting always writes a decimal point, so the comma separator stays
                // unambiguous: values 1.5 and -0.75 give "1.5,-0.75".
                return string.Join(",", valueList.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));
            }
            else
            {
                return string.Empty;
            }
        }


        string IReportGeneGraph.GetExpressionValue(string key)
        {
            string Systematic;
            int rowIndex = int.MinValue;
            // Uses the same first-match search as GetFoldchange.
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

                // Collects both samples of every comparison. Distinct then removes a control or
                // external sample shared by several comparisons, so each sample contributes one
                // value.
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

                    // Each entry is name|value, so two samples give something like "A|7.5,B|9.25".
                    // The cell must be a boxed double or the cast throws.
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
                // The message puts the primary key column name in brackets, so it names the key
                // column that lookups use.
                return "[" + this.PrimaryKey + "] 값을 사용해야 합니다.";
            }
        }
        #endregion
    }
}
