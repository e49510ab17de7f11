/*
 * Opens generated and sample reports through TestReports or Example.Program and checks what the
 * add-in builds. The tests cover the report class chosen for each version and analysis, the update
 * of version 1 reports to 2.0, and workbooks that name another company or an unknown version.
 * Further tests check the helpers beneath: DataSheet key columns, custom document properties,
 * STDEV, reading and writing sheet data, saving changed report data, microarray column names and
 * the update check.
 */
using System;
using System.Data;
using System.Linq;
using ExcelAddIn1;
using Newtonsoft.Json;
using Xunit;

namespace ExcelAddIn1.Tests
{
    /// <summary>
    /// The add-in's start: a workbook opens, the add-in recognises a company report, updates one
    /// older than 2.0 and builds the report of its version and type.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Single reports carry one expression column per sample; repeat reports add a p-value per
        /// comparison and use averaged expression columns.
        /// </summary>
        private static readonly string[] SingleHeaders = { "ID", "Gene Symbol", "B/A_FC", "B/A_FC_Log2", "A_NRC_Log2", "B_NRC_Log2" };
        private static readonly string[] RepeatHeaders = { "ID", "Gene Symbol", "B/A_FC", "B/A_FC_Log2", "B/A_PV", "A_Avg_NRC_Log2", "B_Avg_NRC_Log2" };

        /// <summary>
        /// Writes a two-gene RNA report of the given version and analysis and returns its path; 2.0
        /// gets a JSON table, and later versions get a column sheet built from the header arrays.
        /// </summary>
        private static string Report(string version, string analysis)
        {
            if (version == "2.0")
            {
                // Anonymous types can't name properties with spaces or slashes, so the keys are
                // renamed after serialising. The quoted patterns match whole keys only, so
                // replacing "A" doesn't touch "B/A_FC" or "A_NRC_Log2".
                string table = JsonConvert.SerializeObject(new[]
                {
                    new { ID = "g1", Symbol = "TP53", FC = 2.5, FCLog2 = 1.32, A = 5.1, B = 6.4 },
                    new { ID = "g2", Symbol = "EGFR", FC = 0.3, FCLog2 = -1.74, A = 7.2, B = 5.5 },
                }).Replace("Symbol", "Gene Symbol").Replace("FCLog2", "B/A_FC_Log2").Replace("\"FC\"", "\"B/A_FC\"")
                  .Replace("\"A\"", "\"A_NRC_Log2\"").Replace("\"B\"", "\"B_NRC_Log2\"");
                return TestReports.Write(TestReports.Header("2.0", "RNA", analysis) + "@SampleList=[\"B/A\"]\n@GoList=[]\n@DataTable=" + table
                    + "\n\t\nGene Symbol\tB/A\nTP53\t2.5\nEGFR\t0.3\n");
            }
            if (analysis == "Repeat")
            {
                return TestReports.ColumnReport(version, "RNA", analysis, new[] { "B/A" }, RepeatHeaders,
                    new object[] { "g1", "TP53", 2.5, 1.32, 0.01, 5.1, 6.4 },
                    new object[] { "g2", "EGFR", 0.3, -1.74, 0.02, 7.2, 5.5 });
            }
            return TestReports.ColumnReport(version, "RNA", analysis, new[] { "B/A" }, SingleHeaders,
                new object[] { "g1", "TP53", 2.5, 1.32, 5.1, 6.4 },
                new object[] { "g2", "EGFR", 0.3, -1.74, 7.2, 5.5 });
        }

