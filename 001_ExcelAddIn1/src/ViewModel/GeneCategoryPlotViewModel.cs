/*
 * Builds the data for the gene category charts when the view model is created. It takes the report
 * rows whose key is in UserInfo.FindIDS. Their keys are split into up genes, whose fold change in
 * every filter sample is above FoldValue, and down genes, whose fold change is below 1/FoldValue
 * in every sample. For each gene group in report.QuickGos it then counts how many of the group's
 * genes are up or down. Each group yields a Sales item for the bar chart and a Model item for the
 * pie chart, and the chart handlers select the clicked category in the gene group panel.
 */
using ExcelAddIn1;
using ExcelAddIn1.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using Syncfusion.UI.Xaml.Charts;

namespace ExcelAddIn1.ViewModel
{
    public class GeneCategoryPlotViewModel : Syncfusion.Windows.Shared.NotificationObject
    {

        #region Pie Chart
        /// <summary>
        /// Pie chart items, one per gene group, filled in the constructor.
        /// </summary>
        public IList<Model> Data { get; set; }

        #endregion


        /// <summary>
        /// Bar chart items, one per gene group, in QuickGos order.
        /// </summary>
        public ObservableCollection<Sales> SalesCollection { get; set; }

        /// <summary>
        /// Upper bound of the bar chart's percent axis, set once at the end of the constructor.
        /// </summary>
        private float yMaximum = 0;
        public float YMaximum
        {
            get
            {
                return yMaximum;
            }
            set
            {
                yMaximum = value;
                this.RaisePropertyChanged("YMaximum");
            }
        }

