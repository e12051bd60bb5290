using System.Windows;
using System.Windows.Media.Animation;
using Weldefen.Coolendar2InstallerApi.Windows;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.Windows
{
    /// <summary>
    /// This class represents the main window for the Installer.
    /// </summary>
    public partial class MainWindow : InstallerWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
            // Loads the layout defined in MainWindow.xaml; the base InstallerWindow constructor
            // has already run, and named elements exist only after this call.
            InitializeComponent();
        }
    }
}
