/*
 * Code-behind for a WPF user control; its content and layout come from the paired XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.Views
{
	/// <summary>
	/// Interaction logic for UninstallationView.xaml
	/// </summary>
	public partial class UninstallationView : UserControl
	{
		public UninstallationView()
		{
			InitializeComponent();
		}
	}
}
