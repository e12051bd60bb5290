/*
 * A WPF user control with no logic; its constructor builds the visual tree from the XAML.
 */
namespace Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.Views
{
    /// <summary>
    /// CompletedView
    /// </summary>
    public partial class CompletedView : System.Windows.Controls.UserControl
    {
        public CompletedView()
        {
            InitializeComponent();
        }
    }
}
