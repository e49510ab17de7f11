/*
 * Applies the same threshold filters as NEW_Report, but reads the per-sample log2 values from
 * "_Data_Log2" columns instead of "_NRC_Log2". Its GO-group and Venn queries also AND a nonzero
 * "_FC" test, while its own significance expression replaces the base one and leaves that test
 * out. The three expression-only GO members throw NotSupportedException, so only the
 * WithGeneSymbol members produce GO results here, by querying the table and intersecting the hit
 * IDs with a gene group. The gene-graph members look up one row by ID and return comma-separated
 * values for charting.
 */
namespace ExcelAddIn1.Reports.Version3
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;

    public class miRNASingle : Report, IReportInfo, IReportController, IReportGOGraph, IReportGeneGraph, IReportVennController_3, IReportVennController
    {
        public miRNASingle( ReportInfo ri ) : base( ri )
        {
            // Row lookups and the returned ID lists use the "ID" column.
            this.PrimaryKey = "ID";
        }

        #region # IReportInfo

        string IReportInfo.FC_Title_Values { get { return "Fold change"; } }
        string IReportInfo.B_Controller_Title { get { return "Normalized RC (log2)"; } }
        string IReportInfo.C_Controller_Title { get { return "p-value"; } }

        /// <summary>
        /// Default_FC_Index 2 selects "2" here, and Default_NRC_Index 5 selects "1" from the list
        /// below.
        /// </summary>
        string[] IReportInfo.FC_Values { get { return new string[] { "1.3", "1.5", "2", "3", "4" }; } }
        int IReportInfo.Default_FC_Index { get { return 2; } }

        string[] IReportInfo.NRC_Values { get { return new string[] { "0", "0.2", "0.4", "0.6", "0.8", "1", "1.5", "2", "3", "4", "5", "6", "7", "8", "9", "10" }; } }
        int IReportInfo.Default_NRC_Index { get { return 5; } }

        string[] IReportInfo.PV_Values { get { return new string[] { "-", "0.001", "0.005", "0.01", "0.05", "0.1" }; } }
        /// <summary>
        /// Index 4 selects "0.05", whereas NEW_Report defaults to index 0, "-".
        /// </summary>
        int IReportInfo.Default_PV_Index { get { return 4; } }

        string IReportInfo.GeneGraphTitle { get { return "Selected Gene Plot (Gene Symbol)"; } }
        #endregion

        /// <summary>
        /// Builds "((fold test) AND (control or external _Data_Log2 above normalizedRC))". For
        /// example, FoldType.Up with upfold 2 and normalizedRC 1 gives "(([S_FC] &gt; 2) AND
        /// ([c_Data_Log2] &gt; 1 OR [e_Data_Log2] &gt; 1))". This override replaces the base
        /// version, so no "_FC &lt;&gt; 0" term is added.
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
                // The numbers are concatenated with the invariant culture's float formatting, the
                // one Select parses.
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
            // The table must have a "_Data_Log2" column for both derived names, or Select fails
            // with an unknown-column error.
            expression += "[" + controlSampleName + "_Data_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalSampleName + "_Data_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            return "(" + expression + ")";
        }

        /// <summary>
        /// This report offers no GO expression strings, so each of these three members throws
        /// NotSupportedException.
        /// </summary>
        string IReportGOGraph.GetTotalExpression( string go )
        {
            throw new NotSupportedException();
        }

        string IReportGOGraph.GetUpExpression( string sample, float p1, float p2, float p3, string go )
        {
            throw new NotSupportedException();
        }

        string IReportGOGraph.GetDnExpression( string sample, float p1, float p2, float p3, string go )
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the whole gene group unfiltered.
        /// </summary>
        List<string> IReportGOGraph.GetTotalWithGeneSymbol( string go )
        {
            return this.GetGeneListWithGeneGroup( go );
        }

        /// <summary>
        /// Lists the IDs of rows that have "_FC" above the current UPFoldchange, either derived
        /// sample's "_Data_Log2" above NormalizedRC, and a nonzero "_FC". These are then
        /// intersected with the genes of group go, which removes duplicate IDs and keeps table
        /// order.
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
            expression += "[" + controlSampleName + "_Data_Log2] > " + normalizedRCUser.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalSampleName + "_Data_Log2] > " + normalizedRCUser.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            //
            // FC 0 이 아닌 것만.. ( ComparativeFC Action 에서 Exception 발생하여 막음. )
            //
            expression += " AND [" + sample + "_FC] <> 0";

            List<string> result = new List<string>();
            string value;
            DataRow[] rows = this.table.Select( expression );
            for( int i = 0; i < rows.Length; i++ )
            {
                // A non-string ID cell becomes null through as string and is still kept in the
                // list.
                value = rows[i][this.PrimaryKey] as string;
                result.Add( value );
            }

            result = result.Intersect( this.GetGeneListWithGeneGroup( go ) ).ToList();
            return result;
        }

        /// <summary>
        /// Down version of GetUpWithGeneSymbol, keeping rows whose "_FC" is below DNFoldchange,
        /// with the same read-count, nonzero and group tests.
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
            expression += "[" + controlSampleName + "_Data_Log2] > " + normalizedRCUser.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalSampleName + "_Data_Log2] > " + normalizedRCUser.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            //
            // FC 0 이 아닌 것만.. ( ComparativeFC Action 에서 Exception 발생하여 막음. )
            //
            expression += " AND [" + sample + "_FC] <> 0";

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

        /// <summary>
        /// options must map "FoldChange(Log2)" and "ReadCount(Log2)" to boxed floats, or the
        /// unboxing casts throw. For example, 1 and 2 give "[S_FC_Log2] &gt; 1 AND ([c_Data_Log2]
        /// &gt; 2 OR [e_Data_Log2] &gt; 2) AND [S_FC] &lt;&gt; 0". A non-empty ids further
        /// restricts the IDs to GetGeneListWithSelectGeneGroup(ids, type).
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
            expression += "[" + controlSampleName + "_Data_Log2] > " + normalizedRCUser.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalSampleName + "_Data_Log2] > " + normalizedRCUser.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            //
            // FC 0 이 아닌 것만.. ( ComparativeFC Action 에서 Exception 발생하여 막음. )
            //
            expression += " AND [" + sample + "_FC] <> 0";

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
        /// Uses the same "FoldChange(Log2)" value as an upper bound on "_FC_Log2", so the caller
        /// passes the down bound itself, such as a negative log2 value.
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
            expression += "[" + controlSampleName + "_Data_Log2] > " + normalizedRCUser.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalSampleName + "_Data_Log2] > " + normalizedRCUser.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            //
            // FC 0 이 아닌 것만.. ( ComparativeFC Action 에서 Exception 발생하여 막음. )
            //
            expression += " AND [" + sample + "_FC] <> 0";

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

        #region # IReportGeneGraph

        /// <summary>
        /// Builds a new dictionary on each read, keyed by chart name.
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
        /// Returns the "_FC_Log2" values of the row whose ID equals key, one per compared sample in
        /// compareList order, joined with commas (e.g. "1.5,0.8"). An unknown key gives an empty
        /// string.
        /// </summary>
        string IReportGeneGraph.GetFoldchange( string key )
        {
            string value;
            // Rows are scanned in order, stopping at the first ID equal to key. index stays at
            // int.MinValue when none matches, which leads to the empty-string return.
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
                List<float> values = new List<float>();
                foreach( string item in this.compareList )
                {
                    // Each "_FC_Log2" cell must hold a double, since unboxing to double throws for
                    // DBNull or any other type.
                    double foldChange = ( double ) row[item + "_FC_Log2"];
                    values.Add( ( float ) foldChange );
                }

                return string.Join( ",", values.ConvertAll( v => v.ToString( CultureInfo.InvariantCulture ) ) );
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns "name|value" pairs of "_Data_Log2" for each distinct control and external sample
        /// behind the compared samples, such as "c|3.2,a|4.1". An unknown key gives an empty
        /// string.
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
                List<string> sampleNameList;
                foreach( string item in this.compareList )
                {
                    string controlName = this.GetControlName( item );
                    string externalName = this.GetExternalName( item );

                    sampleList.Add( controlName );
                    sampleList.Add( externalName );
                }

                // Distinct keeps the first occurrence, so a control shared by several comparisons
                // is listed once, at its first position.
                sampleList = sampleList.Distinct().ToList();
                sampleNameList = new List<string>();
                foreach( string item in sampleList )
                {
                    // Each "_Data_Log2" cell must hold a double for this unboxing cast to succeed.
                    double val = ( double ) row[item + "_Data_Log2"];
                    sampleNameList.Add( item + "|" + val.ToString(CultureInfo.InvariantCulture) );
                }

                return string.Join( ",", sampleNameList.ToArray() );
            }

            return string.Empty;
        }

        /// <summary>
        /// Built from PrimaryKey, so the text names the column that gene lookups search.
        /// </summary>
        string IReportGeneGraph.ErrorMessage
        {
            get
            {
                return "[" + this.PrimaryKey + "] 값을 사용해야 합니다.";
            }
        }
        #endregion
    }
}
