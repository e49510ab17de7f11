// Stand-in for Syncfusion's WPF PDF viewer control: a plain WPF control with the members this add-in uses. The
// add-in only places and names the viewer; it loads no document into it.
using System.Windows.Controls;

namespace Syncfusion.Windows.PdfViewer
{
    /// <summary>
    /// A PDF viewer; here an empty control.
    /// </summary>
    public class PdfViewerControl : Control
    {
    }
}
