/*
 * Code-behind for a WPF user control that shows a scatter plot of paired values in a Syncfusion
 * chart, using the ScatterPlotViewModel taken from DataContext. Menu handlers save the rendered
 * grid to an image file, print the chart, and rebuild the colours. After the view model updates,
 * each centre point is coloured on a down–black–up gradient by how far its Y exceeds its X,
 * measured against log2 of the fold value, while up and down points and the lines get flat
 * colours. Gene annotations are added through the view model and removed here by their text, one
 * at a time or all at once. ColorUtils supplies the gradient by linear RGB interpolation and also
 * converts HSV to RGB.
 */
#define DEBUG

using Microsoft.Win32;
using Syncfusion.UI.Xaml.Charts;
using System.Diagnostics;
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using ExcelAddIn1.ViewModel;
using System.Windows;

namespace ExcelAddIn1.Control
{
    /// <summary>
    /// ScatterPlot.xaml の相互作用ロジック
    /// </summary>
    public partial class ScatterPlot : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// 変動値散布図のパネル設定
        /// </summary>
        public ScatterPlot()
        {
            InitializeComponent();
        }

        /// <summary>
        /// グラフオプション設定メニュー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOption_Click(object sender, System.Windows.RoutedEventArgs e)
        {


        }

        /// <summary>
        /// グラフの保存メニュー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The current scroll offsets and the view model's scale are saved, then set to the
            // origin and to 1, so the grid is rendered unscrolled and unscaled. Both are put back
            // at the end, whether a file was written, writing failed or the dialog was cancelled.
            var x = scrollviewer.HorizontalOffset;
            var y = scrollviewer.VerticalOffset;
            scrollviewer.ScrollToHorizontalOffset(0);
            scrollviewer.ScrollToVerticalOffset(0);

            var viewModel = DataContext as ScatterPlotViewModel;
            var scaleValue = viewModel.ScaleValue;
            viewModel.ScaleValue = 1;

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = "Untitled";
            // The filter only lists choices. A name typed with another extension still reaches
            // Save, which picks the encoder from the extension alone.
            saveFileDialog.Filter = "PNG(*.png)|*.png|JPEG(*.jpg,*.jpeg)|*.jpg;*.jpeg|Gif (*.gif)|*.gif|Bitmap(*.bmp)|*.bmp|All files (*.*)|*.*";

            if (saveFileDialog.ShowDialog() == true)
            {
                // A file that cannot be written is reported, and the view is still restored below.
                try
                {
                    Save(this.grid, saveFileDialog.FileName);
                }
                catch (Exception excep)
                {
                    MessageBox.Show(excep.Message, "ExDEGA");
                }
            }

            viewModel.ScaleValue = scaleValue;

