/*
 * Turns the current report's data table into the series of a sample-versus-control scatter chart
 * and adds gene labels to that chart. Update reads the two log2-normalized count columns of the
 * chosen comparison, sets one shared range for both axes and builds a diagonal line with two lines
 * offset by the fold threshold. It then splits the rows into up, down and unchanged point lists by
 * the comparison's log2 fold-change column. SelectedSegment and Selected both find a row, one by a
 * clicked point and one by primary key, and add a draggable text annotation beside that point. All
 * members re-read the report from Globals on each call and use SelectedValue as the comparison
 * name.
 */
using Syncfusion.Windows.Shared;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Syncfusion.UI.Xaml.Charts;

namespace ExcelAddIn1.ViewModel
{
    public class ScatterPlotViewModel : NotificationObject
    {
        #region property
        /// <summary>
        /// Set to true at the end of each Update, so a binding on it fires only after all series
        /// have been replaced.
        /// </summary>
        public bool IsUpdated 
        {
            get
            {
                return isUpdated;
            }
            set
            {
                isUpdated = value;
                RaisePropertyChanged("IsUpdated");
            }
        }
        public CollectionView CompareEntries { get => compareEntries; }
        public string SelectedValue { get; set; }

        public CollectionView ColorList { get => colorList; }
        public CollectionView ColorList2 { get => colorList2; }
        public string UpColor { get; set; }
        public string DownColor { get; set; }

        /// <summary>
        /// Fold threshold on the linear scale; Update takes its base-2 log, so the default 2 gives
        /// lines and cut-offs at +1 and -1.
        /// </summary>
        public float FoldValue { get; set; } = 2f;

        /// <summary>
        /// Setting a zoom also sets ScaleValue, reading the entry's integer value as a percent: a
        /// value of 125 gives 1.25.
        /// </summary>
        public ZoomEntry Zoom
        {
            get => zoom;
            set
            {
                zoom = value;
                ScaleValue = 0.01f * (int)zoom;
            }
        }

        #region 그래프구성
        public float ScaleValue
        {
            get => scaleValue;
            set
            {
                scaleValue = value;
                RaisePropertyChanged("ScaleValue");
            }
        }

        public string Title
        {
            get => title;
            set
            {
                title = value;
                RaisePropertyChanged("Title");
            }
        }

        public string XAxisName
        {
            get => xAxisName;
            set
            {
                xAxisName = value;
                RaisePropertyChanged("XAxisName"); 
            }
        }

        public float XMinimum
        {
            get => xMinimum;
            set
            {
                xMinimum = value;
                RaisePropertyChanged("XMinimum");
            }
        }

        public float XMaximum
        {
            get => xMaximum;
            set
            {
                xMaximum = value;
                RaisePropertyChanged("XMaximum");
            }
        }

        public string YAxisName
        {
            get => yAxisName;
            set
            {
                yAxisName = value;
                RaisePropertyChanged("YAxisName");
            }
        }

        public float YMinimum
        {
            get => yMinimum;
            set
            {
                yMinimum = value;
                RaisePropertyChanged("YMinimum");
            }
        }

        public float YMaximum
        {
            get => yMaximum;
            set
            {
                yMaximum = value;
                RaisePropertyChanged("YMaximum");
            }
        }
        #endregion

        #region 라인
        /// <summary>
        /// Replaced with new collections by each Update, not refilled in place; Update raises their
        /// change notices by hand because these setters raise none.
        /// </summary>
        public ObservableCollection<ScatterModel> UpPoints { get; set; }
        public ObservableCollection<ScatterModel> DnPoints { get; set; }
        public ObservableCollection<ScatterModel> DataPoints { get; set; }
        public ObservableCollection<LineModel> DataLine1 { get; set; }
        public ObservableCollection<LineModel> DataLine2 { get; set; }
        public ObservableCollection<LineModel> DataLine3 { get; set; }
        #endregion
        #endregion
        #region UiData
        private bool isUpdated = false;
        private float scaleValue = 1;
        private string title = "Sample / Control";
        private string xAxisName = "Control";
        private float xMinimum = 0;
        private float xMaximum = 0;
        private string yAxisName = "Sample";
        private float yMinimum = 0;
        private float yMaximum = 0;
        /// <summary>
        /// Read and written by nothing shown here.
        /// </summary>
        private int Count = 0;
        private readonly CollectionView compareEntries;

