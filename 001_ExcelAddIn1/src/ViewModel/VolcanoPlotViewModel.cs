/*
 * Builds the data for a volcano plot bound to a Syncfusion chart, taken from the add-in's current
 * report. The constructor fills the compare list and the two colour lists. Update reads the
 * report's data table for the compare in SelectedValue and splits its rows into up, down and other
 * point sets using the pValue and FoldValue thresholds. It also sets symmetric axis ranges and
 * builds three threshold lines, then raises change notifications. Selected and SelectedSegment
 * find one table row, either by primary key or by plotted coordinates, and add a draggable name
 * label to the chart. All three methods read the same SelectedValue, and the point and line
 * collections stay null until Update has run once.
 */
using ExcelAddIn1.Control;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using Syncfusion.UI.Xaml.Charts;
using System.Windows;

using System.Windows.Data;

namespace ExcelAddIn1.ViewModel
{
    public class VolcanoPlotViewModel : Syncfusion.Windows.Shared.NotificationObject
    {
        /// <summary>
        /// Update sets this to true when it finishes, and nothing in this class sets it back to
        /// false.
        /// </summary>
        bool isUpdated = false;
        public bool IsUpdated
        {
            get { return isUpdated; }
            set
            {
                isUpdated = value;
                RaisePropertyChanged("IsUpdated");
            }
        }


