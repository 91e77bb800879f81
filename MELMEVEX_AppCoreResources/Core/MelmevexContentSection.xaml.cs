/*
 * Gives a settings page a header and a description beside its content. Both are registered as
 * dependency properties, so XAML can bind, style or animate them. The plain properties only
 * forward to GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;

namespace MELMEVEX_AppCoreResources.Core
{
    /// <summary>
    /// A page of a settings tab: a header, a description and the page's content below them.
    /// </summary>
    public partial class MelmevexContentSection : ContentControl
    {
        public static readonly DependencyProperty MainWindowHeaderProperty =
            DependencyProperty.Register(nameof(MainWindowHeader), typeof(string), typeof(MelmevexContentSection));

        public static readonly DependencyProperty MainWindowDescriptionProperty =
            DependencyProperty.Register(nameof(MainWindowDescription), typeof(string), typeof(MelmevexContentSection));

        public MelmevexContentSection()
        {
            // Builds the control from its XAML part; without this call the markup that shows the
            // header and description is never created.
            InitializeComponent();
        }

        public string MainWindowHeader
        {
            get => (string)GetValue(MainWindowHeaderProperty);
            // WPF sets a bound or styled value through SetValue directly, so any logic added to
            // this setter would be skipped.
            set => SetValue(MainWindowHeaderProperty, value);
        }

        public string MainWindowDescription
        {
            get => (string)GetValue(MainWindowDescriptionProperty);
            set => SetValue(MainWindowDescriptionProperty, value);
        }
    }
}
