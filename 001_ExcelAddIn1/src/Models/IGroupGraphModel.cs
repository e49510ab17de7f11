/*
 * Group graph model: Make fills Significants from a GO report for one sample.
 */
using ExcelAddIn1.ViewModel;
using System.Collections.Generic;

namespace ExcelAddIn1.Models
{
    public interface IGroupGraphModel
    {
        IEnumerable<Significant> Significants { get; }

        void Make(IReportGOGraph reportGOGraph, string sampleName);
    }    
}
