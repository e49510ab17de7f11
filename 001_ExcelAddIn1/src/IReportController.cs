namespace ExcelAddIn1
{
    /// <summary>
    /// Sample selection and per-gene value lookup for a report.
    /// </summary>
    public interface IReportController
    {
        /// <summary>
        /// Defaults to both directions when no FoldType is given.
        /// </summary>
        void Update(FoldType foldType = FoldType.Both);

        /// <summary>
        /// 選択検体名を更新
        /// </summary>
        /// <param name="name">検体名</param>
        void SelectSample(string name);

        /// <summary>
        /// 選択検体名を追加
        /// </summary>
        /// <param name="name">検体名</param>
        void AddSelectSample(string name);
        /// <summary>
        /// 選択検体名を削除
        /// </summary>
        /// <param name="name">検体名</param>
        void DelSelectSample(string name);

        /// <summary>
        /// 選択検体名を空に
        /// </summary>
        void RemoveSelectAllSample();

        /// <summary>
        /// 指定遺伝子の正規化値
        /// </summary>
        string GetNormalizedRCWithGene(string geneSymbol);

        /// <summary>
        /// 指定遺伝子のフォールドチェンジ
        /// </summary>
        string GetFoldchangeWithGene(string geneSymbol);
    }
}
