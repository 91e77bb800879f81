using System.Windows.Controls;

namespace PipeNetworkTools.UI.Views
{
	/// <summary>
	/// A settings tab; its controls bind to the view model the tab control sets as DataContext.
	/// </summary>
	public partial class UcSettingsCrossingPipeLabel : UserControl
	{
		public UcSettingsCrossingPipeLabel()
		{
			InitializeComponent();
		}
	}
}
