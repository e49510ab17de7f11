// Stand-in for the VSTO runtime's Microsoft.Office.Tools.Excel.AddInBase: the base of an Excel
// add-in, with its task panes and the Startup and Shutdown events, which the host program raises
// in place of the VSTO runtime, so the add-in runs without Office.
using System;

namespace Microsoft.Office.Tools.Excel
{
    public abstract class AddInBase
    {
        protected AddInBase()
        {
            CustomTaskPanes = new CustomTaskPaneCollection();
        }

        public event EventHandler Startup;

        public event EventHandler Shutdown;

        public CustomTaskPaneCollection CustomTaskPanes { get; }

        /// <summary>
        /// Raises Startup, as the VSTO runtime does once the add-in is loaded.
        /// </summary>
        public void OnStartup()
        {
            Startup?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises Shutdown, as the VSTO runtime does before the add-in is unloaded.
        /// </summary>
        public void OnShutdown()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }
    }
}