        public GeneCategoryPlotViewModel()
        {
            try
            {
                this.SalesCollection = new ObservableCollection<Sales>();
                this.Data = new List<Model>();
                BaseReport report = Globals.ExDEGAAddIn.CurrentReport;
                // Copied into an empty copy of the table, so no found row gives an empty subset.
                DataTable dt = report.GetDataTable().Clone();
                report.GetDataTable().AsEnumerable().Where(r => report.UserInfo.FindIDS.Contains(r[report.PrimaryKey])).CopyToDataTable(dt, LoadOption.OverwriteChanges);

                // The cut-offs come straight from UserInfo.FoldValue. With a value of 2, up means
                // _FC above 2 and down means _FC below 0.5.
                float FV = report.UserInfo.FoldValue;
                float FVL = 1.0f / report.UserInfo.FoldValue;


                List<string> resultUp=null;
                List<string> resultDown = null;

                string FilterString = string.Empty;
                foreach (string sample in report.UserInfo.FilterSamples)
                {
                    if (!string.IsNullOrEmpty(FilterString))
                    {
                        FilterString += " AND ";
                    }
                    // Every filter sample must pass. For example, samples S1 and S2 with fold 2
                    // give ([S1_FC] > 2) AND ([S2_FC] > 2), and the invariant culture keeps the
                    // decimal separator a dot. With no filter samples the string stays empty, and
                    // Select returns every row of dt.
                    FilterString += "([" + sample + "_FC] > " + FV.ToString(CultureInfo.InvariantCulture) + ")";
                }

                DataRow[] dr = dt.Select(FilterString);
                // Keys are read as strings from the primary key column.
                resultUp = dr.AsEnumerable().Select(r => r.Field<string>(report.PrimaryKey)).ToList();

                FilterString = string.Empty;
                foreach (string sample in report.UserInfo.FilterSamples)
                {
                    if (!string.IsNullOrEmpty(FilterString))
                    {
                        FilterString += " AND ";
                    }
                    FilterString += "([" + sample + "_FC] < " + FVL.ToString(CultureInfo.InvariantCulture) + ")";
                }

                dr = dt.Select(FilterString);
                resultDown = dr.AsEnumerable().Select(r => r.Field<string>(report.PrimaryKey)).ToList();

                List<string> result = null;
                List<string> up = null;
                List<string> down = null;
                List<string> totalSelectedGene = null;
                float maxPercent = 0.0f;
                // Intersect and Union also drop repeated keys, so the counts below are of distinct
                // genes.
                foreach (var geneGroup in report.QuickGos)
                {
                    totalSelectedGene = report.GetGeneListWithGeneGroup(geneGroup);
                    up = totalSelectedGene.Intersect(resultUp).ToList();
                    down = totalSelectedGene.Intersect(resultDown).ToList();
                    result = up.Union(down).ToList();

                    // Percentages are taken of the category's gene count, e.g. 3 up out of 60
                    // gives 5. An empty category has no significant genes, so 0.
                    float upPercent = totalSelectedGene.Count == 0 ? 0 : (float)up.Count() / totalSelectedGene.Count() * 100.0f;
                    float downPercent = totalSelectedGene.Count == 0 ? 0 : (float)down.Count() / totalSelectedGene.Count() * 100.0f;
                    maxPercent = Math.Max(upPercent, maxPercent);
                    maxPercent = Math.Max(downPercent, maxPercent);

                    SalesCollection.Add(new Sales()
                    {
                        Category = geneGroup,
                        UpPercent = upPercent,
                        DnPercent = downPercent,
                        Up = up.Count,
                        Down = down.Count,
                        UpGenes = up,
                        DownGenes = down,
                    });

                    // Unlike the bar percentages, this is a fraction of the group size. For
                    // example, 3 up and 2 down out of 50 genes give 0.1.
                    float percent = totalSelectedGene.Count == 0 ? 0 : ((float)up.Count() + (float)down.Count()) / totalSelectedGene.Count();

                    this.Data.Add(new Model()
                    {
                        Category = geneGroup,
                        Percent = percent,
                        Count = totalSelectedGene.Count,
                        SignificantCount = result.Count,
                        SignificantUpCount = up.Count,
                        SignificantDnCount = down.Count,
                        Genes = result
                    });

                }

                // Set to one above the rounded highest bar, so a highest bar of 37.6 rounds to 38
                // and gives 39.
                this.YMaximum = (float)Math.Round(maxPercent)+ 1;
            }
            catch (Exception ex)
            {
                // Any failure is shown in a message box, and the collections keep the groups built
                // up to that point.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// One pie slice: the group, its share of significant genes as a fraction, its counts, and
        /// the union of its up and down genes.
        /// </summary>
        public class Model
        {
            public string Category
            {
                get;
                set;
            }

            public float Percent
            {
                get;
                set;
            }

            public int Count
            {
                get;
                set;
            }

            public int SignificantCount
            {
                get;
                set;
            }
            public int SignificantUpCount
            {
                get;
                set;
            }
            public int SignificantDnCount
            {
                get;
                set;
            }
            public List<string> Genes
            {
                get;
                set;
            }

            /// <summary>
            /// Multi-line text giving the category and then its four counts, one per line.
            /// </summary>
            public string Info
            {
                get
                {
                    return Category + "\nTotal Count: " + Count + "\nSignificant Count: " + SignificantCount
                        + "\nSignificant Up Count: "+ SignificantUpCount + "\nSignificant Down Count: "+SignificantDnCount;
                }
            }
        }

        /// <summary>
        /// Handles a pie slice selection and ignores items that are not a Model. Selecting the
        /// category in the gene group panel reruns that panel's filter.
        /// </summary>
        internal void PieChart_Selected(ChartSegment selectedSegment)
        {
            Model model = selectedSegment.Item as Model;
            if (model == null) return;

            Debug.WriteLine(model.Category);
            BaseReport report = Globals.ExDEGAAddIn.CurrentReport;
            report.UserInfo.GeneGroupViewModel.Select(model.Category);
        }

        /// <summary>
        /// The category is selected first, which refilters through the gene group panel. Only then
        /// is the sheet restricted to the bar's up genes.
        /// </summary>
        public void BarChart_UpSelected(ChartSegment selectedSegment)
        {
            var model = selectedSegment.Item as Sales;
            if (model == null) return;

            BaseReport report = Globals.ExDEGAAddIn.CurrentReport;
            report.UserInfo.GeneGroupViewModel.Select(model.Category);
            report.FilterWithKey(model.UpGenes.ToArray(), true);
        }
        /// <summary>
        /// Works like the up handler, but with the bar's down genes.
        /// </summary>
        public void BarChart_DownSelected(ChartSegment selectedSegment)
        {
            var model = selectedSegment.Item as Sales;
            if (model == null) return;

            BaseReport report = Globals.ExDEGAAddIn.CurrentReport;
            report.UserInfo.GeneGroupViewModel.Select(model.Category);
            report.FilterWithKey(model.DownGenes.ToArray(), true);
        }

        /// <summary>
        /// One bar group: the category, its up and down shares in percent of the group size, their
        /// counts, and the gene keys behind them.
        /// </summary>
        public class Sales
        {
            public String Category { get; set; }
            public double UpPercent { get; set; }
            public double DnPercent { get; set; }
            public double Up { get; set; }
            public double Down { get; set; }

            public List<string> UpGenes { get; set; }
            public List<string> DownGenes { get; set; }
        }
    }

    
}
