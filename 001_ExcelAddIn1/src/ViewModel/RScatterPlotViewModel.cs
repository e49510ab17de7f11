/*
 * Supplies a scatter plot of one comparison's control values against its sample values. The
 * constructor lists the current report's comparisons for selection, and GetData builds a
 * four-column table for the chosen CompareName. DocumentStream and WebAddress raise change
 * notifications for bound viewers; the other settings are plain properties. The background worker
 * handlers only unhook themselves and reset start_worker.
 */
using System;
using System.Windows.Data;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using Syncfusion.Windows.Shared;
using System.IO;

namespace ExcelAddIn1.ViewModel
{
    public class RScatterPlotViewModel : NotificationObject
    {
        /// <summary>
        /// Wraps a comparison name so that a list control displays it through ToString.
        /// </summary>
        public class CompareEntry
        {
            public string Name { get; set; }

            public CompareEntry(string name)
            {
                Name = name;
            }

            public override string ToString()
            {
                return Name;
            }
        }

        public string Title
        {
            get;
            set;
        }

        Stream docStream;

        public Stream DocumentStream
        {
            get { return this.docStream; }
            set
            {
                this.docStream = value;

                this.RaisePropertyChanged("DocumentStream");
            }
        }

        Uri webAddress = null;

        public Uri WebAddress
        {
            get { return webAddress; }
            set
            {
                webAddress = value; 
                this.RaisePropertyChanged("WebAddress");
            }
        }

        readonly CollectionView compareEntries;


        public System.Windows.Data.CollectionView CompareEntries
        {
            get { return this.compareEntries; }
        }

        public string CompareName
        {
            get;
            set;
        }

        public float FoldValue
        {
            get;
            set;
        }

        bool start_worker = false;
        BackgroundWorker worker = new BackgroundWorker();

        readonly CollectionView colorList;
        readonly CollectionView colorList2;

        public System.Windows.Data.CollectionView ColorList
        {
            get { return this.colorList; }
        }

        public System.Windows.Data.CollectionView ColorList2
        {
            get { return this.colorList2; }
        }

        public string UpColor
        {
            get;
            set;
        }

        public string DownColor
        {
            get;
            set;
        }

        public bool Updateable
        {
            get;
            set;
        } = true;

        /// <summary>
        /// Any exception while reading the report is swallowed, which leaves compareEntries null,
        /// so a bound list shows nothing.
        /// </summary>
        public RScatterPlotViewModel()
        {
            try
            {
                BaseReport report = Globals.ExDEGAAddIn.CurrentReport;

                IList<CompareEntry> compareList = new List<CompareEntry>();

                foreach (string item in report.Compares)
                {
                    compareList.Add(new CompareEntry(item));
                }

                compareEntries = new CollectionView(compareList);

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// CompareName must first be set to a comparison of the current report. All rows of the
        /// report table are included, unlike the heatmap exports, which filter by found IDs. The
        /// control's and the external sample's normalized log2 columns are renamed Control and
        /// Sample, giving the columns ID, Gene Symbol, Control and Sample.
        /// </summary>
        public System.Data.DataTable GetData()
        {
            BaseReport report = Globals.ExDEGAAddIn.CurrentReport;

            var control = report.GetControlName(CompareName);
            var external = report.GetExternalName(CompareName);
            var hcontrol = report.GetHeaderName(control, BaseReport.HEADERTYPE.NormalizedRC_Log2);
            var hsample = report.GetHeaderName(external, BaseReport.HEADERTYPE.NormalizedRC_Log2);

            DataView view = new DataView(report.GetDataTable());

            var selected = view.ToTable("Selected", false, "ID", "Gene Symbol", hcontrol, hsample);

            selected.Columns[hcontrol].ColumnName = "Control";
            selected.Columns[hsample].ColumnName = "Sample";

            return selected;
        }

        internal void Update()
        {
        }

        /// <summary>
        /// Removes this handler from the worker, so a later run has to subscribe it again, and
        /// clears start_worker.
        /// </summary>
        void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);

            start_worker = false;
        }

        /// <summary>
        /// Removes itself from DoWork in the same way and does no other work.
        /// </summary>
        void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            worker.DoWork -= new DoWorkEventHandler(Worker_DoWork);
        }




    }
}
