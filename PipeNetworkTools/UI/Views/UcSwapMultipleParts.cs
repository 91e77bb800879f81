namespace PipeNetworkTools.UI.Views
{
    #region - - - - - Using Directives - - - - -
    using System.Windows.Controls;
    #endregion


    public partial class UcSwapMultipleParts : UserControl
    {
        /// <summary>
        /// InitializeComponent creates img and ElevationModeList; both stay null until it runs.
        /// </summary>
        public UcSwapMultipleParts()
        {
            this.InitializeComponent();
        }
    }
}
