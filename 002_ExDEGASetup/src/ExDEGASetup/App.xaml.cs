#pragma warning disable CS1591

namespace ExDEGASetup {
    
    /// <summary>
    /// App
    /// </summary>
    public partial class App : System.Windows.Application {
    }
}
