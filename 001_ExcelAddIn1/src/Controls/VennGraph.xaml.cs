/*
 * Code-behind for a XAML user control that only loads its markup.
 */
using System.Windows.Controls;

namespace ExcelAddIn1.Controls
{
	public partial class VennGraph : UserControl
	{
		public VennGraph()
		{
			this.InitializeComponent();
		}
	}
}
