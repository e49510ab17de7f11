using System.Collections.Generic;
using System.Data;

namespace ExcelAddIn1
{
    /// <summary>
    /// 変動値 - Report
    /// </summary>
    public interface IReportGOGraph
    {
        /// <summary>
        /// Key column of the DataTable; the IN clauses from the Get Expression methods list values
        /// of this column.
        /// </summary>
        string PrimaryKey { get; }

        List<string> QuickGos { get; }

        /// <summary>
        /// 全体
        /// </summary>
        DataTable GetDataTable();

        /// <summary>
        /// 全体で発現している（発現値のある）遺伝子のIN句
        /// </summary>
        string GetTotalExpression(string go = "");

        /// <summary>
        /// 検体で発現上昇している遺伝子のIN句
        /// </summary>
        /// <param name="p1">Default(1.2), int OneWayANOVA(1.5), int p-value(0.05)</param>
        /// <param name="p2">int TwoWayANOVA(1.5), int NormalizedRC(10), float p-value(0.05)</param>
        /// <param name="p3">int TwoWayNonParametric（2.0f）, float p-value(0.05)</param>
        string GetUpExpression(string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN, string go = "");

        /// <summary>
        /// 検体で発現下降している遺伝子のIN句
        /// </summary>
        /// <param name="p1">Default(1.2), int OneWayANOVA(1.5), int p-value(0.05)</param>
        /// <param name="p2">int TwoWayANOVA(1.5), int NormalizedRC(10), float p-value(0.05)</param>
        /// <param name="p3">int TwoWayNonParametric（2.0f）, float p-value(0.05)</param>
        string GetDnExpression(string sample, float p1 = float.MinValue, float p2 = float.MinValue, float p3 = float.NaN, string go = "");

        /// <summary>
        /// 正規化値が10.0f以上の遺伝子
        /// </summary>
        List<string> GetTotalWithGeneSymbol(string go = "");

        /// <summary>
        /// GO 領域内の遺伝子
        /// </summary>
        List<string> GetUpWithGeneSymbol(string sample, string go = "", System.Collections.Hashtable options = null);

        /// <summary>
        /// GO 領域内の遺伝子
        /// </summary>
        List<string> GetDnWithGeneSymbol(string sample, string go = "", System.Collections.Hashtable options = null);
    }
}
