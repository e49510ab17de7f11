// Stand-in for the VSTO runtime's Microsoft.Office.Tools.CustomTaskPane and
// CustomTaskPaneCollection: task panes that only keep their control, title, width and visibility,
// so the add-in runs without Office.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.Office.Tools
{
    public class CustomTaskPane
    {
        private bool visible;

        internal CustomTaskPane(UserControl control, string title)
        {
            Control = control;
            Title = title;
            Width = control.Width;
        }

        /// <summary>
        /// Raised when Visible changes.
        /// </summary>
        public event EventHandler VisibleChanged;

        public UserControl Control { get; }

        public string Title { get; }

        /// <summary>
        /// False until set, as for a new VSTO task pane.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value)
                {
                    return;
                }
                visible = value;
                VisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int Width { get; set; }
    }

    public class CustomTaskPaneCollection : IEnumerable<CustomTaskPane>
    {
        private readonly List<CustomTaskPane> panes = new List<CustomTaskPane>();

        internal CustomTaskPaneCollection()
        {
        }

        public int Count
        {
            get { return panes.Count; }
        }

        /// <summary>
        /// By 0-based position.
        /// </summary>
        public CustomTaskPane this[int index]
        {
            get { return panes[index]; }
        }

        public CustomTaskPane Add(UserControl control, string title)
        {
            if (control == null)
            {
                throw new ArgumentNullException(nameof(control));
            }
            CustomTaskPane pane = new CustomTaskPane(control, title);
            panes.Add(pane);
            return pane;
        }

        public bool Remove(CustomTaskPane customTaskPane)
        {
            return panes.Remove(customTaskPane);
        }

        public IEnumerator<CustomTaskPane> GetEnumerator()
        {
            return panes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
