/*
 * Contract for a gene-group filter: one call opens the group settings window and another returns
 * the current groups.
 */
using System.Collections;

namespace ExcelAddIn1.Controls
{
    public interface IGeneGroupFilter
    {        
        /// <summary>
        /// 遺伝子群設定ウィンドウを開く
        /// </summary>
        void OpenGeneGroupSettings();

        /// <summary>
        /// 遺伝子クラスリスト
        /// </summary>
        System.Collections.IEnumerable GetGeneGroupList();
    }    
}
