/*
 * Keeps one arbitrary object in the Data dependency property of a Freezable, so XAML can bind to
 * that value through the proxy.
 */
using System.Windows;

namespace PipeNetworkTools.UI.ViewModels
{
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// Freezable cloning calls this to get a blank instance of the proxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
    }
}
