/*
 * Contract for refreshing a report; both members report their outcome as a bool.
 */
namespace ExcelAddIn1
{
    public interface IReportUpdater
    {
        bool UpdateReport();

        bool IsUpdateable();
    }
}
