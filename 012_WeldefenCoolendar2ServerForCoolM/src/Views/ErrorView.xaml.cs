/*
 * Code-behind for a WPF user control that only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.Views
{
    /// <summary>
    /// ErrorView.xaml に対する対話ロジック
    /// </summary>
    public partial class ErrorView : UserControl
    {
        public ErrorView()
        {
            // Creates the controls described in the markup.
            InitializeComponent();
        }
    }
}
