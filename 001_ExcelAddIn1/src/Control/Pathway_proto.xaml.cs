/*
 * Lets the user tick pathway rows from the PCR_Human, PCR_Mouse and PCR_Rat MySQL tables and
 * passes the ticked rows to whoever subscribes to FormSendEvent. Each species tab loads its table
 * at construction, strips formatting from the gene list, splits the pathway value into catalog
 * number and name, and deals rows onto 30-row DataGrid pages while parallel pathway and gene lists
 * keep the same order. Search replaces the rows with a LIKE-filtered set and sets a per-species
 * flag that tells the OK handler how to map checkboxes back to list entries; reset reloads
 * everything and clears that flag.
 */
using System;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MySql.Data.MySqlClient;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace ExcelAddIn1.Control
{
    /// <summary>
    /// Pathway_proto.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Pathway_proto : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Filled only by readCSV, which stores the last table it parsed here as well as returning
        /// it.
        /// </summary>
        public System.Data.DataTable dataTable = null;
        /// <summary>
        /// Result list handed to FormSendEvent, one "pathway+genes" string per checked row.
        /// Whichever collect method the OK handler calls rebuilds it from scratch, and all three
        /// species tabs share it, so it only ever holds the picks of the last tab whose OK was
        /// pressed.
        /// </summary>
        public List<string> data = null;
        /// <summary>
        /// Connection string read by every readMysql variant; each of them builds a fresh
        /// MySqlConnection from it rather than reusing an earlier one.
        /// </summary>
        private string strConn = "Server=pcr-db.example;Database=PCR_Array;" +
                        "Uid=root;Pwd=<password>";
        /// <summary>
        /// Holds the connection made by the most recent read; every read method overwrites it.
        /// </summary>
        private MySqlConnection conn = null;
        private string DBName = "PCR_Array";
        private string EndpointAddress = "pcr-db.example";
        private string MasterUsername = "root";
        private string Password = "<password>";
        private string tableName = "PCR_Human";
        private string Colname1 = "pathway";
        private string Colname2 = "geneList";
        /// <summary>
        /// Raised by each species' OK handler with the data list, before the window is closed or
        /// the empty-selection message is shown.
        /// </summary>
        public event FormSendDataHandler FormSendEvent;
        /// <summary>
        /// Pathway values of the human rows in query order, with the species tag already turned
        /// into "+"; genes holds the cleaned gene list at the same index. set_table and set_table2
        /// rebuild both together, so they have equal length and index k is the k-th row across the
        /// pages: page p (from 0), row r gives k = 30p + r.
        /// </summary>
        private List<string> pathWay = null;
        private List<string> genes = null;
        /// <summary>
        /// 0 while the full human table is shown, 1 after a search. The OK handler reads it to
        /// decide how checkboxes map back to pathWay and genes.
        /// </summary>
        private int buttonClicked = 0;
        /// <summary>
        /// Mouse counterparts of pathWay, genes and buttonClicked, kept in step by the _Mouse
        /// methods in the same way as the human ones.
        /// </summary>
        private List<string> pathWay_Mouse = null;
        private List<string> genes_Mouse = null;
        private int buttonClicked_Mouse = 0;
        /// <summary>
        /// Rat counterparts, kept in step by the _Rat methods in the same way.
        /// </summary>
        private List<string> pathWay_Rat = null;
        private List<string> genes_Rat = null;
        private int buttonClicked_Rat = 0;
        
        /// <summary>
        /// Subscribers receive the data list reference itself, so changes they make are seen by the
        /// empty check that follows the event.
        /// </summary>
        public delegate void FormSendDataHandler(List<string> obj);

        /// <summary>
        /// Loads all three species tables straight away, so constructing the control runs three
        /// database queries on the calling thread. InitializeComponent has to come first because
        /// the set_table methods write to the grids and labels it creates; a failed query throws
        /// out of the constructor.
        /// </summary>
        public Pathway_proto()
        {
            this.InitializeComponent();
            set_table();
            set_table_Mouse();
            set_table_Rat();

        }
        void OnChecked(object sender, RoutedEventArgs e) { }
        void OnUnchecked(object sender, RoutedEventArgs e) { }

        /// <summary>
        /// OK handler of the human tab. It fills data from the ticked boxes, raises FormSendEvent
        /// with it, then either closes the hosting window or, when nothing was ticked, shows a
        /// message and leaves the window open so the user can tick rows and press OK again.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // After a search the pages can hold fewer than 30 rows, while pathWayAndGeneList
            // always reads rows 0 to 29 of all four grids; the flag sends filtered views to
            // pathWayAndGeneList2, which only visits indices that exist in pathWay.
            if (buttonClicked == 0)
            {
                pathWayAndGeneList();
            }
            else {
                string str = textBox.Text;
                str = str.Replace(" ", "_");
                pathWayAndGeneList2(str);
            }

            // The event fires before the empty check, so subscribers also receive an empty list
            // when nothing was ticked.
            if (FormSendEvent != null)
            {
                FormSendEvent(data);
            }

            if (data.Count == 0)
            {
                MessageBox.Show("데이터 채크해주세요");
            }
            else
            {
                // GetWindow returns null when the control isn't inside a WPF Window, and Close
                // would then throw, so this handler needs a hosting Window.
                Window.GetWindow(this).Close();
            }
        }

        /// <summary>
        /// Collects checked rows when a search has filtered the grids. It walks every index of
        /// pathWay and chooses the grid and row from the index range, so the entry added is always
        /// index i itself. For example i = 47 reads row 17 of dataGrid_Copy and adds pathWay[47] +
        /// "+" + genes[47].
        /// </summary>
        private void pathWayAndGeneList2(string str)
        {
            data = new List<string>();
            CheckBox cb = null;
            CheckBox cb2 = null;
            CheckBox cb3 = null;
            CheckBox cb4 = null;



            for (int i = 0; i < pathWay.Count; i++)
            {
                // Each row reads only its own box.
                cb = cb2 = cb3 = cb4 = null;
                // Ranges match the paging in set_table2: 0-29, 30-59, 60-89 and 90-120, the last
                // page taking 31 rows. Indices past 120 fall in no range, so their boxes stay null
                // and those rows can't be collected.
                if (i < 30)
                {
                    cb = dataGrid.Columns[0].GetCellContent(dataGrid.Items[i]) as CheckBox;
                }
                if (i >= 30 && i < 60)
                {
                    cb2 = dataGrid_Copy.Columns[0].GetCellContent(dataGrid_Copy.Items[i - 30]) as CheckBox;
                }
                if (i >= 60 && i < 90)
                {
                    cb3 = dataGrid_Copy1.Columns[0].GetCellContent(dataGrid_Copy1.Items[i - 60]) as CheckBox;
                }
                if (i >= 90 && i <= 120)
                {
                    cb4 = dataGrid_Copy2.Columns[0].GetCellContent(dataGrid_Copy2.Items[i - 90]) as CheckBox;
                }

                // GetCellContent can return null when the grid hasn't generated that row's visual
                // yet, so such a row is skipped instead of throwing.
                if (cb != null)
                {
                    if (cb.IsChecked == true)
                    {
                        data.Add(pathWay[i] + "+" + genes[i]);
                    }
                }
                if (cb2 != null)
                {
                    if (cb2.IsChecked == true)
                    {
                        data.Add(pathWay[i] + "+" + genes[i]);
                    }
                }
                if (cb3 != null)
                {
                    if (cb3.IsChecked == true)
                    {
                        data.Add(pathWay[i] + "+" + genes[i]);
                    }
                }
                if (cb4 != null)
                {
                    if (cb4.IsChecked == true)
                    {
                        data.Add(pathWay[i] + "+" + genes[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the whole human table into the four grids and rebuilds pathWay and genes from it.
        /// Called by the constructor and by the reset button, and it queries the database on every
        /// call.
        /// </summary>
        public void set_table()
        {

            System.Data.DataTable tb = readMysql();
            ArrayList arr = new ArrayList();
            // Each row is flattened into one semicolon-joined string and split again below, so
            // strArr[0] is the first column and strArr[1] the second; a semicolon inside either
            // value would shift the fields that follow.
            foreach (DataRow row in tb.Rows)
                arr.Add(string.Join(";", row.ItemArray.Select(item => item.ToString())));
            // Four tables with the same three columns, one per grid page; each is bound through
            // its DefaultView at the end.
            DataTable page1 = new DataTable();
            page1.Columns.Add("PCR_Cat_No", typeof(string));
            page1.Columns.Add("PathwayDisease_Name", typeof(string));
            page1.Columns.Add("Genelist", typeof(string));
            DataTable page2 = new DataTable();
            page2.Columns.Add("PCR_Cat_No", typeof(string));
            page2.Columns.Add("PathwayDisease_Name", typeof(string));
            page2.Columns.Add("Genelist", typeof(string));
            DataTable page3 = new DataTable();
            page3.Columns.Add("PCR_Cat_No", typeof(string));
            page3.Columns.Add("PathwayDisease_Name", typeof(string));
            page3.Columns.Add("Genelist", typeof(string));
            DataTable page4 = new DataTable();
            page4.Columns.Add("PCR_Cat_No", typeof(string));
            page4.Columns.Add("PathwayDisease_Name", typeof(string));
            page4.Columns.Add("Genelist", typeof(string));
            pathWay = new List<string>();
            genes = new List<string>();
            for (int i = 0; i < arr.Count; i++)
            {
                string[] strArr = arr[i].ToString().Split(';');
                Console.WriteLine("{0}", strArr[0]);

                // Order matters: the patterns holding a quote must go before quotes are stripped.
                // Trace for c("A", "B"): neither of the first three patterns occurs, removing
                // quotes gives c(A, B), removing "c(" gives A, B) and removing ")" leaves A, B.
                strArr[1] = strArr[1].Replace(",\"", "");
                strArr[1] = strArr[1].Replace(", NA\"", "");
                strArr[1] = strArr[1].Replace(",NA", "");
                strArr[1] = strArr[1].Replace("\"", "");
                strArr[1] = strArr[1].Replace("c(", "");
                strArr[1] = strArr[1].Replace(")", "");
                Console.WriteLine("{0}", strArr[1]);
                // The species tag becomes "+" so the pathway value splits into catalog number and
                // name, and this "+" form is what goes into pathWay. For example "X1_Human_Y"
                // becomes "X1+Y", giving columns X1 and Y. A value without the tag yields a
                // one-element array and renameStrArr[1] throws IndexOutOfRangeException; a name
                // that itself contains "+" is cut at that point.
                strArr[0] = strArr[0].Replace("_Human_", "+");
                string[] renameStrArr = strArr[0].Split('+');
                // Rows are dealt onto pages by position: 0-29, 30-59, 60-89, then 90-120 on the
                // fourth. Rows past 120 land on no page but are still added to pathWay and genes
                // below and counted in the label.
                if (i < 30)
                {
                    page1.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 30 && i < 60)
                {
                    page2.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 60 && i < 90)
                {
                    page3.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 90 && i <= 120)
                {
                    page4.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }


                // Added for every row whatever its page, so a list index always equals the row's
                // position in the query result.
                pathWay.Add(strArr[0]);
                genes.Add(strArr[1]);
                Console.WriteLine(pathWay.Count);
                Console.WriteLine(genes.Count);
            }

            // Counts every returned row, including any that no page shows.
            label.Content = "Total list: " + genes.Count.ToString() + " ea";
            dataGrid.ItemsSource = page1.DefaultView; // first table
            dataGrid_Copy.ItemsSource = page2.DefaultView;
            dataGrid_Copy1.ItemsSource = page3.DefaultView;
            dataGrid_Copy2.ItemsSource = page4.DefaultView;
            Console.WriteLine("End");


        }
        /// <summary>
        /// Collects checked rows while the full human table is shown. Row i of the k-th grid (k
        /// from 0) maps to list index i + 30k, so row 5 of dataGrid_Copy1 gives index 65. The loop
        /// reads rows 0 to 29 of all four grids, so each must hold at least 30 items, which needs
        /// 120 rows in the table; otherwise Items[i] throws ArgumentOutOfRangeException.
        /// </summary>
        public void pathWayAndGeneList()
        {
            data = new List<string>();


            for (int i = 0; i < 30; i++)
            {
                CheckBox cb = dataGrid.Columns[0].GetCellContent(dataGrid.Items[i]) as CheckBox;
                CheckBox cb2 = dataGrid_Copy.Columns[0].GetCellContent(dataGrid_Copy.Items[i]) as CheckBox;
                CheckBox cb3 = dataGrid_Copy1.Columns[0].GetCellContent(dataGrid_Copy1.Items[i]) as CheckBox;
                CheckBox cb4 = dataGrid_Copy2.Columns[0].GetCellContent(dataGrid_Copy2.Items[i]) as CheckBox;
                // Boxes are appended grid by grid within each row index, so data comes out ordered
                // by row then page rather than by overall position: entries 0, 30, 60, 90, then 1,
                // 31 and so on.
                if (cb != null)
                {
                    if (cb.IsChecked == true)
                    {
                        data.Add(pathWay[i] + "+" + genes[i]);
                    }
                }
                if (cb2 != null)
                {
                    if (cb2.IsChecked == true)
                    {
                        data.Add(pathWay[i + 30] + "+" + genes[i + 30]);
                    }
                }
                if (cb3 != null)
                {
                    if (cb3.IsChecked == true)
                    {
                        data.Add(pathWay[i + 60] + "+" + genes[i + 60]);
                    }
                }
                if (cb4 != null)
                {
                    if (cb4.IsChecked == true)
                    {
                        data.Add(pathWay[i + 90] + "+" + genes[i + 90]);
                    }
                }


            }

        }




        /// <summary>
        /// Parses a semicolon-separated text file into a DataTable: the first line supplies trimmed
        /// column names and each later line becomes a row of untrimmed strings. An empty file makes
        /// the first ReadLine return null and the Split throw; repeated header names make
        /// Columns.Add throw DuplicateNameException.
        /// </summary>
        public DataTable readCSV(string filePath)
        {

            DataTable dt = new DataTable();

            using (StreamReader sr = new StreamReader(filePath))
            {
                string line = sr.ReadLine();
                string[] fields = line.Split(';');

                foreach (string column in fields)
                {
                    dt.Columns.Add(column.Trim());
                }

                // Peek returns -1 only at end of stream, so a blank line before the end still adds
                // a row whose first field is an empty string.
                while (sr.Peek() >= 0)
                {
                    line = sr.ReadLine();
                    fields = line.Split(';');
                    // A line with more fields than there are columns makes Rows.Add throw
                    // ArgumentException; a shorter line leaves the remaining columns at their
                    // default value.
                    dt.Rows.Add(fields);
                }
            }

            // The parsed table is also kept in the public field, replacing any earlier one.
            this.dataTable = dt;
            return dt;

        }
        /// <summary>
        /// Returns every row of PCR_Human. Fill opens the connection itself when it is closed and
        /// closes it again afterwards, so no explicit Open is needed; set_table relies on the first
        /// two columns of this result.
        /// </summary>
        private System.Data.DataTable readMysql()
        {
            conn = new MySqlConnection(strConn);
            MySqlDataAdapter sda = new MySqlDataAdapter("SELECT *FROM PCR_Human", conn);
            System.Data.DataTable dt = new System.Data.DataTable();

            sda.Fill(dt);
            return dt;
        }

        /// <summary>
        /// Search button of the human tab: swaps in the filtered rows and marks the view as
        /// filtered for the OK handler.
        /// </summary>
        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            string str = textBox.Text;
            // Spaces become underscores before the query. In a LIKE pattern "_" matches any single
            // character, so "cell cycle" finds "cell_cycle" as well as "cell cycle" or
            // "cell-cycle".
            str = str.Replace(" ", "_");
            set_table2(str);
            buttonClicked = 1;
        }

        /// <summary>
        /// Same cleaning and paging as set_table, but over the rows matching str, and it first
        /// selects the first tab of tabControl1 so the user lands on the start of the results. An
        /// empty result leaves all four grids empty and the label at 0.
        /// </summary>
        public void set_table2(string str)
        {

            System.Data.DataTable tb = readMysql2(str);
            tabControl1.SelectedIndex = 0;
            ArrayList arr = new ArrayList();
            foreach (DataRow row in tb.Rows)
                arr.Add(string.Join(";", row.ItemArray.Select(item => item.ToString())));
            DataTable page1 = new DataTable();
            page1.Columns.Add("PCR_Cat_No", typeof(string));
            page1.Columns.Add("PathwayDisease_Name", typeof(string));
            page1.Columns.Add("Genelist", typeof(string));
            DataTable page2 = new DataTable();
            page2.Columns.Add("PCR_Cat_No", typeof(string));
            page2.Columns.Add("PathwayDisease_Name", typeof(string));
            page2.Columns.Add("Genelist", typeof(string));
            DataTable page3 = new DataTable();
            page3.Columns.Add("PCR_Cat_No", typeof(string));
            page3.Columns.Add("PathwayDisease_Name", typeof(string));
            page3.Columns.Add("Genelist", typeof(string));
            DataTable page4 = new DataTable();
            page4.Columns.Add("PCR_Cat_No", typeof(string));
            page4.Columns.Add("PathwayDisease_Name", typeof(string));
            page4.Columns.Add("Genelist", typeof(string));
            pathWay = new List<string>();
            genes = new List<string>();
            for (int i = 0; i < arr.Count; i++)
            {
                string[] strArr = arr[i].ToString().Split(';');
                Console.WriteLine("{0}", strArr[0]);
                strArr[1] = strArr[1].Replace(",\"", "");
                strArr[1] = strArr[1].Replace(", NA\"", "");
                strArr[1] = strArr[1].Replace(",NA", "");
                strArr[1] = strArr[1].Replace("\"", "");
                strArr[1] = strArr[1].Replace("c(", "");
                strArr[1] = strArr[1].Replace(")", "");
                Console.WriteLine("{0}", strArr[1]);
                strArr[0] = strArr[0].Replace("_Human_", "+");
                string[] renameStrArr = strArr[0].Split('+');
                if (i < 30)
                {
                    page1.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 30 && i < 60)
                {
                    page2.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 60 && i < 90)
                {
                    page3.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 90 && i <= 120)
                {
                    page4.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }

                pathWay.Add(strArr[0]);
                genes.Add(strArr[1]);
                Console.WriteLine(pathWay.Count);
                Console.WriteLine(genes.Count);

            }

            label.Content = "Total list: " + genes.Count.ToString() + " ea";
            dataGrid.ItemsSource = page1.DefaultView; // first table
            dataGrid_Copy.ItemsSource = page2.DefaultView;
            dataGrid_Copy1.ItemsSource = page3.DefaultView;
            dataGrid_Copy2.ItemsSource = page4.DefaultView;
            Console.WriteLine("End");


        }
        /// <summary>
        /// Returns the rows whose pathway or geneList contains str. The value goes in as a
        /// parameter wrapped in % on both sides, so "p53" becomes "%p53%"; a "%" or "_" typed by
        /// the user still acts as a wildcard, and an empty str gives "%%", which matches every row
        /// with a non-null value in either column.
        /// </summary>
        private System.Data.DataTable readMysql2(string str)
        {
            conn = new MySqlConnection(strConn);

            DataTable dt = new DataTable();
            MySqlDataAdapter sda = new MySqlDataAdapter("SELECT *FROM PCR_Human where pathway like @search OR geneList like @search;", conn);
            // @search appears twice in the query and this one parameter supplies both places.
            sda.SelectCommand.Parameters.AddWithValue("@search", "%" + str + "%");
            sda.Fill(dt);
            conn.Close();
            return dt;

        }
        /// <summary>
        /// Reset button: reloads the full table, clears the search text and sets the flag back so
        /// OK uses fixed page offsets again.
        /// </summary>
        private void Button4_Click(object sender, RoutedEventArgs e)
        {
            set_table();
            textBox.Text = "";
            buttonClicked = 0;
            
        }


        /// <summary>
        /// Pressing Enter in the search box does the same as the search button; other keys are
        /// ignored.
        /// </summary>
        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Return)
            {
                string str = textBox.Text;
                str = str.Replace(" ", "_");
                set_table2(str);
                buttonClicked = 1;

            }
        }

        /// <summary>
        /// Returns every row of PCR_Mouse, with Fill handling the connection as in readMysql.
        /// </summary>
        private System.Data.DataTable readMysql_Mouse()
        {
            conn = new MySqlConnection(strConn);
            MySqlDataAdapter sda = new MySqlDataAdapter("SELECT *FROM PCR_Mouse", conn);
            System.Data.DataTable dt = new System.Data.DataTable();

            sda.Fill(dt);
            return dt;
        }
        /// <summary>
        /// Mouse version of set_table with a fifth page: rows 0-119 go 30 to a page, rows 120-129
        /// go to page5, and any later row reaches no grid but is still listed and counted.
        /// </summary>
        public void set_table_Mouse()
        {
            System.Data.DataTable tb = readMysql_Mouse();
            ArrayList arr = new ArrayList();
            foreach (DataRow row in tb.Rows)
                arr.Add(string.Join(";", row.ItemArray.Select(item => item.ToString())));
            DataTable page1 = new DataTable();
            page1.Columns.Add("PCR_Cat_No", typeof(string));
            page1.Columns.Add("PathwayDisease_Name", typeof(string));
            page1.Columns.Add("Genelist", typeof(string));
            DataTable page2 = new DataTable();
            page2.Columns.Add("PCR_Cat_No", typeof(string));
            page2.Columns.Add("PathwayDisease_Name", typeof(string));
            page2.Columns.Add("Genelist", typeof(string));
            DataTable page3 = new DataTable();
            page3.Columns.Add("PCR_Cat_No", typeof(string));
            page3.Columns.Add("PathwayDisease_Name", typeof(string));
            page3.Columns.Add("Genelist", typeof(string));
            DataTable page4 = new DataTable();
            page4.Columns.Add("PCR_Cat_No", typeof(string));
            page4.Columns.Add("PathwayDisease_Name", typeof(string));
            page4.Columns.Add("Genelist", typeof(string));
            DataTable page5 = new DataTable();
            page5.Columns.Add("PCR_Cat_No", typeof(string));
            page5.Columns.Add("PathwayDisease_Name", typeof(string));
            page5.Columns.Add("Genelist", typeof(string));
            pathWay_Mouse = new List<string>();
            genes_Mouse = new List<string>();
            for (int i = 0; i < arr.Count; i++)
            {
                string[] strArr = arr[i].ToString().Split(';');
                Console.WriteLine("{0}", strArr[0]);

                strArr[1] = strArr[1].Replace(",\"", "");
                strArr[1] = strArr[1].Replace(", NA\"", "");
                strArr[1] = strArr[1].Replace(",NA", "");
                strArr[1] = strArr[1].Replace("\"", "");
                strArr[1] = strArr[1].Replace("c(", "");
                strArr[1] = strArr[1].Replace(")", "");
                Console.WriteLine("{0}", strArr[1]);
                // Same split as the human table, but on the "_Mouse_" tag; a value without it
                // throws at renameStrArr[1].
                strArr[0] = strArr[0].Replace("_Mouse_", "+");
                string[] renameStrArr = strArr[0].Split('+');
                if (i < 30)
                {
                    page1.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 30 && i < 60)
                {
                    page2.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 60 && i < 90)
                {
                    page3.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 90 && i < 120)
                {
                    page4.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 120 && i <= 129)
                {
                    page5.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }

                pathWay_Mouse.Add(strArr[0]);
                genes_Mouse.Add(strArr[1]);
                Console.WriteLine(pathWay_Mouse.Count);
                Console.WriteLine(genes_Mouse.Count);


            }

            // The mouse tab has its own label and grids; the fifth page is bound to
            // dataGrid_Copy12.
            label_Copy.Content = "Total list: " + genes_Mouse.Count.ToString() + " ea";
            dataGrid1.ItemsSource = page1.DefaultView; // first table
            dataGrid_Copy3.ItemsSource = page2.DefaultView;
            dataGrid_Copy4.ItemsSource = page3.DefaultView;
            dataGrid_Copy5.ItemsSource = page4.DefaultView;
            dataGrid_Copy12.ItemsSource = page5.DefaultView;
            Console.WriteLine("End");


        }



        /// <summary>
        /// OK handler of the mouse tab, with the same flow as Button_Click but reading the mouse
        /// grids and lists. It writes the same shared data field and raises the same event as the
        /// other tabs.
        /// </summary>
        private void Button_Click_Mouse(object sender, RoutedEventArgs e)
        {
            if (buttonClicked_Mouse == 0)
            {
                pathWayAndGeneList_Mouse();
            }
            else {
                string str = textBox_Copy.Text;
                str = str.Replace(" ", "_");
                pathWayAndGeneList_Mouse2(str);
            }

            if (FormSendEvent != null)
            {
                FormSendEvent(data);
            }

            if (data.Count == 0)
            {
                MessageBox.Show("데이터 채크해주세요");
            }
            else
            {
                Window.GetWindow(this).Close();
            }
        }

        /// <summary>
        /// Collects checked mouse rows in the unfiltered view. Row i of the k-th grid maps to index
        /// i + 30k, so row 3 of the fifth grid gives 123. The first four grids must hold 30 items
        /// each; the fifth is read only as far as it has items, because set_table_Mouse puts at
        /// most 10 rows there.
        /// </summary>
        public void pathWayAndGeneList_Mouse()
        {
            data = new List<string>();
            CheckBox cb5 = null;

            for (int i = 0; i < 30; i++)
            {
                CheckBox cb = dataGrid1.Columns[0].GetCellContent(dataGrid1.Items[i]) as CheckBox;
                CheckBox cb2 = dataGrid_Copy3.Columns[0].GetCellContent(dataGrid_Copy3.Items[i]) as CheckBox;
                CheckBox cb3 = dataGrid_Copy4.Columns[0].GetCellContent(dataGrid_Copy4.Items[i]) as CheckBox;
                CheckBox cb4 = dataGrid_Copy5.Columns[0].GetCellContent(dataGrid_Copy5.Items[i]) as CheckBox;
                // Each row reads only its own box, and only rows the fifth page holds.
                cb5 = null;
                if (i < dataGrid_Copy12.Items.Count)
                    cb5 = dataGrid_Copy12.Columns[0].GetCellContent(dataGrid_Copy12.Items[i]) as CheckBox;
                if (cb != null)
                {
                    if (cb.IsChecked == true)
                    {
                        data.Add(pathWay_Mouse[i] + "+" + genes_Mouse[i]);
                    }
                }
                if (cb2 != null)
                {
                    if (cb2.IsChecked == true)
                    {
                        data.Add(pathWay_Mouse[i + 30] + "+" + genes_Mouse[i + 30]);
                    }
                }
                if (cb3 != null)
                {
                    if (cb3.IsChecked == true)
                    {
                        data.Add(pathWay_Mouse[i + 60] + "+" + genes_Mouse[i + 60]);
                    }
                }
                if (cb4 != null)
                {
                    if (cb4.IsChecked == true)
                    {
                        data.Add(pathWay_Mouse[i + 90] + "+" + genes_Mouse[i + 90]);
                    }
                }
                if (cb5 != null)
                {
                    if (cb5.IsChecked == true)
                    {
                        data.Add(pathWay_Mouse[i + 120] + "+" + genes_Mouse[i + 120]);
                    }
                }

            }

        }

        /// <summary>
        /// Filtered-view collector for the mouse tab. It walks every index of pathWay_Mouse and
        /// picks the grid by range as pathWayAndGeneList2 does. The fifth grid's box is held in
        /// cb4, and since every branch appends entry i, which variable holds it doesn't change what
        /// is added.
        /// </summary>
        private void pathWayAndGeneList_Mouse2(string str)
        {
            data = new List<string>();
            
            CheckBox cb = null;
            CheckBox cb2 = null;
            CheckBox cb3 = null;
            CheckBox cb4 = null;
            CheckBox cb5 = null;
            for (int i = 0; i < pathWay_Mouse.Count; i++)
            {
                // Each row reads only its own box.
                cb = cb2 = cb3 = cb4 = cb5 = null;
                if (i < 30)
                {
                    cb = dataGrid1.Columns[0].GetCellContent(dataGrid1.Items[i]) as CheckBox;
                }
                if (i >= 30 && i < 60)
                {
                    cb2 = dataGrid_Copy3.Columns[0].GetCellContent(dataGrid_Copy3.Items[i - 30]) as CheckBox;
                }
                if (i >= 60 && i < 90)
                {
                    cb3 = dataGrid_Copy4.Columns[0].GetCellContent(dataGrid_Copy4.Items[i - 60]) as CheckBox;
                }
                if (i >= 90 && i < 120)
                {
                    cb4 = dataGrid_Copy5.Columns[0].GetCellContent(dataGrid_Copy5.Items[i - 90]) as CheckBox;
                }
                // This bound matches set_table_Mouse2, whose fifth page takes rows 120 to 150;
                // later indices reach no grid.
                if (i >= 120 && i <= 150)
                {
                    cb4 = dataGrid_Copy12.Columns[0].GetCellContent(dataGrid_Copy12.Items[i - 120]) as CheckBox;
                }



                if (cb != null)
                {
                    if (cb.IsChecked == true)
                    {
                        data.Add(pathWay_Mouse[i] + "+" + genes_Mouse[i]);
                    }
                }
                if (cb2 != null)
                {
                    if (cb2.IsChecked == true)
                    {
                        data.Add(pathWay_Mouse[i] + "+" + genes_Mouse[i]);
                    }
                }
                if (cb3 != null)
                {
                    if (cb3.IsChecked == true)
                    {
                        data.Add(pathWay_Mouse[i] + "+" + genes_Mouse[i]);
                    }
                }
                if (cb4 != null)
                {
                    if (cb4.IsChecked == true)
                    {
                        data.Add(pathWay_Mouse[i] + "+" + genes_Mouse[i]);
                    }
                }
                if (cb5 != null)
                {
                    if (cb5.IsChecked == true)
                    {
                        data.Add(pathWay_Mouse[i] + "+" + genes_Mouse[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Mouse search button, working like Button3_Click on the mouse text box, table and flag.
        /// </summary>
        private void Button3_Click_Mouse(object sender, RoutedEventArgs e)
        {
            string str = textBox_Copy.Text;
            str = str.Replace(" ", "_");
            set_table_Mouse2(str);
            buttonClicked_Mouse = 1;
        }
        /// <summary>
        /// Mouse reset, working like Button4_Click on the mouse controls and flag.
        /// </summary>
        private void Button4_Click_Mouse(object sender, RoutedEventArgs e)
        {
            set_table_Mouse();
            textBox_Copy.Text = "";
            buttonClicked_Mouse = 0;
        }
        /// <summary>
        /// Mouse version of readMysql2: the same %-wrapped parameter, matched against pathway and
        /// geneList of PCR_Mouse.
        /// </summary>
        private System.Data.DataTable readMysql_Mouse2(string str)
        {
            conn = new MySqlConnection(strConn);

            DataTable dt = new DataTable();
            MySqlDataAdapter sda = new MySqlDataAdapter("SELECT *FROM PCR_Mouse where pathway like @search OR geneList like @search;", conn);
            sda.SelectCommand.Parameters.AddWithValue("@search", "%" + str + "%");
            sda.Fill(dt);
            conn.Close();
            return dt;

        }
        /// <summary>
        /// Mouse version of set_table2. Unlike set_table_Mouse, its fifth page takes rows 120 to
        /// 150, so filtered results can put up to 31 rows there.
        /// </summary>
        public void set_table_Mouse2(string str)
        {

            System.Data.DataTable tb = readMysql_Mouse2(str);
            // Selects the first tab of the mouse tab control before the new rows are bound.
            tabControl1_Copy.SelectedIndex = 0;
            ArrayList arr = new ArrayList();
            foreach (DataRow row in tb.Rows)
                arr.Add(string.Join(";", row.ItemArray.Select(item => item.ToString())));
            DataTable page1 = new DataTable();
            page1.Columns.Add("PCR_Cat_No", typeof(string));
            page1.Columns.Add("PathwayDisease_Name", typeof(string));
            page1.Columns.Add("Genelist", typeof(string));
            DataTable page2 = new DataTable();
            page2.Columns.Add("PCR_Cat_No", typeof(string));
            page2.Columns.Add("PathwayDisease_Name", typeof(string));
            page2.Columns.Add("Genelist", typeof(string));
            DataTable page3 = new DataTable();
            page3.Columns.Add("PCR_Cat_No", typeof(string));
            page3.Columns.Add("PathwayDisease_Name", typeof(string));
            page3.Columns.Add("Genelist", typeof(string));
            DataTable page4 = new DataTable();
            page4.Columns.Add("PCR_Cat_No", typeof(string));
            page4.Columns.Add("PathwayDisease_Name", typeof(string));
            page4.Columns.Add("Genelist", typeof(string));
            DataTable page5 = new DataTable();
            page5.Columns.Add("PCR_Cat_No", typeof(string));
            page5.Columns.Add("PathwayDisease_Name", typeof(string));
            page5.Columns.Add("Genelist", typeof(string));
            pathWay_Mouse = new List<string>();
            genes_Mouse = new List<string>();
            for (int i = 0; i < arr.Count; i++)
            {
                string[] strArr = arr[i].ToString().Split(';');
                Console.WriteLine("{0}", strArr[0]);
                strArr[1] = strArr[1].Replace(",\"", "");
                strArr[1] = strArr[1].Replace(", NA\"", "");
                strArr[1] = strArr[1].Replace(",NA", "");
                strArr[1] = strArr[1].Replace("\"", "");
                strArr[1] = strArr[1].Replace("c(", "");
                strArr[1] = strArr[1].Replace(")", "");
                Console.WriteLine("{0}", strArr[1]);
                strArr[0] = strArr[0].Replace("_Mouse_", "+");
                string[] renameStrArr = strArr[0].Split('+');
                if (i < 30)
                {
                    page1.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 30 && i < 60)
                {
                    page2.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 60 && i < 90)
                {
                    page3.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 90 && i < 120)
                {
                    page4.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 120 && i <= 150)
                {
                    page5.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }

                pathWay_Mouse.Add(strArr[0]);
                genes_Mouse.Add(strArr[1]);
                Console.WriteLine(pathWay_Mouse.Count);
                Console.WriteLine(genes_Mouse.Count);

            }

            label_Copy.Content = "Total list: " + genes_Mouse.Count.ToString() + " ea";
            dataGrid1.ItemsSource = page1.DefaultView; // first table
            dataGrid_Copy3.ItemsSource = page2.DefaultView;
            dataGrid_Copy4.ItemsSource = page3.DefaultView;
            dataGrid_Copy5.ItemsSource = page4.DefaultView;
            dataGrid_Copy12.ItemsSource = page5.DefaultView;
            Console.WriteLine("End");


        }
        /// <summary>
        /// Pressing Enter in the mouse search box runs the mouse search and sets the mouse flag.
        /// </summary>
        private void OnKeyDownHandler_Mouse(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Return)
            {
                string str = textBox_Copy.Text;
                str = str.Replace(" ", "_");
                set_table_Mouse2(str);
                buttonClicked_Mouse = 1;

            }
        }
        /// <summary>
        /// Returns every row of PCR_Rat, with Fill handling the connection as in readMysql.
        /// </summary>
        private System.Data.DataTable readMysql_Rat()
        {
            conn = new MySqlConnection(strConn);
            MySqlDataAdapter sda = new MySqlDataAdapter("SELECT *FROM PCR_Rat", conn);
            System.Data.DataTable dt = new System.Data.DataTable();

            sda.Fill(dt);
            return dt;
        }
        /// <summary>
        /// Rat version of set_table with six pages of 30 rows, from 0-29 up to 150-179. A row at
        /// position 180 or later reaches no grid but is still listed and counted.
        /// </summary>
        public void set_table_Rat()
        {
            System.Data.DataTable tb = readMysql_Rat();
            ArrayList arr = new ArrayList();
            foreach (DataRow row in tb.Rows)
                arr.Add(string.Join(";", row.ItemArray.Select(item => item.ToString())));
            DataTable page1 = new DataTable();
            page1.Columns.Add("PCR_Cat_No", typeof(string));
            page1.Columns.Add("PathwayDisease_Name", typeof(string));
            page1.Columns.Add("Genelist", typeof(string));
            DataTable page2 = new DataTable();
            page2.Columns.Add("PCR_Cat_No", typeof(string));
            page2.Columns.Add("PathwayDisease_Name", typeof(string));
            page2.Columns.Add("Genelist", typeof(string));
            DataTable page3 = new DataTable();
            page3.Columns.Add("PCR_Cat_No", typeof(string));
            page3.Columns.Add("PathwayDisease_Name", typeof(string));
            page3.Columns.Add("Genelist", typeof(string));
            DataTable page4 = new DataTable();
            page4.Columns.Add("PCR_Cat_No", typeof(string));
            page4.Columns.Add("PathwayDisease_Name", typeof(string));
            page4.Columns.Add("Genelist", typeof(string));
            DataTable page5 = new DataTable();
            page5.Columns.Add("PCR_Cat_No", typeof(string));
            page5.Columns.Add("PathwayDisease_Name", typeof(string));
            page5.Columns.Add("Genelist", typeof(string));
            DataTable page6 = new DataTable();
            page6.Columns.Add("PCR_Cat_No", typeof(string));
            page6.Columns.Add("PathwayDisease_Name", typeof(string));
            page6.Columns.Add("Genelist", typeof(string));
            pathWay_Rat = new List<string>();
            genes_Rat = new List<string>();
            for (int i = 0; i < arr.Count; i++)
            {
                string[] strArr = arr[i].ToString().Split(';');
                Console.WriteLine("{0}", strArr[0]);

                strArr[1] = strArr[1].Replace(",\"", "");
                strArr[1] = strArr[1].Replace(", NA\"", "");
                strArr[1] = strArr[1].Replace(",NA", "");
                strArr[1] = strArr[1].Replace("\"", "");
                strArr[1] = strArr[1].Replace("c(", "");
                strArr[1] = strArr[1].Replace(")", "");
                Console.WriteLine("{0}", strArr[1]);
                // Same split as the other species, on the "_Rat_" tag; a value without it throws
                // at renameStrArr[1].
                strArr[0] = strArr[0].Replace("_Rat_", "+");
                string[] renameStrArr = strArr[0].Split('+');
                if (i < 30)
                {
                    page1.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 30 && i < 60)
                {
                    page2.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 60 && i < 90)
                {
                    page3.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 90 && i < 120)
                {
                    page4.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 120 && i < 150)
                {
                    page5.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 150 && i < 180)
                {
                    page6.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }

                pathWay_Rat.Add(strArr[0]);
                genes_Rat.Add(strArr[1]);
                Console.WriteLine(pathWay_Rat.Count);
                Console.WriteLine(genes_Rat.Count);


            }

            // The rat tab has its own label and six grids; the fifth and sixth pages are bound to
            // dataGrid_Copy13 and dataGrid_Copy14.
            label_Copy1.Content = "Total list: " + genes_Rat.Count.ToString() + " ea";
            dataGrid2.ItemsSource = page1.DefaultView; // first table
            dataGrid_Copy6.ItemsSource = page2.DefaultView;
            dataGrid_Copy7.ItemsSource = page3.DefaultView;
            dataGrid_Copy8.ItemsSource = page4.DefaultView;
            dataGrid_Copy13.ItemsSource = page5.DefaultView;
            dataGrid_Copy14.ItemsSource = page6.DefaultView;
            Console.WriteLine("End");


        }



        /// <summary>
        /// OK handler of the rat tab, with the same flow as Button_Click but reading the rat grids
        /// and lists.
        /// </summary>
        private void Button_Click_Rat(object sender, RoutedEventArgs e)
        {
            if (buttonClicked_Rat == 0)
            {
                pathWayAndGeneList_Rat();
            }
            else {
                string str = textBox_Copy1.Text;
                str = str.Replace(" ", "_");
                pathWayAndGeneList_Rat2(str);
            }

            if (FormSendEvent != null)
            {
                FormSendEvent(data);
            }

            if (data.Count == 0)
            {
                MessageBox.Show("데이터 채크해주세요");
            }
            else
            {
                Window.GetWindow(this).Close();
            }

        }

        /// <summary>
        /// Unfiltered rat collector. Row i of the k-th grid maps to index i + 30k, so row 10 of
        /// dataGrid_Copy14 gives 160. The first five grids must hold at least 30 items each, which
        /// needs 150 rows in the table; the sixth is read only as far as it has items.
        /// </summary>
        public void pathWayAndGeneList_Rat()
        {
            data = new List<string>();
            CheckBox cb6 = null;

            for (int i = 0; i < 30; i++)
            {
                CheckBox cb = dataGrid2.Columns[0].GetCellContent(dataGrid2.Items[i]) as CheckBox;
                CheckBox cb2 = dataGrid_Copy6.Columns[0].GetCellContent(dataGrid_Copy6.Items[i]) as CheckBox;
                CheckBox cb3 = dataGrid_Copy7.Columns[0].GetCellContent(dataGrid_Copy7.Items[i]) as CheckBox;
                CheckBox cb4 = dataGrid_Copy8.Columns[0].GetCellContent(dataGrid_Copy8.Items[i]) as CheckBox;
                CheckBox cb5 = dataGrid_Copy13.Columns[0].GetCellContent(dataGrid_Copy13.Items[i]) as CheckBox;
                // Each row reads only its own box, and only rows the sixth page holds.
                cb6 = null;
                if (i < dataGrid_Copy14.Items.Count)
                    cb6 = dataGrid_Copy14.Columns[0].GetCellContent(dataGrid_Copy14.Items[i]) as CheckBox;
                if (cb != null)
                {
                    if (cb.IsChecked == true)
                    {
                        data.Add(pathWay_Rat[i] + "+" + genes_Rat[i]);
                    }
                }
                if (cb2 != null)
                {
                    if (cb2.IsChecked == true)
                    {
                        data.Add(pathWay_Rat[i + 30] + "+" + genes_Rat[i + 30]);
                    }
                }
                if (cb3 != null)
                {
                    if (cb3.IsChecked == true)
                    {
                        data.Add(pathWay_Rat[i + 60] + "+" + genes_Rat[i + 60]);
                    }
                }
                if (cb4 != null)
                {
                    if (cb4.IsChecked == true)
                    {
                        data.Add(pathWay_Rat[i + 90] + "+" + genes_Rat[i + 90]);
                    }
                }
                if (cb5 != null)
                {
                    if (cb5.IsChecked == true)
                    {
                        data.Add(pathWay_Rat[i + 120] + "+" + genes_Rat[i + 120]);
                    }
                }
                if (cb6 != null)
                {
                    if (cb6.IsChecked == true)
                    {
                        data.Add(pathWay_Rat[i + 150] + "+" + genes_Rat[i + 150]);
                    }
                }
            }


        }

        /// <summary>
        /// Filtered rat collector, walking every index of pathWay_Rat. Boxes from the fourth, fifth
        /// and sixth grids are all held in cb4; every branch appends entry i, so the result doesn't
        /// depend on which variable holds the box.
        /// </summary>
        private void pathWayAndGeneList_Rat2(string str)
        {
            data = new List<string>();
            
            CheckBox cb = null;
            CheckBox cb2 = null;
            CheckBox cb3 = null;
            CheckBox cb4 = null;
            CheckBox cb5 = null;
            CheckBox cb6 = null;
            for (int i = 0; i < pathWay_Rat.Count; i++)
            {
                // Each row reads only its own box.
                cb = cb2 = cb3 = cb4 = cb5 = cb6 = null;
                if (i < 30)
                {
                    cb = dataGrid2.Columns[0].GetCellContent(dataGrid2.Items[i]) as CheckBox;
                }
                if (i >= 30 && i < 60)
                {
                    cb2 = dataGrid_Copy6.Columns[0].GetCellContent(dataGrid_Copy6.Items[i - 30]) as CheckBox;
                }
                if (i >= 60 && i < 90)
                {
                    cb3 = dataGrid_Copy7.Columns[0].GetCellContent(dataGrid_Copy7.Items[i - 60]) as CheckBox;
                }
                if (i >= 90 && i < 120)
                {
                    cb4 = dataGrid_Copy8.Columns[0].GetCellContent(dataGrid_Copy8.Items[i - 90]) as CheckBox;
                }
                // These bounds follow set_table_Rat2: 120-149 for the fifth page and 150-179 for
                // the sixth; later indices reach no grid.
                if (i >= 120 && i < 150)
                {
                    cb4 = dataGrid_Copy13.Columns[0].GetCellContent(dataGrid_Copy13.Items[i - 120]) as CheckBox;
                }
                if (i >= 150 && i < 180)
                {
                    cb4 = dataGrid_Copy14.Columns[0].GetCellContent(dataGrid_Copy14.Items[i - 150]) as CheckBox;
                }



                if (cb != null)
                {
                    if (cb.IsChecked == true)
                    {
                        data.Add(pathWay_Rat[i] + "+" + genes_Rat[i]);
                    }
                }
                if (cb2 != null)
                {
                    if (cb2.IsChecked == true)
                    {
                        data.Add(pathWay_Rat[i] + "+" + genes_Rat[i]);
                    }
                }
                if (cb3 != null)
                {
                    if (cb3.IsChecked == true)
                    {
                        data.Add(pathWay_Rat[i] + "+" + genes_Rat[i]);
                    }
                }
                if (cb4 != null)
                {
                    if (cb4.IsChecked == true)
                    {
                        data.Add(pathWay_Rat[i] + "+" + genes_Rat[i]);
                    }
                }
                if (cb5 != null)
                {
                    if (cb5.IsChecked == true)
                    {
                        data.Add(pathWay_Rat[i] + "+" + genes_Rat[i]);
                    }
                }
                if (cb6 != null)
                {
                    if (cb6.IsChecked == true)
                    {
                        data.Add(pathWay_Rat[i] + "+" + genes_Rat[i]);
                    }
                }

            }
        }

        /// <summary>
        /// Rat search button, working like Button3_Click on the rat text box, table and flag.
        /// </summary>
        private void Button3_Click_Rat(object sender, RoutedEventArgs e)
        {
            string str = textBox_Copy1.Text;
            str = str.Replace(" ", "_");
            set_table_Rat2(str);
            buttonClicked_Rat = 1;
        }
        /// <summary>
        /// Rat reset, working like Button4_Click on the rat controls and flag.
        /// </summary>
        private void Button4_Click_Rat(object sender, RoutedEventArgs e)
        {
            set_table_Rat();
            textBox_Copy1.Text = "";
            buttonClicked_Rat = 0;
        }
        /// <summary>
        /// Rat version of readMysql2: the same %-wrapped parameter, matched against pathway and
        /// geneList of PCR_Rat.
        /// </summary>
        private System.Data.DataTable readMysql_Rat2(string str)
        {
            conn = new MySqlConnection(strConn);

            DataTable dt = new DataTable();
            MySqlDataAdapter sda = new MySqlDataAdapter("SELECT *FROM PCR_Rat where pathway like @search OR geneList like @search;", conn);
            sda.SelectCommand.Parameters.AddWithValue("@search", "%" + str + "%");
            sda.Fill(dt);
            conn.Close();
            return dt;

        }
        /// <summary>
        /// Rat version of set_table2, with the same six 30-row pages as set_table_Rat.
        /// </summary>
        public void set_table_Rat2(string str)
        {

            System.Data.DataTable tb = readMysql_Rat2(str);
            // Selects the first tab of the rat tab control before the new rows are bound.
            tabControl1_Copy1.SelectedIndex = 0;
            ArrayList arr = new ArrayList();
            foreach (DataRow row in tb.Rows)
                arr.Add(string.Join(";", row.ItemArray.Select(item => item.ToString())));
            DataTable page1 = new DataTable();
            page1.Columns.Add("PCR_Cat_No", typeof(string));
            page1.Columns.Add("PathwayDisease_Name", typeof(string));
            page1.Columns.Add("Genelist", typeof(string));
            DataTable page2 = new DataTable();
            page2.Columns.Add("PCR_Cat_No", typeof(string));
            page2.Columns.Add("PathwayDisease_Name", typeof(string));
            page2.Columns.Add("Genelist", typeof(string));
            DataTable page3 = new DataTable();
            page3.Columns.Add("PCR_Cat_No", typeof(string));
            page3.Columns.Add("PathwayDisease_Name", typeof(string));
            page3.Columns.Add("Genelist", typeof(string));
            DataTable page4 = new DataTable();
            page4.Columns.Add("PCR_Cat_No", typeof(string));
            page4.Columns.Add("PathwayDisease_Name", typeof(string));
            page4.Columns.Add("Genelist", typeof(string));
            DataTable page5 = new DataTable();
            page5.Columns.Add("PCR_Cat_No", typeof(string));
            page5.Columns.Add("PathwayDisease_Name", typeof(string));
            page5.Columns.Add("Genelist", typeof(string));
            DataTable page6 = new DataTable();
            page6.Columns.Add("PCR_Cat_No", typeof(string));
            page6.Columns.Add("PathwayDisease_Name", typeof(string));
            page6.Columns.Add("Genelist", typeof(string));
            pathWay_Rat = new List<string>();
            genes_Rat = new List<string>();
            for (int i = 0; i < arr.Count; i++)
            {
                string[] strArr = arr[i].ToString().Split(';');
                Console.WriteLine("{0}", strArr[0]);
                strArr[1] = strArr[1].Replace(",\"", "");
                strArr[1] = strArr[1].Replace(", NA\"", "");
                strArr[1] = strArr[1].Replace(",NA", "");
                strArr[1] = strArr[1].Replace("\"", "");
                strArr[1] = strArr[1].Replace("c(", "");
                strArr[1] = strArr[1].Replace(")", "");
                Console.WriteLine("{0}", strArr[1]);
                strArr[0] = strArr[0].Replace("_Rat_", "+");
                string[] renameStrArr = strArr[0].Split('+');
                if (i < 30)
                {
                    page1.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 30 && i < 60)
                {
                    page2.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 60 && i < 90)
                {
                    page3.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 90 && i < 120)
                {
                    page4.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 120 && i < 150)
                {
                    page5.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }
                else if (i >= 150 && i < 180)
                {
                    page6.Rows.Add(new object[] { renameStrArr[0], renameStrArr[1], strArr[1] });
                }

                pathWay_Rat.Add(strArr[0]);
                genes_Rat.Add(strArr[1]);
                Console.WriteLine(pathWay_Rat.Count);
                Console.WriteLine(genes_Rat.Count);

            }

            label_Copy1.Content = "Total list: " + genes_Rat.Count.ToString() + " ea";
            dataGrid2.ItemsSource = page1.DefaultView; // first table
            dataGrid_Copy6.ItemsSource = page2.DefaultView;
            dataGrid_Copy7.ItemsSource = page3.DefaultView;
            dataGrid_Copy8.ItemsSource = page4.DefaultView;
            dataGrid_Copy13.ItemsSource = page5.DefaultView;
            dataGrid_Copy14.ItemsSource = page6.DefaultView;
            Console.WriteLine("End");


        }
        /// <summary>
        /// Pressing Enter in the rat search box runs the rat search and sets the rat flag.
        /// </summary>
        private void OnKeyDownHandler_Rat(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Return)
            {
                string str = textBox_Copy1.Text;
                str = str.Replace(" ", "_");
                set_table_Rat2(str);
                buttonClicked_Rat = 1;

            }
        }
    }
}