        private readonly CollectionView colorList;
        private readonly CollectionView colorList2;
        private ZoomEntry zoom;
        public List<string> datas = null;

        public string GeneSelectList
        {
            get;
            set;
        }
        #endregion

        #region constructor
        /// <summary>
        /// Fills the comparison list from the current report and the two color lists, then selects
        /// the first comparison, or null if the report has none.
        /// </summary>
        public ScatterPlotViewModel()
        {
            try
            {
                BaseReport report = Globals.ExDEGAAddIn.CurrentReport;

                IList<CompareEntry> compareEntries = new List<CompareEntry>();
                foreach (string name in report.Compares)
                {
                    compareEntries.Add(new CompareEntry(name));
                }
                IList<String> upColors = new List<String>();
                IList<String> downColors = new List<String>();
                upColors.Add("Red"); 
                upColors.Add("Green");
                upColors.Add("Blue");
                downColors.Add("Green");
                downColors.Add("Red");
                downColors.Add("Blue");
                this.compareEntries = new CollectionView(compareEntries);
                SelectedValue = report.Compares.FirstOrDefault();
                this.colorList = new CollectionView(upColors);
                this.colorList2 = new CollectionView(downColors);
            }
            catch (Exception)
            {
            }
            Zoom = ZoomEntry.ZOOM80;
        }
        #endregion

