/*
 * Code-behind for a WPF user control that simply loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.Views
{
    /// <summary>
    /// InvestigationView.xaml に対する対話ロジック
    /// </summary>
    public partial class InvestigationView : UserControl
    {
        public InvestigationView()
        {
            // Instantiates the controls defined in the paired markup.
            InitializeComponent();
        }
    }
}
