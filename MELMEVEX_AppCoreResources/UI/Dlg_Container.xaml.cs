using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using MELMEVEX_AppCoreResources.Core;

namespace MELMEVEX_AppCoreResources.UI
{
    /// <summary>
    /// The common dialog frame: the view model's title, header, menu and buttons around a content view.
    /// </summary>
    public partial class Dlg_Container : Window
    {
        public Dlg_Container(FrameworkElement content) : this(content, null)
        {
        }

        /// <summary>
        /// Without a view model the content's own data context drives the frame.
        /// </summary>
        public Dlg_Container(FrameworkElement content, VmContainerBase viewModel)
        {
            InitializeComponent();
            DataContext = viewModel ?? content.DataContext;
            if (DataContext is VmContainerBase vm)
            {
                vm.IsTopLevelWindow = true;
            }
            ContentGridControl.Children.Add(content);
            // The view models look the content grid up by this name.
            RegisterName("ContentGrid", ContentGridControl);
        }
    }

    public class HiddenWhenTrueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is bool hidden && hidden ? Visibility.Collapsed : Visibility.Visible;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