            scrollviewer.ScrollToHorizontalOffset(x);
            scrollviewer.ScrollToVerticalOffset(y);
        }

        /// <summary>
        /// グラフの印刷メニュー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPrint_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            scatterchart.Print();
        }

        /// <summary>
        /// グラフ情報の更新メニュー
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public string upColor = string.Empty;
        public string dnColor = string.Empty;
        private void OnUpdatedGraph_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Existing gene annotations are cleared before the view model refreshes its points, so
            // labels from the previous data are not kept.
            GeneSelectorAllRemove();

            var viewModel = DataContext as ScatterPlotViewModel;
            viewModel.Update();

            // Red and Green are the defaults. Any UpColor or DownColor string other than Red, Blue
            // or Green leaves the default unchanged.
            var up = System.Windows.Media.Colors.Red;
            var down = System.Windows.Media.Colors.Green;

            if (viewModel.UpColor == "Red") { up = System.Windows.Media.Colors.Red; }
            if (viewModel.UpColor == "Blue") { up = System.Windows.Media.Colors.Blue; }
            if (viewModel.UpColor == "Green") { up = System.Windows.Media.Colors.Green; }

            if (viewModel.DownColor == "Red") { down = System.Windows.Media.Colors.Red; }
            if (viewModel.DownColor == "Blue") { down = System.Windows.Media.Colors.Blue; }
            if (viewModel.DownColor == "Green") { down = System.Windows.Media.Colors.Green; }

            // This builds 101 colours. The three-colour overload makes 51 steps from down to
            // black, drops the repeated black, and appends 51 steps from black to up, so index 0
            // is down, 50 is black and 100 is up.
            List<Color> colors = ColorUtils.RgbLinearInterpolate(down, System.Windows.Media.Colors.Black, up, 101);

            ChartColorModel centerColorModel = new ChartColorModel();
            foreach (var item in viewModel.DataPoints)
            {

                // Log2 of the fold value is the change that maps to a full up or down colour. It
                // does not depend on the point, but it is recomputed for each one.
                var foldValue = (float)Math.Log(viewModel.FoldValue, 2);




                // The point's change is its Y minus its X, scaled by that threshold.
                var value = (float)(item.YValue - item.XValue) / foldValue;

                // Example with FoldValue 2 (threshold 1): a difference of 1 gives 50 + 50.5 =
                // 100.5, truncated to 100 (full up); 0 gives 50 (black); -0.5 gives 24.75,
                // truncated to 24. Anything beyond ±1 is clamped to 0 or 100 by the next two
                // lines.
                int index = (int)(50 + (value * 50.5f));
                index = Math.Max(0, index);
                index = Math.Min(100, index);
                // Brushes are added in DataPoints order, so the nth brush belongs to the nth
                // centre point.
                centerColorModel.CustomBrushes.Add(new SolidColorBrush(colors[index]));
            }

            ChartColorModel upColorModel = new ChartColorModel();
            foreach (var item in viewModel.UpPoints)
            {
                upColorModel.CustomBrushes.Add(new SolidColorBrush(up));
            }

            ChartColorModel downColorModel = new ChartColorModel();
            // upColorModel and downColorModel get one brush per point of their series; every brush in each model is a
            // single flat colour.
            foreach (var item in viewModel.DnPoints)
            {
                downColorModel.CustomBrushes.Add(new SolidColorBrush(down));
            }

            // Each threshold line gets a single brush, in the up or down colour.
            ChartColorModel upLineColorModel = new ChartColorModel();
            upLineColorModel.CustomBrushes.Add(new SolidColorBrush(up));

            ChartColorModel downLineColorModel = new ChartColorModel();
            downLineColorModel.CustomBrushes.Add(new SolidColorBrush(down));

            // Each series' ColorModel is cleared before the new model is assigned, so every series
            // goes from null to a freshly built model.
            CenterSeries.ColorModel = null;
            CenterSeries.ColorModel = centerColorModel;

            UpSeries.ColorModel = null;
            UpSeries.ColorModel = upColorModel;

            DnSeries.ColorModel = null;
            DnSeries.ColorModel = downColorModel;

            UpLine.ColorModel = null;
            UpLine.ColorModel = upLineColorModel;

            DnLine.ColorModel = null;
            DnLine.ColorModel = downLineColorModel;
        }

        /// <summary>
        /// 画像出力時のスケールをリセット時の調整
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="fileName"></param>
        private void Save(FrameworkElement grid, string fileName)
        {
            // The extension is lower-cased with the invariant culture, so FILE.PNG and file.png
            // choose the same encoder.
            string extension = null;
            extension = new FileInfo(fileName)
            .Extension.ToLower(CultureInfo.InvariantCulture);

            BitmapEncoder encoder = null;
            switch (extension)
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
                // Any other extension, including none, is encoded as BMP, and the file keeps the
                // name it was given.
                default:
                    encoder = new BmpBitmapEncoder();
                    break;
            }
            if (grid != null)
            {
                // The grid is captured at 96 DPI at its current laid-out size, truncated to whole
                // pixels; the caller's reset of scroll and scale decides what that capture shows.
                // A null grid writes nothing and creates no file.
                RenderTargetBitmap image = new RenderTargetBitmap((int)grid.ActualWidth, (int)grid.ActualHeight, 96d, 96d, PixelFormats.Pbgra32);
                image.Render(grid);

                encoder.Frames.Add(BitmapFrame.Create(image));
                // File.Create replaces an existing file. Exceptions from here reach OnSave_Click,
                // which shows their message.
                using (Stream fileStream = File.Create(fileName))
                {
                    encoder.Save(fileStream);
                    fileStream.Close();
                }
            }
        }

        /// <summary>
        /// 変動値散布図の点選択イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSelectionChanged(object sender, Syncfusion.UI.Xaml.Charts.ChartSelectionChangedEventArgs e)
        {
            var viewModel = DataContext as ScatterPlotViewModel;
            //データポイントを選択しているかを判定
            if ((e.IsDataPointSelection) && (e.SelectedSeries != null) && (e.SelectedSegment != null))
            {
                Debug.WriteLine(e.SelectedSegment.Series.ToString());
                // The event is forwarded only when a specific data point in a series was selected.
                // The view model receives the chart and the original event arguments.
                viewModel?.SelectedSegment(sender, e);
            }
        }

        /// <summary>
        /// コンテキストメニューのイベントの検出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnContextMenu_Click(object sender, RoutedEventArgs e)
        {
            // The clicked item is identified by its Name. Selector does nothing here, DeleteAll
            // clears every annotation, and any other name is ignored.
            switch ((e.OriginalSource as MenuItem).Name) {
                case "Selector":
                    break;
                case "DeleteAll":
                    GeneSelectorAllRemove();
                    break;
            }
        }

        /// <summary>
        /// 影響遺伝子のアノテーションの記載を削除する
        /// </summary>
        private void GeneSelectorAllRemove()
        {
            scatterchart.Annotations.Clear();
        }

        /// <summary>
        /// 指定したアノテーションを削除する
        /// </summary>
        /// <param name="gene"></param>
        private void AnnotationDelete(string gene)
        {
            // The search goes in order and stops at the first annotation whose text equals the
            // gene. The two removals at i - 1 take out the annotation just before the match and
            // then the match itself, which has shifted down into that slot, so each labelled
            // annotation is removed together with the one preceding it.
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

        /// <summary>
        /// コンテキストメニューの削除コマンド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAnnotationDelete_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("DeleteCommand");

            var menuItem = sender as MenuItem;
            // The gene name comes from the menu item's DataContext, cast directly to string.
            AnnotationDelete((string)menuItem.DataContext);
        }

        /// <summary>
        /// 追加ボタンのコマンド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAddCommand(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("AddCommand");

            var viewModel = DataContext as ScatterPlotViewModel;
            string text = viewModel.GeneSelectList;
            // GeneSelectList holds one gene per line. It is split on CRLF with blank lines
            // dropped, and each gene is passed to the view model's Selected along with the chart.
            string[] lines = text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                viewModel?.Selected(scatterchart, line);
            }
        }

        /// <summary>
        /// 削除ボタンのコマンド
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDeleteCommand(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("DeleteCommand");

            var viewModel = DataContext as ScatterPlotViewModel;
            string text = viewModel.GeneSelectList;
            // This uses the same CRLF split as OnAddCommand. Each gene removes at most one pair of
            // annotations, at its first match.
            string[] lines = text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach(var line in lines)
            {
                AnnotationDelete(line);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        private void FastLineSeries_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {

        }
    }

    /// <summary>
    /// Static colour helpers. Doubles become byte channels by truncation, not rounding.
    /// </summary>
    public class ColorUtils
    {
        public static List<System.Windows.Media.Color> RgbLinearInterpolate(
                System.Windows.Media.Color start,
                System.Windows.Media.Color end,
                int colorCount)
        {
            var list = new List<System.Windows.Media.Color>();

            for (int i = 0; i < colorCount; i++)
            {
                // p runs from 0 to 1 inclusive, so the first colour is start and the last is end,
                // and alpha is blended like the other channels. Example with 3 colours from red to
                // black: R is 255, then 127 (127.5 truncated), then 0.
                var p = (double)i / (colorCount - 1);
                var pn = 1.0 - p;

                var a = pn * start.A + p * end.A;
                var r = pn * start.R + p * end.R;
                var g = pn * start.G + p * end.G;
                var b = pn * start.B + p * end.B;
                list.Add(System.Windows.Media.Color.FromArgb((byte)a, (byte)r, (byte)g, (byte)b));
            }

            return list;
        }

        public static List<System.Windows.Media.Color> RgbLinearInterpolate(
                System.Windows.Media.Color start,
                System.Windows.Media.Color middle,
                System.Windows.Media.Color end,
                int colorCount)
        {
            // colorCount must be odd so that a single middle colour sits at the centre index.
            if (colorCount % 2 == 0)
                throw new System.ArgumentException(
                        "colorCount hould be and odd number. Currently it is: " + colorCount);

            var list = new List<System.Windows.Media.Color>();
            if (colorCount == 0)
                return list;

            // Each half gets n = (colorCount + 1) / 2 colours. For 101 that is 51 + 51, and
            // dropping the first half's last colour, which equals middle, leaves 101.
            var n = (colorCount + 1) / 2;
            var interpolation = RgbLinearInterpolate(start, middle, n);
            if (interpolation.Count > 0)
                interpolation.RemoveAt(interpolation.Count - 1);

            list.AddRange(interpolation);
            list.AddRange(RgbLinearInterpolate(middle, end, n));

            return list;
        }

        public static System.Windows.Media.Color HsvToRgb(double h, double s, double v)
        {
            // h is in degrees, and s and v are in 0 to 1. Hi picks one of six 60-degree sectors
            // and f is the position inside it. An h of 360 wraps to sector 0, while a negative h
            // gives a negative remainder and falls through to the default black.
            var Hi = (int)Math.Floor((h / 60.0)) % 6;
            var f = h / 60.0 - Math.Floor((h / 60.0));

            var p = v * (1.0 - s);
            var q = v * (1.0 - f * s);
            var t = v * (1.0 - (1 - f) * s);

            System.Windows.Media.Color ret;
            // Example: h 90, s 1, v 1 gives Hi 1, f 0.5, p 0, q 0.5 and t 0.5, so case 1 returns
            // GetRgb(0.5, 1, 0), which is (127, 255, 0).
            switch (Hi)
            {
                case 0:
                    ret = GetRgb(v, t, p);
                    break;
                case 1:
                    ret = GetRgb(q, v, p);
                    break;
                case 2:
                    ret = GetRgb(p, v, t);
                    break;
                case 3:
                    ret = GetRgb(p, q, v);
                    break;
                case 4:
                    ret = GetRgb(t, p, v);
                    break;
                case 5:
                    ret = GetRgb(v, p, q);
                    break;
                default:
                    ret = System.Windows.Media.Color.FromArgb(255, 0, 0, 0);
                    break;
            }
            return ret;
        }

        public static System.Windows.Media.Color GetRgb(double r, double g, double b)
        {

            // Alpha is always 255. Each channel is scaled by 255 and truncated, so 1.0 maps to 255
            // and 0.5 to 127.
            return System.Windows.Media.Color.FromArgb(
                    255, (byte)(r * 255.0), (byte)(g * 255.0), (byte)(b * 255.0));
        }
    }
}
