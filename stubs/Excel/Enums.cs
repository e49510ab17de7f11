// Stand-in for Microsoft.Office.Interop.Excel: the Xl* enumerations the add-in uses, with Excel's
// numeric values, so the add-in runs without Excel.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlSheetVisibility
    {
        xlSheetVisible = -1,
        xlSheetHidden = 0,
        xlSheetVeryHidden = 2
    }

    public enum XlLookAt
    {
        xlWhole = 1,
        xlPart = 2
    }

    public enum XlSearchDirection
    {
        xlNext = 1
    }

    public enum XlCellType
    {
        xlCellTypeVisible = 12
    }

    public enum XlReferenceStyle
    {
        xlA1 = 1
    }

    public enum XlAutoFilterOperator
    {
        xlAnd = 1,
        xlOr = 2,
        xlFilterValues = 7
    }
}
