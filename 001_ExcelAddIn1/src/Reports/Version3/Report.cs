/*
 * Holds the data loading, saving and filtering shared by the version-3 reports. GenerateReportData
 * builds the DataTable once from JSON stored in the report properties, fills compareList and the
 * gene-group dictionary, and returns the cached table on later calls. Update and Filter run Select
 * filters on that table, intersect the hit IDs with the selected gene groups when any are
 * selected, and then show those rows, no rows or all rows. ApplyChangedReportData writes the gene
 * groups back to the properties and the tagged column sets back to sheets.
 */
namespace ExcelAddIn1.Reports.Version3
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using Newtonsoft.Json;
    using System.Windows.Forms;
    
    public abstract class Report : BaseReport
    {
        #region # Public
        /// <summary>
        /// The quick-GO list is the gene-group names, in the dictionary's enumeration order.
        /// </summary>
        public override List<string> QuickGos { get { return this.geneGroupDict.Keys.ToList(); } }

        public Report( ReportInfo ri ) : base( ri ) { }

        public override DataTable GenerateReportData()
        {
            // Once built, the table is reused, so this method does not re-read later changes to
            // the stored properties.
            if( this.table != null )
            {
                return this.table;
            }

            //
            // Sample List
            //
            this.compareList = JsonConvert.DeserializeObject<List<string>>( this.Info.SampleList );

            //
            // 데이터 생성
            //
            List<string> columns = new List<string>();
            // DataHeaders is a JSON list of column names. Each name is also a property key whose
            // value is the JSON list of that column's cells.
            columns = JsonConvert.DeserializeObject<List<string>>( this.Info.GetProperties( "DataHeaders" ) );

            Dictionary<string, List<object>> dataDict = new Dictionary<string, List<object>>();
            foreach( string column in columns )
            {
                dataDict.Add( column, JsonConvert.DeserializeObject<List<object>>( this.Info.GetProperties( column ) ) );
            }
            this.table = DictionaryToDataTable.ConvertTo( dataDict, "DataTable", false );

            //
            // GeneGroup Informations
            //
            this.geneGroupList = JsonConvert.DeserializeObject<List<string>>( this.Info.GeneGroupList );
            // A missing GeneGroupList property deserializes to null, so the loop below gets an
            // empty list instead.
            if( this.geneGroupList == null )
                this.geneGroupList = new List<string>();

            foreach( var name in this.geneGroupList )
            {
                string data = this.Info.GetProperties( name );
                if( !string.IsNullOrEmpty( data ) )
                {
                    // A group whose JSON fails to parse, or whose name is already in geneGroupDict
                    // so that Add throws, is reported in a message box and skipped. Loading then
                    // continues with the next group.
                    try
                    {
                        GeneGroupInfo gene = JsonConvert.DeserializeObject<GeneGroupInfo>( data );
                        this.geneGroupDict.Add( name, gene );
                    }
                    catch( Exception ex )
                    {
                        MessageBox.Show( ex.ToString() );
                    }
                }
            }

            // Set even when some gene groups were skipped above.
            this.isOpenSuccessed = true;

            return this.table;
        }

        /// <summary>
        /// Writes the gene-group names and each group's JSON back to the properties. Then, for
        /// every column set in ColumnInfos that has a "TableType" entry, it copies that set's
        /// columns from the table and passes them to DictionaryToSheet with the set's TableType.
        /// </summary>
        public override void ApplyChangedReportData()
        {
            //
            // 변경된 GeneGroupInfo Name 및 Data 
            //
            ExcelUtils.SetProperties( this.Sheet, "GeneGroupList", JsonConvert.SerializeObject( this.geneGroupDict.Keys ) );
            foreach( var kvp in geneGroupDict )
            {
                ri.SetProperties( kvp.Key, JsonConvert.SerializeObject( kvp.Value ) );
            }

            //
            // "TableType" 정보가 포함되어 있는 Header 는 제거.
            //
            var validColumns = from column in this.Info.ColumnInfos
                               where column.ContainsKey( "TableType" )
                               select column;

            Dictionary<string, List<object>> dict;
            List<object> values;
            int columnIndex;
            foreach( var col in validColumns )
            {
                dict = new Dictionary<string, List<object>>();

                // The TableType entry tags the set and is not a column, so it is left out. Every
                // other key must name a table column, because IndexOf returns -1 for an absent one
                // and Field then throws.
                foreach( var header in col.Where( h => h.Key != "TableType" ) )
                {
                    columnIndex = this.table.Columns.IndexOf( header.Key );
                    values = this.table.Rows
                        .Cast<DataRow>()
                        .Select( r => r.Field<object>( columnIndex ) )
                        .ToList();

                    // A header repeated within one column set is ignored, and the first copy wins.
                    if( !dict.ContainsKey( header.Key ) )
                        dict.Add( header.Key, values );
                }

                this.DictionaryToSheet( dict, col["TableType"] );
            }
        }

        #region Override Function
        /// <summary>
        /// A name that already exists returns false and leaves the stored group unchanged.
        /// </summary>
        public override bool AddGeneGroup( string groupName, GeneGroupInfo data )
        {
            if( this.geneGroupDict.ContainsKey( groupName ) )
            {
                return false;
            }
            else
            {
                this.geneGroupDict.Add( groupName, data );
                return true;
            }
        }

        /// <summary>
        /// Builds the fold-change and read-count filter, then ANDs a nonzero "_FC" test outside the
        /// parentheses. For example, FoldType.Dn with dnfold 0.5 and normalizedRC 1 gives "(([S_FC]
        /// &lt; 0.5) AND ([c_NRC_Log2] &gt; 1 OR [e_NRC_Log2] &gt; 1)) AND [S_FC] &lt;&gt; 0".
        /// </summary>
        public override string GetSignificantExpression( string sample, float upfold, float dnfold, float normalizedRC, float pValue, FoldType foldType )
        {
            string expression = string.Empty;
            string controlSampleName = this.GetControlName( sample );
            string externalSampleName = this.GetExternalName( sample );

            //
            // Fold change
            //
            if( foldType == FoldType.Both )
            {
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
            expression += "[" + controlSampleName + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += " OR ";
            expression += "[" + externalSampleName + "_NRC_Log2] > " + normalizedRC.ToString(CultureInfo.InvariantCulture);
            expression += ")";

            // FC 0 이 아닌 것만.. ( ComparativeFC Action 에서 Exception 발생하여 막음. )
            return "(" + expression + ") AND [" + sample + "_FC] <> 0";
        }

        /// <summary>
        /// Joins one "[term] = 'O'" test per GO column with the name of type placed between terms
        /// as the operator word, then wraps the whole in parentheses. For example, goList [G1, G2]
        /// gives "([G1] = 'O' T [G2] = 'O')", with T the enum name, and an empty list yields "()".
        /// </summary>
        public override string GetGOFilterExpression( List<string> goList, FilterType type )
        {
            string expression = string.Empty;

            int size = goList.Count;
            for( int i = 0; i < size; i++ )
            {
                if( i == 0 )
                {
                    expression += "[" + goList[i] + "] = 'O'";
                }
                else
                {
                    expression += " " + type.ToString() + " ";
                    expression += "[" + goList[i] + "] = 'O'";
                }
            }

            return "(" + expression + ")";
        }

        /// <summary>
        /// Applies the current thresholds, with only the first selected sample feeding the
        /// significance filter. If gene groups are selected but no sample is, the expression stays
        /// empty, so Select returns every row and the group filter then narrows it. With neither
        /// selected, all data is shown. Any exception is caught and shown in a message box.
        /// </summary>
        public override void Update( FoldType foldType = FoldType.Both )
        {
            List<string> totalIds = new List<string>();

            string expression;
            string value;
            DataRow[] rows = null;
            try
            {
                expression = string.Empty;
                if( this.SelectedSampleCount > 0 )
                {
                    if( !string.IsNullOrEmpty( expression ) )
                        expression += " AND ";

                    expression += this.GetSignificantExpression( this.selectSampleList[0],
                         this.UPFoldchange,
                         this.DNFoldchange,
                         this.NormalizedRC,
                         this.pValue,
                         foldType
                        );
                }

                if( this.SelectedGeneGroupCount != 0 || this.SelectedSampleCount != 0 )
                {
                    rows = this.table.Select( expression );
                    for( int i = 0; i < rows.Length; i++ )
                    {
                        value = rows[i][this.PrimaryKey] as string;
                        totalIds.Add( value );
                    }

                    if( this.SelectedGeneGroupCount != 0 )
                    {
                        // Intersect follows the group list's order and drops duplicates. If the
                        // group lookup returns null, ?. leaves totalIds null, which the check
                        // below treats as no data.
                        totalIds = this.GetGeneListWithSelectGeneGroup( this.GeneGroupFilterType )?
                            .Intersect( totalIds )
                            .ToList();
                    }


                    if( totalIds?.Count > 0 )
                    {
                        this.FilterWithKey( totalIds.ToArray(), true );
                    }
                    else
                    {
                        this.FilterNoData( true );
                    }

                }
                else
                {
                    this.FilterAllData( true );
                }
            }
            catch( Exception ex )
            {
                System.Windows.Forms.MessageBox.Show( ex.ToString() );
            }
        }

        /// <summary>
        /// Runs a filter expression supplied by the caller and narrows the hits by the selected
        /// gene groups. It stores the result in UserInfo.FindIDS, even when that is an empty list
        /// or null, and shows those rows or none. Unlike Update, it does not catch exceptions from
        /// Select, so they reach the caller.
        /// </summary>
        public override void Filter( string expression )
        {
            List<string> totalIds = new List<string>();

            string value;
            DataRow[] rows = null;

            rows = this.table.Select( expression );
            for( int i = 0; i < rows.Length; i++ )
            {
                value = rows[i][this.PrimaryKey] as string;
                totalIds.Add( value );
            }

            if( this.SelectedGeneGroupCount != 0 )
            {
                totalIds = this.GetGeneListWithSelectGeneGroup( this.GeneGroupFilterType )?
                    .Intersect( totalIds )
                    .ToList();
            }


            if( totalIds?.Count > 0 )
            {
                this.UserInfo.FindIDS = totalIds;
                this.FilterWithKey( totalIds.ToArray(), true );
            }
            else
            {
                this.UserInfo.FindIDS = totalIds;
                this.FilterNoData( true );
            }
        }
        #endregion
        #endregion
    }
}
