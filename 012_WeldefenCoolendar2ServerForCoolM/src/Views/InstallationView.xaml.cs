/*
 * Code-behind for a WPF user control adding nothing beyond its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.Views
{
    /// <summary>
    /// InstallationView.xaml に対する対話ロジック
    /// </summary>
    public partial class InstallationView : UserControl
    {
        public InstallationView()
        {
            // Builds the element tree declared in the markup.
            InitializeComponent();
        }
    }
}
