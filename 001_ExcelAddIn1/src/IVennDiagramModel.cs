using System.Collections.Generic;

namespace ExcelAddIn1
{
    /// <summary>
    /// Counts and gene lists per Venn region.
    /// </summary>
    public interface IVennDiagramModel
    {
        /// <summary>
        /// 比較検体
        /// </summary>
        List<string> SampleNames { get; }

        /// <summary>
        /// 比較検体数
        /// </summary>
        int SampleCount { get; }

        /// <summary>
        /// 全領域数
        /// </summary>
        int RegionCount { get; }

        /// <summary>
        /// 発現上昇数
        /// </summary>
        /// <param name="regionName">領域名</param>
        int GetUpCount(string regionName = "");

        /// <summary>
        /// 発現下降数
        /// </summary>
        /// <param name="regionName">領域名</param>
        int GetDnCount(string regionName = "");

        /// <summary>
        /// 発現逆転数
        /// </summary>
        /// <param name="regionName">領域名</param>
        int GetContraCount(string regionName = "");

        /// <summary>
        /// Gene lists match the counts of the same region and direction.
        /// </summary>
        List<string> GetAllGenes(string regionName = "");

        List<string> GetUpGenes(string regionName = "");

        List<string> GetDnGenes(string regionName = "");

        List<string> GetContraGenes(string regionName = "");
    }
}
