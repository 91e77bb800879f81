/*
 * Holds five elevation abbreviation strings and three override options as dependency properties of
 * a user control, and copies each changed value into a named child element: four text boxes, the
 * text box named CrownWithWallElevationTextBox, the radio option panel and two radio buttons.
 * Control flows one way in this code-behind: a host sets a property, WPF calls the static callback
 * registered for it, and that forwards to an instance method which writes the element. Nothing
 * here reads the elements back. The values are held in the dependency property store, and the
 * class keeps no fields of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// This provides the input field and choice to select 
    /// elevation abbreviation overrides on a Settings Element level
    /// </summary>
    public partial class UcSettingsCompAbbreviations : UserControl
    {
        /// <summary>
        /// Each dependency property below pushes its value into a named element; the text boxes and
        /// the Use Globals button write edits back through their bindings in the XAML.
        /// </summary>
        public UcSettingsCompAbbreviations()
        {
            InitializeComponent();
        }

        #region -] DEPENDENCY PROPERTIES [-

        #region -] CrownElevationAbbrValue (string) [-
        /// <summary>
        /// The default is an empty string, and WPF does not call the changed callback for a default
        /// value, so CrownElevationTextBox keeps whatever InitializeComponent gave it until a
        /// different value is set.
        /// </summary>
        public static readonly DependencyProperty CrownElevationAbbrValueProperty = DependencyProperty.Register
            (
                nameof(CrownElevationAbbrValue),
                typeof(string),
                typeof(UcSettingsCompAbbreviations),
                new PropertyMetadata(string.Empty, OnCrownElevationAbbrValueChanged)
            );

        /// <summary>
        /// Markup and bindings call GetValue and SetValue directly and skip this wrapper, so any
        /// work on change has to live in the callback, not in this setter.
        /// </summary>
        public string CrownElevationAbbrValue
        {
            get => (string)GetValue(CrownElevationAbbrValueProperty);
            set => SetValue(CrownElevationAbbrValueProperty, value);
        }

        /// <summary>
        /// The static callback is what WPF invokes; it casts the sender back to this control so the
        /// instance handler can reach the named elements.
        /// </summary>
        static void OnCrownElevationAbbrValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UcSettingsCompAbbreviations).OnCrownElevationAbbrValueChanged(e);
        }

        /// <summary>
        /// Setting the property to null clears the field, the same as passing an empty string.
        /// </summary>
        void OnCrownElevationAbbrValueChanged(DependencyPropertyChangedEventArgs e)
        {
            CrownElevationTextBox.Text = e.NewValue?.ToString() ?? string.Empty;
        }
        #endregion

        #region -] CrownWithWallAbbrValue (string) [-
        /// <summary>
        /// The callback runs only when the new value differs from the old one. For example, if the
        /// property holds "CW" and the box was edited to show something else, setting "CW" again
        /// raises no callback and leaves the edited text in place.
        /// </summary>
        public static readonly DependencyProperty CrownWithWallAbbrValueProperty = DependencyProperty.Register
            (
                nameof(CrownWithWallAbbrValue),
                typeof(string),
                typeof(UcSettingsCompAbbreviations),
                new PropertyMetadata(string.Empty, OnCrownWithWallAbbrValueChanged)
            );

        public string CrownWithWallAbbrValue
        {
            get => (string)GetValue(CrownWithWallAbbrValueProperty);
            set => SetValue(CrownWithWallAbbrValueProperty, value);
        }

        static void OnCrownWithWallAbbrValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UcSettingsCompAbbreviations).OnCrownWithWallAbbrValueChanged(e);
        }

        /// <summary>
        /// As with the other abbreviations, setting null here clears the box.
        /// </summary>
        void OnCrownWithWallAbbrValueChanged(DependencyPropertyChangedEventArgs e)
        {
            CrownWithWallElevationTextBox.Text = e.NewValue?.ToString() ?? string.Empty;
        }
        #endregion

        #region -] CenterlineElevationAbbrValue (string) [-
        public static readonly DependencyProperty CenterlineElevationAbbrValueProperty = DependencyProperty.Register
            (
                nameof(CenterlineElevationAbbrValue),
                typeof(string),
                typeof(UcSettingsCompAbbreviations),
                new PropertyMetadata(string.Empty, OnCenterlineElevationAbbrValueChanged)
            );

        public string CenterlineElevationAbbrValue
        {
            get => (string)GetValue(CenterlineElevationAbbrValueProperty);
            set => SetValue(CenterlineElevationAbbrValueProperty, value);
        }

        static void OnCenterlineElevationAbbrValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UcSettingsCompAbbreviations).OnCenterlineElevationAbbrValueChanged(e);
        }

        /// <summary>
        /// The null-coalescing fallback means null and an empty string both leave
        /// CenterlineElevationTextBox blank.
        /// </summary>
        void OnCenterlineElevationAbbrValueChanged(DependencyPropertyChangedEventArgs e)
        {
            CenterlineElevationTextBox.Text = e.NewValue?.ToString() ?? string.Empty;
        }
        #endregion

        #region -] InvertElevationAbbrValue (string) [-
        public static readonly DependencyProperty InvertElevationAbbrValueProperty = DependencyProperty.Register
            (
                nameof(InvertElevationAbbrValue),
                typeof(string),
                typeof(UcSettingsCompAbbreviations),
                new PropertyMetadata(string.Empty, OnInvertElevationAbbrValueChanged)
            );

        public string InvertElevationAbbrValue
        {
            get => (string)GetValue(InvertElevationAbbrValueProperty);
            set => SetValue(InvertElevationAbbrValueProperty, value);
        }

        static void OnInvertElevationAbbrValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UcSettingsCompAbbreviations).OnInvertElevationAbbrValueChanged(e);
        }

        /// <summary>
        /// ToString on the new value returns the string itself; null falls through to an empty
        /// string.
        /// </summary>
        void OnInvertElevationAbbrValueChanged(DependencyPropertyChangedEventArgs e)
        {
            InvertElevationTextBox.Text = e.NewValue?.ToString() ?? string.Empty;
        }
        #endregion

        #region -] InvertWithWallAbbrValue (string) [-
        public static readonly DependencyProperty InvertWithWallAbbrValueProperty = DependencyProperty.Register
            (
                nameof(InvertWithWallAbbrValue),
                typeof(string),
                typeof(UcSettingsCompAbbreviations),
                new PropertyMetadata(string.Empty, OnInvertWithWallAbbrValueChanged)
            );

        public string InvertWithWallAbbrValue
        {
            get => (string)GetValue(InvertWithWallAbbrValueProperty);
            set => SetValue(InvertWithWallAbbrValueProperty, value);
        }

        static void OnInvertWithWallAbbrValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UcSettingsCompAbbreviations).OnInvertWithWallAbbrValueChanged(e);
        }

        /// <summary>
        /// The value lands in InvertWithWallElevationTextBox, and no length or format check is
        /// applied on the way.
        /// </summary>
        void OnInvertWithWallAbbrValueChanged(DependencyPropertyChangedEventArgs e)
        {
            InvertWithWallElevationTextBox.Text = e.NewValue?.ToString() ?? string.Empty;
        }
        #endregion

        #region -] RadioOverridesVisibility (Visibility) [-
        /// <summary>
        /// The default is Visible, so the radio options show unless a host sets another value; the
        /// callback does not run for that default.
        /// </summary>
        public static readonly DependencyProperty RadioOverridesVisibilityProperty = DependencyProperty.Register
            (
                nameof(RadioOverridesVisibility),
                typeof(Visibility),
                typeof(UcSettingsCompAbbreviations),
                new PropertyMetadata(Visibility.Visible, OnRadioOverridesVisibilityChanged)
            );

        public Visibility RadioOverridesVisibility
        {
            get => (Visibility)GetValue(RadioOverridesVisibilityProperty);
            set => SetValue(RadioOverridesVisibilityProperty, value);
        }

        static void OnRadioOverridesVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UcSettingsCompAbbreviations).OnRadioOverridesVisibilityChanged(e);
        }

        void OnRadioOverridesVisibilityChanged(DependencyPropertyChangedEventArgs e)
        {
            // Collapsed removes the options from layout, while Hidden keeps their space empty.
            OverrideRadioOptions.Visibility = (Visibility)e.NewValue;
        }
        #endregion

        #region -] RadioOverrideUseGlobals (bool) [-
        /// <summary>
        /// The default is false. Because defaults raise no callback, the Use Globals button starts
        /// in the state set by the markup.
        /// </summary>
        public static readonly DependencyProperty RadioOverrideUseGlobalsProperty = DependencyProperty.Register
            (
                nameof(RadioOverrideUseGlobals),
                typeof(bool),
                typeof(UcSettingsCompAbbreviations),
                new PropertyMetadata(false, OnRadioOverrideUseGlobalsChanged)
            );

        public bool RadioOverrideUseGlobals
        {
            get => (bool)GetValue(RadioOverrideUseGlobalsProperty);
            set => SetValue(RadioOverrideUseGlobalsProperty, value);
        }

        static void OnRadioOverrideUseGlobalsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UcSettingsCompAbbreviations).OnRadioOverrideUseGlobalsChanged(e);
        }

        void OnRadioOverrideUseGlobalsChanged(DependencyPropertyChangedEventArgs e)
        {
            // Only this button is touched; clearing it here does not check
            // OverrideAbbrevOptionUseLocals.
            OverrideAbbrevOptionUseGlobals.IsChecked = (bool)e.NewValue;
        }
        #endregion

        #region -] RadioOverrideUseLocals (bool) [-
        /// <summary>
        /// The default is true, so setting true on a fresh control changes nothing and raises no
        /// callback. Setting false and then true runs the callback twice.
        /// </summary>
        public static readonly DependencyProperty RadioOverrideUseLocalsProperty = DependencyProperty.Register
            (
                nameof(RadioOverrideUseLocals),
                typeof(bool),
                typeof(UcSettingsCompAbbreviations),
                new PropertyMetadata(true, OnRadioOverrideUseLocalsChanged)
            );

        public bool RadioOverrideUseLocals
        {
            get => (bool)GetValue(RadioOverrideUseLocalsProperty);
            set => SetValue(RadioOverrideUseLocalsProperty, value);
        }

        static void OnRadioOverrideUseLocalsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UcSettingsCompAbbreviations).OnRadioOverrideUseLocalsChanged(e);
        }

        void OnRadioOverrideUseLocalsChanged(DependencyPropertyChangedEventArgs e)
        {
            // This pairs with RadioOverrideUseGlobals, but each callback sets only its own button,
            // so this class does not keep the two properties opposite.
            OverrideAbbrevOptionUseLocals.IsChecked = (bool)e.NewValue;
        }
        #endregion

        #endregion -]
    }
}
