namespace PipeNetworkTools.UI.Views
{
    #region - - - - - Using Directives - - - - -
    using System.Windows.Controls;
    #endregion


    public partial class UcSettingsSwapMultipleParts : UserControl
    {
        /// <summary>
        /// The XAML holds only an empty grid, so this view shows no controls.
        /// </summary>
        public UcSettingsSwapMultipleParts()
        {
            this.InitializeComponent();
        }
    }
}
