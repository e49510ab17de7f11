/*
 * Wraps a native window handle as an IWin32Window, so it can serve as the owner of Windows Forms
 * dialogs. The constructor reads the Office window's Caption by late-bound reflection and looks up
 * a top-level window with a fixed class name and that title.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Reflection;

namespace ExcelAddIn1
{
    public class OfficeWin32Window : IWin32Window
    {
        [DllImport("user32")]
        public static extern System.IntPtr FindWindow(string lpClassName, string lpWindowName);

        public IntPtr Handle
        {
            get
            {
                return _windowHandle;
            }
        }

        private IntPtr _windowHandle = IntPtr.Zero;

        public OfficeWin32Window(object windowObject)
        {
            string _windowName = windowObject.GetType().InvokeMember("Caption", BindingFlags.GetProperty, null, windowObject, null).ToString();

            // FindWindow returns zero when no window matches, and Handle then stays IntPtr.Zero.
            _windowHandle = OfficeWin32Window.FindWindow("rctrl_renwnd32\0", _windowName);
        }
    }
}
