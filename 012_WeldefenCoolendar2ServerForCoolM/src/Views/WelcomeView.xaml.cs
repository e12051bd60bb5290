#region Using directives

using System.Windows.Controls;

#endregion

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.Views
{
    /// <summary>
    /// This class represents the view for the welcome page.
    /// </summary>
    public partial class WelcomeView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:WelcomeView"/> class.
        /// </summary>
        public WelcomeView()
        {
            // Loads the layout defined in WelcomeView.xaml and assigns its named elements, so none
            // of them can be used before this call returns.
            InitializeComponent();
        }
    }
}
