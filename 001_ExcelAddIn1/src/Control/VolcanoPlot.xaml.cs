/*
 * Code-behind for a volcano plot built on a Syncfusion scatter chart, working with a
 * VolcanoPlotViewModel taken from the DataContext. Refreshing clears annotations, lets the view
 * model recompute, then rebuilds point and line brushes from the chosen up and down colour names.
 * Saving resets scroll and zoom, renders the grid into an image file with an encoder chosen by
 * extension, and then restores the view. Gene lists in the view model, one per line, drive adding
 * and removing annotations, and the p-value spinner buttons step through a fixed ladder of
 * thresholds.
 */
using ExcelAddIn1.Commands;
using ExcelAddIn1.ViewModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Syncfusion.UI.Xaml.Charts;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;

namespace ExcelAddIn1.Control
{
    /// <summary>
    /// VolcanoPlot.xaml の相互作用ロジック
    /// </summary>
    public partial class VolcanoPlot : UserControl
    {
        /// <summary>
        /// Spinner buttons from the pValue control's template, found on first load and kept so
        /// their handlers are attached once.
        /// </summary>
        RepeatButton upbutton = null;
        RepeatButton downbutton = null;

        public VolcanoPlot()
        {
            InitializeComponent();
        }
        private void OnOption_Click(object sender, RoutedEventArgs e)
        {
        }

        //Save.png
        private void OnSave_Click(object sender, RoutedEventArgs e)
        {
            // The current offsets and scale are kept so the view returns to them after the dialog,
            // whether or not a file was written.
            double oldhoffset = scrollviewer.HorizontalOffset;
            double oldvoffset = scrollviewer.VerticalOffset;
            // Capture happens with the view scrolled to its origin and ScaleValue at 1, so the
            // image is neither shifted nor zoomed.
            scrollviewer.ScrollToHorizontalOffset(0);
            scrollviewer.ScrollToVerticalOffset(0);
            VolcanoPlotViewModel viewmodel = this.DataContext as VolcanoPlotViewModel;
            float oldScaleValue = viewmodel.ScaleValue;
            viewmodel.ScaleValue = 1.0f;
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.FileName = "Untitled";
            // Choosing All files lets any extension through; Save then writes BMP data for names
            // it does not recognise, such as "plot.txt".
            sfd.Filter = "PNG(*.png)|*.png|JPEG(*.jpg,*.jpeg)|*.jpg;*.jpeg|Gif (*.gif)|*.gif|Bitmap(*.bmp)|*.bmp|All files (*.*)|*.*";
            if (sfd.ShowDialog() == true)
            {
                // A file that cannot be written is reported, and the view is still restored below.
                try
                {
                    Save(grid, sfd.FileName);
                }
                catch (Exception excep)
                {
                    MessageBox.Show(excep.Message, "ExDEGA");
                }
            }
            // This also runs when the dialog is cancelled or the save fails.
            viewmodel.ScaleValue = oldScaleValue;
            scrollviewer.ScrollToHorizontalOffset(oldhoffset);
            scrollviewer.ScrollToVerticalOffset(oldvoffset);
        }

        //Print.png
        private void OnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Prints the chart aligned top-left with a margin of 5 on every side.
            scatterchart.Print(System.Windows.HorizontalAlignment.Left, System.Windows.VerticalAlignment.Top, new Thickness(5, 5, 5, 5), false, true);
        }

