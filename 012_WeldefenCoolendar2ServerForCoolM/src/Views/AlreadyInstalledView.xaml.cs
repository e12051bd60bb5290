/*
 * Code-behind for a WPF user control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.Views
{
    /// <summary>
    /// AlreadyInstalledView.xaml に対する対話ロジック
    /// </summary>
    public partial class AlreadyInstalledView : UserControl
    {
        public AlreadyInstalledView()
        {
            // Builds the controls declared in the markup.
            InitializeComponent();
        }
    }
}