        #region EventHandling
        /// <summary>
        /// Rebuilds every series for the comparison in SelectedValue, with FoldValue taken at the
        /// time of the call.
        /// </summary>
        public void Update()
        {
            BaseReport report = Globals.ExDEGAAddIn.CurrentReport;

            DataTable dataTable = report.GetDataTable();
            string compare = SelectedValue;
            string controlName = report.GetControlName(compare);
            string sampleName = report.GetExternalName(compare);

            // Both thresholds come from one log: FoldValue 4 gives +2 and -2.
            float foldChangeUp = (float)Math.Log(FoldValue, 2);
            float foldChangeDn = -(float)Math.Log(FoldValue, 2);
            string selector = "";
            // X values come from the control's column and Y values from the sample's column, both
            // read as double; a DBNull cell makes Field<double> throw.
            string controlheader = report.GetHeaderName(controlName, BaseReport.HEADERTYPE.NormalizedRC_Log2);
            string sampleheader = report.GetHeaderName(sampleName, BaseReport.HEADERTYPE.NormalizedRC_Log2);


            Title = sampleName + " / " + controlName;
            XAxisName = controlName;
            YAxisName = sampleName;

            List<double> controlValues = dataTable.AsEnumerable()
            .Select(r => r.Field<double>(controlheader)).ToList();
            List<double> sampleValues = dataTable.AsEnumerable()
            .Select(r => r.Field<double>(sampleheader)).ToList();
            // An empty table makes Max and Min throw, so Update needs at least one row.
            var maxValue1 = controlValues.Max();
            var maxValue2 = sampleValues.Max();
            // Both axes get the same range so the y = x line runs corner to corner. Example:
            // maxima 12.4 and 10.1 give Round(12.4) + 1 = 13; Math.Round rounds halves to even, so
            // 2.5 becomes 2.
            XMaximum = YMaximum = (float)Math.Round(Math.Max(maxValue1, maxValue2)) + 1;
            var minValue1 = controlValues.Min();
            var minValue2 = sampleValues.Min();
            // Minima 0.6 and 2.0 give Round(0.6) - 1 = 0.
            XMinimum = YMinimum = (float)Math.Round(Math.Min(minValue1, minValue2)) - 1;

            // DataLine1 is y = x, where sample equals control; DataLine2 and DataLine3 are the
            // same line moved up and down by the threshold, so with FoldValue 2 they pass through
            // (0, 1) and (0, -1).
            DataLine1 = new ObservableCollection<LineModel>();
            DataLine1.Add(new LineModel() { X = XMinimum, Y = YMinimum });
            DataLine1.Add(new LineModel() { X = XMaximum, Y = YMaximum });
            DataLine2 = new ObservableCollection<LineModel>();
            DataLine2.Add(new LineModel() { X = XMinimum, Y = YMinimum + foldChangeUp });
            DataLine2.Add(new LineModel() { X = XMaximum, Y = YMaximum + foldChangeUp });
            DataLine3 = new ObservableCollection<LineModel>();
            DataLine3.Add(new LineModel() { X = XMinimum, Y = YMinimum + foldChangeDn });
            DataLine3.Add(new LineModel() { X = XMaximum, Y = YMaximum + foldChangeDn });

            // The threshold is formatted in the invariant culture, the number form DataTable.Select
            // parses, whatever the user's locale.
            selector = "([" + compare + "_FC_Log2] > " + foldChangeUp.ToString(CultureInfo.InvariantCulture) + ")";
            // Points above the up threshold; each X and its Y are taken from the same filtered row
            // array, so index i in both lists is one row.
            DataRow[] FilteredDataRow = dataTable.Select(selector);
            controlValues = FilteredDataRow.AsEnumerable().Select(r => r.Field<double>(controlheader)).ToList();
            sampleValues = FilteredDataRow.AsEnumerable().Select(r => r.Field<double>(sampleheader)).ToList();
            UpPoints = new ObservableCollection<ScatterModel>();
            for (int i = 0; i < controlValues.Count; i++)
            {
                UpPoints.Add(new ScatterModel() { XValue = controlValues[i], YValue = sampleValues[i] });
            }

            // Points below the down threshold, built the same way as the up list.
            selector = "([" + compare + "_FC_Log2] < " + foldChangeDn.ToString(CultureInfo.InvariantCulture) + ")";
            FilteredDataRow = dataTable.Select(selector);
            controlValues = FilteredDataRow.AsEnumerable().Select(r => r.Field<double>(controlheader)).ToList();
            sampleValues = FilteredDataRow.AsEnumerable().Select(r => r.Field<double>(sampleheader)).ToList();
            DnPoints = new ObservableCollection<ScatterModel>();
            for (int i = 0; i < controlValues.Count; i++)
            {
                DnPoints.Add(new ScatterModel() { XValue = controlValues[i], YValue = sampleValues[i] });
            }

            // The remaining rows, with both limits inclusive, so a value exactly at +1 or -1 lands
            // here and not in the up or down list.
            selector = "([" + compare + "_FC_Log2] <= " + foldChangeUp.ToString(CultureInfo.InvariantCulture) + ")" + "AND" + "([" + compare + "_FC_Log2] >= " + foldChangeDn.ToString(CultureInfo.InvariantCulture) + ")";
            FilteredDataRow = dataTable.Select(selector);
            controlValues = FilteredDataRow.AsEnumerable().Select(r => r.Field<double>(controlheader)).ToList();
            sampleValues = FilteredDataRow.AsEnumerable().Select(r => r.Field<double>(sampleheader)).ToList();
            DataPoints = new ObservableCollection<ScatterModel>();
            for (int i = 0; i < controlValues.Count; i++)
            {
                DataPoints.Add(new ScatterModel() { XValue = controlValues[i], YValue = sampleValues[i] });
            }
            // Notices for the replaced collections are raised only once all six are built.
            RaisePropertyChanged("UpPoints");
            RaisePropertyChanged("DnPoints");
            RaisePropertyChanged("DataPoints");
            RaisePropertyChanged("DataLine1");
            RaisePropertyChanged("DataLine2");
            RaisePropertyChanged("DataLine3");
            IsUpdated = true;
        }

