/*
 * Exposes the elevation-mode list and a use-globals/use-locals override choice as dependency
 * properties that a parent view can bind. Each registered callback is a static shim that casts the
 * sender to this control and forwards to an instance method. That method copies the new value onto
 * one named child: ElevationModeList, OverrideRadioOptions or one of the two OverrideAMOption
 * radio buttons. Values flow only from the properties to the children in this code. WPF raises a
 * change callback only when the value actually changes, so the children keep their XAML state
 * until a bound value differs from its default.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace PipeNetworkTools.UI.Views
{
	/// <summary>
	/// Interaction logic for UcSettingsCompElevationMode.xaml
	/// </summary>
	public partial class UcSettingsCompElevationMode : UserControl
	{
		// ==================================================
		//							CONSTRUCTOR
		// ==================================================
		public UcSettingsCompElevationMode()
		{
			// Builds the named child elements that every change callback below writes to; before
			// this call those fields are null.
			InitializeComponent();
		}

		// ==================================================
		//								    PROPERTIES
		// ==================================================
		public int SelectedModeIndex
		{
			get => (int)GetValue(SelectedModeIndexProperty);
			set => SetValue(SelectedModeIndexProperty, value);
		}
		/// <summary>
		/// Default -1 is the selector convention for no selection. The callback fires only on a
		/// change, so an initial -1 leaves the list as XAML set it.
		/// </summary>
		public static readonly DependencyProperty SelectedModeIndexProperty = DependencyProperty.Register
		(
			"SelectedModeIndex", typeof(int), typeof(UcSettingsCompElevationMode),
			new PropertyMetadata(-1, OnSelectedModeIndexChanged)
		);
		private static void OnSelectedModeIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as UcSettingsCompElevationMode).OnSelectedModeIndexChanged(e);
		}
		private void OnSelectedModeIndexChanged(DependencyPropertyChangedEventArgs e)
		{
			// Pushes the index straight to the list, e.g. a value of 2 selects the third entry
			// supplied through ModeItemsSource.
			ElevationModeList.SelectedIndex = (int)e.NewValue;
		}

		public string SelectedModeValue
		{
			get => (string)GetValue(SelectedModeValueProperty);
			set => SetValue(SelectedModeValueProperty, value);
		}
		public static readonly DependencyProperty SelectedModeValueProperty = DependencyProperty.Register
		(
			"SelectedModeValue", typeof(string), typeof(UcSettingsCompElevationMode),
			new PropertyMetadata("", OnSelectedModeValueChanged)
		);
		private static void OnSelectedModeValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as UcSettingsCompElevationMode).OnSelectedModeValueChanged(e);
		}
		private void OnSelectedModeValueChanged(DependencyPropertyChangedEventArgs e)
		{
			// A null value is skipped, so setting null leaves the current list selection in place,
			// while an empty string is still passed on.
			if (e.NewValue != null)
			{
				ElevationModeList.SelectedValue = e.NewValue.ToString();
			}
		}

		public ObservableCollection<String> ModeItemsSource
		{
			get => (ObservableCollection<String>)GetValue(ModeItemsSourceProperty);
			set => SetValue(ModeItemsSourceProperty, value);
		}
		public static readonly DependencyProperty ModeItemsSourceProperty = DependencyProperty.Register
		(
			"ModeItemsSource", typeof(ObservableCollection<String>), typeof(UcSettingsCompElevationMode),
			new PropertyMetadata(null, OnModeItemsSourceChanged)
		);
		private static void OnModeItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as UcSettingsCompElevationMode).OnModeItemsSourceChanged(e);
		}
		private void OnModeItemsSourceChanged(DependencyPropertyChangedEventArgs e)
		{
			// Hands the collection instance itself to the list, so items added to or removed from
			// it later appear without a new property value; a null value clears ItemsSource.
			ElevationModeList.ItemsSource = e.NewValue as ObservableCollection<String>;
		}

		public Visibility RadioOverridesVisibility
		{
			get => (Visibility)GetValue(RadioOverridesVisibilityProperty);
			set => SetValue(RadioOverridesVisibilityProperty, value);
		}
		public static readonly DependencyProperty RadioOverridesVisibilityProperty = DependencyProperty.Register
		(
			"RadioOverridesVisibility", typeof(Visibility), typeof(UcSettingsCompElevationMode),
			new PropertyMetadata(Visibility.Visible, OnRadioOverridesVisibilityChanged)
		);
		private static void OnRadioOverridesVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as UcSettingsCompElevationMode).OnRadioOverridesVisibilityChanged(e);
		}
		private void OnRadioOverridesVisibilityChanged(DependencyPropertyChangedEventArgs e)
		{
			// Shows or hides the whole override radio group as one unit; Collapsed also removes it
			// from layout.
			OverrideRadioOptions.Visibility = (Visibility)e.NewValue;
		}

		public bool RadioOverrideUseGlobals
		{
			get => (bool)GetValue(RadioOverrideUseGlobalsProperty);
			set => SetValue(RadioOverrideUseGlobalsProperty, value);
		}
		/// <summary>
		/// Default false, while the locals property defaults to true. Neither callback touches the
		/// other property, so the two values are kept separately.
		/// </summary>
		public static readonly DependencyProperty RadioOverrideUseGlobalsProperty = DependencyProperty.Register
		(
			"RadioOverrideUseGlobals", typeof(bool), typeof(UcSettingsCompElevationMode),
			new PropertyMetadata(false, OnRadioOverrideUseGlobalsChanged)
		);
		private static void OnRadioOverrideUseGlobalsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as UcSettingsCompElevationMode).OnRadioOverrideUseGlobalsChanged(e);
		}
		private void OnRadioOverrideUseGlobalsChanged(DependencyPropertyChangedEventArgs e)
		{
			OverrideAMOptionUseGlobals.IsChecked = (bool)e.NewValue;
		}

		public bool RadioOverrideUseLocals
		{
			get => (bool)GetValue(RadioOverrideUseLocalsProperty);
			set => SetValue(RadioOverrideUseLocalsProperty, value);
		}
		public static readonly DependencyProperty RadioOverrideUseLocalsProperty = DependencyProperty.Register
		(
			"RadioOverrideUseLocals", typeof(bool), typeof(UcSettingsCompElevationMode),
			new PropertyMetadata(true, OnRadioOverrideUseLocalsChanged)
		);
		private static void OnRadioOverrideUseLocalsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as UcSettingsCompElevationMode).OnRadioOverrideUseLocalsChanged(e);
		}
		private void OnRadioOverrideUseLocalsChanged(DependencyPropertyChangedEventArgs e)
		{
			// Writes only the locals radio button, mirroring the globals callback above.
			OverrideAMOptionUseLocals.IsChecked = (bool)e.NewValue;
		}
	}
}
