#region Using directives

using System.Windows.Controls;

#endregion

namespace Weldefen.Coolendar2ServerForCoolMessenger.Installer.Views
{
    /// <summary>
    /// This class represents the view for the terms and conditions page.
    /// </summary>
    public partial class TermsView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:TermsView"/> class.
        /// </summary>
        public TermsView()
        {
            // Loads the layout defined in TermsView.xaml and assigns its named elements, so none
            // of them can be used before this call returns.
            InitializeComponent();
        }
    }
}
