/*
 * Drives the gene group panel, with one selectable row per distinct gene group in report.QuickGos
 * and an AND/OR type. Filter copies the row selection into the report's selected gene groups, sets
 * report.GeneGroupFilterType and then reruns the registered comparison filter. As a result, a
 * change here reaches the sheet through DataFilterViewModel.Filter. Row setters call Filter
 * through their model back-reference, while UnSelectAll detaches rows during the reset so it runs
 * no filter. The constructor registers the instance in UserInfo.GeneGroupViewModel, through which
 * the comparison panel and the category plot reach it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ExcelAddIn1.ViewModel
{
    public class GeneGroupViewModel : Syncfusion.Windows.Shared.NotificationObject
    {
        /// <summary>
        /// Only stored and announced here.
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
        /// Each Update replaces it through PopulateGeneGroup, and the setter announces the new
        /// collection so bound grids switch to it.
        /// </summary>
        private ObservableCollection<ElementModel> gridItems = new ObservableCollection<ElementModel>();
        public ObservableCollection<ElementModel> GridItems
        {
            get
            {
                return gridItems;
            }
            set
            {
                gridItems = value;
                this.RaisePropertyChanged("GridItems");
            }
        }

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
        /// UnSelectAll resets it to Both, and nothing here reads it.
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

        List<string> groups;

        /// <summary>
        /// Failures, such as having no current report, are shown in a message box.
        /// </summary>
        public GeneGroupViewModel()
        {
            try
            {
                Globals.ExDEGAAddIn.CurrentReport.UserInfo.GeneGroupViewModel = this;
                Update();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Rebuilds the rows from report.QuickGos without repeated names, so every row starts
        /// unselected with direction Both. The final Filter then deselects every rebuilt group in
        /// the report.
        /// </summary>
        public void Update()
        {
            groups = new List<string>();
            BaseReport report = Globals.ExDEGAAddIn.CurrentReport;
            
            foreach (string quickGO in report.QuickGos)
            {
                if (!groups.Contains(quickGO))
                {
                    groups.Add(quickGO);
                }
            }

            PopulateGeneGroup();
            Filter();
        }

        /// <summary>
        /// Each Filter copies it into report.GeneGroupFilterType as a FilterType, and changing it
        /// reruns Filter.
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
        /// One gene group row. Changes to IsSelected or IsUpDn rerun the owner's Filter unless
        /// model is null.
        /// </summary>
        public class ElementModel : Syncfusion.Windows.Shared.NotificationObject
        {
            public GeneGroupViewModel model;
            private bool isSelected;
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
        }

        private void PopulateGeneGroup()
        {           
            GridItems = new ObservableCollection<ElementModel>();
            foreach (string group in groups)
            {
                // IsSelected is set before model, so it runs no filter. IsUpDn is set after, so
                // each added row runs Filter once, and Update runs it again at the end.
                GridItems.Add(new ElementModel()
                {
                    IsSelected = false,
                    Name = group,
                    model = this,
                    IsUpDn = "Both"
                });

            }
        }

        public void Filter()
        {
            BaseReport report = Globals.ExDEGAAddIn.CurrentReport;
            foreach (ElementModel element in GridItems)
            {
                if (element.IsSelected)
                {
                    report.AddSelectGeneGroup(element.Name);
                }
                else
                {
                    report.DelSelectGeneGroup(element.Name); 
                }
            }

            // Set before the comparison filter reruns, so that run sees the current AND/OR choice.
            report.GeneGroupFilterType = (FilterType)type;
            Globals.ExDEGAAddIn.CurrentReport.UserInfo.DataFilterViewModel?.Filter();
        }

        /// <summary>
        /// Runs FilterAllData(true) on the report first, then clears this panel and the comparison
        /// panel. Neither reset calls a Filter afterwards.
        /// </summary>
        public void AllDataView()
        {
            BaseReport report = Globals.ExDEGAAddIn.CurrentReport;
            report.FilterAllData(true);
            this.UnSelectAll();
            report.UserInfo.DataFilterViewModel?.UnSelectAll();
        }

        /// <summary>
        /// Selected rows are removed from the report's gene groups directly, because detached rows
        /// cannot run Filter. IsUpDn is reset to Both on every row.
        /// </summary>
        public void UnSelectAll()
        {
            BaseReport report = Globals.ExDEGAAddIn.CurrentReport;
            this.IsSelectAll = false;
            this.IsUpDnState = "Both";
            foreach (ElementModel model in GridItems)
            {
                model.model = null;
                if (model.IsSelected)
                {
                    report.DelSelectGeneGroup(model.Name);
                    model.IsSelected = false;
                }
                model.IsUpDn = "Both";
                model.model = this;
            }
        }

        /// <summary>
        /// Leaves only the named category selected. Each matching row's setter runs Filter. A name
        /// that is not in the grid leaves nothing selected, and the filter is re-applied for that.
        /// </summary>
        public void Select(string name)
        {
            this.UnSelectAll();
            if (!GridItems.Any(item => item.Name == name)) Filter();

            // Names are unique in the grid, so at most one row matches. Its setter runs Filter
            // with only that row selected.
            foreach (ElementModel model in GridItems)
            {
                if (model.Name == name)
                    model.IsSelected = true;
            }
        }
    }
}
