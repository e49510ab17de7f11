/*
 * Wraps one Excel worksheet and exposes the custom properties stored on it as typed report
 * metadata. Getters call ExcelUtils.GetProperties on every access and cache nothing, and writes go
 * through ExcelUtils.SetProperties. An instance comes either from a worksheet, or from a workbook,
 * in which case IsLORDALOR must run first to locate the "Report" sheet. Several getters parse the
 * stored text and throw when the property is absent or malformed.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddIn1
{
    public class ReportInfo
    {
        /// <summary>
        /// This is the lowest version IsLUVCheck accepts, compared as a number.
        /// </summary>
        private const string LastUpdateVersion = "2.0";

        private Excel.Worksheet sheet;
        private Excel.Workbook Wb;

        public ReportInfo(Excel.Worksheet sheet)
        {
            this.sheet = sheet;
        }

        /// <summary>
        /// With this constructor the sheet stays null until IsLORDALOR finds the "Report" sheet, so
        /// property getters used before that have no sheet.
        /// </summary>
        public ReportInfo(Excel.Workbook Wb)
        {
            this.Wb = Wb;
        }

        public bool IsLORDALOR()
        {
            if (Wb == null)
                return false;

            // With the worksheet constructor Wb is null, so the method has already returned false
            // and the given sheet is never checked. Otherwise this call replaces the sheet with
            // whatever the lookup returns.
            sheet = ExcelUtils.GetWorkSheetByID(Wb, "Report");
            if (sheet == null)
                return false;

            foreach (Excel.CustomProperty prop in sheet.CustomProperties)
            {
                if (prop.Name == "Company")
                {
                    string compname = prop.Value as string;
                    // The match is case-sensitive and returns on the first "Company" property
                    // whose value is "lordalor". A non-string value makes compname null, and
                    // Equals then throws NullReferenceException.
                    if (compname.Equals("lordalor"))
                    {
                        return true;
                    }
                }               
            }

            return false;
        }

        public bool IsLUVCheck()
        {
            // Both strings are parsed with float.Parse. Version "2.0" or "3.0" gives true and "1"
            // gives false, while an empty Version makes float.Parse throw FormatException.
            return (float.Parse(LastUpdateVersion) <= float.Parse(Version));
        }

        public Excel.Workbook Workbook { get { return Wb; } }
        public Excel.Worksheet Worksheet { get { return sheet; } }

        public string Company
        {
            get
            {
                // There is no empty-string substitution here, unlike Version, so a null or
                // non-string value comes back as null.
                return ExcelUtils.GetProperties(sheet, "Company") as string;
            }
        }

        public string Version
        {
            get
            {
                object value = ExcelUtils.GetProperties(sheet, "Version");
                // A missing property reads as an empty string, a non-string value as null.
                return (value != null) ? value as string : string.Empty;
            }

            set
            {
                ExcelUtils.SetProperties(sheet, "Version", value);
            }
        }

        public string SheetID
        {
            get
            {
                object sheetID = ExcelUtils.GetProperties(sheet, "SheetID");
                return (sheetID != null) ? sheetID as string : string.Empty;
            }
        }

        


        public ReportType ReportType
        {
            // The cast throws InvalidCastException on a non-string value. Enum.Parse is
            // case-sensitive and throws ArgumentNullException on null and ArgumentException on a
            // name ReportType lacks.
            get { return (ReportType)Enum.Parse(typeof(ReportType), (string)ExcelUtils.GetProperties(sheet, "ReportType")); }
        }

        public AnalysisType AnalysisType
        {
            get { return (AnalysisType)Enum.Parse(typeof(AnalysisType), (string)ExcelUtils.GetProperties(sheet, "AnalysisType")); }
        }

        public string SampleList
        {
            get
            {
                object value = ExcelUtils.GetProperties(sheet, "SampleList");
                return (value != null) ? value as string : string.Empty;
            }
        }

        public string GoList
        {
            get
            {
                object value = ExcelUtils.GetProperties(sheet, "GoList");
                return (value != null) ? value as string : string.Empty;
            }
        }

        public string GeneGroupList
        {
            get
            {
                object value = ExcelUtils.GetProperties(sheet, "GeneGroupList");
                return (value != null) ? value as string : string.Empty;
            }
        }

        /// <summary>
        /// Writes to whichever sheet is current, so an instance made from a workbook needs
        /// IsLORDALOR to have set it first.
        /// </summary>
        public void SetProperties(string name, string value)
        {
            ExcelUtils.SetProperties(sheet, name, value);
        }

        /// <summary>
        /// A general getter with the same rule as the named ones: a missing property comes back
        /// as an empty string, a non-string value as null.
        /// </summary>
        public string GetProperties(string name)
        {
            object value = ExcelUtils.GetProperties(sheet, name);
            return (value != null) ? value as string : string.Empty;
        }

        /// <summary>
        /// One entry a stored table: each of its column headers, and "TableType" naming the
        /// property that lists those headers (the data table's is "DataHeaders").
        /// </summary>
        public List<Dictionary<string, string>> ColumnInfos
        {
            get
            {
                // A JSON null falls back to an empty list. For example, DataHeaders ["Gene","FC"]
                // yields one dictionary {Gene: DataHeaders, FC: DataHeaders, TableType:
                // DataHeaders}.
                List<string> headers = JsonConvert.DeserializeObject<List<string>>(GetProperties("DataHeaders")) ?? new List<string>();
                Dictionary<string, string> columns = new Dictionary<string, string>();
                foreach (string header in headers)
                {
                    columns[header] = "DataHeaders";
                }
                // This is set after the loop, so a header literally named "TableType" is
                // overwritten with the same value.
                columns["TableType"] = "DataHeaders";
                return new List<Dictionary<string, string>> { columns };
            }
        }

        public string JSONDataTable
        {
            get
            {
                // Returns null when the value is null or not a string, and no JSON parsing happens
                // here.
                return ExcelUtils.GetProperties(sheet, "DataTable") as string;
            }
        }

        public bool IsExportData
        {
            get
            {
                // bool.Parse accepts "True" or "false" in any case, with surrounding whitespace
                // allowed. A null value throws ArgumentNullException and any other text throws
                // FormatException.
                return bool.Parse(ExcelUtils.GetProperties(sheet, "IsExportData") as string);
            }
        }

        public string DataPath
        {
            get
            {
                return ExcelUtils.GetProperties(sheet, "DataPath") as string;
            }
        }
    }
}
