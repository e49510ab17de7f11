using System.Collections.Generic;
using System.Globalization;

namespace ExcelAddIn1.Models
{
    /// <summary>
    /// One gene of the gene graph: its expression per sample and its fold change per comparison,
    /// read from the strings the report's IReportGeneGraph gives.
    /// </summary>
    public class GeneGraphModel
    {
        public string ID { get; private set; }

        /// <summary>
        /// Expression per sample (the "Chart1" axis).
        /// </summary>
        public List<GeneGraphValue> Expression { get; private set; }

        /// <summary>
        /// Fold change per comparison (the "Chart2" axis).
        /// </summary>
        public List<GeneGraphValue> Foldchange { get; private set; }

        public GeneGraphModel(IReportGeneGraph report, string id)
        {
            ID = id;
            Expression = ParseExpressionValue(report.GetExpressionValue(id));
            Foldchange = ParseFoldchange(report.GetFoldchange(id), report.Compares);
        }

        /// <summary>
        /// "name|value,name|value,…" gives one pair per entry; the empty string of an unknown key
        /// gives none. The report writes the numbers in the invariant culture, so they are read so.
        /// </summary>
        public static List<GeneGraphValue> ParseExpressionValue(string text)
        {
            List<GeneGraphValue> values = new List<GeneGraphValue>();
            if (string.IsNullOrEmpty(text))
                return values;

            foreach (string item in text.Split(','))
            {
                string[] pair = item.Split('|');
                values.Add(new GeneGraphValue(pair[0], double.Parse(pair[1], CultureInfo.InvariantCulture)));
            }
            return values;
        }

        /// <summary>
        /// "v1,v2,…" holds one value per comparison, in the order of compares.
        /// </summary>
        public static List<GeneGraphValue> ParseFoldchange(string text, List<string> compares)
        {
            List<GeneGraphValue> values = new List<GeneGraphValue>();
            if (string.IsNullOrEmpty(text))
                return values;

            string[] items = text.Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                values.Add(new GeneGraphValue(compares[i], double.Parse(items[i], CultureInfo.InvariantCulture)));
            }
            return values;
        }
    }

    /// <summary>
    /// One column of a gene graph.
    /// </summary>
    public class GeneGraphValue
    {
        public string Name { get; private set; }
        public double Value { get; private set; }

        public GeneGraphValue(string name, double value)
        {
            Name = name;
            Value = value;
        }
    }
}
