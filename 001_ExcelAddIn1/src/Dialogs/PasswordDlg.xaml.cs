using System.Windows;

namespace ExcelAddIn1.Dialogs
{
    /// <summary>
    /// Asks for the password that guards the hidden install of the test version (the start
    /// dialog's logo held down with the right button). The password is the lab's and is not part
    /// of this source, so no input is accepted.
    /// </summary>
    public partial class PasswordDlg : Window
    {
        public PasswordDlg()
        {
            InitializeComponent();
        }

        private void OnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
