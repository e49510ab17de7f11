/*
 * Shows a four-set Venn diagram whose per-region up, down and contra counts come from an
 * IVennDiagramModel, and turns right-clicks on the diagram into filters on the add-in's current
 * report. SetModel copies names and counts into plain properties and then resets the DataContext
 * so the XAML bindings pick them up. Right-clicking a region opens a context menu and records the
 * clicked shape in selectRegion. The menu's click handlers read that shape to pick the gene set.
 * SetModel must run before any handler or FilterAllRegionGenes, because they all use the model
 * field, and another menu item saves the rendered control as a JPEG.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace ExcelAddIn1.Controls
{
    public partial class VennGraph_4 : UserControl, IVennGraphController
    {
        /// <summary>
        /// Null until SetModel is called, and every filter handler dereferences it without a check.
        /// </summary>
        IVennDiagramModel model;

        public VennGraph_4()
        {
            InitializeComponent();
            // Binds the XAML to this control's own properties, which SetModel fills later.
            this.DataContext = this;

            // The background opens cmMenu and clears the selection, the four single-set regions
            // share cmMenuA, and the overlap regions share cmMenuB.
            mBackground.MouseRightButtonUp += OnOpenMenu;
            RegionA.MouseRightButtonUp += OnOpenMenuA;
            RegionB.MouseRightButtonUp += OnOpenMenuA;
            RegionC.MouseRightButtonUp += OnOpenMenuA;
            RegionD.MouseRightButtonUp += OnOpenMenuA;
            // These are the overlap regions, and they are the only ones given contra counts in
            // SetModel.
            RegionAB.MouseRightButtonUp += OnOpenMenuB;
            RegionAC.MouseRightButtonUp += OnOpenMenuB;
            RegionAD.MouseRightButtonUp += OnOpenMenuB;
            RegionBC.MouseRightButtonUp += OnOpenMenuB;
            RegionBD.MouseRightButtonUp += OnOpenMenuB;
            RegionCD.MouseRightButtonUp += OnOpenMenuB;
            RegionABC.MouseRightButtonUp += OnOpenMenuB;
            RegionABD.MouseRightButtonUp += OnOpenMenuB;
            RegionACD.MouseRightButtonUp += OnOpenMenuB;
            RegionBCD.MouseRightButtonUp += OnOpenMenuB;
            RegionABCD.MouseRightButtonUp += OnOpenMenuB;
        }

        /// <summary>
        /// Needs SampleNames to hold at least four entries, since indexes 0 to 3 become sets A to
        /// D, and fewer entries make the indexing throw.
        /// </summary>
        public void SetModel(IVennDiagramModel model)
        {
            this.model = model;

            // Legend text joins the set letter and the sample name, so a name "Ctrl" shows as "A -
            // Ctrl".
            TSampleA = "A - " + model.SampleNames[0];
            TSampleB = "B - " + model.SampleNames[1];
            TSampleC = "C - " + model.SampleNames[2];
            TSampleD = "D - " + model.SampleNames[3];
            TSampleAVisibility = Visibility.Visible;
            TSampleBVisibility = Visibility.Visible;
            TSampleCVisibility = Visibility.Visible;
            TSampleDVisibility = Visibility.Visible;
            SampleAName = model.SampleNames[0];
            SampleBName = model.SampleNames[1];
            SampleCName = model.SampleNames[2];
            SampleDName = model.SampleNames[3];
            // Keys here are the same letter strings that the click handlers get by stripping
            // "Region" from a shape's name, so a count and its filter refer to the same region.
            A_UpCount = model.GetUpCount("A").ToString();
            A_DnCount = model.GetDnCount("A").ToString();
            B_UpCount = model.GetUpCount("B").ToString();
            B_DnCount = model.GetDnCount("B").ToString();
            C_UpCount = model.GetUpCount("C").ToString();
            C_DnCount = model.GetDnCount("C").ToString();
            D_UpCount = model.GetUpCount("D").ToString();
            D_DnCount = model.GetDnCount("D").ToString();

            // Pairwise overlaps also get a contra count, which the single-set regions above do not
            // have.
            AB_UpCount = model.GetUpCount("AB").ToString();
            AB_DnCount = model.GetDnCount("AB").ToString();
            AB_ContraCount = model.GetContraCount("AB").ToString();
            AC_UpCount = model.GetUpCount("AC").ToString();
            AC_DnCount = model.GetDnCount("AC").ToString();
            AC_ContraCount = model.GetContraCount("AC").ToString();
            AD_UpCount = model.GetUpCount("AD").ToString();
            AD_DnCount = model.GetDnCount("AD").ToString();
            AD_ContraCount = model.GetContraCount("AD").ToString();
            BC_UpCount = model.GetUpCount("BC").ToString();
            BC_DnCount = model.GetDnCount("BC").ToString();
            BC_ContraCount = model.GetContraCount("BC").ToString();
            BD_UpCount = model.GetUpCount("BD").ToString();
            BD_DnCount = model.GetDnCount("BD").ToString();
            BD_ContraCount = model.GetContraCount("BD").ToString();
            CD_UpCount = model.GetUpCount("CD").ToString();
            CD_DnCount = model.GetDnCount("CD").ToString();
            CD_ContraCount = model.GetContraCount("CD").ToString();

            // The three-way and four-way overlaps follow the same up, down and contra pattern as
            // the pairs.
            ABC_UpCount = model.GetUpCount("ABC").ToString();
            ABC_DnCount = model.GetDnCount("ABC").ToString();
            ABC_ContraCount = model.GetContraCount("ABC").ToString();
            ABD_UpCount = model.GetUpCount("ABD").ToString();
            ABD_DnCount = model.GetDnCount("ABD").ToString();
            ABD_ContraCount = model.GetContraCount("ABD").ToString();
            ACD_UpCount = model.GetUpCount("ACD").ToString();
            ACD_DnCount = model.GetDnCount("ACD").ToString();
            ACD_ContraCount = model.GetContraCount("ACD").ToString();
            BCD_UpCount = model.GetUpCount("BCD").ToString();
            BCD_DnCount = model.GetDnCount("BCD").ToString();
            BCD_ContraCount = model.GetContraCount("BCD").ToString();
            ABCD_UpCount = model.GetUpCount("ABCD").ToString();
            ABCD_DnCount = model.GetDnCount("ABCD").ToString();
            ABCD_ContraCount = model.GetContraCount("ABCD").ToString();

            // The properties raise no change, so the bindings are made to read them again.
            this.DataContext = null;
            this.DataContext = this;
        }

        /// <summary>
        /// Filters the report to every gene in the diagram by passing an empty key, and unlike the
        /// region handlers it leaves the GO and sample selections as they are.
        /// </summary>
        public void FilterAllRegionGenes()
        {
            var allGenes = model.GetAllGenes("");
            Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(allGenes.ToArray(), true);
        }


        /// <summary>
        /// These are plain auto-properties, so a new value set after SetModel reaches the screen
        /// only once the DataContext is reset again.
        /// </summary>
        public string TSampleA { get; set; }
        public string TSampleB { get; set; }
        public string TSampleC { get; set; }
        public string TSampleD { get; set; }
        public Visibility TSampleAVisibility { get; set; }
        public Visibility TSampleBVisibility { get; set; }
        public Visibility TSampleCVisibility { get; set; }
        public Visibility TSampleDVisibility { get; set; }
        public string SampleAName { get; set; }
        public string SampleBName { get; set; }
        public string SampleCName { get; set; }
        public string SampleDName { get; set; }
        /// <summary>
        /// Counts are stored as strings so the text bindings can show them without a converter.
        /// </summary>
        public string A_UpCount { get; set; }
        public string A_DnCount { get; set; }
        public string B_UpCount { get; set; }
        public string B_DnCount { get; set; }
        public string C_UpCount { get; set; }
        public string C_DnCount { get; set; }
        public string D_UpCount { get; set; }
        public string D_DnCount { get; set; }
        public string AB_UpCount { get; set; }
        public string AB_DnCount { get; set; }
        public string AB_ContraCount { get; set; }
        public string AC_UpCount { get; set; }
        public string AC_DnCount { get; set; }
        public string AC_ContraCount { get; set; }
        public string AD_UpCount { get; set; }
        public string AD_DnCount { get; set; }
        public string AD_ContraCount { get; set; }
        public string BC_UpCount { get; set; }
        public string BC_DnCount { get; set; }
        public string BC_ContraCount { get; set; }
        public string BD_UpCount { get; set; }
        public string BD_DnCount { get; set; }
        public string BD_ContraCount { get; set; }
        public string CD_UpCount { get; set; }
        public string CD_DnCount { get; set; }
        public string CD_ContraCount { get; set; }
        public string ABC_UpCount { get; set; }
        public string ABC_DnCount { get; set; }
        public string ABC_ContraCount { get; set; }
        public string ABD_UpCount { get; set; }
        public string ABD_DnCount { get; set; }
        public string ABD_ContraCount { get; set; }
        public string ACD_UpCount { get; set; }
        public string ACD_DnCount { get; set; }
        public string ACD_ContraCount { get; set; }
        public string BCD_UpCount { get; set; }
        public string BCD_DnCount { get; set; }
        public string BCD_ContraCount { get; set; }
        public string ABCD_UpCount { get; set; }
        public string ABCD_DnCount { get; set; }
        public string ABCD_ContraCount { get; set; }

        /// <summary>
        /// Holds the shape last right-clicked, or null after a right-click on the background, and
        /// it is shared by the menu openers and the click handlers.
        /// </summary>
        Shape selectRegion;
        void OnOpenMenu(object sender, MouseButtonEventArgs e)
        {
            // FindResource throws if the key is not found, so each menu key must exist in the
            // control's resources.
            ContextMenu cm = this.FindResource("cmMenu") as ContextMenu;
            cm.PlacementTarget = sender as Button;
            cm.IsOpen = true;
            // A null selection makes OnAll_Click filter the whole diagram and makes the Up, Dn and
            // Contra handlers return without doing anything.
            selectRegion = null;
        }
        void OnOpenMenuA(object sender, MouseButtonEventArgs e)
        {
            ContextMenu cm = this.FindResource("cmMenuA") as ContextMenu;
            cm.PlacementTarget = sender as Button;
            cm.IsOpen = true;
            // Remembers which single-set region opened the menu so the item chosen next can find
            // its key.
            selectRegion = sender as Shape;
        }
        void OnOpenMenuB(object sender, MouseButtonEventArgs e)
        {
            ContextMenu cm = this.FindResource("cmMenuB") as ContextMenu;
            cm.PlacementTarget = sender as Button;
            cm.IsOpen = true;
            // Same as for single-set regions, but for overlaps, so the item handlers work the same
            // way for both menus.
            selectRegion = sender as Shape;
        }

        private void OnUp_Click(object sender, RoutedEventArgs e)
        {
            // With no region chosen there is no key, so nothing is filtered.
            if (selectRegion == null) return;
            // Resets the GO and sample selections before the report is filtered to the region's
            // genes.
            Globals.ExDEGAAddIn.GetGOTool(ExDEGA.Properties.Resources.STR_DEFAULTSHEETNAME).SelectGOClear();
            Globals.ExDEGAAddIn.GetAnalysisTool(ExDEGA.Properties.Resources.STR_DEFAULTSHEETNAME).UnSelectSample();
            
            // Drops the first six characters, which is the length of "region", so "RegionAB"
            // becomes "AB" even though the case of the R differs, because Remove counts characters
            // and does not compare them.
            string key = selectRegion.Name.Remove(0, "region".Length);
            var upGenes = model.GetUpGenes(key);
            // Hands the gene array to the report filter, the same call every handler here ends
            // with.
            Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(upGenes.ToArray(), true);
        }
        
        private void OnContra_Click(object sender, RoutedEventArgs e)
        {
            if (selectRegion == null) return;
            Globals.ExDEGAAddIn.GetGOTool(ExDEGA.Properties.Resources.STR_DEFAULTSHEETNAME).SelectGOClear();
            Globals.ExDEGAAddIn.GetAnalysisTool(ExDEGA.Properties.Resources.STR_DEFAULTSHEETNAME).UnSelectSample();

            string key = selectRegion.Name.Remove(0, "region".Length);
            // Same flow as OnUp_Click, but it asks the model for the region's contra genes.
            var contraGenes = model.GetContraGenes(key);
            Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(contraGenes.ToArray(), true);
        }

        private void OnDn_Click(object sender, RoutedEventArgs e)
        {

            if (selectRegion == null) return;
            Globals.ExDEGAAddIn.GetGOTool(ExDEGA.Properties.Resources.STR_DEFAULTSHEETNAME).SelectGOClear();
            Globals.ExDEGAAddIn.GetAnalysisTool(ExDEGA.Properties.Resources.STR_DEFAULTSHEETNAME).UnSelectSample();

            string key = selectRegion.Name.Remove(0, "region".Length);
            // Same flow again, this time with the region's down genes.
            var dnGenes = model.GetDnGenes(key);
            Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(dnGenes.ToArray(), true);
        }

        private void OnAll_Click(object sender, RoutedEventArgs e)
        {

            // A background right-click filters to all genes with an empty key, skipping the GO and
            // sample resets done in the region branch.
            if (selectRegion == null) {
                Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(model.GetAllGenes("").ToArray(), true);
            } else {
                Globals.ExDEGAAddIn.GetGOTool(ExDEGA.Properties.Resources.STR_DEFAULTSHEETNAME).SelectGOClear();
                Globals.ExDEGAAddIn.GetAnalysisTool(ExDEGA.Properties.Resources.STR_DEFAULTSHEETNAME).UnSelectSample();

                string key = selectRegion.Name.Remove(0, "region".Length);
                var allGenes = model.GetAllGenes(key);
                Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(allGenes.ToArray(), true);
            }
        }

        /// <summary>
        /// Renders the control as it currently looks and writes it to a JPEG file the user picks.
        /// </summary>
        private void OnSaveGraphWithImage(object sender, RoutedEventArgs e)
        {
		    // SaveFileDialogの作成
            var sfd = new System.Windows.Forms.SaveFileDialog();

            //[ファイルの種類]に表示される選択肢
            sfd.Filter = "Image Files (*.jpg)|*.jpg";

            // ダイアログボックスを閉じる前に現在のディレクトリを復元する
            sfd.RestoreDirectory = true;

            // ダイアログを表示する
            if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                // A file that cannot be written (locked or read-only) is reported instead of escaping.
                try
                {
                    Stream stream;
                    // OpenFile creates or overwrites the chosen file, and it is checked against
                    // null before use.
                    if ((stream = sfd.OpenFile()) != null) {

                        //描画先とするBitmapSourceを作成
                        var width = (int)this.ActualWidth;
                        // The size is truncated to whole pixels, so an ActualWidth of 400.7
                        // becomes 400.
                        var height = (int)this.ActualHeight;
                        // At 96 DPI one device-independent unit maps to one pixel, so the image
                        // matches the on-screen layout size.
                        var rtb = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);

                        //描画
                        rtb.Render(this);
                        // Freezing makes the bitmap read-only before it is wrapped in a frame for
                        // the encoder.
                        rtb.Freeze();

                        //エンコーダの取得
                        JpegBitmapEncoder jpegEncoder = new JpegBitmapEncoder();

                        //作成したBitmapSourceをエンコーダに渡す
                        jpegEncoder.Frames.Add(BitmapFrame.Create(rtb));

                        //エンコーダに応じた形式で書き出し
                        jpegEncoder.Save(stream);
                        // Closing the stream finishes the write to the chosen file.
                        stream.Close();
                    }
                }
                catch (System.Exception excep)
                {
                    // Shows the exception text in a message box titled with the add-in name, and
                    // the control stays open.
                    MessageBox.Show(excep.Message, "ExDEGA");
                }
            }
        }
    }
}
