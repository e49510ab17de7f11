/*
 * Supplies the repeat-analysis RNA report's control-panel options, row filters and per-gene chart
 * data, built on the Report base class. The significance, GO graph and Venn methods all build
 * DataTable.Select filter strings from column names made by suffix: the sample's _FC or _FC_Log2
 * and _PV columns, plus the _Avg_NRC_Log2 columns of the control and external groups named by
 * GetControlName and GetExternalName. The gene graph members search the base class's table row by
 * row for a Gene Symbol and then read one value per entry of compareList.
 * Report.GenerateReportData fills both table and compareList. Updating is handed to
 * RNARepeatReportUpdater.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace ExcelAddIn1.Reports.Version2
{
    /// <summary>
    /// Every interface is implemented explicitly, so these members can be reached only through an
    /// interface reference. The one public member is the GetSignificantExpression override.
    /// </summary>
    public class RNARepeatReport : Report, IReportInfo, IReportController, IReportGOGraph, IReportGeneGraph, IReportVennController_2, IReportVennController_1, IReportVennController, IReportUpdater
    {
        /// <summary>
        /// The gene graph lookups and Report.Update identify rows by this column.
        /// </summary>
        public RNARepeatReport(ReportInfo ri) : base(ri)
        {
            PrimaryKey = "Gene Symbol";
        }

        #region interface IReportController
        string IReportInfo.FC_Title_Values { get { return "Fold change"; } }
        string IReportInfo.B_Controller_Title { get { return "Average of Normalized RC (log2)"; } }
        string IReportInfo.C_Controller_Title { get { return "p-value"; } }

        /// <summary>
        /// With Default_FC_Index 2, the fold-change choice starts at "2".
        /// </summary>
        string[] IReportInfo.FC_Values { get { return new string[] { "1.3", "1.5", "2", "3", "4" }; } }
        int IReportInfo.Default_FC_Index { get { return 2; } }

        /// <summary>
        /// With Default_NRC_Index 5, the expression threshold starts at "1".
        /// </summary>
        string[] IReportInfo.NRC_Values { get { return new string[] {"0", "0.2", "0.4", "0.6", "0.8", "1", "1.5", "2", "3", "4", "5", "6", "7", "8", "9", "10" }; } }
        int IReportInfo.Default_NRC_Index { get { return 5; } }

        string[] IReportInfo.PV_Values { get { return new string[] { "-", "0.001", "0.005", "0.01", "0.05", "0.1" }; } }
        /// <summary>
        /// Index 3 selects "0.01", so this report filters on p-value by default. The single-sample
        /// report starts at "-" instead.
        /// </summary>
        int IReportInfo.Default_PV_Index { get { return 3; } }

        /// <summary>
        /// Builds a DataTable.Select filter string. Example with sample S, upfold 2, dnfold 0.5,
        /// normalizedRC 1, pValue 0.01 and Both: (([S_FC] &gt; 2OR[S_FC] &lt; 0.5) AND ([c_Avg_NRC_Log2]
        /// &gt; 1 OR [e_Avg_NRC_Log2] &gt; 1) AND [S_PV] &lt; 0.01).
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float normalizedRC, float pValue, FoldType foldType)
        {
            string expression = string.Empty;
            // A gene passes the expression part if the average of either group exceeds
            // normalizedRC. One well-expressed group is enough.
            string cName = GetControlName(sample);
            string eName = GetExternalName(sample);

            if (foldType == FoldType.Both)
            {
                // Invariant-culture formatting keeps the decimal point in the expression on every
                // locale. For example, 1.5f is written as "1.5", never "1,5".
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
            expression += "[" + cName + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + eName + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ")";
            // A NaN pValue drops the p-value term, so rows are then filtered on fold change and
            // expression only.
            if (!float.IsNaN(pValue))
            {
                expression += " AND [" + sample + "_PV] < " + pValue.ToString(CultureInfo.InvariantCulture);
            }

            // The outer parentheses let Report.Update join this expression to a GO filter with "
            // AND " without changing precedence.
            return "(" + expression + ")";
        }
        #endregion // interface IReportControllor

        #region interface IReportInfo
        string IReportInfo.GeneGraphTitle { get { return "Selected Gene Plot (Gene Symbol)"; } }
        #endregion // interface IReportInfo

        #region interface IReportGOGraph
        /// <summary>
        /// For a named GO column this returns "([go] = 'O')". For a null or empty go it returns
        /// "()".
        /// </summary>
        string IReportGOGraph.GetTotalExpression(string go)
        {
            string totalExpression = "";
            if (!string.IsNullOrEmpty(go))
            {
                totalExpression += "[" + go + "] = 'O'";
            }
            return "(" + totalExpression + ")";
        }

        string IReportGOGraph.GetUpExpression(string sample, float p1, float p2, float p3, string go)
        {
            string expression = string.Empty;
            string cName = GetControlName(sample);
            string eName = GetExternalName(sample);
            // An argument equal to float.MinValue falls back to the report's current setting. For
            // example, p1 = float.MinValue with UPFoldchange 2 gives "[S_FC] > 2".
            float upfoldValue = (float.MinValue == p1 ? UPFoldchange : p1);
            float normalizedRCValue = (float.MinValue == p2 ? NormalizedRC : p2);
            // A NaN p3 falls back to the report's pValue. If that value is NaN as well, the
            // p-value term below is left out.
            float pValueValue = (float.IsNaN(p3) ? pValue : p3);

            // A GO column narrows the result to rows marked "O" in it, joined by AND in front of
            // the fold test.
            if (!string.IsNullOrEmpty(go))
            {
                expression += "[" + go + "] = 'O'";
                expression += " AND ";
            }

            expression += "[" + sample + "_FC] > " + upfoldValue.ToString(CultureInfo.InvariantCulture);
            expression += " AND (";
            expression += "[" + cName + "_Avg_NRC_Log2] > " + normalizedRCValue.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + eName + "_Avg_NRC_Log2] > " + normalizedRCValue.ToString(CultureInfo.InvariantCulture);
            expression += ")";
            if (!float.IsNaN(pValueValue))
            {
                expression += " AND [" + sample + "_PV] < " + pValueValue.ToString(CultureInfo.InvariantCulture);
            }

            return "(" + expression + ")";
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
            float pValueValue = (float.IsNaN(p3) ? pValue : p3);

            if (!string.IsNullOrEmpty(go))
            {
                expression += "[" + go + "] = 'O'";
                expression += " AND ";
            }

            expression += "[" + sample + "_FC] < " + dnfoldValue.ToString(CultureInfo.InvariantCulture);
            expression += " AND (";
            expression += "[" + cName + "_Avg_NRC_Log2] > " + normalizedRCValue.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + eName + "_Avg_NRC_Log2] > " + normalizedRCValue.ToString(CultureInfo.InvariantCulture);
            expression += ")";
            if (!float.IsNaN(pValueValue))
            {
                expression += " AND [" + sample + "_PV] < " + pValueValue.ToString(CultureInfo.InvariantCulture);
            }

            return "(" + expression + ")";
        }

        /// <summary>
        /// None of the three gene-symbol list variants is supported by this report. Each one throws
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
        /// Compares the log2 fold change with fvlog2 as given, with no fallback to the report's
        /// settings and no outer parentheses. For example, fvlog2 1 keeps rows whose _FC_Log2
        /// exceeds 1.
        /// </summary>
        string IReportVennController_1.GetUpExpression(string sample, float fvlog2, float normalizedRC, float pValue)
        {
            string expression = string.Empty;
            string cName = GetControlName(sample);
            string eName = GetExternalName(sample);

            expression += "[" + sample + "_FC_Log2] > " + fvlog2.ToString(CultureInfo.InvariantCulture);
            expression += "AND (";
            expression += "[" + cName + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + eName + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ")";
            if (!float.IsNaN(pValue))
            {
                expression += " AND [" + sample + "_PV] < " + pValue.ToString(CultureInfo.InvariantCulture);
            }
            return expression;
        }

        string IReportVennController_1.GetDnExpression(string sample, float fvlog2, float normalizedRC, float pValue)
        {
            string expression = string.Empty;
            string cName = GetControlName(sample);
            string eName = GetExternalName(sample);

            // For the down set the caller passes the negative bound. For example, fvlog2 -1 keeps
            // rows whose _FC_Log2 is below -1.
            expression += "[" + sample + "_FC_Log2] < " + fvlog2.ToString(CultureInfo.InvariantCulture);
            expression += "AND (";
            expression += "[" + cName + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + eName + "_Avg_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ")";
            if (!float.IsNaN(pValue))
            {
                expression += " AND [" + sample + "_PV] < " + pValue.ToString(CultureInfo.InvariantCulture);
            }
            return expression;
        }
        #endregion // interface IReportVennController_1



        Dictionary<string, string> IReportGeneGraph.AxisYTitle
        {
            get
            {
                // Each read builds a new dictionary keyed by chart name, so changes made by a
                // caller do not persist.
                Dictionary<string, string> dict = new Dictionary<string, string>();
                dict.Add("Chart1", "Average of Normalized RC (log2)");
                dict.Add("Chart2", "Fold Change (log2)");
                return dict;
            }
        }

        string IReportGeneGraph.GetFoldchange(string key)
        {
            string symbolString;
            // int.MinValue marks "not found". Only a matching row sets a non-negative index.
            int index = int.MinValue;
            for (int j = 0; j < table.Rows.Count; j++)
            {
                // The first row whose Gene Symbol equals key is used, so any later duplicates are
                // ignored. A cell that is not a string reads as null and never matches a non-null
                // key.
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
                    // An unboxing cast: the _FC_Log2 cell must hold a double. A DBNull or any other
                    // type throws.
                    double doubleValue = (double)dr[s + "_FC_Log2"];
                    values.Add((float)doubleValue);
                }

                // The values come out in compareList order, joined by commas. For example, two
                // samples might give "1.5,-0.75".
                return string.Join(",", values.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));
            }
            else
            {
                // An unknown key returns an empty string, not an exception.
                return string.Empty;
            }
        }

        string IReportGeneGraph.GetExpressionValue(string key)
        {
            string symbolString;
            int index = int.MinValue;
            for (int j = 0; j < table.Rows.Count; j++)
            {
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

                // Samples that share a control or external group would repeat its name. Distinct
                // keeps the first occurrence, so order is preserved and each group's value appears
                // once.
                headerList = headerList.Distinct().ToList();

                List<string> values = new List<string>();
                foreach (string s in headerList)
                {
                    // This is the same unboxing cast as in GetFoldchange: the _Avg_NRC_Log2 cell
                    // must hold a double.
                    double doubleValue = (double)dr[s + "_Avg_NRC_Log2"];
                    // Each entry is "group|value", for example "C1|3.25". The entries are joined
                    // by commas below.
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
        #region interface IUpdater
        bool IReportUpdater.IsUpdateable()
        {
            // This report always reports itself as not updateable. UpdateReport does not check
            // this value.
            return false;
        }

        bool IReportUpdater.UpdateReport()
        {
            // The updater is built over this report, and its Make result is returned unchanged.
            RNARepeatReportUpdater updater = new RNARepeatReportUpdater(this);
            return updater.Make();
        }
        #endregion // interface IUpdater
    }
}
