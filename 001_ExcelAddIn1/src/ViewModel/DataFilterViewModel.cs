/*
 * Drives the comparison filter panel. It shows one row per distinct comparison in the current
 * report, each with a selected flag and an Up, Dn or Both direction, plus shared cut-offs for
 * fold, read value and p-value and an AND/OR switch. Almost every setter, on the panel or on a
 * row, reruns Filter. Filter builds one expression from the selected rows, mirrors the selection
 * into UserInfo.FilterSamples and the report's selected samples, and hands the expression to
 * report.Filter. The constructor registers the instance in UserInfo.DataFilterViewModel, so the
 * gene group panel can rerun this filter after its own changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

using Excel = Microsoft.Office.Interop.Excel;

namespace ExcelAddIn1.ViewModel
{
    public class DataFilterViewModel : Syncfusion.Windows.Shared.NotificationObject
    {
        /// <summary>
        /// Only stored and announced; nothing in this class reads it.
        /// </summary>
        private bool isEnabled = true;
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
                this.RaisePropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// PopulateCompares replaces this collection rather than refilling it, and it does so from
        /// the constructor.
        /// </summary>
        public ObservableCollection<ElementModel> CompareItems { get; set; } = new ObservableCollection<ElementModel>();
        
        /// <summary>
        /// Only UnSelectAll changes it here, setting it to false; Filter does not read it.
        /// </summary>
        private bool isSelectAll = false;
        public bool IsSelectAll
        {
            get
            {
                return isSelectAll;
            }
            set
            {
                isSelectAll = value;
                this.RaisePropertyChanged("IsSelectAll");
            }
        }

        /// <summary>
        /// The panel-level direction is only stored, because Filter reads each row's own IsUpDn
        /// instead.
        /// </summary>
        private string isUpDn;
        public string IsUpDn
        {
            get
            {
                return isUpDn;
            }
            set
            {
                isUpDn = value;
                this.RaisePropertyChanged("IsUpDn");
            }
        }

        /// <summary>
        /// PopulateUpDn fills it once with the three direction strings that Filter compares each
        /// row's IsUpDn against.
        /// </summary>
        private List<string> upDnChoices;
        /// <summary>
        /// Reading the list also reruns Filter, so each read of the choice list reapplies the
        /// current filter.
        /// </summary>
        public List<string> UpDnSelect
        {
            get
            {
                Filter();
                return this.upDnChoices;
            }
        }

        private void PopulateUpDn()
        {
            upDnChoices = new List<string>();
            upDnChoices.Add("Both");
            upDnChoices.Add("Up");
            upDnChoices.Add("Dn");
        }

        /// <summary>
        /// The value lives in the report's UserInfo. Setting it reruns Filter before the change is
        /// announced, so bound views are notified after the report has already been refiltered.
        /// </summary>
        public float FoldValue
        {
            get
            {
                return Globals.ExDEGAAddIn.CurrentReport.UserInfo.FoldValue;
            }
            set
            {
                Globals.ExDEGAAddIn.CurrentReport.UserInfo.FoldValue = value;
                Filter();
                RaisePropertyChanged("FoldValue");
            }
        }

        /// <summary>
        /// When it is cleared, Filter passes a read cut-off of 0 instead of ReadValue.
        /// </summary>
        private bool isReadValue = true;
        public bool IsReadValue
        {
            get
            {
                return isReadValue;
            }
            set
            {
                isReadValue = value;
                RaisePropertyChanged("IsReadValue");
                Filter();
            }
        }

        /// <summary>
        /// Like FoldValue, it writes through to UserInfo and reruns Filter, but it raises no change
        /// notification.
        /// </summary>
        public float ReadValue
        {
            get
            {
                return Globals.ExDEGAAddIn.CurrentReport.UserInfo.ReadValue;
            }
            set
            {
                Globals.ExDEGAAddIn.CurrentReport.UserInfo.ReadValue = value;
                Filter();
            }
        }

        /// <summary>
        /// When it is cleared, Filter passes NaN for the p-value instead of pValue.
        /// </summary>
        private bool isPValue = true;
        public bool IsPValue
        {
            get
            {
                return isPValue;
            }
            set
            {
                isPValue = value;
                RaisePropertyChanged("IsPValue");
                Filter();
            }
        }

        public float pValue
        {
            get
            {
                return Globals.ExDEGAAddIn.CurrentReport.UserInfo.PValue;
            }
            set
            {
                Globals.ExDEGAAddIn.CurrentReport.UserInfo.PValue = value;
                Filter();
                RaisePropertyChanged("pValue");
            }
        }

        /// <summary>
        /// Holds a FilterType value as an int. Filter joins the per-comparison terms with AND only
        /// for FilterType.AND, and with OR for any other value.
        /// </summary>
        private int type = (int)FilterType.AND;

        public int Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
                RaisePropertyChanged("Type");
                Filter();
            }
        }


        /// <summary>
        /// Registering first lets other panels reach this instance. Repeated names in
        /// report.Compares collapse to one row, in report order. Any failure, such as having no
        /// current report, is shown in a message box, and the panel keeps whatever state it had
        /// reached.
        /// </summary>
        public DataFilterViewModel()
        {
            try
            {
                Globals.ExDEGAAddIn.CurrentReport.UserInfo.DataFilterViewModel = this;
                compares = new List<string>();
                BaseReport report = Globals.ExDEGAAddIn.CurrentReport;
                foreach (string compare in report.Compares)
                {
                    if (!compares.Contains(compare))
                    {
                        compares.Add(compare); // add compares
                    }
                }

                PopulateCompares();
                PopulateUpDn();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }



        /// <summary>
        /// One comparison row. Its model back-reference lets a change to IsSelected or IsUpDn rerun
        /// the owner's Filter, and setting model to null stops those reruns.
        /// </summary>
        public class ElementModel : Syncfusion.Windows.Shared.NotificationObject
        {
            public DataFilterViewModel model;
            private bool isSelected;

            /// <summary>
            /// Only stored and announced, because Filter reads IsUpDn.
            /// </summary>
            private string isUpDnState = "Both";
            public string IsUpDnState
            {
                get
                {
                    return isUpDnState;
                }
                set
                {
                    isUpDnState = value;
                    this.RaisePropertyChanged("IsUpDnState");
                }
            }
            public bool IsSelected
            {
                get
                {
                    return isSelected;
                }
                set
                {
                    isSelected = value;
                    this.RaisePropertyChanged("IsSelected");
                    model?.Filter();
                }
            }
            private string name;
            public string Name
            {
                get
                {
                    return name;
                }
                set
                {
                    name = value;
                    this.RaisePropertyChanged("Name");
                }
            }

            private string isUpDn;
            public string IsUpDn
            {
                get
                {
                    return isUpDn;
                }
                set
                {
                    isUpDn = value;
                    this.RaisePropertyChanged("IsUpDn");
                    model?.Filter();
                }
            }
        }
        List<string> compares;
        private void PopulateCompares()
        {
            CompareItems = new ObservableCollection<ElementModel>();
            foreach (string compare in compares)
            {
                // The initializer order matters. IsSelected is set while model is still null, so
                // it runs no filter. IsUpDn is set after model, so each added row runs Filter once
                // over the rows added so far.
                CompareItems.Add(new ElementModel()
                {
                    IsSelected = false, Name = compare, model = this, IsUpDn = "Both"
                });
            }
        }


        #region 필터링 소스
        /// <summary>
        /// Builds one expression from every selected comparison and keeps UserInfo.FilterSamples and
        /// the report's sample selection in step with the selection. The chart view reads
        /// FilterSamples later. With nothing selected the expression is empty and is still passed
        /// to report.Filter.
        /// </summary>
        public void Filter()
        {
            BaseReport report = Globals.ExDEGAAddIn.CurrentReport;

            // The report's own cut-offs, read from FoldValue: the reciprocal for fold changes
            // (fold 2 gives 0.5), -RHO for the Affymetrix Extra report.
            float FV = report.UPFoldchange; // Fold Value
            float FVL = report.DNFoldchange; // Fold Value Low

            float RV = IsReadValue ? ReadValue : 0.0f; // Read Value

            // NaN leaves the p-value term out.
            float PV = IsPValue ? pValue : float.NaN; // P Value

            string upDn = string.Empty;
            string filterStr = string.Empty;
            foreach (ElementModel cModel in CompareItems)
            {
                // A selected row is added to FilterSamples once and to the report's selection. An
                // unselected row is removed from both, so after the loop both match the grid.
                if (cModel.IsSelected)
                {
                    if (!report.UserInfo.FilterSamples.Contains(cModel.Name)) report.UserInfo.FilterSamples.Add(cModel.Name);
                    report.AddSelectSample(cModel.Name);
                    upDn = cModel.IsUpDn;
                    
                    // The joiner goes in only before the second and later terms. For example, A
                    // with Both and B with Up under AND give A's Both expression, then AND, then
                    // B's Up expression.
                    if (!string.IsNullOrEmpty(filterStr))
                    {
                        filterStr += type == (int)FilterType.AND ? " AND " : " OR ";
                    }
                    if (upDn == "Both")
                    {
                        filterStr += report.GetSignificantExpression(cModel.Name, FV, FVL, RV, PV, FoldType.Both);
                    }
                    else if (upDn == "Up")
                    {
                        filterStr += report.GetSignificantExpression(cModel.Name, FV, FVL, RV, PV, FoldType.Up);
                    }
                    else if (upDn == "Dn")
                    {
                        filterStr += report.GetSignificantExpression(cModel.Name, FV, FVL, RV, PV, FoldType.Dn);
                    }
                }
                else
                {
                    if (report.UserInfo.FilterSamples.Contains(cModel.Name)) report.UserInfo.FilterSamples.Remove(cModel.Name);
                    report.DelSelectSample(cModel.Name);
                }
            }
            
            report.Filter(filterStr);
        }

        #endregion


        /// <summary>
        /// Detaches each row from this model while resetting it, so clearing N rows does not run N
        /// filters. It also does not run a filter at the end; it clears the report's sample selection.
        /// </summary>
        public void UnSelectAll()
        {
            this.IsSelectAll = false;
            foreach(ElementModel model in CompareItems)
            {
                // The guards skip a setter, and its change notification, when the value already
                // equals the reset one.
                model.model = null;
                if (model.IsSelected) model.IsSelected = false;
                if (model.IsUpDn != "Both") model.IsUpDn = "Both";
                model.model = this;
            }
            Globals.ExDEGAAddIn.CurrentReport.RemoveSelectAllSample();
        }

        /// <summary>
        /// Counts the rows with IsSelected set, so an empty grid gives 0.
        /// </summary>
        private int SelectedElementCount()
        {
            int Count = 0;
            foreach (ElementModel model in CompareItems)
            {
                if (model.IsSelected)
                {
                    Count++;
                }
            }

            return Count;
        }

        /// <summary>
        /// True when at least one comparison row is selected.
        /// </summary>
        public bool IsSelectedElement()
        {
            return SelectedElementCount() == 0 ? false : true;
        }

        /// <summary>
        /// The graph needs exactly one selected comparison; otherwise a message is shown and
        /// nothing opens. Before the plot window opens, owned by Excel's active window, the gene
        /// group selection is cleared and refiltered, and that Filter also reruns this panel's
        /// Filter.
        /// </summary>
        public void OpenGeneCategoryGraph()
        {

            if (SelectedElementCount() != 1)
            {
                MessageBox.Show("Gene Category Graph 는 1개의 비교군을 선택해야 합니다.");
                return;
            }

            Globals.ExDEGAAddIn.CurrentReport.UserInfo.GeneGroupViewModel?.UnSelectAll();
            Globals.ExDEGAAddIn.CurrentReport.UserInfo.GeneGroupViewModel?.Filter();

            var window = new Dialogs.GeneCategoryPlotTool();
            window.Show(Globals.ExDEGAAddIn.Application.ActiveWindow as System.Windows.Forms.IWin32Window);

        }
    }

    
}
