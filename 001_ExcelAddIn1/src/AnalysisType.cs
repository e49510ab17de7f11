/*
 * Kinds of analysis; Single is pinned to 0 and each later member counts up by one.
 */
namespace ExcelAddIn1
{
    public enum AnalysisType
    {
        Single = 0,
        Single_One,
        Single_Two,
        Repeat,
        Repeat_One,
        Repeat_Two,
        Extra,
        SingleCell,
        MetaGenome
    }
}
