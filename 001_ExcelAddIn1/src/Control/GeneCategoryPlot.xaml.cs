/*
 * Code-behind for a view with a bar chart and a pie chart of gene categories, bound to
 * GeneCategoryPlotViewModel. The selection handlers clear the selections in the other chart or
 * column before they pass the chosen segment to the view model. This keeps the pie, the up column
 * and the down column from showing selections at the same time. While the view is loaded, the gene
 * group and data filter view models are disabled, and unloading enables them again. Context-menu
 * save items render either chart to an image file whose format follows the chosen extension.
 */
using ExcelAddIn1.ViewModel;
using Syncfusion.UI.Xaml.Charts;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ExcelAddIn1.Control
{
  /// <summary>
  /// GeneCategoryPlot.xaml の相互作用ロジック
  /// </summary>
  public partial class GeneCategoryPlot : UserControl
  {
    public GeneCategoryPlot()
    {
      InitializeComponent();
    }

    /// <summary>
    /// The series label picks the branch. "% Up Significant" clears the down column and calls
    /// BarChart_UpSelected, and "% Down Significant" does the reverse. Any other label clears both
    /// columns and does not call the view model.
    /// </summary>
    private void OnBarChart_SelectionChanged(object sender, ChartSelectionChangedEventArgs e)
    {
      var vm = this.DataContext as GeneCategoryPlotViewModel;
      if (e.IsDataPointSelection && e.SelectedSeries != null)
      {
        // The pie selection is cleared on every bar data-point selection, so a bar pick replaces
        // any pie pick.
        pieSeries.SelectedIndex = -1;
        if (e.SelectedSeries.Label == "% Up Significant")
        {
          this.DownColumn.SelectedIndex = -1;
          vm?.BarChart_UpSelected(e.SelectedSegment);
          Debug.WriteLine("Up");
        }
        else if (e.SelectedSeries.Label == "% Down Significant")
        {
          this.UpColumn.SelectedIndex = -1;
          vm?.BarChart_DownSelected(e.SelectedSegment);
          Debug.WriteLine("Down");
        }
        else 
        {
          this.UpColumn.SelectedIndex = -1;
          this.DownColumn.SelectedIndex = -1;
        }
      }
    }

    /// <summary>
    /// This also needs a non-null segment, because the segment goes to PieChart_Selected and its
    /// Item is written to debug output.
    /// </summary>
    private void OnPieChart_SelectionChanged(object sender, ChartSelectionChangedEventArgs e)
    {
      var vm = this.DataContext as GeneCategoryPlotViewModel;
      if (e.IsDataPointSelection && e.SelectedSeries != null && e.SelectedSegment != null)
      {
        this.UpColumn.SelectedIndex = -1;
        this.DownColumn.SelectedIndex = -1;
        vm?.PieChart_Selected(e.SelectedSegment);
        Debug.WriteLine(e.SelectedSegment.Item.ToString());
      }
    }

    /// <summary>
    /// This pairs with OnUnloaded, so the two panels stay disabled only while this view is loaded.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      Globals.ExDEGAAddIn.CurrentReport.UserInfo.GeneGroupViewModel.IsEnabled = false;
      Globals.ExDEGAAddIn.CurrentReport.UserInfo.DataFilterViewModel.IsEnabled = false;
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
      Globals.ExDEGAAddIn.CurrentReport.UserInfo.GeneGroupViewModel.IsEnabled = true;
      Globals.ExDEGAAddIn.CurrentReport.UserInfo.DataFilterViewModel.IsEnabled = true;
    }

    /// <summary>
    /// Picks the action by the Name of the clicked MenuItem. Names other than PieSave and BarSave
    /// are ignored.
    /// </summary>
    private void OnSave(object sender, RoutedEventArgs e)
    {
      switch ((e.OriginalSource as MenuItem).Name)
      {
        case "PieSave":
          PiePlotSave();
          break;
        case "BarSave":
          BarPlotSave();
          break;
      }
    }

    /// <summary>
    /// The dialog offers PNG, JPEG, GIF, BMP and all files. If the dialog is cancelled, no file is
    /// written.
    /// </summary>
    private void PiePlotSave()
    {
      var dialog = new Microsoft.Win32.SaveFileDialog
      {
        FileName = "Untitled",
        Filter = "PNG(*.png)|*.png|JPEG(*.jpg,*.jpeg)|*.jpg;*.jpeg|Gif (*.gif)|*.gif|" +
           "Bitmap(*.bmp)|*.bmp|All files (*.*)|*.*"
      };
      if (dialog.ShowDialog() == true)
      {
        Save(Graph1, dialog.FileName);
      }
    }

    private void BarPlotSave()
    {
      var dialog = new Microsoft.Win32.SaveFileDialog
      {
        FileName = "Untitled",
        Filter = "PNG(*.png)|*.png|JPEG(*.jpg,*.jpeg)|*.jpg;*.jpeg|Gif (*.gif)|*.gif|" +
           "Bitmap(*.bmp)|*.bmp|All files (*.*)|*.*"
      };
      if (dialog.ShowDialog() == true)
      {
        Save(Graph2, dialog.FileName);
      }
    }

    /// <summary>
    /// The lower-cased extension picks the encoder, so "Chart.JPG" gives ".jpg" and a JPEG encoder.
    /// TIFF and WDP are also accepted if typed in. Any other extension, or none, gets BMP data
    /// under the given name.
    /// </summary>
    private void Save(FrameworkElement grid ,string fileName)
    {
      string format = null;
      format = new FileInfo(fileName).Extension.ToLower(System.Globalization.CultureInfo.InvariantCulture);
      BitmapEncoder encoder = new PngBitmapEncoder();
      switch (format)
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
        // At 96 DPI one device-independent unit is one pixel, so an element 400.7 wide and 300
        // high becomes a 400 × 300 bitmap after the int casts.
        RenderTargetBitmap renderTarget = new RenderTargetBitmap((int)grid.ActualWidth, (int)grid.ActualHeight, 96, 96, PixelFormats.Pbgra32);
        renderTarget.Render(grid);
        encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(renderTarget));
        using (System.IO.Stream stream = System.IO.File.Create(fileName))
        {
          encoder.Save(stream);
          stream.Close();
        }
      }
    }
  }
}