        [Theory]
        [InlineData("2.0", "Single", typeof(Reports.Version2.RNASingleReport))]
        [InlineData("3.0", "Single", typeof(Reports.Version3.RNASingle))]
        [InlineData("3.0", "Repeat", typeof(Reports.Version3.RNARepeat))]
        [InlineData("4.0", "Single", typeof(Reports.Version4.RNASingle))]
        [InlineData("4.0", "Repeat", typeof(Reports.Version4.RNARepeat))]
        public void ACompanyReportIsBuiltAsItsVersionAndType(string version, string analysis, Type expected)
        {
            ExDEGAAddIn addIn = TestReports.Open(Report(version, analysis));

            Assert.Equal(version, addIn.OpenReportInfo.Version);
            // Assert.IsType requires the exact class, so a subclass would fail here.
            Assert.IsType(expected, addIn.CurrentReport);
            Assert.Equal(2, addIn.CurrentReport.GetDataTable().Rows.Count);
            Assert.Equal(new[] { "B/A" }, addIn.CurrentReport.Compares);
        }

        [Fact]
        public void AWorkbookThatIsNoCompanyReportIsLeftAloneAndTheReportBeforeItComesBackOnActivation()
        {
            Microsoft.Office.Interop.Excel.Application app = new Microsoft.Office.Interop.Excel.Application();
            ExDEGAAddIn addIn = Example.Program.Start(app);
            Example.Program.Open(app, Report("3.0", "Single"));
            BaseReport report = addIn.CurrentReport;
            // This workbook names another company, so opening it clears the current info and
            // report. The first report object is kept, though: activating its workbook brings back
            // the same instance, not a rebuilt one.
            Example.Program.Open(app, TestReports.Write("[sheet] Report\n@SheetID=Report\n@Company=other\nGene Symbol\tB/A\n"));

            Assert.Null(addIn.OpenReportInfo);
            Assert.Null(addIn.CurrentReport);
            report.Info.Workbook.Activate();
            Assert.Same(report, addIn.CurrentReport);
        }

        [Fact]
        public void AnUnknownVersionIsRecognisedButBuildsNoReport()
        {
            // The header alone is enough for the version to be read, yet 5.0 yields no report.
            ExDEGAAddIn addIn = TestReports.Open(TestReports.Write(TestReports.Header("5.0", "RNA", "Single")));

            Assert.Equal("5.0", addIn.OpenReportInfo.Version);
            Assert.Null(addIn.CurrentReport);
        }

        [Fact]
        public void AnOldRepeatReportIsUpdatedAndReadBackAsVersion2()
        {
            // The sample is a version 1 repeat report; after opening, it reads as 2.0, keeps its
            // GO list as JSON, has no QuickGo sheet, and holds its values under 2.0 column names.
            ExDEGAAddIn addIn = TestReports.Open(TestReports.Sample("RNARepeat_1.txt"));
            BaseReport report = addIn.CurrentReport;

            Assert.IsType<Reports.Version2.RNARepeatReport>(report);
            Assert.Equal("2.0", report.Info.Version);
            Assert.Equal("[\"Apoptosis\"]", report.Info.GoList);
            Assert.Null(ExcelUtils.GetWorkSheetByID(report.Info.Workbook, "QuickGo"));
            DataRow tp53 = report.GetDataTable().Select("[Gene Symbol] = 'TP53'").Single();
            // The last argument is the number of decimal places compared.
            Assert.Equal(2.5, Convert.ToDouble(tp53["B/A_FC"]), 4);
            Assert.Equal(0.01, Convert.ToDouble(tp53["B/A_PV"]), 4);
            Assert.Equal(6.4, Convert.ToDouble(tp53["B_Avg_NRC_Log2"]), 4);
            Assert.Equal("O", tp53["Apoptosis"]);
        }

        [Fact]
        public void AnOldSingleReportIsUpdatedAndReadBackAsVersion2()
        {
            // A version 1 sheet has a row of group titles above the column row: B/A under Fold
            // change, and A and B under Normalized RC(log2).
            string text = TestReports.Header("1", "RNA", "Single")
                + "\tFold change\tNormalized RC(log2)\t\nGene Symbol\tB/A\tA\tB\nTP53\t2.5\t5.1\t6.4\nEGFR\t0.5\t7.2\t5.5\n";
            BaseReport report = TestReports.OpenReport(TestReports.Write(text));

            Assert.IsType<Reports.Version2.RNASingleReport>(report);
            Assert.Equal("2.0", report.Info.Version);
            DataRow egfr = report.GetDataTable().Select("[Gene Symbol] = 'EGFR'").Single();
            // EGFR's fold of 0.5 gives a log2 of −1, and A's 7.2 moves to A_NRC_Log2.
            Assert.Equal(-1, Convert.ToDouble(egfr["B/A_FC_Log2"]), 4);
            Assert.Equal(7.2, Convert.ToDouble(egfr["A_NRC_Log2"]), 4);
        }