        private void OnUpdatedGraph_Click(object sender, RoutedEventArgs e)
        {
            // Annotations are removed before the view model recomputes, so none carry over onto
            // the new points.
            GeneSelectorAllRemove();

            var ViewModel = this.DataContext as VolcanoPlotViewModel;

            ViewModel.Update();

            //色更新
            Color upcolor = Colors.Red;
            Color downcolor = Colors.Green;

            if (ViewModel.UpColor == "Red"){upcolor = Colors.Red;}
            if (ViewModel.UpColor == "Blue"){upcolor = Colors.Blue;}
            if (ViewModel.UpColor == "Green"){upcolor = Colors.Green;}

            if (ViewModel.DownColor == "Red"){downcolor = Colors.Red;}
            if (ViewModel.DownColor == "Blue"){downcolor = Colors.Blue;}
            if (ViewModel.DownColor == "Green"){downcolor = Colors.Green;}


            // One brush per up point: for 3 up points the palette holds 3 identical brushes, so
            // every segment gets the same colour.
            ChartColorModel customcolorUp = new ChartColorModel();
            foreach (var item in ViewModel.UpPoints)
            {
                customcolorUp.CustomBrushes.Add(new SolidColorBrush(upcolor));
            }

            ChartColorModel customcolorDn = new ChartColorModel();
            foreach (var item in ViewModel.DnPoints)
            {
                customcolorDn.CustomBrushes.Add(new SolidColorBrush(downcolor));
            }

            ChartColorModel customcolorUpLine = new ChartColorModel();
            customcolorUpLine.CustomBrushes.Add(new SolidColorBrush(upcolor));

            ChartColorModel customcolorDnLine = new ChartColorModel();
            customcolorDnLine.CustomBrushes.Add(new SolidColorBrush(downcolor));

            // Clearing first makes the assignment a change from null, so the series takes the new
            // palette.
            UpSeries.ColorModel = null;
            UpSeries.ColorModel = customcolorUp;
            DnSeries.ColorModel = null;
            DnSeries.ColorModel = customcolorDn;

            UpLine.ColorModel = null;
            UpLine.ColorModel = customcolorUpLine;
            DnLine.ColorModel = null;
            DnLine.ColorModel = customcolorDnLine;

            // BrushConverter parses the raw name, so any WPF colour name or hex string works here,
            // while the palettes above know only three names; a string it cannot parse throws.
            UpSeries.Interior = (SolidColorBrush)new BrushConverter().ConvertFromString(ViewModel.UpColor);
            DnSeries.Interior = (SolidColorBrush)new BrushConverter().ConvertFromString(ViewModel.DownColor);
            DnLine.Interior = (SolidColorBrush)new BrushConverter().ConvertFromString(ViewModel.DownColor);
            UpLine.Interior = (SolidColorBrush)new BrushConverter().ConvertFromString(ViewModel.UpColor);
        }

        /// <summary>
        /// Picks an encoder from the lowercased extension, with BMP for anything unknown. It then
        /// renders the element at its current size and writes a single frame to the file. A null
        /// element writes nothing.
        /// </summary>
        private void Save(FrameworkElement grid, string fileName)
        {
            string fileExt = null;
            fileExt = new FileInfo(fileName).Extension.ToLower(CultureInfo.InvariantCulture);

            BitmapEncoder encoder = null;
            switch (fileExt)
            {
                case ".bmp":
                    encoder = new BmpBitmapEncoder();
                    break;
                case ".jpg":
                case ".jpeg":
                    encoder = new JpegBitmapEncoder();
                    break;
                case ".png":
                    encoder = new PngBitmapEncoder();
                    break;
                case ".gif":
                    encoder = new GifBitmapEncoder();
                    break;
                case ".tif":
                case ".tiff":
                    encoder = new TiffBitmapEncoder();
                    break;
                case ".wdp":
                    encoder = new WmpBitmapEncoder();
                    break;
                default:
                    encoder = new BmpBitmapEncoder();
                    break;
            }

            if (grid != null)
            {
                // Sizes are truncated to whole pixels, and at 96 DPI one unit is one pixel: a
                // width of 640.7 gives 640 pixels.
                RenderTargetBitmap bitmap = new RenderTargetBitmap((int)grid.ActualWidth, (int)grid.ActualHeight, 96, 96, PixelFormats.Pbgra32);
                bitmap.Render(grid);
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                // File.Create replaces any existing file of that name.
                using (Stream stm = File.Create(fileName))
                {
                    encoder.Save(stm);
                    stm.Close();
                }
            }
        }

        private void OnSelectionChanged(object sender, ChartSelectionChangedEventArgs e)
        {
            var ViewModel = this.DataContext as VolcanoPlotViewModel;
            // Only selections that picked a specific point of a series are passed on.
            if (e.IsDataPointSelection && e.SelectedSeries != null && e.SelectedSegment != null)
            {
                ViewModel?.SelectedSegment(sender, e);
            }
        }

