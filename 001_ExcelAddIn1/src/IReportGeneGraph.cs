using System.Collections.Generic;

namespace ExcelAddIn1
{
    /// <summary>
    /// Gene Graph
    /// </summary>
    public interface IReportGeneGraph
    {
        /// <summary>
        /// 評価
        /// </summary>
        List<string> Compares { get; }

        /// <summary>
        /// 評価毎の各軸名前
        /// </summary>
        Dictionary<string, string> AxisYTitle { get; }

        /// <summary>
        /// 変動値
        /// </summary>
        string GetFoldchange(string key);

        /// <summary>
        /// 発現値
        /// </summary>
        string GetExpressionValue(string key);

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        string ErrorMessage { get; }
    }
}
