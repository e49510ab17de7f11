/*
 * Starts the WPF application: Main creates the App, sets MainWindow.xaml as the startup window,
 * then runs the message loop.
 */
#pragma warning disable 1591

namespace ExDEGASetup {
    
    
    /// <summary>
    /// App
    /// </summary>
    public class App : System.Windows.Application {
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            this.StartupUri = new System.Uri("MainWindow.xaml", System.UriKind.Relative);
        }
        
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public static void Main() {
            ExDEGASetup.App app = new ExDEGASetup.App();
            app.InitializeComponent();
            // Run blocks this STA thread until the last window closes, which ends the process.
            app.Run();
        }
    }
}

#pragma warning restore 1591
