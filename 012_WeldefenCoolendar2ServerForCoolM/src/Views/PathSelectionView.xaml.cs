/*
 * Loads the XAML layout and expands the path box's text to a full path once it loses keyboard
 * focus.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.Views
{
    /// <summary>
    /// PathSelectionView.xaml に対する対話ロジック
    /// </summary>
    public partial class PathSelectionView : UserControl
    {
        public PathSelectionView()
        {
            InitializeComponent();
        }

        private void PathTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            try
            {
                // Relative text such as "app" becomes the current directory joined with it; any
                // exception leaves the text untouched.
                textBox.Text = System.IO.Path.GetFullPath(textBox.Text);
            }
            catch { }
        }
    }
}
