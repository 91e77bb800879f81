/*
 * A WPF user control whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
namespace PipeNetworkTools.UI.Views
{
    #region - - - - - Using Directives - - - - -
    using System.Windows.Controls;
    #endregion


    public partial class UcSettingsPipeSlope : UserControl
    {
        public UcSettingsPipeSlope()
        {
            this.InitializeComponent();
        }
    }
}