        /// <summary>
        /// Wraps one compare name for the compare list; ToString returns Name so a bound list shows
        /// the plain name.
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
                return this.Name;
            }

        }
        /// <summary>
        /// Built once in the constructor from report.Compares. It stays null if the constructor's
        /// try block throws before this assignment, because that exception is swallowed.
        /// </summary>
        readonly CollectionView compareEntries = null;
        public CollectionView CompareEntries
        {
            get { return this.compareEntries; }
        }
        /// <summary>
        /// The compare whose columns Update and the two selection methods read. It starts as the
        /// report's first compare, or null when there is none, and raises no change notification.
        /// </summary>
        public string SelectedValue { get; set; }
        ZoomEntry zoom;
        readonly CollectionView colorList;
        readonly CollectionView colorList2;

        /// <summary>
        /// Significance threshold on the raw p-value column: rows below it count as significant. It
        /// also sets the height of DataLine1, which is -log10(0.05) ≈ 1.30 for the default.
        /// </summary>
        float pvalue = 0.05f;
        public float pValue
        {
            get => pvalue;
            set
            {
                pvalue = value;
                RaisePropertyChanged("pValue");
            }
        }

        /// <summary>
        /// Linear fold change that Update turns into log2 thresholds: 2.0 gives foldUp = 1 and
        /// foldDn = -1, and 4.0 gives ±2.
        /// </summary>
        public float FoldValue { get; set; } = 2.0f;
        /// <summary>
        /// The setter treats the enum's integer value as a percentage for ScaleValue. It notifies
        /// only ScaleValue, not Zoom itself.
        /// </summary>
        public ZoomEntry Zoom
        {
            get { return this.zoom; }
            set
            {
                this.zoom = value;
                ScaleValue = 0.01f * (int)zoom;
            }
        }

        float scaleValue = 1.0f;
        public float ScaleValue
        {
            get { return scaleValue; }
            set
            {
                scaleValue = value;
                RaisePropertyChanged("ScaleValue");
            }
        }

        public CollectionView ColorList
        {
            get { return this.colorList; }
        }
        public CollectionView ColorList2
        {
            get { return this.colorList2; }
        }
        /// <summary>
        /// Default names match the first entry of ColorList and ColorList2 respectively.
        /// </summary>
        public string UpColor { get; set; } = "Red";
        public string DownColor { get; set; } = "Green";


        private string title = "Sample / Control";
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                RaisePropertyChanged("Title");
            }
        }

        private string xAxisName = "log2 (Foldchange)";
        public string XAxisName
        {
            get { return xAxisName; }
            set
            {
                xAxisName = value;
                RaisePropertyChanged("XAxisName");
            }
        }
        /// <summary>
        /// The four axis bounds stay at 0 until Update derives them from the data.
        /// </summary>
        private float xMinimum = 0.0f;
        public float XMinimum
        {
            get { return xMinimum; }
            set
            {
                xMinimum = value;
                RaisePropertyChanged("XMinimum");
            }
        }
        private float xMaximum = 0.0f;
        public float XMaximum
        {
            get { return xMaximum; }
            set
            {
                xMaximum = value;
                RaisePropertyChanged("XMaximum");
            }
        }

        private string yAxisName = "-log10 (pValue)";
        public string YAxisName
        {
            get { return yAxisName; }
            set
            {
                yAxisName = value;
                RaisePropertyChanged("YAxisName");
            }
        }
        private float yMinimum = 0.0f;
        public float YMinimum
        {
            get { return yMinimum; }
            set
            {
                yMinimum = value;
                RaisePropertyChanged("YMinimum");
            }
        }
        private float yMaximum = 0.0f;
        public float YMaximum
        {
            get { return yMaximum; }
            set
            {
                yMaximum = value;
                RaisePropertyChanged("YMaximum");
            }
        }


        /// <summary>
        /// Update replaces these collections with new instances instead of clearing them, so bound
        /// controls pick up the change only through the RaisePropertyChanged calls at the end of
        /// Update.
        /// </summary>
        public ObservableCollection<ScatterModel> UpPoints { get; set; }
        public ObservableCollection<ScatterModel> DnPoints { get; set; }
        public ObservableCollection<ScatterModel> OtherPoints { get; set; }

        /// <summary>
        /// DataLine1 is the horizontal p-value threshold across the whole X range. DataLine2 and
        /// DataLine3 are the vertical ±log2 fold thresholds spanning the Y range.
        /// </summary>
        public ObservableCollection<LineModel> DataLine1 { get; set; }
        public ObservableCollection<LineModel> DataLine2 { get; set; }
        public ObservableCollection<LineModel> DataLine3 { get; set; }

        public string GeneSelectList { get; set; }

        /// <summary>
        /// Reading the report can throw, for example with a NullReferenceException when there is no
        /// current report. The empty catch then leaves the compare and colour lists null instead of
        /// failing construction.
        /// </summary>
        public VolcanoPlotViewModel()
        {
            try
            {
                var report = Globals.ExDEGAAddIn.CurrentReport;
                IList<CompareEntry> compareEntryList = new List<CompareEntry>();
                foreach(var compare in report.Compares)
                {
                    compareEntryList.Add(new CompareEntry(compare));
                }

                this.compareEntries = new CollectionView(compareEntryList);
                SelectedValue = report.Compares.FirstOrDefault();
                IList<string> upColors = new List<string>();
                IList<string> downColors = new List<string>();

                upColors.Add("Red");
                upColors.Add("Green");
                upColors.Add("Blue");
                downColors.Add("Green");
                downColors.Add("Red");
                downColors.Add("Blue");


                this.colorList = new CollectionView(upColors);
                this.colorList2 = new CollectionView(downColors);
            }
            catch (Exception)
            {
            }
            // Kept outside the try block so ScaleValue is set even when reading the report failed.
            Zoom = ZoomEntry.ZOOM80;
        }

        /// <summary>
        /// Recomputes every plotted collection for the current SelectedValue, pValue and FoldValue.
        /// Call it again after changing any of these, because nothing else refreshes the points.
        /// </summary>
        public void Update()
        {
            var report = Globals.ExDEGAAddIn.CurrentReport;
            var table = report.GetDataTable();

            var compare = SelectedValue; //Compare値 ES_Ctl
            var control = report.GetControlName(compare);
            var sample = report.GetExternalName(compare);
            // Symmetric thresholds on the log2 scale, for example FoldValue 2 gives foldUp 1 and
            // foldDn -1.
            var foldUp = (float)Math.Log(FoldValue, 2.0);
            var foldDn = -(float)Math.Log(FoldValue, 2.0);

            Title = sample + " / " + control;


            // Scans every row of the table, so an empty table makes Min throw
            // InvalidOperationException before any collection is built.
            XMinimum = (float)Math.Floor(table.AsEnumerable().Select(r => r.Field<double>(report.GetHeaderName(compare, BaseReport.HEADERTYPE.Foldchange_Log2))).Min());
            XMaximum = (float)Math.Floor(table.AsEnumerable().Select(r => r.Field<double>(report.GetHeaderName(compare, BaseReport.HEADERTYPE.Foldchange_Log2))).Max());

            // Makes the X range symmetric about 0. For example, a minimum of -3.7 floors to -4 and
            // a maximum of 2.2 floors to 2, so limit = 4 + 1 = 5 and the range is -5 to 5.
            var limit = Math.Max(Math.Abs(XMinimum), Math.Abs(XMaximum)) + 1;//縦軸の横の太い線が省略される（WPF不具合）対処法
            XMinimum = -limit;
            XMaximum = limit;

            // The Y axis plots -log10(p), so p = 0.001 plots at 3. The maximum is floored and then
            // raised by 1, so a top value of 7.4 gives YMaximum = 8.
            YMinimum = (float)Math.Floor(table.AsEnumerable().Select(r => -Math.Log10(r.Field<double>(report.GetHeaderName(compare, BaseReport.HEADERTYPE.pValue)))).Min());
            YMaximum = (float)Math.Floor(table.AsEnumerable().Select(r => -Math.Log10(r.Field<double>(report.GetHeaderName(compare, BaseReport.HEADERTYPE.pValue)))).Max()) + 1;

            string filter = "";

            // These filters name columns directly as compare + "_FC_Log2" and compare + "_PV",
            // while the values are read through GetHeaderName, so the two must refer to the same
            // columns. The invariant culture keeps a '.' decimal point, which DataTable
            // expressions require.
            filter = "([" + compare + "_FC_Log2] >= " + foldUp.ToString(CultureInfo.InvariantCulture) + ")";
            filter += " AND ";
            filter += "([" + compare + "_PV] < " + pValue.ToString(CultureInfo.InvariantCulture) + ")";


            // Up set: log2 fold at or above foldUp and p strictly below the threshold.
            var found = table.Select(filter);

            var xValues = found.AsEnumerable().Select(r => r.Field<double>(report.GetHeaderName(compare, BaseReport.HEADERTYPE.Foldchange_Log2))).ToList();
            var yValues = found.AsEnumerable().Select(r => -Math.Log10(r.Field<double>(report.GetHeaderName(compare, BaseReport.HEADERTYPE.pValue)))).ToList();

            UpPoints = new ObservableCollection<ScatterModel>();
            for (int i = 0; i < xValues.Count; i++)
            {
                UpPoints.Add
                    (
                    new ScatterModel
                    {
                        XValue = xValues[i],
                        YValue = yValues[i],
                    }
                    );

            }

            // Down set: log2 fold at or below foldDn and p strictly below the threshold.
            filter = "([" + compare + "_FC_Log2] <= " + foldDn.ToString(CultureInfo.InvariantCulture) + ")";
            filter += " AND ";
            filter += "([" + compare + "_PV] < " + pValue.ToString(CultureInfo.InvariantCulture) + ")";


            found = table.Select(filter);

            xValues = found.AsEnumerable().Select(r => r.Field<double>(report.GetHeaderName(compare, BaseReport.HEADERTYPE.Foldchange_Log2))).ToList();
            yValues = found.AsEnumerable().Select(r => -Math.Log10(r.Field<double>(report.GetHeaderName(compare, BaseReport.HEADERTYPE.pValue)))).ToList();
            DnPoints = new ObservableCollection<ScatterModel>();
            for (int i = 0; i < xValues.Count; i++)
            {
                DnPoints.Add
                    (
                    new ScatterModel
                    {
                        XValue = xValues[i],
                        YValue = yValues[i],
                    }
                    );
            }


            // The "other" set is filled from three filters: high fold but not significant, low
            // fold but not significant, and the middle band whatever its p. With FoldValue above
            // 1, these and the up and down sets cover each fold and p combination exactly once.
            filter = "([" + compare + "_FC_Log2] >= " + foldUp.ToString(CultureInfo.InvariantCulture) + ")";

            filter += " AND ";
            filter += "([" + compare + "_PV] >= " + pValue.ToString(CultureInfo.InvariantCulture) + ")";

            found = table.Select(filter);

            xValues = found.AsEnumerable().Select(r => r.Field<double>(report.GetHeaderName(compare, BaseReport.HEADERTYPE.Foldchange_Log2))).ToList();
            yValues = found.AsEnumerable().Select(r => -Math.Log10(r.Field<double>(report.GetHeaderName(compare, BaseReport.HEADERTYPE.pValue)))).ToList();

            OtherPoints = new ObservableCollection<ScatterModel>();
            for (int i = 0; i < xValues.Count; i++)
            {
                OtherPoints.Add
                    (
                    new ScatterModel
                    {
                        XValue = xValues[i],
                        YValue = yValues[i],
                    }
                    );
            }

            filter = "([" + compare + "_FC_Log2] <= " + foldDn.ToString(CultureInfo.InvariantCulture) + ")";
            filter += " AND ";
            filter += "([" + compare + "_PV] >= " + pValue.ToString(CultureInfo.InvariantCulture) + ")";

            found = table.Select(filter);

            xValues = found.AsEnumerable().Select(r => r.Field<double>(report.GetHeaderName(compare, BaseReport.HEADERTYPE.Foldchange_Log2))).ToList();
            yValues = found.AsEnumerable().Select(r => -Math.Log10(r.Field<double>(report.GetHeaderName(compare, BaseReport.HEADERTYPE.pValue)))).ToList();
            for (int i = 0; i < xValues.Count; i++)
            {
                OtherPoints.Add
                    (
                    new ScatterModel
                    {
                        XValue = xValues[i],
                        YValue = yValues[i],
                    }
                    );
            }

            // Strict bounds keep rows lying exactly on foldUp or foldDn out of the middle band,
            // since the earlier filters already placed them. This band has no p condition.
            filter = "([" + compare + "_FC_Log2] < " + foldUp.ToString(CultureInfo.InvariantCulture) + ")";
            filter += " AND ";
            filter += "([" + compare + "_FC_Log2] > " + foldDn.ToString(CultureInfo.InvariantCulture) + ")";

            found = table.Select(filter);

            xValues = found.AsEnumerable().Select(r => r.Field<double>(report.GetHeaderName(compare, BaseReport.HEADERTYPE.Foldchange_Log2))).ToList();
            yValues = found.AsEnumerable().Select(r => -Math.Log10(r.Field<double>(report.GetHeaderName(compare, BaseReport.HEADERTYPE.pValue)))).ToList();
            for (int i = 0; i < xValues.Count; i++)
            {
                OtherPoints.Add
                    (
                    new ScatterModel
                    {
                        XValue = xValues[i],
                        YValue = yValues[i],
                    }
                    );

            }

            // The threshold lines reuse the axis bounds set above, so they run from edge to edge
            // of the plotted ranges.
            DataLine1 = new ObservableCollection<LineModel>();
            DataLine1.Add(new LineModel { X = XMinimum, Y = -Math.Log10(pValue) });
            DataLine1.Add(new LineModel { X = XMaximum, Y = -Math.Log10(pValue) });

            DataLine2 = new ObservableCollection<LineModel>();
            DataLine2.Add(new LineModel { X = foldUp, Y = YMinimum });
            DataLine2.Add(new LineModel { X = foldUp, Y = YMaximum });

            DataLine3 = new ObservableCollection<LineModel>();
            DataLine3.Add(new LineModel { X = foldDn, Y = YMinimum });
            DataLine3.Add(new LineModel { X = foldDn, Y = YMaximum });


            // Raised only after every collection is rebuilt, so the chart never binds to a
            // half-filled set.
            RaisePropertyChanged("UpPoints");
            RaisePropertyChanged("DnPoints");
            RaisePropertyChanged("OtherPoints");
            RaisePropertyChanged("DataLine1");
            RaisePropertyChanged("DataLine2");
            RaisePropertyChanged("DataLine3");

            this.IsUpdated = true;
        }
        /// <summary>
        /// Labels the point of the row whose primary key equals id. It returns without adding
        /// anything when no row matches. The id is put in a DataTable expression literal, so single
        /// quotes are doubled: a'b becomes 'a''b', and a null id becomes ''.
        /// </summary>
        public void Selected(SfChart sfChart, string id)
        {
            var report = Globals.ExDEGAAddIn.CurrentReport;
            var table = report.GetDataTable();
            var filter = "([" + report.PrimaryKey + "] = '" + (id ?? "").Replace("'", "''") + "')";
            var rows = table.Select(filter);
            if (rows.Length == 0) return;
            //Compare値
            var compare = this.SelectedValue;
            var foldKey = report.GetHeaderName(compare, BaseReport.HEADERTYPE.Foldchange_Log2);
            var pKey = report.GetHeaderName(compare, BaseReport.HEADERTYPE.pValue);

            // Direct unboxing casts, so these columns must hold double values for this row.
            double pointX = (double)rows[0][foldKey];
            double pointY = -Math.Log10((double)rows[0][pKey]);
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

            // Converts offsets of 80 pixels on the primary axis and 20 on the secondary axis,
            // measured from where value 0 is drawn, into axis units. This keeps the label box the
            // same size on screen at any zoom or range.
            var leftHeight = sfChart.ValueToPoint(sfChart.PrimaryAxis, 0) + 80;
            var bottomWidth = sfChart.ValueToPoint(sfChart.SecondaryAxis, 0) + 20;
            double x2, y2;
            x2 = sfChart.PointToValue(sfChart.PrimaryAxis, new Point(leftHeight, 0));
            y2 = sfChart.PointToValue(sfChart.SecondaryAxis, new Point(0, bottomWidth));
            var bottomWidth2 = sfChart.ValueToPoint(sfChart.SecondaryAxis, 0) + 20;
            var y2_2 = sfChart.PointToValue(sfChart.SecondaryAxis, new Point(0, bottomWidth2));
            // Uses the gene symbol column as the label and falls back to the primary key when the
            // symbol is null, DBNull or empty, since the as cast yields null for DBNull.
            string name = "";
            name = rows[0][report.GetGeneSymbol()] as string;
            if (String.IsNullOrEmpty(name))
            {
                name = (string)rows[0][report.PrimaryKey];
            }

            // Assigns Text to the Line Rectangle
            annotation.Text = name;
            // y2_2 is computed exactly as y2, so Y2 = pointY - y2_2 + y2 lands back on pointY, and
            // the box spans one 20-pixel step from the point.
            annotation.X1 = pointX;
            annotation.Y1 = pointY - y2_2;
            annotation.X2 = (double)annotation.X1 + x2;
            annotation.Y2 = (double)annotation.Y1 + y2;

            // AddLine receives the chart and the point's own coordinates before the annotation
            // joins the chart's Annotations collection.
            annotation.AddLine(sfChart, pointX, pointY);
            sfChart.Annotations.Add(annotation);
        }

        /// <summary>
        /// Selection handler for the chart. It takes the clicked ScatterModel from the segment's
        /// item list at SelectedIndex and labels it the same way Selected does.
        /// </summary>
        public void SelectedSegment(object sender, ChartSelectionChangedEventArgs e)
        {
            //Get the selected segment collection
            SfChart chart = sender as SfChart;
            var items = e.SelectedSegment.Item as List<object>;
            var model = items[e.SelectedIndex] as ScatterModel;

            var report = Globals.ExDEGAAddIn.CurrentReport;
            var table = report.GetDataTable();
            //Compare値
            var compare = SelectedValue;
            var control = report.GetControlName(compare);
            var sample = report.GetExternalName(compare);

            // The same header lookups Update used, so the plotted values can be recomputed from
            // each row below.
            var foldKey = report.GetHeaderName(compare, BaseReport.HEADERTYPE.Foldchange_Log2);
            var pKey = report.GetHeaderName(compare, BaseReport.HEADERTYPE.pValue);

            // The row is found by the values the point was plotted from (log2 fold change and
            // -log10 p, computed as Update does), so no text round trip is needed. If nothing
            // matches, no label is added.
            var rows = table.AsEnumerable().Where(r => r[foldKey] is double x && x == model.XValue
                && r[pKey] is double pv && -Math.Log10(pv) == model.YValue).ToArray();
            // When several rows share the same plotted coordinates, the label below uses only the
            // first match's name.
            if (rows.Length == 0) return;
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

            // Same pixel-to-axis conversion as in Selected, so labels made by either path have the
            // same size.
            var leftHeight = chart.ValueToPoint(chart.PrimaryAxis, 0) + 80;
            var bottomWidth = chart.ValueToPoint(chart.SecondaryAxis, 0) + 20;
            double x2, y2;
            x2 = chart.PointToValue(chart.PrimaryAxis, new Point(leftHeight, 0));
            y2 = chart.PointToValue(chart.SecondaryAxis, new Point(0, bottomWidth));
            var bottomWidth2 = chart.ValueToPoint(chart.SecondaryAxis, 0) + 20;
            var y2_2 = chart.PointToValue(chart.SecondaryAxis, new Point(0, bottomWidth2));
            string name = "";
            // Same symbol-then-primary-key fallback as in Selected.
            name = rows[0][report.GetGeneSymbol()] as string;
            if (String.IsNullOrEmpty(name))
            {
                name = (string)rows[0][report.PrimaryKey];
            }

            // Assigns Text to the Line Rectangle
            annotation.Text = name;
            // Anchored at the model's stored coordinates rather than values re-read from the row;
            // the two are equal because the row was matched on them.
            annotation.X1 = model.XValue;
            annotation.Y1 = model.YValue - y2_2;
            annotation.X2 = (double)annotation.X1 + x2;
            annotation.Y2 = (double)annotation.Y1 + y2;

            // Adds the line annnotation
            annotation.AddLine(chart, model.XValue, model.YValue);
            chart.Annotations.Add(annotation);
         }
    }
}
