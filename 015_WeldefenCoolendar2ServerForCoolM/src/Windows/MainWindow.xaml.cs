/*
 * Code-behind for a WPF window deriving from UninstallerWindow; its constructor only loads the
 * paired XAML content.
 */
using System.Windows;
using System.Windows.Controls;

using Weldefen.Coolendar2InstallerApi.Windows;

namespace Weldefen.Coolendar2ServerForCoolMessenger.Uninstaller.Windows
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : UninstallerWindow
	{
		public MainWindow()
		{
			this.InitializeComponent();
		}
	}
}
