using System.Windows;
using System.Windows.Controls;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.Views
{
	/// <summary>
	/// Interaction logic for ErrorView.xaml
	/// </summary>
	public partial class ErrorView : UserControl
	{
		public ErrorView()
		{
			// Builds the layout from ErrorView.xaml; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
