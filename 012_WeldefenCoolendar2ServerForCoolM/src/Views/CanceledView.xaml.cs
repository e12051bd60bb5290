/*
 * Code-behind for a WPF user control with no logic beyond its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.Views
{
    /// <summary>
    /// CanceledView.xaml に対する対話ロジック
    /// </summary>
    public partial class CanceledView : UserControl
    {
        public CanceledView()
        {
            // Creates the elements defined in the paired markup.
            InitializeComponent();
        }
    }
}
