namespace ZalteVia.Views {
    using System;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for TemplateCustomUserControl.xaml.
    /// </summary>
    public partial class TemplateCustomUserControl {
        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateCustomUserControl"/> class.
        /// </summary>
        public TemplateCustomUserControl() {
			this.InitializeComponent();
		}

        /// <summary>
        /// The label's size is read only after the popup has opened and layout has run at Loaded
        /// priority. Read any earlier, ActualWidth and ActualHeight can still be zero, and the
        /// popup would then sit over the label instead of beside it.
        /// </summary>
        private void LegendPopup_Opened(object sender, EventArgs e) {
            this.LegendPopup.Dispatcher.BeginInvoke(new Action(() => {
                var actualWidth = this.LegendLabel.ActualWidth;
                var actualHeight = this.LegendLabel.ActualHeight;
                this.LegendPopup.HorizontalOffset = actualWidth;
                this.LegendPopup.VerticalOffset = actualHeight;
            }), DispatcherPriority.Loaded);
        }
    }
}
