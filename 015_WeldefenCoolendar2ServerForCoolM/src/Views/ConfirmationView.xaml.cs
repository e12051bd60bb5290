using System.Windows;
using System.Windows.Controls;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.Views
{
	/// <summary>
	/// Interaction logic for ConfirmationView.xaml
	/// </summary>
	public partial class ConfirmationView : UserControl
	{
		public ConfirmationView()
		{
			// Loads the controls declared in ConfirmationView.xaml; without this call the view
			// shows nothing.
			InitializeComponent();
		}
	}
}
