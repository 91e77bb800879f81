/*
 * Only loads its XAML-defined content; the class adds no properties or handlers of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace PipeNetworkTools.UI.Views
{
	/// <summary>
	/// Interaction logic for UcSettingsElevationSlopeModes.xaml
	/// </summary>
	public partial class UcSettingsElevationSlopeModes : UserControl
	{
		public UcSettingsElevationSlopeModes()
		{
			InitializeComponent();
		}
	}
}
