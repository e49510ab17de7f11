using System.Linq;
using ExcelAddIn1;
using ExcelAddIn1.ViewModel;
using Xunit;

namespace ExcelAddIn1.Tests
{
    /// <summary>
    /// The panels' view models acting on the report the add-in holds.
    /// </summary>
    public class ViewModelTests
    {
        [Fact]
        public void TheDataFilterFiltersTheSelectedComparisonAndHandsItToTheReport()
        {
            BaseReport report = TestReports.OpenReport(TestReports.Sample("RNASingle_3.0.txt"));
            DataFilterViewModel filter = new DataFilterViewModel();

            filter.CompareItems.Single(c => c.Name == "B/A").IsSelected = true;
            Assert.Equal(new[] { "g1", "g2", "g4", "g5" }, TestReports.VisibleKeys(report));
            Assert.Equal(new[] { "B/A" }, report.UserInfo.FilterSamples);

            ((IReportController)report).Update(FoldType.Up);
            Assert.Equal(new[] { "g1", "g4" }, TestReports.VisibleKeys(report));

            filter.UnSelectAll();
            Assert.Equal(0, report.SelectedSampleCount);
        }
    }
}
