/*
 * Shows a two-sample Venn diagram of gene counts, and a right-click on one of its regions can
 * filter the current report to that region's genes. SetModel must run before any menu click,
 * because it stores the model that every handler reads. It also copies the counts into plain
 * string properties that the markup binds to through DataContext. A right-click opens one of three
 * context menus and records the clicked shape in selectRegion. The menu's click handlers then turn
 * that shape's name into a region key, get the matching genes from the model and pass them to the
 * report filter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace ExcelAddIn1.Controls
{
	public partial class VennGraph_2 : UserControl, IVennGraphController
	{
		public VennGraph_2()
		{
			this.InitializeComponent();

			// Binding paths in the markup resolve against this control's own properties.
			this.DataContext = this;

			this.mBackground.MouseRightButtonUp += OnOpenMenu;
			// Both single-sample regions share one menu and the overlap region uses another;
			// either way the clicked shape becomes the selected region.
			this.RegionA.MouseRightButtonUp += OnOpenMenuA;
			this.RegionB.MouseRightButtonUp += OnOpenMenuA;
			this.RegionAB.MouseRightButtonUp += OnOpenMenuB;
		}

		/// <summary>
		/// Null until SetModel runs, yet read by every click handler and by FilterAllRegionGenes.
		/// </summary>
		private IVennDiagramModel model;
		/// <summary>
		/// The region shape last right-clicked, or null after a right-click on the background.
		/// </summary>
		private Shape selectRegion;

		/// <summary>
		/// Requires model.SampleNames to hold at least two entries, since indices 0 and 1 are read.
		/// Keys "A" and "B" get up and down counts, and only the overlap "AB" also gets a contra
		/// count; each count is kept as text, so 12 becomes "12".
		/// </summary>
		public void SetModel(IVennDiagramModel model)
		{
			this.model = model;
			TSampleA = "A - " + model.SampleNames[0];
			TSampleB = "B - " + model.SampleNames[1];
			TSampleAVisibility = Visibility.Visible;
			TSampleBVisibility = Visibility.Visible;
			TSampleCVisibility = Visibility.Collapsed;
			TSampleDVisibility = Visibility.Collapsed;

			SampleAName = model.SampleNames[0];
			SampleBName = model.SampleNames[1];

			A_UpCount = model.GetUpCount("A").ToString();
			A_DnCount = model.GetDnCount("A").ToString();

			B_UpCount = model.GetUpCount("B").ToString();
			B_DnCount = model.GetDnCount("B").ToString();

			AB_UpCount = model.GetUpCount("AB").ToString();
			AB_DnCount = model.GetDnCount("AB").ToString();
			AB_ContraCount = model.GetContraCount("AB").ToString();

			// The properties raise no change, so the bindings are made to read them again.
			this.DataContext = null;
			this.DataContext = this;
		}

		/// <summary>
		/// Asks the model for genes with an empty region key, the same request OnAll_Click makes
		/// after a background right-click.
		/// </summary>
		public void FilterAllRegionGenes()
		{
			var allGenes = model.GetAllGenes("");
			Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(allGenes.ToArray(), true);
		}

		#region 表示する文字列のプロパティ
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

		public string A_UpCount { get; set; }
		public string A_DnCount { get; set; }

		public string B_UpCount { get; set; }
		public string B_DnCount { get; set; }

		public string AB_UpCount { get; set; }
		public string AB_DnCount { get; set; }
		public string AB_ContraCount { get; set; }
		#endregion

		#region 右クリックメニュー活性化

		// 外側右クリックメニュー活性化
		void OnOpenMenu(object sender, MouseButtonEventArgs e)
		{
			var cm = this.FindResource("cmMenu") as ContextMenu;
			cm.PlacementTarget = sender as Button;
			cm.IsOpen = true;
			// Null marks the outer menu: OnUp, OnDn and OnContra then return at once, and OnAll
			// filters with the whole gene list.
			selectRegion = null;
		}
		void OnOpenMenuA(object sender, MouseButtonEventArgs e)
		{
			var cm = this.FindResource("cmMenuA") as ContextMenu;
			cm.PlacementTarget = sender as Button;
			cm.IsOpen = true;
			selectRegion = sender as Shape;
		}

		void OnOpenMenuB(object sender, MouseButtonEventArgs e)
		{
			var cm = this.FindResource("cmMenuB") as ContextMenu;
			cm.PlacementTarget = sender as Button;
			cm.IsOpen = true;
			selectRegion = sender as Shape;
		}
		#endregion


		#region クリックイベント
		private void OnUp_Click(object sender, RoutedEventArgs e)
		{
			// True when the menu came from the background, where no region was picked.
			if (selectRegion == null)
				return;

			// The GO tool selection and the analysis tool's sample selection are cleared before
			// the report is filtered by region.
			Globals.ExDEGAAddIn.GetGOTool("").SelectGOClear();
			Globals.ExDEGAAddIn.GetAnalysisTool("").UnSelectSample();

			// Drops the first six characters of the shape's name, so "RegionAB" becomes "AB", the
			// same key SetModel uses for counts. A name shorter than six characters makes Remove
			// throw.
			var region = selectRegion.Name.Remove(0, "region".Length);
			var genes = model.GetUpGenes(region);
			Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(genes.ToArray(), true);
		}
		private void OnContra_Click(object sender, RoutedEventArgs e)
		{
			if (selectRegion == null)
				return;

			Globals.ExDEGAAddIn.GetGOTool("").SelectGOClear();
			Globals.ExDEGAAddIn.GetAnalysisTool("").UnSelectSample();

			var region = selectRegion.Name.Remove(0, "region".Length);
			var genes = model.GetContraGenes(region);
			Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(genes.ToArray(), true);
		}

		private void OnDn_Click(object sender, RoutedEventArgs e)
		{
			if (selectRegion == null)
				return;

			Globals.ExDEGAAddIn.GetGOTool("").SelectGOClear();
			Globals.ExDEGAAddIn.GetAnalysisTool("").UnSelectSample();

			var region = selectRegion.Name.Remove(0, "region".Length);
			var genes = model.GetDnGenes(region);
			Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(genes.ToArray(), true);
		}

		private void OnAll_Click(object sender, RoutedEventArgs e)
		{
			// With no region picked, the full list is filtered and the GO and sample selections
			// are left as they were.
			if (selectRegion == null)
			{
				var allGenes = model.GetAllGenes("");
				Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(allGenes.ToArray(), true);
			}
			else
			{
				Globals.ExDEGAAddIn.GetGOTool("").SelectGOClear();
				Globals.ExDEGAAddIn.GetAnalysisTool("").UnSelectSample();
				var region = selectRegion.Name.Remove(0, "region".Length);
				var genes = model.GetAllGenes(region);
				Globals.ExDEGAAddIn.CurrentReport.FilterWithKey(genes.ToArray(), true);
			}
		}

		private void OnSaveGraphWithImage(object sender, RoutedEventArgs e)
		{
			var dialog = new System.Windows.Forms.SaveFileDialog
			{
				Filter = @"Image Files (*.jpg)|*.jpg",
				RestoreDirectory = true,
			};
			// A cancelled dialog leaves nothing to do.
			if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog())
			{
				// A file that cannot be written (locked or read-only) is reported instead of escaping.
				try
				{
					using (var stream = dialog.OpenFile())
					{
						if (stream != null)
						{
							// The cast truncates, so an ActualWidth of 300.6 gives a
							// 300-pixel-wide image.
							var width = (int)this.ActualWidth;
							var height = (int)this.ActualHeight;

							// At 96 DPI one pixel equals one device-independent unit, so the image
							// keeps the on-screen size. A zero width or height, as before layout,
							// makes this constructor throw, and the catch reports it.
							var bmp = new System.Windows.Media.Imaging.RenderTargetBitmap(width, height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
							bmp.Render(this);
							// Freezing makes the bitmap read-only before it is encoded.
							bmp.Freeze();

							var jpegEncoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
							jpegEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bmp));
							jpegEncoder.Save(stream);
							stream.Close();
						}
					}
				}
				catch (System.Exception excep)
				{
					MessageBox.Show(excep.Message, "ExDEGA");
				}
			}
		}
		#endregion
	}
}
