/*
 * Code-behind for a WPF user control whose behaviour lives entirely in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.Views
{
    /// <summary>
    /// ConnectionStringInputView.xaml に対する対話ロジック
    /// </summary>
    public partial class ConnectionStringInputView : UserControl
    {
        public ConnectionStringInputView()
        {
            // Loads the layout and wires any markup-declared bindings and handlers.
            InitializeComponent();
        }
    }
}
