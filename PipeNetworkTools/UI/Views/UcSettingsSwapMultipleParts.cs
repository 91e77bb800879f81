namespace PipeNetworkTools.UI.Views
{
    #region - - - - - Using Directives - - - - -
    using System.Windows.Controls;
    #endregion


    public partial class UcSettingsSwapMultipleParts : UserControl
    {
        /// <summary>
        /// The XAML's controls bind to the tab's view model, set as DataContext by the settings tabs.
        /// </summary>
        public UcSettingsSwapMultipleParts()
        {
            this.InitializeComponent();
        }
    }
}
