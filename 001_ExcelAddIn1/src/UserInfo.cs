using System.Collections.Generic;

namespace ExcelAddIn1
{
    /// <summary>
    /// What the user has set on one open report: the filter thresholds that the filter panel
    /// writes and the report's Update, GO graph and Venn models read, the IDs of the last filter,
    /// and the two panels that act on the report.
    /// </summary>
    public class UserInfo
    {
        public float FoldValue { get; set; } = 2.0f;

        public float ReadValue { get; set; } = 1.0f;

        public float PValue { get; set; } = 1.0f;

        /// <summary>
        /// Keys of the rows that the last Filter left visible.
        /// </summary>
        public List<string> FindIDS { get; set; } = new List<string>();

        /// <summary>
        /// Comparisons selected in the filter panel.
        /// </summary>
        public List<string> FilterSamples { get; } = new List<string>();

        public ViewModel.DataFilterViewModel DataFilterViewModel { get; set; }

        public ViewModel.GeneGroupViewModel GeneGroupViewModel { get; set; }
    }
}
