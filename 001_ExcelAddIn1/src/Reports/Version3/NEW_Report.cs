/*
 * Filters a table of per-ID rows by fold change and log2 normalized read count by turning the
 * user's thresholds into DataTable.Select filter strings. Each query pairs a fold-change test on
 * the sample's "_FC" or "_FC_Log2" column with an OR of two "_NRC_Log2" tests. One test is for the
 * control name and one for the external name, both derived from the sample by GetControlName and
 * GetExternalName. The GO and Venn lookups run that filter on the shared table, read each matching
 * row's ID column, and intersect the IDs with the genes of a gene group. The gene-graph members
 * read one row by ID and format its values as comma-separated text from the table and compareList
 * that GenerateReportData in the base class fills.
 */
namespace ExcelAddIn1.Reports.Version3
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;

    public class NEW_Report : Report, IReportInfo, IReportController, IReportGOGraph, IReportVennController_3, IReportVennController, IReportGeneGraph
    {
        public NEW_Report( ReportInfo ri ) : base( ri )
        {
            // Rows are identified by their "ID" column: every lookup below reads PrimaryKey from
            // matched rows, and the gene graph searches it for the requested key.
            this.PrimaryKey = "ID";
        }

        #region # IReportInfo

        string IReportInfo.FC_Title_Values { get { return "Fold change"; } }
        string IReportInfo.B_Controller_Title { get { return "Normalized RC (log2)"; } }
        string IReportInfo.C_Controller_Title { get { return "p-value"; } }

        /// <summary>
        /// Default_FC_Index 2 selects "2" from these fold-change choices.
        /// </summary>
        string[] IReportInfo.FC_Values { get { return new string[] { "1.3", "1.5", "2", "3", "4" }; } }
        int IReportInfo.Default_FC_Index { get { return 2; } }

        /// <summary>
        /// Default_NRC_Index 5 selects "1" from these log2 normalized read count thresholds.
        /// </summary>
        string[] IReportInfo.NRC_Values { get { return new string[] { "0", "0.2", "0.4", "0.6", "0.8", "1", "1.5", "2", "3", "4", "5", "6", "7", "8", "9", "10" }; } }
        int IReportInfo.Default_NRC_Index { get { return 5; } }

        /// <summary>
        /// Default_PV_Index 0 selects the first choice, "-".
        /// </summary>
        string[] IReportInfo.PV_Values { get { return new string[] { "-", "0.001", "0.005", "0.01", "0.05", "0.1" }; } }
        int IReportInfo.Default_PV_Index { get { return 0; } }

        string IReportInfo.GeneGraphTitle { get { return "Selected Gene Plot (Gene Symbol)"; } }
        #endregion

        #region #IReportController

        /// <summary>
        /// Builds the significance filter. The fold-change part depends on foldType, and the
        /// read-count part passes when either the control or the external sample's log2 normalized
        /// count exceeds normalizedRC. For example, upfold 2, normalizedRC 1 and FoldType.Up give
        /// "(([S_FC] &gt; 2) AND ([c_NRC_Log2] &gt; 1 OR [e_NRC_Log2] &gt; 1))", where c and e are
        /// the names derived from sample S. This override replaces the base one, so no "_FC
        /// &lt;&gt; 0" term is appended.
        /// </summary>
        public override string GetSignificantExpression( string sample, float upfold, float dnfold, float normalizedRC, float pValue, FoldType foldType = FoldType.Both )
        {
            string expression = string.Empty;
            string controlSampleName = this.GetControlName( sample );
            string externalSampleName = this.GetExternalName( sample );

            //
            // Fold change
            //
            if( foldType == FoldType.Both )
            {
                // Both keeps rows above the up threshold or below the down threshold, so the two
                // bounds are ORed inside one pair of parentheses to bind before the AND that
                // follows.
                expression += "([" + sample + "_FC] > " + upfold.ToString(CultureInfo.InvariantCulture) + "OR[" + sample + "_FC] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if( foldType == FoldType.Up )
            {
                expression += "([" + sample + "_FC] > " + upfold.ToString(CultureInfo.InvariantCulture) + ")";
            }
            else if( foldType == FoldType.Dn )
            {
                expression += "([" + sample + "_FC] < " + dnfold.ToString(CultureInfo.InvariantCulture) + ")";
            }

            //
            // 정규화된 RC
            //
            expression += " AND (";
            // Invariant-culture formatting writes a period as the decimal separator, as in "0.5",
            // whatever the user's locale, which is the form the Select expression parser reads for
            // numeric literals.
            expression += "[" + controlSampleName + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalSampleName + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            return "(" + expression + ")";
        }
        #endregion

        #region IReportGOGraph
        /// <summary>
        /// Returns a filter on the GO term column alone, matching rows whose cell holds 'O'. A null
        /// or empty go gives an empty string, which Select treats as no filter.
        /// </summary>
        string IReportGOGraph.GetTotalExpression( string go = "" )
        {
            string expression = "";

            //
            // GO Term
            //
            if( !string.IsNullOrEmpty( go ) )
            {
                expression += "[" + go + "] = 'O'";
            }

            return expression;
        }

        /// <summary>
        /// float.MinValue in p1 or p2 means the value was not given and falls back to the report's
        /// UPFoldchange or NormalizedRC. For example, p1 = 3 with p2 omitted yields "[S_FC] &gt; 3
        /// AND ([c_NRC_Log2] &gt; x OR [e_NRC_Log2] &gt; x)", with x the current NormalizedRC. The
        /// result has no outer parentheses, so joining it with OR needs them added around it.
        /// </summary>
        string IReportGOGraph.GetUpExpression( string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN, string go = "" )
        {
            string expression = string.Empty;
            string controlSampleName = this.GetControlName( sample );
            string externalSampleName = this.GetExternalName( sample );

            //
            // Fold change
            //
            float upFoldUser = float.MinValue == p1 ? this.UPFoldchange : p1;
            float normalizedRCUser = float.MinValue == p2 ? this.NormalizedRC : p2;

            //
            // GO Term
            //
            if( !string.IsNullOrEmpty( go ) )
            {
                // The GO test comes first and is ANDed with everything after it, so only rows
                // marked in that GO term can match.
                expression += "[" + go + "] = 'O'";
                expression += " AND ";
            }

            expression += "[" + sample + "_FC] > " + upFoldUser.ToString(CultureInfo.InvariantCulture);

            //
            // 정규화된 RC
            //
            expression += " AND (";
            expression += "[" + controlSampleName + "_NRC_Log2] > " + normalizedRCUser.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalSampleName + "_NRC_Log2] > " + normalizedRCUser.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            return expression;
        }

        /// <summary>
        /// Mirror of GetUpExpression for down-regulation: the fold-change test keeps "_FC" below
        /// p1, or below DNFoldchange when p1 is float.MinValue, and the GO and read-count parts are
        /// built the same way.
        /// </summary>
        string IReportGOGraph.GetDnExpression( string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN, string go = "" )
        {
            string expression = string.Empty;
            string controlSampleName = this.GetControlName( sample );
            string externalSampleName = this.GetExternalName( sample );

            //
            // Fold change
            //
            float dnFoldUser = float.MinValue == p1 ? this.DNFoldchange : p1;
            float normalizedRCUser = float.MinValue == p2 ? this.NormalizedRC : p2;

            //
            // GO Term
            //
            if( !string.IsNullOrEmpty( go ) )
            {
                expression += "[" + go + "] = 'O'";
                expression += " AND ";
            }

            expression += "[" + sample + "_FC] < " + dnFoldUser.ToString(CultureInfo.InvariantCulture);

            //
            // 정규화된 RC
            //
            expression += " AND (";
            expression += "[" + controlSampleName + "_NRC_Log2] > " + normalizedRCUser.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalSampleName + "_NRC_Log2] > " + normalizedRCUser.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            return expression;
        }

        /// <summary>
        /// Returns every gene in the named group with no expression filter applied.
        /// </summary>
        List<string> IReportGOGraph.GetTotalWithGeneSymbol( string go )
        {
            return this.GetGeneListWithGeneGroup( go );
        }
        /// <summary>
        /// Lists the IDs of up-regulated rows that belong to gene group go, always using the
        /// report's current UPFoldchange and NormalizedRC. The filter runs over the whole table,
        /// and each hit's ID cell is read as a string. Intersect then keeps only IDs also in the
        /// group, dropping duplicates and keeping the order of the table rows.
        /// </summary>
        List<string> IReportGOGraph.GetUpWithGeneSymbol( string sample, string go, Hashtable options )
        {
            string expression = string.Empty;
            string controlSampleName = this.GetControlName( sample );
            string externalSampleName = this.GetExternalName( sample );

            //
            // Fold change
            //
            float upFoldUser = this.UPFoldchange;
            float normalizedRCUser = this.NormalizedRC;

            expression += "[" + sample + "_FC] > " + upFoldUser.ToString(CultureInfo.InvariantCulture);

            //
            // 정규화된 RC
            //
            expression += " AND (";
            expression += "[" + controlSampleName + "_NRC_Log2] > " + normalizedRCUser.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalSampleName + "_NRC_Log2] > " + normalizedRCUser.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            List<string> result = new List<string>();

            string value;
            DataRow[] rows = this.table.Select( expression );
            for( int i = 0; i < rows.Length; i++ )
            {
                // as string yields null for a non-string cell such as DBNull, and that null is
                // still added to the list.
                value = rows[i][this.PrimaryKey] as string;
                result.Add( value );
            }

            result = result.Intersect( this.GetGeneListWithGeneGroup( go ) ).ToList();
            return result;
        }

        /// <summary>
        /// Same as GetUpWithGeneSymbol, except that it keeps rows whose "_FC" is below
        /// DNFoldchange.
        /// </summary>
        List<string> IReportGOGraph.GetDnWithGeneSymbol( string sample, string go, Hashtable options )
        {
            string expression = string.Empty;
            string controlSampleName = this.GetControlName( sample );
            string externalSampleName = this.GetExternalName( sample );

            //
            // Fold change
            //
            float dnFoldUser = this.DNFoldchange;
            float normalizedRCUser = this.NormalizedRC;

            expression += "[" + sample + "_FC] < " + dnFoldUser.ToString(CultureInfo.InvariantCulture);

            //
            // 정규화된 RC
            //
            expression += " AND (";
            expression += "[" + controlSampleName + "_NRC_Log2] > " + normalizedRCUser.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalSampleName + "_NRC_Log2] > " + normalizedRCUser.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            List<string> result = new List<string>();

            string value;
            DataRow[] rows = this.table.Select( expression );
            for( int i = 0; i < rows.Length; i++ )
            {
                value = rows[i][this.PrimaryKey] as string;
                result.Add( value );
            }

            result = result.Intersect( this.GetGeneListWithGeneGroup( go ) ).ToList();
            return result;
        }
        #endregion

        #region IReportVennController

        /// <summary>
        /// Venn up set for sample, tested on the log2 fold-change column "_FC_Log2" rather than
        /// "_FC". options must hold boxed floats under "FoldChange(Log2)" and "ReadCount(Log2)".
        /// The unboxing casts throw InvalidCastException for any other type and
        /// NullReferenceException for a missing key. A non-empty ids narrows the IDs to
        /// GetGeneListWithSelectGeneGroup(ids, type), and an empty ids leaves them unfiltered.
        /// </summary>
        List<string> IReportVennController_3.GetUp( string sample, List<string> ids, FilterType type, Hashtable options = null )
        {
            string expression = string.Empty;
            string controlSampleName = this.GetControlName( sample );
            string externalSampleName = this.GetExternalName( sample );

            //
            // Fold change
            //
            float upFoldUser = ( float ) options["FoldChange(Log2)"];
            float normalizedRCUser = ( float ) options["ReadCount(Log2)"];

            expression += "[" + sample + "_FC_Log2] > " + upFoldUser.ToString(CultureInfo.InvariantCulture);

            //
            // 정규화된 RC
            //
            expression += " AND (";
            expression += "[" + controlSampleName + "_NRC_Log2] > " + normalizedRCUser.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalSampleName + "_NRC_Log2] > " + normalizedRCUser.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            List<string> result = new List<string>();
            string value;
            DataRow[] rows = this.table.Select( expression );
            for( int i = 0; i < rows.Length; i++ )
            {
                value = rows[i][this.PrimaryKey] as string;
                result.Add( value );
            }

            if( ids.Count > 0 )
            {
                result = result.Intersect( this.GetGeneListWithSelectGeneGroup( ids, type ) ).ToList();
            }

            return result;
        }

        /// <summary>
        /// Down counterpart of GetUp. The single "FoldChange(Log2)" value is used as an upper bound
        /// on "_FC_Log2", so the caller passes the bound itself; for example, -1 keeps rows whose
        /// log2 fold change is under -1.
        /// </summary>
        List<string> IReportVennController_3.GetDn( string sample, List<string> ids, FilterType type, Hashtable options = null )
        {
            string expression = string.Empty;
            string controlSampleName = this.GetControlName( sample );
            string externalSampleName = this.GetExternalName( sample );

            //
            // Fold change
            //
            float dnFoldUser = ( float ) options["FoldChange(Log2)"];
            float normalizedRCUser = ( float ) options["ReadCount(Log2)"];

            expression = "[" + sample + "_FC_Log2] < " + dnFoldUser.ToString(CultureInfo.InvariantCulture);

            //
            // 정규화된 RC
            //
            expression += "AND (";
            expression += "[" + controlSampleName + "_NRC_Log2] > " + normalizedRCUser.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalSampleName + "_NRC_Log2] > " + normalizedRCUser.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            List<string> result = new List<string>();
            string value;
            DataRow[] rows = this.table.Select( expression );
            for( int i = 0; i < rows.Length; i++ )
            {
                value = rows[i][this.PrimaryKey] as string;
                result.Add( value );
            }

            if( ids.Count > 0 )
            {
                result = result.Intersect( this.GetGeneListWithSelectGeneGroup( ids, type ) ).ToList();
            }

            return result;
        }
        #endregion

        #region # IReportGeneGraph

        /// <summary>
        /// Maps the chart keys "Chart1" and "Chart2" to their y-axis titles, building a new
        /// dictionary on each read.
        /// </summary>
        Dictionary<string, string> IReportGeneGraph.AxisYTitle
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                result.Add( "Chart1", "Normalized RC (log2)" );
                result.Add( "Chart2", "Fold Change (log2)" );

                return result;
            }
        }

        /// <summary>
        /// Built from PrimaryKey, so the message names the column that gene lookups match against.
        /// </summary>
        string IReportGeneGraph.ErrorMessage
        {
            get
            {
                return "[" + this.PrimaryKey + "] 값을 사용해야 합니다.";
            }
        }

        /// <summary>
        /// Returns the comma-joined "_FC_Log2" values for key in compareList order, or an empty
        /// string when the ID is absent.
        /// </summary>
        string IReportGeneGraph.GetFoldchange( string key )
        {
            string value;
            int index = int.MinValue;
            // Linear scan for the first row whose ID equals key. index keeps int.MinValue when no
            // row matches, which leads to the empty-string return.
            for( int i = 0; i < this.table.Rows.Count; i++ )
            {
                value = this.table.Rows[i][this.PrimaryKey] as string;
                if( value == key )
                {
                    index = i;
                    break;
                }
            }

            if( index >= 0 )
            {
                DataRow row = this.table.Rows[index];
                List<float> values = new List<float>();

                foreach( string item in this.compareList )
                {
                    // The unboxing cast requires each "_FC_Log2" cell to hold a double; DBNull or
                    // any other type throws InvalidCastException. Values are narrowed to float
                    // before formatting, so they print with float precision.
                    double foldChange = ( double ) row[item + "_FC_Log2"];
                    values.Add( ( float ) foldChange );
                }

                return string.Join( ",", values.ConvertAll( v => v.ToString( CultureInfo.InvariantCulture ) ) );
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the log2 normalized count of every distinct control and external sample behind
        /// the compared samples, as "name|value" pairs joined by commas. It returns an empty string
        /// when no row has this ID.
        /// </summary>
        string IReportGeneGraph.GetExpressionValue( string key )
        {
            string value;
            int index = int.MinValue;
            for( int i = 0; i < this.table.Rows.Count; i++ )
            {
                value = this.table.Rows[i][this.PrimaryKey] as string;
                if( value == key )
                {
                    index = i;
                    break;
                }
            }

            if( index >= 0 )
            {
                DataRow row = this.table.Rows[index];
                List<string> sampleList = new List<string>();

                foreach( string item in this.compareList )
                {
                    string controlName = this.GetControlName( item );
                    string externalName = this.GetExternalName( item );

                    sampleList.Add( controlName );
                    sampleList.Add( externalName );
                }

                // Distinct keeps first occurrences in order, so a control shared by several
                // comparisons appears once. For example, compareList [A, B] sharing control c
                // turns [c, a, c, b] into [c, a, b], giving "c|v1,a|v2,b|v3".
                sampleList = sampleList.Distinct().ToList();
                List<string> sampleNameList = new List<string>();
                foreach( string item in sampleList )
                {
                    // As in GetFoldchange, each "_NRC_Log2" cell must hold a double or this cast
                    // throws.
                    double val = ( double ) row[item + "_NRC_Log2"];
                    sampleNameList.Add( item + "|" + val.ToString(CultureInfo.InvariantCulture) );
                }

                return string.Join( ",", sampleNameList.ToArray() );
            }

            return string.Empty;
        }
        #endregion
    }
}
