/*
 * Code-behind for a WPF user control that just loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.Views
{
    /// <summary>
    /// CompletedView.xaml に対する対話ロジック
    /// </summary>
    public partial class CompletedView : UserControl
    {
        public CompletedView()
        {
            // Instantiates the markup's controls and named fields.
            InitializeComponent();
        }
    }
}