        [Theory]
        [InlineData("Single", "\tFold change\tNormalized RC(log2)\t\nGene Symbol\tB/A\tA\tB\nTP53\t2.5\t5.1\t6.4\nNOEXP\t0\t7.2\t0\nEGFR\t0.5\t7.2\t5.5\n")]
        [InlineData("Repeat", "\tFold change\tp-value\tAverage of Normalized RC(log2)\t\nGene Symbol\tB/A\tB/A\tA\tB\nTP53\t2.5\t0.01\t5.1\t6.4\nNOEXP\t0\t0.02\t7.2\t0\nEGFR\t0.5\t0.03\t7.2\t5.5\n")]
        public void AnOldReportWithAZeroFoldChangeKeepsEveryGeneAndLeavesItsLog2Empty(string analysis, string sheet)
        {
            // NOEXP has a fold of 0, whose log2 is undefined. The row keeps its place at index 1
            // with DBNull in B/A_FC_Log2, while EGFR after it still gets −1 from its 0.5.
            BaseReport report = TestReports.OpenReport(TestReports.Write(TestReports.Header("1", "RNA", analysis) + sheet));

            Assert.Equal("2.0", report.Info.Version);
            Assert.Equal(new[] { "TP53", "NOEXP", "EGFR" }, report.GetDataTable().AsEnumerable().Select(r => (string)r["Gene Symbol"]));
            Assert.Equal(DBNull.Value, report.GetDataTable().Rows[1]["B/A_FC_Log2"]);
            Assert.Equal(-1, Convert.ToDouble(report.GetDataTable().Rows[2]["B/A_FC_Log2"]), 4);
        }

        private static Microsoft.Office.Interop.Excel.Workbook Workbook(string text)
        {
            // Each call starts its own Application and opens the written text as a workbook.
            return new Microsoft.Office.Interop.Excel.Application().Workbooks.Open(TestReports.Write(text));
        }

        [Fact]
        public void ASheetsKeyDataStartsRightBelowTheKeyHeader()
        {
            // The GO sheet has an empty row before its header row, yet GetKeyData starts with the
            // first row under the named header.
            DataSheet sheet = new DataSheet(Workbook("[sheet] GO\n\t\t\nID\tGene Symbol\tNote\ng1\tTP53\tx\ng2\tEGFR\ty\n").Worksheets[1]);

            Assert.Equal(new[] { "TP53", "EGFR" }, sheet.GetKeyData("Gene Symbol", false));
            Assert.Equal(new[] { "x", "y" }, sheet.GetKeyData("Note", false));
        }

        [Fact]
        public void ACustomDocumentPropertyIsStoredReadAndDeleted()
        {
            Microsoft.Office.Interop.Excel.Workbook wb = Workbook("[sheet] Report\nGene Symbol\n");

            // Setting the same name twice leaves one property holding the later value, and
            // deleting it leaves the collection empty.
            ExcelUtils.SetDocumentProperties(wb, "ReportNote", "first");
            ExcelUtils.SetDocumentProperties(wb, "ReportNote", "second");
            Assert.Equal("second", ExcelUtils.GetDocumentProperties(wb, "ReportNote"));
            ExcelUtils.DelDocumentProperties(wb, "ReportNote");
            Assert.Empty(wb.CustomDocumentProperties.Cast<object>());
        }

