/*
 * Code-behind for a WPF user control whose content and behaviour come only from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.Views
{
    /// <summary>
    /// RequiredSoftwareIsMissingView.xaml に対する対話ロジック
    /// </summary>
    public partial class RequiredSoftwareIsMissingView : UserControl
    {
        public RequiredSoftwareIsMissingView()
        {
            // Loads the layout and any bindings declared in the markup.
            InitializeComponent();
        }
    }
}
