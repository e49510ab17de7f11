namespace ExcelAddIn1
{
    /// <summary>
    /// Labels and choice lists for the filter controls.
    /// </summary>
    public interface IReportInfo
    {
        // #### Fold Change Values ####
        /// <summary>
        /// Fold Change Values: Title
        /// </summary>
        string FC_Title_Values { get; }

        /// <summary>
        /// Fold Change Values: List
        /// </summary>
        string[] FC_Values { get; }

        /// <summary>
        /// Fold Change Values index
        /// </summary>
        int Default_FC_Index { get; }

        // #### Filter B ####

        /// <summary>
        /// 比較対象 controller: Title
        /// </summary>
        string B_Controller_Title { get; }

        /// <summary>
        /// NormalizedRC Values: List
        /// </summary>
        string[] NRC_Values { get; }

        /// <summary>
        /// NormalizedRC Values index
        /// </summary>
        int Default_NRC_Index { get; }

        // #### Filter C ####

        /// <summary>
        /// 比較対照 controller: Title
        /// </summary>
        string C_Controller_Title { get; }

        /// <summary>
        /// pValue Values: List
        /// </summary>
        string[] PV_Values { get; }

        /// <summary>
        /// pValue Values index
        /// </summary>
        int Default_PV_Index { get; }

        /// <summary>
        /// 遺伝子レポートのタイトル
        /// </summary>
        string GeneGraphTitle { get; }
    }
}