        [Fact]
        public void STDEVIsTheSampleStandardDeviationAsInExcel()
        {
            // Worked: the mean is 5, the squared deviations sum to 32, and dividing by n−1 = 7
            // gives the variance. Identical values give 0, checked to ten places because 0.1 has
            // no exact binary form.
            Assert.Equal(Math.Sqrt(32.0 / 7), new double[] { 2, 4, 4, 4, 5, 5, 7, 9 }.STDEV(), 10);
            Assert.Equal(0, new[] { 0.1, 0.1, 0.1 }.STDEV(), 10);
        }

        [Fact]
        public void AnEmptyTableWritesNothing()
        {
            Microsoft.Office.Interop.Excel.Worksheet sheet = Workbook("[sheet] Data\nkept\n").Worksheets[1];

            // An empty DataTable writes no cells, so A1 keeps its text.
            ExcelUtils.SetExcelData(sheet, new DataTable());
            Assert.Equal("kept", (string)sheet.Cells[1, 1].Value2);
        }

        [Fact]
        public void ASheetOfOneRowIsReadAsOneRow()
        {
            // The sheet's only row comes back as a data row holding its cell texts, not as column
            // names.
            DataTable table = ExcelUtils.GetExcelData(Workbook("[sheet] Data\nGene Symbol\tB/A\n").Worksheets[1]);

            Assert.Equal(new object[] { "Gene Symbol", "B/A" }, table.Rows.Cast<DataRow>().Single().ItemArray);
        }

        [Fact]
        public void ChangedDataIsSavedAsTheReportReadsItBack()
        {
            // Each report writes its edited table back with ApplyChangedReportData, and a new
            // report built from the same sheet reads the change. For 4.0, an added Note column is
            // saved too, with row 1's value.
            BaseReport third = TestReports.OpenReport(Report("3.0", "Single"));
            third.GetDataTable().Rows[0]["B/A_FC"] = 9.5;
            third.ApplyChangedReportData();
            BaseReport thirdAgain = ReportFactory.Create(new ReportInfo(third.Sheet));
            Assert.Equal(9.5, thirdAgain.GenerateReportData().Rows[0]["B/A_FC"]);

            BaseReport fourth = TestReports.OpenReport(Report("4.0", "Single"));
            fourth.GetDataTable().Columns.Add("Note").DefaultValue = "x";
            fourth.GetDataTable().Rows[1]["Note"] = "kept";
            fourth.ApplyChangedReportData();
            BaseReport fourthAgain = ReportFactory.Create(new ReportInfo(fourth.Sheet));
            Assert.Equal("kept", fourthAgain.GenerateReportData().Rows[1]["Note"]);
        }

        [Theory]
        [InlineData("Array_Agilent", "Repeat_One", "Systematic", "A_Avg_Raw_Log2")]
        [InlineData("Array_Affymetrix", "Single", "Probe Set ID", "A_NData_Log2")]
        public void A2Point0MicroarrayReportNamesItsOwnExpressionColumns(string type, string analysis, string key, string column)
        {
            string table = "[{\"" + key + "\":\"p1\",\"Gene Symbol\":\"TP53\",\"B/A_FC\":2.5,\"" + column + "\":5.1}]";
            BaseReport report = TestReports.OpenReport(TestReports.Write(TestReports.Header("2.0", type, analysis)
                + "@SampleList=[\"B/A\"]\n@GoList=[]\n@DataTable=" + table + "\n"));

            // GetHeaderName gives each microarray type's own expression column for a sample, such
            // as A_Avg_Raw_Log2 in the first case.
            Assert.Equal(column, report.GetHeaderName("A", BaseReport.HEADERTYPE.NormalizedRC_Log2));
        }

        [Fact]
        public void TheUpdateCheckAnswersNoUpdateWhenTheServerCannotBeReached()
        {
            // The test expects false when the check can't reach its server, rather than an
            // exception.
            Assert.False(ExDEGAUpdater.UpdateCheck("1.0.0"));
        }
    }
}
