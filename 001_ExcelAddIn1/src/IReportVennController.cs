/*
 * Layered interfaces a Venn diagram uses to read report data: the base gives a primary key and a
 * data table, _1 adds up and down expressions from log2 fold change, normalized RC and p-value
 * thresholds, _2 adds a GO filter expression, and _3 drops that pair in favour of up and down ID
 * lists filtered by AND or OR.
 */
using System.Collections.Generic;
using System.Data;

namespace ExcelAddIn1
{
    public interface IReportVennController
    {
        string PrimaryKey { get; }

        DataTable GetDataTable();
    }

    public interface IReportVennController_1 : IReportVennController
    {
        string GetUpExpression(string sample, float fvlog2, float normalizedRC, float pValue);

        string GetDnExpression(string sample, float fvlog2, float normalizedRC, float pValue);
    }

    /// <summary>
    /// Naming IReportVennController again changes nothing, since _1 already inherits it.
    /// </summary>
    public interface IReportVennController_2 : IReportVennController_1, IReportVennController
    {
        string GetGOFilterExpression(List<string> goList, FilterType type);
    }

    public interface IReportVennController_3 : IReportVennController
    {
        string GetGOFilterExpression(List<string> goList, FilterType type);

        List<string> GetUp(string sample, List<string> ids, FilterType type, System.Collections.Hashtable options = null);

        List<string> GetDn(string sample, List<string> ids, FilterType type, System.Collections.Hashtable options = null);
    }
}
