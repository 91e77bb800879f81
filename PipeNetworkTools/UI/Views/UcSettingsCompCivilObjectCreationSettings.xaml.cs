/*
 * Lets a settings element override company drawing settings. It offers a check box for using the
 * civil drawing settings, plus three selectable lists: layers, styles and special objects. Each
 * dependency property's static callback forwards to an instance method that pushes the new value
 * into a named element. It sets the items source or selected value of a list, a header or label, a
 * visibility, or the check box with the enabled state of ComboBoxGrid. The separate CLR property
 * UseCivilSettings also toggles ComboBoxGrid, through its own field. Both paths write
 * ComboBoxGrid.IsEnabled, so the last one to run decides it.
 */
using MELMEVEX_AppCoreResources.Core;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace PipeNetworkTools.UI.Views
{
    /// <summary>
    /// This provides a user control to override general company drawing settings
    /// for a Settings Element
    /// </summary>
    public partial class UcSettingsCompCivilObjectCreationSettings : UserControl
    {
        public UcSettingsCompCivilObjectCreationSettings()
        {
            InitializeComponent();
        }

        #region -] DEPENDENCY PROPERTIES [-

        #region -] UseCivilDrawingSettings (bool) [-
        /// <summary>
        /// The default is false and raises no callback, so the check box and ComboBoxGrid start as
        /// the markup leaves them until a different value is set.
        /// </summary>
        public static readonly DependencyProperty UseCivilDrawingSettingsProperty = DependencyProperty.Register
            (
                nameof(UseCivilDrawingSettings),
                typeof(bool),
                typeof(UcSettingsCompCivilObjectCreationSettings),
                new PropertyMetadata(false, OnUseCivilDrawingSettingsChanged)
            );

        /// <summary>
        /// This plain CLR property is apart from UseCivilDrawingSettings. It stores its own field
        /// and does not change the dependency property or the check box. Its setter only disables
        /// ComboBoxGrid when the value is true.
        /// </summary>
        public bool UseCivilSettings
        {
            get { return _useCivilDrawingSettings; }
            set
            {
                _useCivilDrawingSettings = value;
                // Example: assigning true stores true and sets ComboBoxGrid.IsEnabled to false,
                // while assigning false enables the grid again.
                ComboBoxGrid.IsEnabled = !value;
            }
        }

        /// <summary>
        /// Backing field read only by the UseCivilSettings getter.
        /// </summary>
        private bool _useCivilDrawingSettings;

        public bool UseCivilDrawingSettings
        {
            get => (bool)GetValue(UseCivilDrawingSettingsProperty);
            set => SetValue(UseCivilDrawingSettingsProperty, value);
        }

        static void OnUseCivilDrawingSettingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UcSettingsCompCivilObjectCreationSettings).OnUseCivilDrawingSettingsChanged(e);
        }

        void OnUseCivilDrawingSettingsChanged(DependencyPropertyChangedEventArgs e)
        {
            // The check box is set first, and the enabled state is then worked out from it rather
            // than from the new value.
            UseCivilSettingsCheckBox.IsChecked = (bool)e.NewValue;

            // IsChecked is a nullable bool but has just been given a plain bool, so only true or
            // false reach here. False enables the grid; true disables it so the civil settings are
            // used as they stand.
            if (UseCivilSettingsCheckBox.IsChecked == false)
                ComboBoxGrid.IsEnabled = true;
            else
                ComboBoxGrid.IsEnabled = false;
        }
        #endregion

        #region -] LayerList (ObservableCollection<string>) [-
        /// <summary>
        /// The default is null, so LayersList gets no items source from this class until a
        /// collection is assigned.
        /// </summary>
        public static readonly DependencyProperty LayerListProperty = DependencyProperty.Register
             (
                 nameof(LayerList),
                 typeof(ObservableCollection<string>),
                 typeof(UcSettingsCompCivilObjectCreationSettings),
                 new PropertyMetadata(null, OnLayerListChanged)
             );

        public ObservableCollection<string> LayerList
        {
            get { return (ObservableCollection<string>)GetValue(LayerListProperty); }
            set { SetValue(LayerListProperty, value); }
        }

        static void OnLayerListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UcSettingsCompCivilObjectCreationSettings).OnLayerListChanged(e);
        }

        void OnLayerListChanged(DependencyPropertyChangedEventArgs e)
        {
            // The as-cast yields null for a null value, and assigning null to ItemsSource empties
            // the list.
            LayersList.ItemsSource = (e.NewValue as ObservableCollection<string>);
        }
        #endregion

        #region -] StyleList (ObservableCollection<ListItem>) [-
        /// <summary>
        /// WPF keeps one default instance per registration, so each control that never sets
        /// StyleList reads the same empty collection from its getter. The callback never runs for
        /// that default, so it is not given to StylesList.
        /// </summary>
        public static readonly DependencyProperty StyleListProperty = DependencyProperty.Register
            (
                nameof(StyleList),
                typeof(ObservableCollection<ListItem>),
                typeof(UcSettingsCompCivilObjectCreationSettings),
                new PropertyMetadata(new ObservableCollection<ListItem>(), OnStyleListChanged)
            );

        public ObservableCollection<ListItem> StyleList
        {
            get { return (ObservableCollection<ListItem>)GetValue(StyleListProperty); }
            set { SetValue(StyleListProperty, value); }
        }

        static void OnStyleListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UcSettingsCompCivilObjectCreationSettings).OnStyleListChanged(e);
        }

        void OnStyleListChanged(DependencyPropertyChangedEventArgs e)
        {
            // Only the reference is handed over, so the list follows later additions to the
            // collection that was assigned.
            StylesList.ItemsSource = (e.NewValue as ObservableCollection<ListItem>);
        }
        #endregion

        #region -] SpecialList (ObservableCollection<ListItem>) [-
        /// <summary>
        /// The default is the same kind of empty collection as StyleList, shared by all instances
        /// that leave SpecialList unset.
        /// </summary>
        public static readonly DependencyProperty SpecialListProperty = DependencyProperty.Register
            (
                nameof(SpecialList),
                typeof(ObservableCollection<ListItem>),
                typeof(UcSettingsCompCivilObjectCreationSettings),
                new PropertyMetadata(new ObservableCollection<ListItem>(), OnSpecialListChanged)
            );

        public ObservableCollection<ListItem> SpecialList
        {
            get { return (ObservableCollection<ListItem>)GetValue(SpecialListProperty); }
            set { SetValue(SpecialListProperty, value); }
        }

        static void OnSpecialListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UcSettingsCompCivilObjectCreationSettings).OnSpecialListChanged(e);
        }

        void OnSpecialListChanged(DependencyPropertyChangedEventArgs e)
        {
            SpecialObjectList.ItemsSource = (e.NewValue as ObservableCollection<ListItem>);
        }
        #endregion

        #region -] SelectedLayerValue (string) [-

        /// <summary>
        /// The default is an empty string and raises no callback, so nothing is selected in
        /// LayersList through this property until it changes.
        /// </summary>
        public static readonly DependencyProperty SelectedLayerValueProperty = DependencyProperty.Register
            (
                nameof(SelectedLayerValue),
                typeof(string),
                typeof(UcSettingsCompCivilObjectCreationSettings),
                new PropertyMetadata(string.Empty, OnSelectedLayerValueChanged)
            );

        public string SelectedLayerValue  
        {
            get => (string)GetValue(SelectedLayerValueProperty);
            set => SetValue(SelectedLayerValueProperty, value);
        }

        static void OnSelectedLayerValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UcSettingsCompCivilObjectCreationSettings).OnSelectedLayerValueChanged(e);
        }

        void OnSelectedLayerValueChanged(DependencyPropertyChangedEventArgs e)
        {
            // Null and empty are handled differently. Null selects the first entry by index, while
            // an empty string is non-null and is passed on as the selected value "".
            if (e.NewValue != null)
                LayersList.SelectedValue = e.NewValue.ToString();
            else LayersList.SelectedIndex = 0;
        }
        #endregion

        #region -] SelectedStyleValue (string) [-
        public static readonly DependencyProperty SelectedStyleValueProperty = DependencyProperty.Register
            (
                nameof(SelectedStyleValue),
                typeof(string),
                typeof(UcSettingsCompCivilObjectCreationSettings),
                new PropertyMetadata(string.Empty, OnSelectedStyleValueChanged)
            );

        public string SelectedStyleValue
        {
            get => (string)GetValue(SelectedStyleValueProperty);
            set => SetValue(SelectedStyleValueProperty, value);
        }

        static void OnSelectedStyleValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UcSettingsCompCivilObjectCreationSettings).OnSelectedStyleValueChanged(e);
        }

        void OnSelectedStyleValueChanged(DependencyPropertyChangedEventArgs e)
        {
            // The style selection follows the same rule: a string is matched as the selected
            // value, and null falls back to index 0.
            if (e.NewValue != null)
                StylesList.SelectedValue = e.NewValue.ToString();
            else StylesList.SelectedIndex = 0;
        }
        #endregion

        #region -] SelectedSpecialValue (string) [-
        public static readonly DependencyProperty SelectedSpecialValueProperty = DependencyProperty.Register
            (
                nameof(SelectedSpecialValue),
                typeof(string),
                typeof(UcSettingsCompCivilObjectCreationSettings),
                new PropertyMetadata(string.Empty, OnSelectedSpecialValueChanged)
            );

        public string SelectedSpecialValue
        {
            get => (string)GetValue(SelectedSpecialValueProperty);
            set => SetValue(SelectedSpecialValueProperty, value);
        }

        static void OnSelectedSpecialValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UcSettingsCompCivilObjectCreationSettings).OnSelectedSpecialValueChanged(e);
        }

        void OnSelectedSpecialValueChanged(DependencyPropertyChangedEventArgs e)
        {
            // The special object list uses the same null-to-first-item fallback as the layer and
            // style lists.
            if (e.NewValue != null)
                SpecialObjectList.SelectedValue = e.NewValue.ToString();
            else
                SpecialObjectList.SelectedIndex = 0;
        }
        #endregion

        #region -] CreationSettingsHeader (string) [-
        /// <summary>
        /// The default is an empty string, so the group header keeps its markup text until this
        /// property changes.
        /// </summary>
        public static readonly DependencyProperty CreationSettingsHeaderProperty = DependencyProperty.Register
           (
               nameof(CreationSettingsHeader),
               typeof(string),
               typeof(UcSettingsCompCivilObjectCreationSettings),
               new PropertyMetadata(string.Empty, OnCreationSettingsHeaderChanged)
           );

        public string CreationSettingsHeader
        {
            get => (string)GetValue(CreationSettingsHeaderProperty);
            set => SetValue(CreationSettingsHeaderProperty, value);
        }

        static void OnCreationSettingsHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UcSettingsCompCivilObjectCreationSettings).OnCreationSettingsHeaderChanged(e);
        }

        /// <summary>
        /// Setting the header to null clears it, in the same way as an empty
        /// string.
        /// </summary>
        void OnCreationSettingsHeaderChanged(DependencyPropertyChangedEventArgs e)
        {
            CreationSettingsGroupHeader.Header = e.NewValue?.ToString();
        }
        #endregion

        #region -] SpecialListSelectLabel (string) [-
        public static readonly DependencyProperty SpecialListSelectLabelProperty = DependencyProperty.Register
           (
               nameof(SpecialListSelectLabel),
               typeof(string),
               typeof(UcSettingsCompCivilObjectCreationSettings),
               new PropertyMetadata(string.Empty, OnSpecialListSelectLabelChanged)
           );

        public string SpecialListSelectLabel
        {
            get => (string)GetValue(SpecialListSelectLabelProperty);
            set => SetValue(SpecialListSelectLabelProperty, value);
        }

        static void OnSpecialListSelectLabelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UcSettingsCompCivilObjectCreationSettings).OnSpecialListSelectLabelChanged(e);
        }

        void OnSpecialListSelectLabelChanged(DependencyPropertyChangedEventArgs e)
        {
            // Null passes through as null content, which leaves the label showing nothing.
            SpecialListLabel.Content = e.NewValue?.ToString();
        }
        #endregion

        #region -] UseCivilSettingsCheckBoxLabel (string) [-
        public static readonly DependencyProperty UseCivilSettingsCheckBoxLabelProperty = DependencyProperty.Register
           (
               nameof(UseCivilSettingsCheckBoxLabel),
               typeof(string),
               typeof(UcSettingsCompCivilObjectCreationSettings),
               new PropertyMetadata(string.Empty, OnUseCivilSettingsCheckBoxLabelChanged)
           );

        public string UseCivilSettingsCheckBoxLabel
        {
            get => (string)GetValue(UseCivilSettingsCheckBoxLabelProperty);
            set => SetValue(UseCivilSettingsCheckBoxLabelProperty, value);
        }

        static void OnUseCivilSettingsCheckBoxLabelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UcSettingsCompCivilObjectCreationSettings).OnUseCivilSettingsCheckBoxLabelChanged(e);
        }

        void OnUseCivilSettingsCheckBoxLabelChanged(DependencyPropertyChangedEventArgs e)
        {
            // The label text goes into the check box's Content; its checked state is handled only
            // by UseCivilDrawingSettings.
            UseCivilSettingsCheckBox.Content = e.NewValue?.ToString();
        }
        #endregion

        #region -] SpecialListRowVisibleValue (Visibility) [-
        /// <summary>
        /// The property is registered under the name SpecialListRowVisibleValue, and markup and
        /// bindings use that name; the field name has no Value suffix.
        /// </summary>
        public static readonly DependencyProperty SpecialListRowVisibleProperty = DependencyProperty.Register
                (
                    nameof(SpecialListRowVisibleValue),
                    typeof(Visibility),
                    typeof(UcSettingsCompCivilObjectCreationSettings),
                    new PropertyMetadata(Visibility.Visible, OnSpecialListRowVisibleChanged)
                );

        public Visibility SpecialListRowVisibleValue
        {
            get => (Visibility)GetValue(SpecialListRowVisibleProperty);
            set => SetValue(SpecialListRowVisibleProperty, value);
        }

        static void OnSpecialListRowVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as UcSettingsCompCivilObjectCreationSettings).OnSpecialListRowVisibleChanged(e);
        }

        void OnSpecialListRowVisibleChanged(DependencyPropertyChangedEventArgs e)
        {
            // The same value is applied to the label and the list, so the whole special object row
            // shows or hides together. Collapsed also frees its layout space.
            SpecialListLabel.Visibility = (Visibility)e.NewValue;
            SpecialObjectList.Visibility = (Visibility)e.NewValue;
        }
        #endregion

        #endregion -]
    }
}
