/*
 * Two report types over an Agilent microarray result table keyed by the "Systematic" column,
 * MA_AgilentRepeatOne and MA_AgilentRepeatTwo, which match each other member for member. Each
 * member builds DataTable filter expressions from column names of the form sample + suffix (_FC,
 * _FC_Log2, _PV, group + _Avg_Raw_Log2) and runs them with table.Select to pick significant up- or
 * down-regulated genes. Those gene lists are then narrowed to a GO group or to selected gene
 * groups through base-class helpers. The gene-graph members read one row's fold changes and group
 * averages for plotting. Both types depend on base state: table, compareList, PrimaryKey, the
 * GetControlName and GetExternalName lookups, and the UPFoldchange, DNFoldchange, NormalizedRC and
 * pValue thresholds.
 */
namespace ExcelAddIn1.Reports.Version3
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Supplies the filter expressions, threshold choices and plot data for one Agilent report;
    /// every row lookup goes through PrimaryKey, which the constructor sets.
    /// </summary>
    public class MA_AgilentRepeatOne : Report, IReportInfo, IReportController, IReportGOGraph, IReportGeneGraph, IReportVennController_3, IReportVennController, IReportUpdater
    {
        public MA_AgilentRepeatOne(ReportInfo ri) : base(ri)
        {
            // Every Select result and every single-gene lookup below reads or matches this column,
            // so renaming it changes which values callers get back as gene keys.
            this.PrimaryKey = "Systematic";
        }

        /// <summary>
        /// Maps a sample or group name plus a header type to a table column name. For example, name
        /// "S1" with NormalizedRC_Log2 under a Repeat analysis gives "S1_Avg_Raw_Log2", and gives
        /// "S1_Raw_Log2" under any other analysis type. A type not handled here returns an empty
        /// string.
        /// </summary>
        public override string GetHeaderName(string name, HEADERTYPE type)
        {
            if (type == HEADERTYPE.Foldchange)
            {
                return (name + "_FC");
            }
            if (type == HEADERTYPE.Foldchange_Log2)
            {
                return (name + "_FC_Log2");
            }
            if (type == HEADERTYPE.NormalizedRC)
            {
                // The three repeat analysis types store averaged raw values, so their columns
                // carry the extra "_Avg" part.
                if (((this.ri.AnalysisType == AnalysisType.Repeat) || (this.ri.AnalysisType == AnalysisType.Repeat_One)) || (this.ri.AnalysisType == AnalysisType.Repeat_Two))
                {
                    return (name + "_Avg_Raw");
                }
                return (name + "_Raw");
            }
            if (type == HEADERTYPE.NormalizedRC_Log2)
            {
                if (((this.ri.AnalysisType == AnalysisType.Repeat) || (this.ri.AnalysisType == AnalysisType.Repeat_One)) || (this.ri.AnalysisType == AnalysisType.Repeat_Two))
                {
                    return (name + "_Avg_Raw_Log2");
                }
                return (name + "_Raw_Log2");
            }
            if (type == HEADERTYPE.pValue)
            {
                return (name + "_PV");
            }
            return "";
        }

        string IReportInfo.FC_Title_Values =>
            "Fold change";

        /// <summary>
        /// These strings fill the fold-change choice list, and Default_FC_Index 2 picks "2" as the
        /// starting choice.
        /// </summary>
        string[] IReportInfo.FC_Values =>
            new string[] { "1.3", "1.5", "2", "3", "4" };

        int IReportInfo.Default_FC_Index =>
            2;

        string IReportInfo.B_Controller_Title =>
            "Raw (log2)";

        /// <summary>
        /// Raw (log2) cutoffs; Default_NRC_Index 5 picks "1".
        /// </summary>
        string[] IReportInfo.NRC_Values =>
            new string[] { "0", "0.2", "0.4", "0.6", "0.8", "1", "1.5", "2", "3", "4", "5", "6", "7", "8", "9", "10" };

        int IReportInfo.Default_NRC_Index =>
            5;

        string IReportInfo.C_Controller_Title =>
            "p-value";

        /// <summary>
        /// Default_PV_Index 4 picks "0.05"; the first entry "-" is the choice with no number.
        /// </summary>
        string[] IReportInfo.PV_Values =>
            new string[] { "-", "0.001", "0.005", "0.01", "0.05", "0.1" };

        int IReportInfo.Default_PV_Index =>
            4;

        string IReportInfo.GeneGraphTitle =>
            "Selected Gene Plot (Systematic)";

        /// <summary>
        /// Builds a DataTable filter expression for significant genes of one sample. With sample
        /// S1, upfold 2, dnfold 0.5, raw_log2 1, pValue 0.05 and FoldType.Up, the result is
        /// "(([S1_FC] &gt; 2) AND ([C_Avg_Raw_Log2] &gt; 1 OR [E_Avg_Raw_Log2] &gt; 1) AND [S1_PV]
        /// &lt; 0.05) AND [S1_FC] &lt;&gt; 0". Here C and E are the control and external group
        /// names for S1.
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float raw_log2, float pValue, FoldType foldType)
        {
            string expression = string.Empty;
            string controlName = this.GetControlName(sample);
            string externalName = this.GetExternalName(sample);
            if (foldType == FoldType.Both)
            {
                // Numbers are formatted with the invariant culture so the expression always uses
                // "." as the decimal point, which the DataTable expression parser requires even on
                // comma-decimal systems.
                expression = expression + "([" + sample + "_FC] > " + upfold.ToString(CultureInfo.InvariantCulture) + "OR[" + sample + "_FC] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Up)
            {
                expression = expression + "([" + sample + "_FC] > " + upfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Dn)
            {
                expression = expression + "([" + sample + "_FC] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            expression = expression + " AND ";
            // A gene passes the expression check when either group of the comparison is above the
            // log2 raw cutoff.
            expression = expression + "([" + controlName + "_Avg_Raw_Log2] > " + raw_log2.ToString(CultureInfo.InvariantCulture);
            expression = expression + " OR ";
            expression = expression + "[" + externalName + "_Avg_Raw_Log2] > " + raw_log2.ToString(CultureInfo.InvariantCulture);
            expression = expression + ")";
            // A NaN pValue drops the p-value condition altogether, so every p-value passes.
            if (!float.IsNaN(pValue))
            {
                expression = expression + " AND [" + sample + "_PV] < " + pValue.ToString(CultureInfo.InvariantCulture);
            }
            // The trailing condition removes rows whose linear fold change is exactly zero.
            return ("(" + expression + ") AND [" + sample + "_FC] <> 0");
        }

        /// <summary>
        /// The string-expression forms of the GO graph queries are not supported here; this report
        /// answers through the *WithGeneSymbol methods, which return gene lists directly.
        /// </summary>
        string IReportGOGraph.GetDnExpression(string sample, float p1, float p2, float p3, string go)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Uses the report-wide thresholds from the base class rather than the options table, which
        /// is not read. It compares the linear _FC column with DNFoldchange and keeps rows passing
        /// the raw and p-value checks built the same way as in GetSignificantExpression. It then
        /// keeps only keys that also belong to GO group go.
        /// </summary>
        List<string> IReportGOGraph.GetDnWithGeneSymbol(string sample, string go, Hashtable options)
        {
            string filter = string.Empty;
            string controlName = this.GetControlName(sample);
            string externalName = this.GetExternalName(sample);
            float dNFoldchange = this.DNFoldchange;
            float normalizedRC = this.NormalizedRC;
            float pValueLimit = this.pValue;
            filter = filter + "[" + sample + "_FC] " + $"< {dNFoldchange.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + " AND (";
            filter = filter + "[" + controlName + "_Avg_Raw_Log2] " + $"> {normalizedRC.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + " OR ";
            filter = filter + "[" + externalName + "_Avg_Raw_Log2] " + $"> {normalizedRC.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + ") AND [" + sample + "_FC] <> 0";
            if (!float.IsNaN(pValueLimit))
            {
                filter = filter + " AND [" + sample + "_PV] " + $"< {pValueLimit.ToString(CultureInfo.InvariantCulture)}";
            }
            List<string> list = new List<string>();
            // Select returns the rows matching the filter; the PrimaryKey value of each is
            // collected, and the "as string" cast yields null for a non-string cell.
            foreach (DataRow row in this.table.Select(filter))
            {
                string item = row[this.PrimaryKey] as string;
                list.Add(item);
            }
            // Intersect returns distinct keys, kept in the order of the Select result, that also
            // occur in the group's gene list.
            return list.Intersect<string>(base.GetGeneListWithGeneGroup(go)).ToList<string>();
        }

        string IReportGOGraph.GetTotalExpression(string go)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The total for a GO group is its full gene list, with no threshold applied.
        /// </summary>
        List<string> IReportGOGraph.GetTotalWithGeneSymbol(string go)
        {
            return base.GetGeneListWithGeneGroup(go);
        }

        string IReportGOGraph.GetUpExpression(string sample, float p1, float p2, float p3, string go)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Works like GetDnWithGeneSymbol but keeps rows whose linear _FC is above UPFoldchange.
        /// </summary>
        List<string> IReportGOGraph.GetUpWithGeneSymbol(string sample, string go, Hashtable options)
        {
            string filter = string.Empty;
            string controlName = this.GetControlName(sample);
            string externalName = this.GetExternalName(sample);
            float upfoldchange = base.UPFoldchange;
            float normalizedRC = this.NormalizedRC;
            float pValueLimit = this.pValue;
            filter = filter + "[" + sample + "_FC] " + $"> {upfoldchange.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + " AND (";
            filter = filter + "[" + controlName + "_Avg_Raw_Log2] " + $"> {normalizedRC.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + " OR ";
            filter = filter + "[" + externalName + "_Avg_Raw_Log2] " + $"> {normalizedRC.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + ") AND [" + sample + "_FC] <> 0";
            if (!float.IsNaN(pValueLimit))
            {
                filter = filter + " AND [" + sample + "_PV] " + $"< {pValueLimit.ToString(CultureInfo.InvariantCulture)}";
            }
            List<string> list = new List<string>();
            foreach (DataRow row in this.table.Select(filter))
            {
                string item = row[this.PrimaryKey] as string;
                list.Add(item);
            }
            return list.Intersect<string>(base.GetGeneListWithGeneGroup(go)).ToList<string>();
        }

        /// <summary>
        /// Venn-diagram down set for one sample, with thresholds taken from options rather than
        /// from base fields. The keys "FoldChange(Log2)", "ReadCount(Log2)" and "pValue" must hold
        /// boxed float values: a boxed double throws InvalidCastException and a missing key throws
        /// NullReferenceException on unboxing. The fold-change test uses the log2 column, so a
        /// cutoff of -1 keeps genes at half expression or lower.
        /// </summary>
        List<string> IReportVennController_3.GetDn(string sample, List<string> ids, FilterType type, Hashtable options)
        {
            string filter = string.Empty;
            string controlName = this.GetControlName(sample);
            string externalName = this.GetExternalName(sample);
            float foldChange = (float) options["FoldChange(Log2)"];
            float readCount = (float) options["ReadCount(Log2)"];
            float pValueLimit = (float) options["pValue"];
            filter = filter + "[" + sample + "_FC_Log2] " + $"< {foldChange.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + "AND (";
            filter = filter + "[" + controlName + "_Avg_Raw_Log2] " + $"> {readCount.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + " OR ";
            filter = filter + "[" + externalName + "_Avg_Raw_Log2] " + $"> {readCount.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + ") AND [" + sample + "_FC] <> 0";
            if (!float.IsNaN(pValueLimit))
            {
                filter = filter + " AND [" + sample + "_PV] " + $"< {pValueLimit.ToString(CultureInfo.InvariantCulture)}";
            }
            List<string> list = new List<string>();
            foreach (DataRow row in this.table.Select(filter))
            {
                string item = row[this.PrimaryKey] as string;
                list.Add(item);
            }
            // With an empty ids list no group restriction applies and every row passing the filter
            // is returned, in Select order and possibly with duplicates; otherwise the result is
            // intersected with the genes of the selected groups, filtered by type.
            if (ids.Count > 0)
            {
                list = list.Intersect<string>(base.GetGeneListWithSelectGeneGroup(ids, type)).ToList<string>();
            }
            return list;
        }

        /// <summary>
        /// Venn up set: the same construction as GetDn, with the log2 fold change required to be
        /// above the option value.
        /// </summary>
        List<string> IReportVennController_3.GetUp(string sample, List<string> ids, FilterType type, Hashtable options)
        {
            string filter = string.Empty;
            string controlName = this.GetControlName(sample);
            string externalName = this.GetExternalName(sample);
            float foldChange = (float) options["FoldChange(Log2)"];
            float readCount = (float) options["ReadCount(Log2)"];
            float pValueLimit = (float) options["pValue"];
            filter = filter + "[" + sample + "_FC_Log2] " + $"> {foldChange.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + " AND (";
            filter = filter + "[" + controlName + "_Avg_Raw_Log2] " + $"> {readCount.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + " OR ";
            filter = filter + "[" + externalName + "_Avg_Raw_Log2] " + $"> {readCount.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + ") AND [" + sample + "_FC] <> 0";
            if (!float.IsNaN(pValueLimit))
            {
                filter = filter + " AND [" + sample + "_PV] " + $"< {pValueLimit.ToString(CultureInfo.InvariantCulture)}";
            }
            List<string> list = new List<string>();
            foreach (DataRow row in this.table.Select(filter))
            {
                string item = row[this.PrimaryKey] as string;
                list.Add(item);
            }
            if (ids.Count > 0)
            {
                list = list.Intersect<string>(base.GetGeneListWithSelectGeneGroup(ids, type)).ToList<string>();
            }
            return list;
        }

        /// <summary>
        /// Y-axis captions pairing Chart1 with GetExpressionValue and Chart2 with GetFoldchange.
        /// </summary>
        Dictionary<string, string> IReportGeneGraph.AxisYTitle =>
            new Dictionary<string, string> { 
                { "Chart1", "Average of Raw (log2)" },
                { 
                    "Chart2",
                    "Fold Change (log2)"
                }
            };

        /// <summary>
        /// Finds the first row whose PrimaryKey equals key by linear scan and returns its _FC_Log2
        /// value for each sample in compareList, joined by commas in compareList order. For
        /// example, samples S1 and S2 with values 1.5 and -0.25 give "1.5,-0.25".
        /// </summary>
        string IReportGeneGraph.GetFoldchange(string key)
        {
            // int.MinValue marks "not found"; any real row index is zero or more, which the
            // following test relies on.
            int index = int.MinValue;
            for (int i = 0; i < this.table.Rows.Count; i++)
            {
                if ((this.table.Rows[i][this.PrimaryKey] as string) == key)
                {
                    index = i;
                    break;
                }
            }
            if (index < 0)
            {
                return string.Empty;
            }
            DataRow row = this.table.Rows[index];
            List<float> list = new List<float>();
            foreach (string sample in compareList)
            {
                // The cell is unboxed as double, so the column must hold doubles; a DBNull cell
                // throws InvalidCastException.
                double foldchange = (double) row[sample + "_FC_Log2"];
                list.Add((float) foldchange);
            }
            return string.Join(",", list.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));
        }

        string IReportGeneGraph.ErrorMessage =>
            ("[" + this.PrimaryKey + "] 값을 사용해야 합니다.");

        /// <summary>
        /// Returns group-average log2 raw values for the gene matching key, as "group|value" pairs
        /// joined by commas, or an empty string when no row matches.
        /// </summary>
        string IReportGeneGraph.GetExpressionValue(string key)
        {
            int index = int.MinValue;
            for (int i = 0; i < this.table.Rows.Count; i++)
            {
                if ((this.table.Rows[i][this.PrimaryKey] as string) == key)
                {
                    index = i;
                    break;
                }
            }
            if (index < 0)
            {
                return string.Empty;
            }
            DataRow row = this.table.Rows[index];
            List<string> list = new List<string>();
            foreach (string sample in compareList)
            {
                string controlName = this.GetControlName(sample);
                string externalName = this.GetExternalName(sample);
                list.Add(controlName);
                list.Add(externalName);
            }
            // Distinct keeps each group once in first-seen order. For example, samples S1 (control
            // C, external E1) and S2 (control C, external E2) give C, E1, E2, which could yield
            // "C|7.2,E1|8.1,E2|6.9".
            list = list.Distinct<string>().ToList<string>();
            List<string> values = new List<string>();
            foreach (string groupName in list)
            {
                double value = (double) row[groupName + "_Avg_Raw_Log2"];
                values.Add(groupName + "|" + value.ToString(CultureInfo.InvariantCulture));
            }
            return string.Join(",", values.ToArray());
        }

        /// <summary>
        /// The report reports itself as not updateable, and UpdateReport does nothing and returns
        /// false.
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

    /// <summary>
    /// Same behaviour as MA_AgilentRepeatOne: Agilent report filters, threshold lists and gene plot
    /// data keyed on the "Systematic" column.
    /// </summary>
    public class MA_AgilentRepeatTwo : Report, IReportInfo, IReportController, IReportGOGraph, IReportGeneGraph, IReportVennController_3, IReportVennController, IReportUpdater
    {
        public MA_AgilentRepeatTwo(ReportInfo ri) : base(ri)
        {
            this.PrimaryKey = "Systematic";
        }

        /// <summary>
        /// Builds column names from name and header type. Only the repeat analysis types get the
        /// "_Avg" part, and an unhandled type yields an empty string.
        /// </summary>
        public override string GetHeaderName(string name, HEADERTYPE type)
        {
            if (type == HEADERTYPE.Foldchange)
            {
                return (name + "_FC");
            }
            if (type == HEADERTYPE.Foldchange_Log2)
            {
                return (name + "_FC_Log2");
            }
            if (type == HEADERTYPE.NormalizedRC)
            {
                if (((this.ri.AnalysisType == AnalysisType.Repeat) || (this.ri.AnalysisType == AnalysisType.Repeat_One)) || (this.ri.AnalysisType == AnalysisType.Repeat_Two))
                {
                    return (name + "_Avg_Raw");
                }
                return (name + "_Raw");
            }
            if (type == HEADERTYPE.NormalizedRC_Log2)
            {
                if (((this.ri.AnalysisType == AnalysisType.Repeat) || (this.ri.AnalysisType == AnalysisType.Repeat_One)) || (this.ri.AnalysisType == AnalysisType.Repeat_Two))
                {
                    return (name + "_Avg_Raw_Log2");
                }
                return (name + "_Raw_Log2");
            }
            if (type == HEADERTYPE.pValue)
            {
                return (name + "_PV");
            }
            return "";
        }

        string IReportInfo.FC_Title_Values =>
            "Fold change";

        string[] IReportInfo.FC_Values =>
            new string[] { "1.3", "1.5", "2", "3", "4" };

        int IReportInfo.Default_FC_Index =>
            2;

        string IReportInfo.B_Controller_Title =>
            "Raw (log2)";

        /// <summary>
        /// With Default_NRC_Index 5 the initial raw (log2) cutoff is "1"; Default_FC_Index 2 picks
        /// fold change "2" and Default_PV_Index 4 picks p-value "0.05".
        /// </summary>
        string[] IReportInfo.NRC_Values =>
            new string[] { "0", "0.2", "0.4", "0.6", "0.8", "1", "1.5", "2", "3", "4", "5", "6", "7", "8", "9", "10" };

        int IReportInfo.Default_NRC_Index =>
            5;

        string IReportInfo.C_Controller_Title =>
            "p-value";

        string[] IReportInfo.PV_Values =>
            new string[] { "-", "0.001", "0.005", "0.01", "0.05", "0.1" };

        int IReportInfo.Default_PV_Index =>
            4;

        string IReportInfo.GeneGraphTitle =>
            "Selected Gene Plot (Systematic)";

        /// <summary>
        /// Filter string of the form "(fold clause AND (control or external average log2 raw above
        /// raw_log2) [AND p-value below pValue]) AND [sample_FC] &lt;&gt; 0". A NaN pValue leaves
        /// the p-value part out.
        /// </summary>
        public override string GetSignificantExpression(string sample, float upfold, float dnfold, float raw_log2, float pValue, FoldType foldType)
        {
            string expression = string.Empty;
            string controlName = this.GetControlName(sample);
            string externalName = this.GetExternalName(sample);
            if (foldType == FoldType.Both)
            {
                expression = expression + "([" + sample + "_FC] > " + upfold.ToString(CultureInfo.InvariantCulture) + "OR[" + sample + "_FC] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Up)
            {
                expression = expression + "([" + sample + "_FC] > " + upfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if (foldType == FoldType.Dn)
            {
                expression = expression + "([" + sample + "_FC] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            expression = expression + " AND ";
            // Invariant-culture formatting keeps "." as the decimal separator that DataTable
            // expressions expect.
            expression = expression + "([" + controlName + "_Avg_Raw_Log2] > " + raw_log2.ToString(CultureInfo.InvariantCulture);
            expression = expression + " OR ";
            expression = expression + "[" + externalName + "_Avg_Raw_Log2] > " + raw_log2.ToString(CultureInfo.InvariantCulture);
            expression = expression + ")";
            if (!float.IsNaN(pValue))
            {
                expression = expression + " AND [" + sample + "_PV] < " + pValue.ToString(CultureInfo.InvariantCulture);
            }
            return ("(" + expression + ") AND [" + sample + "_FC] <> 0");
        }

        /// <summary>
        /// Throws; GO graph callers must use GetUpWithGeneSymbol, GetDnWithGeneSymbol and
        /// GetTotalWithGeneSymbol on this report.
        /// </summary>
        string IReportGOGraph.GetDnExpression(string sample, float p1, float p2, float p3, string go)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Down-regulated genes within GO group go, using the base DNFoldchange, NormalizedRC and
        /// pValue thresholds on the linear _FC column; options is not read.
        /// </summary>
        List<string> IReportGOGraph.GetDnWithGeneSymbol(string sample, string go, Hashtable options)
        {
            string filter = string.Empty;
            string controlName = this.GetControlName(sample);
            string externalName = this.GetExternalName(sample);
            float dNFoldchange = this.DNFoldchange;
            float normalizedRC = this.NormalizedRC;
            float pValueLimit = this.pValue;
            filter = filter + "[" + sample + "_FC] " + $"< {dNFoldchange.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + " AND (";
            filter = filter + "[" + controlName + "_Avg_Raw_Log2] " + $"> {normalizedRC.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + " OR ";
            filter = filter + "[" + externalName + "_Avg_Raw_Log2] " + $"> {normalizedRC.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + ") AND [" + sample + "_FC] <> 0";
            if (!float.IsNaN(pValueLimit))
            {
                filter = filter + " AND [" + sample + "_PV] " + $"< {pValueLimit.ToString(CultureInfo.InvariantCulture)}";
            }
            List<string> list = new List<string>();
            foreach (DataRow row in this.table.Select(filter))
            {
                string item = row[this.PrimaryKey] as string;
                list.Add(item);
            }
            // Only keys present both in the filtered rows and in the GO group's gene list remain,
            // each once.
            return list.Intersect<string>(base.GetGeneListWithGeneGroup(go)).ToList<string>();
        }

        string IReportGOGraph.GetTotalExpression(string go)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the GO group's gene list unfiltered, as the denominator against the up and down
        /// sets.
        /// </summary>
        List<string> IReportGOGraph.GetTotalWithGeneSymbol(string go)
        {
            return base.GetGeneListWithGeneGroup(go);
        }

        string IReportGOGraph.GetUpExpression(string sample, float p1, float p2, float p3, string go)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Up-regulated counterpart of GetDnWithGeneSymbol, keeping _FC above UPFoldchange.
        /// </summary>
        List<string> IReportGOGraph.GetUpWithGeneSymbol(string sample, string go, Hashtable options)
        {
            string filter = string.Empty;
            string controlName = this.GetControlName(sample);
            string externalName = this.GetExternalName(sample);
            float upfoldchange = base.UPFoldchange;
            float normalizedRC = this.NormalizedRC;
            float pValueLimit = this.pValue;
            filter = filter + "[" + sample + "_FC] " + $"> {upfoldchange.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + " AND (";
            filter = filter + "[" + controlName + "_Avg_Raw_Log2] " + $"> {normalizedRC.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + " OR ";
            filter = filter + "[" + externalName + "_Avg_Raw_Log2] " + $"> {normalizedRC.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + ") AND [" + sample + "_FC] <> 0";
            if (!float.IsNaN(pValueLimit))
            {
                filter = filter + " AND [" + sample + "_PV] " + $"< {pValueLimit.ToString(CultureInfo.InvariantCulture)}";
            }
            List<string> list = new List<string>();
            foreach (DataRow row in this.table.Select(filter))
            {
                string item = row[this.PrimaryKey] as string;
                list.Add(item);
            }
            return list.Intersect<string>(base.GetGeneListWithGeneGroup(go)).ToList<string>();
        }

        /// <summary>
        /// Log2 fold-change filter for the Venn down set. Thresholds come from options as boxed
        /// floats under "FoldChange(Log2)", "ReadCount(Log2)" and "pValue"; a NaN "pValue" skips
        /// the p-value test.
        /// </summary>
        List<string> IReportVennController_3.GetDn(string sample, List<string> ids, FilterType type, Hashtable options)
        {
            string filter = string.Empty;
            string controlName = this.GetControlName(sample);
            string externalName = this.GetExternalName(sample);
            float foldChange = (float) options["FoldChange(Log2)"];
            float readCount = (float) options["ReadCount(Log2)"];
            float pValueLimit = (float) options["pValue"];
            filter = filter + "[" + sample + "_FC_Log2] " + $"< {foldChange.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + "AND (";
            filter = filter + "[" + controlName + "_Avg_Raw_Log2] " + $"> {readCount.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + " OR ";
            filter = filter + "[" + externalName + "_Avg_Raw_Log2] " + $"> {readCount.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + ") AND [" + sample + "_FC] <> 0";
            if (!float.IsNaN(pValueLimit))
            {
                filter = filter + " AND [" + sample + "_PV] " + $"< {pValueLimit.ToString(CultureInfo.InvariantCulture)}";
            }
            List<string> list = new List<string>();
            foreach (DataRow row in this.table.Select(filter))
            {
                string item = row[this.PrimaryKey] as string;
                list.Add(item);
            }
            // An empty ids list skips group narrowing; otherwise only genes in the groups chosen
            // by ids and type are kept.
            if (ids.Count > 0)
            {
                list = list.Intersect<string>(base.GetGeneListWithSelectGeneGroup(ids, type)).ToList<string>();
            }
            return list;
        }

        /// <summary>
        /// Venn up set, matching GetDn except that _FC_Log2 must exceed the fold-change option.
        /// </summary>
        List<string> IReportVennController_3.GetUp(string sample, List<string> ids, FilterType type, Hashtable options)
        {
            string filter = string.Empty;
            string controlName = this.GetControlName(sample);
            string externalName = this.GetExternalName(sample);
            float foldChange = (float) options["FoldChange(Log2)"];
            float readCount = (float) options["ReadCount(Log2)"];
            float pValueLimit = (float) options["pValue"];
            filter = filter + "[" + sample + "_FC_Log2] " + $"> {foldChange.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + " AND (";
            filter = filter + "[" + controlName + "_Avg_Raw_Log2] " + $"> {readCount.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + " OR ";
            filter = filter + "[" + externalName + "_Avg_Raw_Log2] " + $"> {readCount.ToString(CultureInfo.InvariantCulture)}";
            filter = filter + ") AND [" + sample + "_FC] <> 0";
            if (!float.IsNaN(pValueLimit))
            {
                filter = filter + " AND [" + sample + "_PV] " + $"< {pValueLimit.ToString(CultureInfo.InvariantCulture)}";
            }
            List<string> list = new List<string>();
            foreach (DataRow row in this.table.Select(filter))
            {
                string item = row[this.PrimaryKey] as string;
                list.Add(item);
            }
            if (ids.Count > 0)
            {
                list = list.Intersect<string>(base.GetGeneListWithSelectGeneGroup(ids, type)).ToList<string>();
            }
            return list;
        }

        /// <summary>
        /// Chart1 shows the values from GetExpressionValue and Chart2 those from GetFoldchange.
        /// </summary>
        Dictionary<string, string> IReportGeneGraph.AxisYTitle =>
            new Dictionary<string, string> { 
                { "Chart1", "Average of Raw (log2)" },
                { 
                    "Chart2",
                    "Fold Change (log2)"
                }
            };

        /// <summary>
        /// Looks the gene up linearly by its first matching key. It returns an empty string when
        /// the key is absent, and otherwise one _FC_Log2 value per compared sample.
        /// </summary>
        string IReportGeneGraph.GetFoldchange(string key)
        {
            int index = int.MinValue;
            for (int i = 0; i < this.table.Rows.Count; i++)
            {
                if ((this.table.Rows[i][this.PrimaryKey] as string) == key)
                {
                    index = i;
                    break;
                }
            }
            if (index < 0)
            {
                return string.Empty;
            }
            DataRow row = this.table.Rows[index];
            List<float> list = new List<float>();
            foreach (string sample in compareList)
            {
                // Requires a double-typed _FC_Log2 column for every compared sample; the value is
                // narrowed to float before formatting.
                double foldchange = (double) row[sample + "_FC_Log2"];
                list.Add((float) foldchange);
            }
            // Values are formatted with the invariant culture, so the comma only ever separates
            // values and never appears inside one.
            return string.Join(",", list.ConvertAll(v => v.ToString(CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Message text that names the PrimaryKey column in brackets.
        /// </summary>
        string IReportGeneGraph.ErrorMessage =>
            ("[" + this.PrimaryKey + "] 값을 사용해야 합니다.");

        /// <summary>
        /// Looks the gene up by first matching key and lists the _Avg_Raw_Log2 value of every
        /// control and external group used by compareList, once per group, as "group|value" joined
        /// by commas; returns an empty string when key is absent.
        /// </summary>
        string IReportGeneGraph.GetExpressionValue(string key)
        {
            int index = int.MinValue;
            for (int i = 0; i < this.table.Rows.Count; i++)
            {
                if ((this.table.Rows[i][this.PrimaryKey] as string) == key)
                {
                    index = i;
                    break;
                }
            }
            if (index < 0)
            {
                return string.Empty;
            }
            DataRow row = this.table.Rows[index];
            List<string> list = new List<string>();
            foreach (string sample in compareList)
            {
                string controlName = this.GetControlName(sample);
                string externalName = this.GetExternalName(sample);
                list.Add(controlName);
                list.Add(externalName);
            }
            // Removing repeated groups means a control shared by several comparisons is plotted
            // only once.
            list = list.Distinct<string>().ToList<string>();
            List<string> values = new List<string>();
            foreach (string groupName in list)
            {
                // The cell is unboxed as double, so a missing or non-double group column throws
                // here.
                double value = (double) row[groupName + "_Avg_Raw_Log2"];
                values.Add(groupName + "|" + value.ToString(CultureInfo.InvariantCulture));
            }
            return string.Join(",", values.ToArray());
        }

        /// <summary>
        /// Not updateable; UpdateReport likewise returns false without changing anything.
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
