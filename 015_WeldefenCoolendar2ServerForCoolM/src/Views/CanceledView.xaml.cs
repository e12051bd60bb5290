/*
 * Code-behind for a WPF user control; the constructor just loads its paired XAML layout.
 */
namespace Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.Views
{
    /// <summary>
    /// CanceledView
    /// </summary>
    public partial class CanceledView : System.Windows.Controls.UserControl
    {
        public CanceledView()
        {
            InitializeComponent();
        }
    }
}