        private void DataAction(List<string> obj)
        {
            datas = obj;
        }

        /// <summary>
        /// Handles a point selection on the chart and labels the chosen point with its gene.
        /// </summary>
        public void SelectedSegment(object sender, ChartSelectionChangedEventArgs e)
        {
            var chart = sender as SfChart;
            // The segment's item is read as a list of the series' points, and SelectedIndex picks
            // the clicked ScatterModel in it.
            var list = e.SelectedSegment.Item as List<object>;
            ScatterModel scatter = list[e.SelectedIndex] as ScatterModel;

            BaseReport report = Globals.ExDEGAAddIn.CurrentReport;

            DataTable dataTable = report.GetDataTable();
            string compare = SelectedValue;
            string controlName = report.GetControlName(compare);
            string sampleName = report.GetExternalName(compare);

            string controlheader = report.GetHeaderName(controlName, BaseReport.HEADERTYPE.NormalizedRC_Log2);
            string sampleheader = report.GetHeaderName(sampleName, BaseReport.HEADERTYPE.NormalizedRC_Log2);
            // The row is found by the same doubles Update plotted, compared as numbers, not as
            // text; when none matches (the comparison was changed without Update), nothing is added.
            DataRow[] FilteredDataRow = dataTable.AsEnumerable().Where(r => r[controlheader] is double x && x == scatter.XValue
                && r[sampleheader] is double y && y == scatter.YValue).ToArray();
            // Only the first matching row is used when several rows share both values.
            if (FilteredDataRow.Length == 0) return;

            LineRectangleAnnotation annotation = new LineRectangleAnnotation()
        {
            CoordinateUnit = CoordinateUnit.Axis,
            ContentTemplate = chart.Resources["contentTemplate"] as DataTemplate,
            HorizontalTextAlignment = HorizontalAlignment.Center,
            VerticalTextAlignment = VerticalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            CanDrag = true,
            Stroke = null,
            Fill = null
        };

            // dragX is the X value lying 80 pixels past value 0, which on a linear axis is 80
            // pixels of width in axis units.
            var fromValue1 = chart.ValueToPoint(chart.PrimaryAxis, 0) + 80;
            var fromValue2 = chart.ValueToPoint(chart.SecondaryAxis, 0) + 20;
            var dragX = chart.PointToValue(chart.PrimaryAxis, new Point(fromValue1, 0));
            var dragY = chart.PointToValue(chart.SecondaryAxis, new Point(0, fromValue2));

            // fromValue3 is computed exactly as fromValue2, so dragZ equals dragY and Y2 below
            // returns to the point's own Y value; the label box spans from that level to 20 pixels
            // away and is 80 pixels wide from the point.
            var fromValue3 = chart.ValueToPoint(chart.SecondaryAxis, 0) + 20;
            var dragZ = chart.PointToValue(chart.SecondaryAxis, new Point(0, fromValue3));

            // The gene symbol column is used when it holds a non-empty string; otherwise the row's
            // primary key is shown and must be a string for the cast.
            string annotationGene = FilteredDataRow[0][report.GetGeneSymbol()] as string;

            if (string.IsNullOrEmpty(annotationGene))
            {
                annotationGene = (string)FilteredDataRow[0][report.PrimaryKey];
            }
            annotation.Text = annotationGene;
            annotation.X1 = scatter.XValue;
            annotation.Y1 = scatter.YValue - dragZ;
            annotation.X2 = (double)annotation.X1 + dragX;
            annotation.Y2 = (double)annotation.Y1 + dragY;
            // AddLine is handed the point's own coordinates, which the annotation box itself does
            // not contain.
            annotation.AddLine(chart, scatter.XValue, scatter.YValue);
            chart.Annotations.Add(annotation);
        }