        private void OnContextMenu_Click(object sender, RoutedEventArgs e)
        {
            var menu = e.OriginalSource as MenuItem;
            // Selector has no action here; only DeleteAll changes the chart.
            switch (menu.Name)
            {
                case "Selector":
                    break;
                case "DeleteAll":
                    GeneSelectorAllRemove();
                    break;
            }
        }

        #region
        private void GeneSelectorAllRemove()
        {
            scatterchart.Annotations.Clear();
        }
        #endregion

        #region
        /// <summary>
        /// Finds the first annotation whose Text equals the gene and removes it together with the
        /// annotation just before it. The first RemoveAt(i - 1) drops the preceding entry, which
        /// shifts the match down to i - 1 for the second call. For example, a match at index 3
        /// removes original entries 2 and 3. Only the first match is handled.
        /// </summary>
        private void AnnotationDelete(string gene)
        {
            for (int i = 0; i < scatterchart.Annotations.Count; i++)
            {
                if (scatterchart.Annotations[i].Text.Equals(gene))
                {
                    scatterchart.Annotations.RemoveAt(i - 1);
                    scatterchart.Annotations.RemoveAt(i - 1);
                    return;
                }
            }
        }

        private void OnAnnotationDelete_Click(object sender, RoutedEventArgs e)
        {
            Debug.WriteLine("DeleteCommand");
            var menuItem = sender as MenuItem;
            // The menu item's DataContext carries the gene name.
            AnnotationDelete((string)menuItem.DataContext);
        }
        #endregion

        private void OnAddCommand(object sender, RoutedEventArgs e)
        {
            Debug.WriteLine("AddCommand");
            VolcanoPlotViewModel viewModel = this.DataContext as VolcanoPlotViewModel;
            var str = viewModel.GeneSelectList;
            // Splits on CRLF only and drops blank entries, so "A\r\n\r\nB" yields A and B.
            string[] separator = { "\r\n"};
            var lines = str.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in lines)
            {
                // Each gene name is handed, together with the chart, to the view model's Selected.
                viewModel?.Selected(scatterchart, item);
            }
        }
        //選択削除
        private void OnDeleteCommand(object sender, RoutedEventArgs e)
        {
            Debug.WriteLine("DeleteCommand");
            VolcanoPlotViewModel viewModel = this.DataContext as VolcanoPlotViewModel;
            var str = viewModel.GeneSelectList;
            string[] separator = { "\r\n" };
            // Uses the same split as adding, so the same list removes the annotations whose Text
            // matches each name.
            var lines = str.Split(separator, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in lines)
            {
                AnnotationDelete(item);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control is shown anew; this check keeps the handlers
            // from being attached twice.
            if (upbutton == null && downbutton == null)
            {
                upbutton = this.pValue.Template.FindName("upbutton", this.pValue) as RepeatButton;
                downbutton = this.pValue.Template.FindName("downbutton", this.pValue) as RepeatButton;
                if (upbutton != null) upbutton.PreviewMouseDown += upDownButton_PreviewMouseDown;
                if (downbutton != null) downbutton.PreviewMouseDown += upDownButton_PreviewMouseDown;

            }
        }

        /// <summary>
        /// Hooked on PreviewMouseDown, so each press moves one step along the ladder.
        /// </summary>
        private void upDownButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            VolcanoPlotViewModel ViewModel = this.DataContext as VolcanoPlotViewModel;

            RepeatButton btn = sender as RepeatButton;

            List<float> steprate = new List<float> { 0.001f, 0.005f, 0.01f, 0.05f, 0.1f, 0.5f, 1f };

            if (btn.Name == "upbutton")
            {
                // IndexOf compares floats exactly, so a pValue not on the ladder gives -1. From
                // there, up moves to 0.001 and down clamps to 0.001 too. From 0.05, up gives 0.1
                // and down gives 0.01, and the ends stay at 0.001 and 1.
                int index = steprate.IndexOf(ViewModel.pValue);
                index = Math.Min(index + 1, steprate.Count - 1);
                ViewModel.pValue = steprate[index];
            }
            else
            {
                int index = steprate.IndexOf(ViewModel.pValue);
                index = Math.Max(index - 1, 0);
                ViewModel.pValue = steprate[index];
            }
        }
    }
}
