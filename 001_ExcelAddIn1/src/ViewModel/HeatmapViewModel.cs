/*
 * Backs a heatmap export dialog by listing either the current report's comparisons or its samples
 * as checkable entries, and by writing the checked entries to a tab-delimited text file. Every
 * export starts from the report's data table and keeps only rows whose primary key is in the
 * user's found ID list. For each checked entry it takes the fold-change column or the normalized
 * log2 read-count column, depending on Type. ExportData then transforms the values (log2 of fold
 * changes or per-row z-scores), ExportKeggColors maps fold changes to colour strings, and
 * ExportSelectedColumns writes them unchanged. Changing Type rebuilds the entries from lists the
 * constructor fills once, which clears any selection.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Syncfusion.Windows.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ExcelAddIn1.ViewModel
{
    public class HeatmapViewModel : NotificationObject
    {
        /// <summary>
        /// Distinct comparison names from the report, in first-seen order; filled once by the
        /// constructor and used to rebuild ExportElements in fold-change mode.
        /// </summary>
        List<string> compares = null;
        /// <summary>
        /// Distinct control and external sample names of all comparisons, in first-seen order; a
        /// shared sample appears once, e.g. comparisons with control X/external Y and control
        /// X/external Z give X, Y, Z.
        /// </summary>
        List<string> samples = null;

        /// <summary>
        /// Values held in the int field type and the Type property; every export treats any value
        /// other than Foldchange as read counts.
        /// </summary>
        public enum TYPE
        {
            Foldchange = 1,
            ReadCount
        };

        public enum CALCULATE_TYPE
        {
            ZScore = 1
        };

        /// <summary>
        /// Writes one colour string per selected value, with the gene symbol first. In fold-change
        /// mode exactly one column must be checked: the loop stops with a message as soon as a
        /// second checked entry is found, so nothing is written. In read-count mode any number of
        /// columns is accepted.
        /// </summary>
        internal void ExportKeggColors()
        {
            if (IsSelectedElement() == false)
            {
                MessageBox.Show("익스포트 할 데이터 컬럼이 선택되지 않았습니다.\n최소 하나 데이터 컬럼을 선택해야 합니다.");
                return;
            }

            var report = Globals.ExDEGAAddIn.CurrentReport;
            var table = report.GetDataTable();
            // Rows keep the data table's order; the gene symbol table built from this same view
            // relies on that order to line up row by row.
            var view = table.AsEnumerable().Where(r => report.UserInfo.FindIDS.Contains(r[report.PrimaryKey])).AsDataView();

            var selected_header = new List<string>();
            var selected_column = new List<string>();

            var selected_count = 0;

            // Fold-change mode reads the fold-change columns, any other mode the normalized log2
            // read-count columns; the entry name is kept so the column can be renamed afterwards.
            if (type == (int)ExcelAddIn1.ViewModel.HeatmapViewModel.TYPE.Foldchange)
            {
                System.Diagnostics.Debug.WriteLine(ExportElements.Count);

                foreach (var element in ExportElements)
                {
                    if (element.IsSelected)
                    {
                        selected_header.Add(report.GetHeaderName(element.Name, BaseReport.HEADERTYPE.Foldchange));
                        selected_column.Add(element.Name);

                        selected_count++;

                        if (selected_count > 1)
                        {
                            MessageBox.Show("하나의 데이터 컬럼을 선택해야 합니다.");
                            return;
                        }
                    }
                }
            }
            else
            {
                foreach (var element in ExportElements)
                {
                    if (element.IsSelected)
                    {
                        selected_header.Add(report.GetHeaderName(element.Name, BaseReport.HEADERTYPE.NormalizedRC_Log2));
                        selected_column.Add(element.Name);
                    }
                }
            }

            // ToTable copies only the named columns, in the order given, so column i of the result
            // belongs to selected_column[i]; the loop below then swaps the report's header names
            // for the plain entry names.
            var selected = view.ToTable(false, selected_header.ToArray());

            for (int i = 0; i < selected_header.Count; i++)
            {
                selected.Columns[i].ColumnName = selected_column[i];
            }

            // The colours are strings, so they go into a copy whose columns take any value (a 2.0
            // report's columns are typed Double).
            DataTable colours = selected.Clone();
            // A column's DataType can only be changed while it holds no rows, so this has to come
            // before ImportRow.
            foreach (DataColumn column in colours.Columns) column.DataType = typeof(object);
            foreach (DataRow row in selected.Rows) colours.ImportRow(row);
            selected = colours;

            ConvertFoldchangesToColors(selected);

            // A one-column copy of the same view, so its rows line up index by index with those of
            // selected.
            var table_symbol = view.ToTable(false, report.GetGeneSymbol());
            var gene_symbols = table_symbol.AsEnumerable().Select(r => r.Field<string>(report.GetGeneSymbol())).ToList();

            AddGeneSymbolColumn(selected, gene_symbols);

            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = "Untitled";
            saveFileDialog.Filter = "Tab Delimited Text File(*.txt)|*.txt|All files (*.*)|*.*";

            // If the dialog is cancelled, nothing is written and the computed table is dropped.
            if (saveFileDialog.ShowDialog() == true)
            {
                var sb = new System.Text.StringBuilder();

                IEnumerable<string> columnNames = selected.Columns.Cast<DataColumn>().
                                                  Select(column => column.ColumnName);
                // The header line comes first: Gene Symbol, then one column per checked entry,
                // tab-separated; each data row follows as the ToString text of its fields.
                sb.AppendLine(string.Join("\t", columnNames));

                foreach (DataRow row in selected.Rows)
                {
                    IEnumerable<string> fields = row.ItemArray.Select(field => field.ToString());
                    sb.AppendLine(string.Join("\t", fields));
                }

                // FileMode.Create overwrites an existing file, and closing the writer also closes
                // the stream.
                var fs = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write);
                var sw = new StreamWriter(fs);
                sw.Write(sb.ToString());
                sw.Flush();
                sw.Close();
            }
        }

        /// <summary>
        /// Replaces each cell in place with a colour string by fold-change band. Values above 8 get
        /// deep red, lighter reds follow down to just above 1.25, and values below 0.8 get lighter
        /// to deeper blues down to below 0.125. Values from 0.8 to 1.25, and values lying exactly
        /// on a band edge such as 8, 4, 2 or 0.5, match no branch and become ".". For example, 3.0
        /// gives "#FF6347,black" and 0.3 gives "#87CEEB,black". Each cell must hold a double when
        /// read, and the columns must accept strings, which is why the caller retypes them to
        /// object.
        /// </summary>
        private void ConvertFoldchangesToColors(DataTable selected)
        {
            var colcount = selected.Columns.Count;

            for (int row = 0; row < selected.Rows.Count; row++)
            {
                for (int col = 0; col < colcount; col++)
                {
                    if ((double)selected.Rows[row][col] > 8)
                    {
                        selected.Rows[row][col] = "#FF0000,black";
                    }
                    else if ((double)selected.Rows[row][col] < 8 && (double)selected.Rows[row][col] > 4)
                    {
                        selected.Rows[row][col] = "#FF4500,black";
                    }
                    else if ((double)selected.Rows[row][col] < 4 && (double)selected.Rows[row][col] > 2)
                    {
                        selected.Rows[row][col] = "#FF6347,black";
                    }
                    else if ((double)selected.Rows[row][col] < 2 && (double)selected.Rows[row][col] > 1.5)
                    {
                        selected.Rows[row][col] = "#FFA07A,black";
                    }
                    else if ((double)selected.Rows[row][col] < 1.5 && (double)selected.Rows[row][col] > 1.25)
                    {
                        selected.Rows[row][col] = "#FFE4c3,black";
                    }
                    else if ((double)selected.Rows[row][col] < 0.125)
                    {
                        selected.Rows[row][col] = "#1E90FF,black";
                    }
                    else if ((double)selected.Rows[row][col] < 0.25 && (double)selected.Rows[row][col] > 0.125)
                    {
                        selected.Rows[row][col] = "#00BFFF,black";
                    }
                    else if ((double)selected.Rows[row][col] < 0.5 && (double)selected.Rows[row][col] > 0.25)
                    {
                        selected.Rows[row][col] = "#87CEEB,black";
                    }
                    else if ((double)selected.Rows[row][col] < 0.666666666 && (double)selected.Rows[row][col] > 0.5)
                    {
                        selected.Rows[row][col] = "#B0E0E6,black";
                    }
                    else if ((double)selected.Rows[row][col] > 0.666666666 && (double)selected.Rows[row][col] < 0.8)
                    {
                        selected.Rows[row][col] = "#E0FFFF,black";
                    }
                    else
                    {
                        selected.Rows[row][col] = ".";
                    }
                }
            }
        }

        /// <summary>
        /// Writes only the gene symbols of the filtered rows, one per line, in the data table's
        /// order and with no header line. The file is written from table_symbol alone, so its
        /// content does not depend on which entries are checked, and unlike the other exports this
        /// one does not first check for a selection.
        /// </summary>
        internal void ExportGeneSymbols()
        {
            var report = Globals.ExDEGAAddIn.CurrentReport;
            var table = report.GetDataTable();
            var view = table.AsEnumerable().Where(r => report.UserInfo.FindIDS.Contains(r[report.PrimaryKey])).AsDataView();

            var selected_header = new List<string>();

            if (type == (int)ExcelAddIn1.ViewModel.HeatmapViewModel.TYPE.Foldchange)
            {
                foreach (var element in ExportElements)
                {
                    if (element.IsSelected)
                    {
                        selected_header.Add(report.GetHeaderName(element.Name, BaseReport.HEADERTYPE.Foldchange));
                    }
                }
            }
            else
            {
                foreach (var element in ExportElements)
                {
                    if (element.IsSelected)
                    {
                        selected_header.Add(report.GetHeaderName(element.Name, BaseReport.HEADERTYPE.NormalizedRC_Log2));
                    }
                }
            }

            var selected = view.ToTable(false, selected_header.ToArray());
            var table_symbol = view.ToTable(false, report.GetGeneSymbol());

            var gene_symbols = table_symbol.AsEnumerable().Select(r => r.Field<string>(report.GetGeneSymbol())).ToList();

            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.FileName = "Untitled";
            saveFileDialog.Filter = "Tab Delimited Text File(*.txt)|*.txt|All files (*.*)|*.*";

            if (saveFileDialog.ShowDialog() == true)
            {
                var sb = new System.Text.StringBuilder();

                foreach (DataRow row in table_symbol.Rows)
                {
                    IEnumerable<string> fields = row.ItemArray.Select(field => field.ToString());
                    sb.AppendLine(string.Join("\t", fields));
                }

                var fs = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write);
                var sw = new StreamWriter(fs);
                sw.Write(sb.ToString());
                sw.Flush();
                sw.Close();
            }
        }

        /// <summary>
        /// Takes the same selection and save steps as ExportData but skips CalculateData, so values
        /// are written as stored in the report; e.g. a fold change of 4 is written as 4, not 2.
        /// </summary>
        internal void ExportSelectedColumns()
        {
            if (IsSelectedElement() == false)
            {
                MessageBox.Show("익스포트 할 데이터 컬럼이 선택되지 않았습니다.\n최소 하나 이상의 데이터 컬럼을 선택해야 합니다.");
                return;
            }

            var report = Globals.ExDEGAAddIn.CurrentReport;
            var table = report.GetDataTable();
            var view = table.AsEnumerable().Where(r => report.UserInfo.FindIDS.Contains(r[report.PrimaryKey])).AsDataView();

            var selected_header = new List<string>();
            var selected_column = new List<string>();

            if (type == (int)ExcelAddIn1.ViewModel.HeatmapViewModel.TYPE.Foldchange)
            {
                foreach (var element in ExportElements)
                {
                    if (element.IsSelected)
                    {
                        selected_header.Add(report.GetHeaderName(element.Name, BaseReport.HEADERTYPE.Foldchange));
                        selected_column.Add(element.Name);
                    }
                }
            }
            else
            {
                foreach (var element in ExportElements)
                {
                    if (element.IsSelected)
                    {
                        selected_header.Add(report.GetHeaderName(element.Name, BaseReport.HEADERTYPE.NormalizedRC_Log2));
                        selected_column.Add(element.Name);
                    }
                }
            }

            var selected = view.ToTable(false, selected_header.ToArray());

            for (int i = 0; i < selected_header.Count; i++)
            {
                selected.Columns[i].ColumnName = selected_column[i];
            }

            var table_symbol = view.ToTable(false, report.GetGeneSymbol());
            var gene_symbols = table_symbol.AsEnumerable().Select(r => r.Field<string>(report.GetGeneSymbol())).ToList();

            AddGeneSymbolColumn(selected, gene_symbols);

            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.FileName = "Untitled";
            saveFileDialog.Filter = "Tab Delimited Text File(*.txt)|*.txt|All files (*.*)|*.*";

            if (saveFileDialog.ShowDialog() == true)
            {
                var sb = new System.Text.StringBuilder();

                IEnumerable<string> columnNames = selected.Columns.Cast<DataColumn>().
                                                  Select(column => column.ColumnName);
                sb.AppendLine(string.Join("\t", columnNames));

                foreach (DataRow row in selected.Rows)
                {
                    IEnumerable<string> fields = row.ItemArray.Select(field => field.ToString());
                    sb.AppendLine(string.Join("\t", fields));
                }

                var fs = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write);
                var sw = new StreamWriter(fs);
                sw.Write(sb.ToString());
                sw.Flush();
                sw.Close();
            }
        }

        /// <summary>
        /// Entries offered for selection. PopulateCompares and PopulateSamples replace the whole
        /// collection and raise a change for this property.
        /// </summary>
        public ObservableCollection<ElementModel> ExportElements
        {
            get;
            set;
        } = new ObservableCollection<ElementModel>();

        public bool IsSelectAll
        {
            get;
            set;
        }

        /// <summary>
        /// Backing field that every export reads to choose the header type and the calculation; it
        /// starts in fold-change mode, matching the constructor's call to PopulateCompares.
        /// </summary>
        int type = (int)TYPE.Foldchange;

        /// <summary>
        /// Any assignment rebuilds ExportElements, even one equal to the current value, so all
        /// check marks are cleared.
        /// </summary>
        public int Type
        {
            get { return type; }
            set
            {
                type = value;
                if (type == (int)TYPE.Foldchange)
                {
                    PopulateCompares();
                }
                else
                {
                    PopulateSamples();
                }

                RaisePropertyChanged("Type");
            }
        }

        /// <summary>
        /// Exposed for binding only; CalculateData chooses its calculation from type, not from this
        /// value.
        /// </summary>
        int calculateType = 2;

        public int CalculateType
        {
            get { return calculateType; }
            set
            {
                calculateType = value;
                RaisePropertyChanged("CalculateType");
            }
        }

        /// <summary>
        /// Returns true when at least one entry is checked and false for an empty list; every
        /// export except ExportGeneSymbols stops with a message on false.
        /// </summary>
        public bool IsSelectedElement()
        {
            foreach(var element in ExportElements)
            {
                if(element.IsSelected == true)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// One selectable comparison or sample name; both setters raise change notifications so a
        /// bound check box and its label refresh.
        /// </summary>
        public class ElementModel : NotificationObject
        {
            bool isSelected;

            public bool IsSelected
            {
                get { return isSelected; }
                set
                {
                    isSelected = value;

                    RaisePropertyChanged("IsSelected");
                }
            }

            string name;

            public string Name
            {
                get { return name; }
                set
                {
                    name = value;

                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Reads the current report once, fills compares and samples, then shows the comparisons.
        /// If the report or one of its calls throws, the error appears in a message box and
        /// ExportElements stays the empty collection from its initializer, while the two lists may
        /// be partly filled.
        /// </summary>
        public HeatmapViewModel()
        {
            try
            {
                samples = new List<string>();
                compares = new List<string>();

                BaseReport report = Globals.ExDEGAAddIn.CurrentReport;

                foreach (string item in report.Compares)
                {
                    if (!compares.Contains(item))
                    {
                        compares.Add(item);
                    }

                    // Each comparison pairs a control with an external sample; both are collected
                    // so that read-count mode can list every sample.
                    string control = report.GetControlName(item);
                    string external = report.GetExternalName(item);

                    if (!samples.Contains(control))
                    {
                        samples.Add(control);
                    }

                    if (!samples.Contains(external))
                    {
                        samples.Add(external);
                    }
                }

                PopulateCompares();
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.Message);
            }
        }

        private void PopulateCompares()
        {
            // A new collection rather than Clear, so the property change raised below is what
            // tells bindings to switch; selections on the old entries are lost.
            ExportElements = new ObservableCollection<ElementModel>();

            foreach (var item in compares)
            {
                ExportElements.Add(new ElementModel() { IsSelected = false, Name = item });
            }

            RaisePropertyChanged("ExportElements");
        }

        private void PopulateSamples()
        {
            ExportElements = new ObservableCollection<ElementModel>();

            foreach (var item in samples)
            {
                ExportElements.Add(new ElementModel() { IsSelected = false, Name = item });
            }

            RaisePropertyChanged("ExportElements");
        }

        /// <summary>
        /// Exports transformed values: after the checked columns are copied and renamed,
        /// CalculateData rewrites them in place. The gene symbol column is then inserted first, and
        /// the table is written as tab-delimited text with a header line.
        /// </summary>
        public void ExportData()
        {
            if (IsSelectedElement() == false)
            {
                MessageBox.Show("익스포트 할 데이터 컬럼이 선택되지 않았습니다.\n최소 하나 이상의 데이터 컬럼을 선택해야 합니다.");
                return;
            }

            var report = Globals.ExDEGAAddIn.CurrentReport;

            var view = report.GetDataTable().AsEnumerable().Where(r => report.UserInfo.FindIDS.Contains(r[report.PrimaryKey])).AsDataView();

            var selected_header = new List<string>();
            var selected_column = new List<string>();

            if (type == (int)ExcelAddIn1.ViewModel.HeatmapViewModel.TYPE.Foldchange)
            {
                foreach (var element in ExportElements)
                {
                    if (element.IsSelected)
                    {
                        selected_header.Add(report.GetHeaderName(element.Name, BaseReport.HEADERTYPE.Foldchange));
                        selected_column.Add(element.Name);
                    }
                }
            }
            else
            {
                foreach (var element in ExportElements)
                {
                    if (element.IsSelected)
                    {
                        selected_header.Add(report.GetHeaderName(element.Name, BaseReport.HEADERTYPE.NormalizedRC_Log2));
                        selected_column.Add(element.Name);
                    }
                }
            }

            var selected = view.ToTable(false, selected_header.ToArray());

            for (int i = 0; i < selected_header.Count; i++)
            {
                selected.Columns[i].ColumnName = selected_column[i];
            }

            // Must run before AddGeneSymbolColumn, because the calculations loop over every column
            // and cast each cell to double, which the string symbol column would break.
            CalculateData(selected);

            var table_symbol = view.ToTable(false, report.GetGeneSymbol());
            var gene_symbols = table_symbol.AsEnumerable().Select(r => r.Field<string>(report.GetGeneSymbol())).ToList();

            AddGeneSymbolColumn(selected, gene_symbols);

            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.FileName = "Untitled";
            saveFileDialog.Filter = "Tab Delimited Text File(*.txt)|*.txt|All files (*.*)|*.*";

            if (saveFileDialog.ShowDialog() == true)
            {
                var sb = new System.Text.StringBuilder();

                IEnumerable<string> columnNames = selected.Columns.Cast<DataColumn>().
                                                  Select(column => column.ColumnName);
                sb.AppendLine(string.Join("\t", columnNames));

                foreach (DataRow row in selected.Rows)
                {
                    IEnumerable<string> fields = row.ItemArray.Select(field => field.ToString());
                    sb.AppendLine(string.Join("\t", fields));
                }

                var fs = new FileStream(saveFileDialog.FileName, FileMode.Create, FileAccess.Write);
                var sw = new StreamWriter(fs);
                sw.Write(sb.ToString());
                sw.Flush();
                sw.Close();
            }
        }

        /// <summary>
        /// Adds a string column named "Gene Symbol", moves it to position 0 and fills it by row
        /// index. genes must therefore follow the same row order and hold at least as many items as
        /// the table has rows.
        /// </summary>
        private void AddGeneSymbolColumn(DataTable table, List<string> genes)
        {
            DataColumn column;
            column = table.Columns.Add("Gene Symbol", System.Type.GetType("System.String"));
            column.SetOrdinal(0);

            for (int i = 0; i < table.Rows.Count; i++)
            {
                table.Rows[i]["Gene Symbol"] = genes[i];
            }
        }

        /// <summary>
        /// Read-count mode gives per-row z-scores; every other value of type takes the log2
        /// fold-change path.
        /// </summary>
        private void CalculateData(DataTable selected)
        {
            if (type == (int)TYPE.ReadCount)
            {
                System.Diagnostics.Debug.WriteLine("CalculateData: ReadCount - ZScore");

                CalculateReadCountByZScore(selected);
            }
            else
            {
                System.Diagnostics.Debug.WriteLine("CalculateData: Foldchange");

                CalculateFoldchange(selected);
            }
        }

        /// <summary>
        /// Replaces each fold change with its log2, e.g. 8 becomes 3, 1 becomes 0 and 0.5 becomes
        /// -1. Math.Log returns negative infinity for 0 and NaN for negative values.
        /// </summary>
        private void CalculateFoldchange(DataTable selected)
        {
            var colcount = selected.Columns.Count;

            for (int row = 0; row < selected.Rows.Count; row++)
            {
                for (int col = 0; col < colcount; col++)
                {
                    selected.Rows[row][col] = Math.Log((double)selected.Rows[row][col], 2);
                }
            }
        }

        /// <summary>
        /// For each row, converts the log2 values to log10 of the same read counts (log10(2^x) =
        /// x·log10 2), then replaces each cell with (value − row mean) / row standard deviation.
        /// The conversion only scales by a constant, so the z-scores equal those of the original
        /// log2 values. For example, a row of 1, 2, 3 gives −1, 0, 1 if STDEV returns the sample
        /// deviation, which is 1 here.
        /// </summary>
        private void CalculateReadCountByZScore(DataTable selected)
        {
            double readcount = 0, avg = 0, sd = 0;
            var colcount = selected.Columns.Count;

            for (int row = 0; row < selected.Rows.Count; row++)
            {
                var data_row = selected.Rows[row];
                // OfType<double> keeps only the cells that are doubles, so the mean and deviation
                // are taken over those. The list is fixed before the cells are overwritten below.
                var rowValues = data_row.ItemArray.OfType<double>().ToList();

                for (int i = 0; i < rowValues.Count; i++)
                {
                    rowValues[i] = Math.Log10(Math.Pow(2, rowValues[i]));
                }

                avg = rowValues.Average();
                sd = Extensions.STDEV(rowValues);

                for (int col = 0; col < colcount; col++)
                {
                    readcount = Math.Log10(Math.Pow(2, (double)selected.Rows[row][col]));
                    // A row with no spread (one sample, or equal values) has a z-score of 0.
                    selected.Rows[row][col] = sd > 0 ? (readcount - avg) / sd : 0;
                }
            }
        }

        /// <summary>
        /// Expresses each value relative to its row's median on the linear scale. Cells hold log2
        /// values, so 2^x is taken, divided by the median of those linear values and logged back to
        /// base 2. For a row of 1, 2, 3 the linear values are 2, 4, 8, the median is 4 and the
        /// results are −1, 0, 1.
        /// </summary>
        private void CalculateReadCountByMedian(DataTable selected)
        {
            double readcount = 0, median = 0;
            var colcount = selected.Columns.Count;

            for (int row = 0; row < selected.Rows.Count; row++)
            {
                var data_row = selected.Rows[row];
                var rowValues = data_row.ItemArray.OfType<double>().ToList();

                for (int i = 0; i < rowValues.Count; i++)
                {
                    rowValues[i] = Math.Pow(2, rowValues[i]);
                }

                median = Extensions.Median(rowValues);

                for (int col = 0; col < colcount; col++)
                {
                    readcount = Math.Pow(2, (double)selected.Rows[row][col]);
                    selected.Rows[row][col] = Math.Log(readcount / median, 2);
                }
            }
        }

    }
}
