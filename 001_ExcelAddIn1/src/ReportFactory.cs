/*
 * Chooses and constructs the concrete report object that matches a report's stored metadata.
 * Create sends TEST reports straight to NEW_Report, then dispatches on the exact Version string to
 * one per-version builder, which matches ReportType first and AnalysisType second. Each check
 * reads a ReportInfo property, and each read goes back to the sheet. Every combination that
 * matches nothing returns null, so callers must be ready for a null report.
 */
using ExcelAddIn1.Reports.Version1;
using ExcelAddIn1.Reports.Version2;
using ExcelAddIn1.Reports.Version3;
using ExcelAddIn1.Reports.Version4;
using System;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddIn1
{
    /// <summary>
    /// Holds no state and all of its members are static, so it needs no instance.
    /// </summary>
    public class ReportFactory
    {
        /// <summary>
        /// The ReportInfo passed in must already have its sheet, which for the workbook constructor
        /// means IsLORDALOR has run. The ReportType getter throws if that property is missing or
        /// unknown. For example, Version "3.0" with Array_Agilent and Repeat_Two yields an
        /// MA_AgilentRepeatTwo.
        /// </summary>
        public static BaseReport Create(ReportInfo ri)
        {
            // TEST is checked before Version is read, so a TEST report gets NEW_Report even when
            // its version is empty or unrecognised.
            if(ri.ReportType == ReportType.TEST)
            {
                return new NEW_Report(ri);
            }

            // These are exact string comparisons, and version 1 is "1" while the others carry
            // ".0". A value of "1.0" or "2" therefore falls to default and ends in null.
            switch (ri.Version)
            {
                case "1":
                    return CreateVersion1(ri);
                case "2.0":
                    return CreateVersion2(ri);
                case "3.0":
                    return CreateVersion3(ri);
                case "4.0":
                    return CreateVersion4(ri);
                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Version 4 builds only RNA reports. The class names are namespace-qualified because the
        /// imported Version3 and Version4 namespaces both define RNASingle and RNARepeat.
        /// </summary>
        private static BaseReport CreateVersion4(ReportInfo ri)
        {
            if (ri.ReportType == ReportType.RNA)
            {
                if (ri.AnalysisType == AnalysisType.Single)
                {
                    return new Reports.Version4.RNASingle(ri);
                }
                else if (ri.AnalysisType == AnalysisType.Repeat)
                {
                    return new Reports.Version4.RNARepeat(ri);
                }
            }

            return null;
        }

        /// <summary>
        /// The ReportType checks run in sequence. A recognised type with an AnalysisType it does
        /// not list falls through to the later checks, which cannot match, and ends at the final
        /// null.
        /// </summary>
        private static BaseReport CreateVersion3(ReportInfo ri)
        {
            // ChipSeq has a single report class and never reads AnalysisType.
            if(ri.ReportType == ReportType.NGS_ChipSeq)
            {
                return new NGS_ChipSeq(ri);
            }

            if (ri.ReportType == ReportType.NGS_miRNASeq)
            {
                if (ri.AnalysisType == AnalysisType.Single)
                {
                    return new miRNASingle(ri);
                }
                else if (ri.AnalysisType == AnalysisType.Repeat)
                {
                    return new miRNARepeat(ri);
                }
            }

            if (ri.ReportType == ReportType.RNA)
            {
                if (ri.AnalysisType == AnalysisType.Single)
                {
                    return new Reports.Version3.RNASingle(ri);
                }
                else if (ri.AnalysisType == AnalysisType.Repeat)
                {
                    return new Reports.Version3.RNARepeat(ri);
                }
            }

            if (ri.ReportType == ReportType.Array_Agilent)
            {
                // Agilent arrays use the _One and _Two analysis variants, so a plain Single or
                // Repeat value returns null here.
                if (ri.AnalysisType == AnalysisType.Single_One)
                {
                    return new MA_AgilentSingleOne(ri);
                }
                else if (ri.AnalysisType == AnalysisType.Single_Two)
                {
                    return new MA_AgilentSingleTwo(ri);
                }
                else if (ri.AnalysisType == AnalysisType.Repeat_One)
                {
                    return new MA_AgilentRepeatOne(ri);
                }
                else if (ri.AnalysisType == AnalysisType.Repeat_Two)
                {
                    return new MA_AgilentRepeatTwo(ri);
                }
            }

            if (ri.ReportType == ReportType.Array_Affymetrix)
            {
                if (ri.AnalysisType == AnalysisType.Single)
                {
                    return new MA_AffymetrixSingle(ri);
                }
                else if (ri.AnalysisType == AnalysisType.Repeat)
                {
                    return new MA_AffymetrixRepeat(ri);
                }
                else if (ri.AnalysisType == AnalysisType.Extra)
                {
                    // Only version 3 has an Extra analysis for Affymetrix; version 2 returns null
                    // for it.
                    return new MA_AffymetrixExtra(ri);
                }
            }

            if(ri.ReportType == ReportType.Array_Antibody)
            {
                if (ri.AnalysisType == AnalysisType.Single)
                {
                    return new MA_AntibodySingle(ri);
                }
                else if (ri.AnalysisType == AnalysisType.Repeat)
                {
                    return new MA_AntibodyRepeat(ri);
                }
            }

            return null;
        }

        /// <summary>
        /// Version 2 classes carry a Report suffix. The RNA ones are qualified because Version1
        /// defines classes with the same names.
        /// </summary>
        private static BaseReport CreateVersion2(ReportInfo ri)
        {
            if (ri.ReportType == ReportType.RNA)
            {
                if(ri.AnalysisType == AnalysisType.Single)
                {
                    return new Reports.Version2.RNASingleReport(ri);
                }
                else if(ri.AnalysisType == AnalysisType.Repeat)
                {
                    return new Reports.Version2.RNARepeatReport(ri);
                }
            }

            if (ri.ReportType == ReportType.Array_Agilent)
            {
                if (ri.AnalysisType == AnalysisType.Single_One)
                {
                    return new MA_AgilentSingleOneReport(ri);
                }
                else if (ri.AnalysisType == AnalysisType.Single_Two)
                {
                    return new MA_AgilentSingleTwoReport(ri);
                }
                else if (ri.AnalysisType == AnalysisType.Repeat_One)
                {
                    return new MA_AgilentRepeatOneReport(ri);
                }
                else if (ri.AnalysisType == AnalysisType.Repeat_Two)
                {
                    return new MA_AgilentRepeatTwoReport(ri);
                }
            }

            if (ri.ReportType == ReportType.Array_Affymetrix)
            {
                if (ri.AnalysisType == AnalysisType.Single)
                {
                    return new MA_AffymetrixSingleReport(ri);
                }
                else if (ri.AnalysisType == AnalysisType.Repeat)
                {
                    return new MA_AffymetrixRepeatReport(ri);
                }
            }

            return null;
        }

        /// <summary>
        /// Version 1 supports RNA reports only, so any other type yields null.
        /// </summary>
        private static BaseReport CreateVersion1(ReportInfo ri)
        {
            if (ri.ReportType == ReportType.RNA)
            {
                if (ri.AnalysisType == AnalysisType.Single)
                {
                    return new Reports.Version1.RNASingleReport(ri);
                }
                else if (ri.AnalysisType == AnalysisType.Repeat)
                {
                    return new Reports.Version1.RNARepeatReport(ri);
                }
            }

            return null;
        }
    }
}
