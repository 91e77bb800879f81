/*
 * A WPF user control whose constructor only loads the content its XAML defines.
 */
namespace PipeNetworkTools.UI.Views
{
    #region - - - - - Using Directives - - - - -
    using System.Windows.Controls;
    #endregion


    public partial class UcSettingsGlobal : UserControl
    {
        public UcSettingsGlobal()
        {
            this.InitializeComponent();
        }
    }
}
