using System.Windows;
using System.Windows.Controls;

namespace PipeNetworkTools.UI.Views
{
	/// <summary>
	/// Interaction logic for UcSettingsCreateCivilObject.xaml
	/// </summary>
	public partial class UcSettingsCreateCivilObject : UserControl
	{
		/// <summary>
		/// This panel contains only its XAML markup and adds no code-behind logic.
		/// </summary>
		public UcSettingsCreateCivilObject()
		{
			InitializeComponent();
		}
	}
}
