/*
 * Adds step buttons to the p-value control of the data filter panel and passes a graph request to
 * the current report's data filter view model. When the control loads, the up and down repeat
 * buttons are pulled out of the p-value control's template, and both get one shared mouse handler.
 * That handler moves the view model's p-value one step along a fixed ladder of thresholds.
 */
using ExcelAddIn1.Models;
using ExcelAddIn1.ViewModel;
using Syncfusion.UI.Xaml.Grid;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ExcelAddIn1.Control
{
    /// <summary>
    /// DataFilter.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class DataFilter : UserControl
    {
        /// <summary>
        /// Cached from the p-value control's template the first time the control loads.
        /// </summary>
        private System.Windows.Controls.Primitives.RepeatButton upbutton = null;
        private System.Windows.Controls.Primitives.RepeatButton downbutton = null;

        public DataFilter()
        {
            InitializeComponent();
        }

        private void OnAdvancedFilterTool_Click(object sender, RoutedEventArgs e)
        {
        }

        private void OnGeneCategoryGraph_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when the report has no data filter view model.
            Globals.ExDEGAAddIn.CurrentReport.UserInfo.DataFilterViewModel?.OpenGeneCategoryGraph();
        }

        private void OnUpDown_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        private void OnUpDown_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            
        }
        
        private void upDownButton_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DataFilterViewModel vm = Globals.ExDEGAAddIn.CurrentReport.UserInfo.DataFilterViewModel;
            RepeatButton rb = sender as RepeatButton;
            // The ladder of allowed thresholds. The current value is matched by exact float
            // equality, so a value that is not on the ladder gives index -1.
            List<float> pvalues = new System.Collections.Generic.List<float>() { 0.001f, 0.005f, 0.01f, 0.05f, 0.1f, 0.5f, 1f };
            // Only the template part named "upbutton" steps up, and any other sender steps down.
            // Example: 0.05 (index 3) goes to 0.1 up or 0.01 down. At 1 or 0.001 the clamp keeps
            // the end value, and an off-ladder value lands on 0.001 in both directions.
            if ( rb.Name =="upbutton")
            {
                int idx = pvalues.IndexOf(vm.pValue);
                idx = Math.Min(idx + 1, pvalues.Count - 1);
                vm.pValue = pvalues[idx];
            }
            else
            {
                int idx = pvalues.IndexOf(vm.pValue);
                idx = Math.Max(idx - 1, 0);
                vm.pValue = pvalues[idx];
            }            
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once. The null check keeps the handler from being attached
            // twice, which would step the value twice per click.
            if (upbutton == null && downbutton == null)
            {
                upbutton = this.pValue.Template.FindName("upbutton", this.pValue) as System.Windows.Controls.Primitives.RepeatButton;
                downbutton = this.pValue.Template.FindName("downbutton", this.pValue) as System.Windows.Controls.Primitives.RepeatButton;
                if (upbutton != null) upbutton.PreviewMouseDown += new MouseButtonEventHandler(upDownButton_PreviewMouseDown);
                if (downbutton != null) downbutton.PreviewMouseDown += new MouseButtonEventHandler(upDownButton_PreviewMouseDown);
            }
        }

        private void DataGrid_SelectionChanged(object sender, GridSelectionChangedEventArgs e)
        {
        }
    }
}
