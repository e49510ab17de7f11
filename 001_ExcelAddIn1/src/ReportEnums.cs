/*
 * Small enums shared by reports: value ranges, fold direction, report sources, filter combination
 * and sign patterns.
 */
namespace ExcelAddIn1
{
    public enum ReportEnums
    {
        Max,
        Min,
        Sample,
        Control,
    }

    public enum FoldType
    {
        Both,
        Up,
        Dn,
    }

    public enum ReportType
    {
        TEST,
        RNA,
        Array_Agilent,
        Array_Affymetrix,
        Array_Antibody,
        NGS_ChipSeq,
        /// <summary>nanoString nCounter (miRNASeq)</summary>
        NGS_miRNASeq,
        NGS_RNASeq,
        NGS_QuantSeq,
        SingleCell,
        MetaGenome,
    }

    public enum FilterType
    {
        /// <summary>
        /// AND and OR start at 1, so default(FilterType), which is 0, names neither.
        /// </summary>
        AND = 1,
        OR = 2,
    }

    public enum Patterns
    {
        Plus,
        Minus
    }
}
