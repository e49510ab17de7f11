namespace ExcelAddIn1
{
    /// <summary>
    /// Summary, sample and GO settings read from a report sheet.
    /// </summary>
    public interface IReportProperties
    {
        // ---- Summary ----
        /// <summary>
        /// 会社名
        /// </summary>
        string Company { get; }

        /// <summary>
        /// ExDEGA シートID
        /// </summary>
        string SheetID { get; }

        /// <summary>
        /// 解析名リスト
        /// </summary>
        string[] AnalysisType { get; }

        /// <summary>
        /// 発現変動値
        /// </summary>
        float Foldchange { get; set; }

        /// <summary>
        /// 発現上昇　変動値
        /// </summary>
        float UPFoldchange { get; }

        /// <summary>
        /// 発現下降　変動値
        /// </summary>
        float DNFoldchange { get; }

        /// <summary>
        /// シグナルレベル
        /// </summary>
        float NormalizedRC { get; set; }

        /// <summary>
        /// t検定
        /// </summary>
        float pValue { get; set; }

        // ---- Samples ----
        /// <summary>
        /// 全検体リスト
        /// </summary>
        string[] Samples { get; }

        // ---- Go関連 ----
        /// <summary>
        /// Quick-GOリスト
        /// </summary>
        string[] QuickGos { get; }
    }
}