        /// <summary>
        /// Labels the point of the row whose primary key equals id; when no row matches, the chart
        /// is left as it is.
        /// </summary>
        public void Selected(SfChart sfChart, string id)
        {
            BaseReport report = Globals.ExDEGAAddIn.CurrentReport;

            DataTable dataTable = report.GetDataTable();

            // Single quotes are doubled to escape them inside the expression's string literal; a
            // null id gives an empty literal, which matches only rows whose key is empty.
            string selector = "(" + "[" + report.PrimaryKey + "]" + " = '" + id?.Replace("'", "''") + "')";
            DataRow[] FilteredDataRow = dataTable.Select(selector);

            if (FilteredDataRow.Length != 0)
            {
                string compare = SelectedValue;
                string controlName = report.GetControlName(compare);
                string sampleName = report.GetExternalName(compare);
                string controlheader = report.GetHeaderName(controlName, BaseReport.HEADERTYPE.NormalizedRC_Log2);
                string sampleheader = report.GetHeaderName(sampleName, BaseReport.HEADERTYPE.NormalizedRC_Log2);

                // The casts need both cells to hold doubles; the row is looked up by key, so
                // unlike SelectedSegment it does not depend on which series is shown.
                double controlValue = (double)FilteredDataRow[0][controlheader];
                double sampleValue = (double)FilteredDataRow[0][sampleheader];

                string matchingGene;

                LineRectangleAnnotation annotation = new LineRectangleAnnotation()
                {
                    CoordinateUnit = CoordinateUnit.Axis,
                    ContentTemplate = sfChart.Resources["contentTemplate"] as DataTemplate,
                    HorizontalTextAlignment = HorizontalAlignment.Center,
                    VerticalTextAlignment = VerticalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    CanDrag = true,
                    Stroke = null,
                    Fill = null
                };

                // Same offsets as in SelectedSegment: 80 pixels right along X and 20 pixels along
                // Y.
                var fromValue1 = sfChart.ValueToPoint(sfChart.PrimaryAxis, 0) + 80;
                var fromValue2 = sfChart.ValueToPoint(sfChart.SecondaryAxis, 0) + 20;
                var dragX = sfChart.PointToValue(sfChart.PrimaryAxis, new Point(fromValue1, 0));
                var dragY = sfChart.PointToValue(sfChart.SecondaryAxis, new Point(0, fromValue2));

                var fromValue3 = sfChart.ValueToPoint(sfChart.SecondaryAxis, 0) + 20;
                var dragZ = sfChart.PointToValue(sfChart.SecondaryAxis, new Point(0, fromValue3));

                matchingGene = FilteredDataRow[0][report.GetGeneSymbol()] as string;
                if (string.IsNullOrEmpty(matchingGene))
                {
                    matchingGene = (string)FilteredDataRow[0][report.PrimaryKey];
                }
                annotation.Text = matchingGene;
                annotation.X1 = controlValue;
                annotation.Y1 = sampleValue - dragZ;
                annotation.X2 = (double)annotation.X1 + dragX;
                annotation.Y2 = (double)annotation.Y1 + dragY;
                annotation.AddLine(sfChart, controlValue, sampleValue);
                sfChart.Annotations.Add(annotation);
            }
        }
        #endregion

        #region internalClass
        /// <summary>
        /// Wraps one comparison name for the comparison list; ToString returns the name so a list
        /// control without a display path shows it.
        /// </summary>
        public class CompareEntry
        {
            public string Name { get; set; }
            public CompareEntry(string name)
            {
                this.Name = name;
            }
            public override string ToString()
            {
                return Name;
            }
        }
        #endregion
        /// <summary>
        /// Stores both color names and then rebuilds all series through Update.
        /// </summary>
        internal void ColorChange(string upColor, string dnColor)
        {
            UpColor = upColor; DownColor = dnColor;
            Update();
        }
    }
}
