/*
 * Loads its XAML layout and, when the path box loses keyboard focus, rewrites the typed text as an
 * absolute path.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.Views
{
    /// <summary>
    /// DataFolderPathSelectionView.xaml に対する対話ロジック
    /// </summary>
    public partial class DataFolderPathSelectionView : UserControl
    {
        public DataFolderPathSelectionView()
        {
            InitializeComponent();
        }

        private void DataFolderPathTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            try
            {
                // A relative entry resolves against the current directory; empty or invalid text
                // throws and is silently kept as typed.
                textBox.Text = System.IO.Path.GetFullPath(textBox.Text);
            }
            catch { }
        }
    }
}
