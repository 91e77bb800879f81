/*
 * Exposes the slope-mode list, its selected value or index, and a use-globals/use-locals override
 * choice as dependency properties for a parent view to bind. Each registered callback is a static
 * shim that casts the sender to this control and forwards to an instance method. That method
 * copies the new value onto one named child: SlopeModeList, OverrideRadioOptions,
 * OverrideSMOptionUseGlobals or OverrideSMOptionUseLocals. Selected value and selected index both
 * drive the same list, so whichever is set last decides the selection. Callbacks fire only on
 * actual changes, so the defaults leave the XAML state alone.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace PipeNetworkTools.UI.Views
{
	/// <summary>
	/// Interaction logic for UcSettingsCompSlopeMode.xaml
	/// </summary>
	public partial class UcSettingsCompSlopeMode : UserControl
	{
		// ==================================================
		//							CONSTRUCTOR
		// ==================================================
		public UcSettingsCompSlopeMode()
		{
			// Builds the named children that each callback writes to; before this call those
			// fields are null.
			InitializeComponent();
		}

		// ==================================================
		//								    PROPERTIES
		// ==================================================
		public ObservableCollection<String> SlopeModeItems
		{
			get => (ObservableCollection<String>)GetValue(SlopeModeItemsProperty);
			set => SetValue(SlopeModeItemsProperty, value);
		}
		public static readonly DependencyProperty SlopeModeItemsProperty = DependencyProperty.Register
		(
			"SlopeModeItems", typeof(ObservableCollection<String>), typeof(UcSettingsCompSlopeMode),
			new PropertyMetadata(null, OnSlopeModeItemsChanged)
		);
		private static void OnSlopeModeItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as UcSettingsCompSlopeMode).OnSlopeModeItemsChanged(e);
		}
		private void OnSlopeModeItemsChanged(DependencyPropertyChangedEventArgs e)
		{
			// Hands the collection instance itself to the list, so items added to or removed from
			// it later show up without a new property value; a null value clears ItemsSource.
			SlopeModeList.ItemsSource = e.NewValue as ObservableCollection<String>;
		}

		public string SlopeModeSelectedValue
		{
			get => (string)GetValue(SlopeModeSelectedValueProperty);
			set => SetValue(SlopeModeSelectedValueProperty, value);
		}
		public static readonly DependencyProperty SlopeModeSelectedValueProperty = DependencyProperty.Register
		(
			"SlopeModeSelectedValue", typeof(string), typeof(UcSettingsCompSlopeMode),
			new PropertyMetadata("", OnSlopeModeSelectedValueChanged)
		);
		/// <summary>
		/// The null-conditional call skips the update when the sender is not this control type.
		/// </summary>
		private static void OnSlopeModeSelectedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as UcSettingsCompSlopeMode)?.OnSlopeModeSelectedValueChanged(e);
		}
		private void OnSlopeModeSelectedValueChanged(DependencyPropertyChangedEventArgs e)
		{
			// The as-cast passes null through, so a null value is written to the list's
			// SelectedValue rather than skipped.
			SlopeModeList.SelectedValue = e.NewValue as string;
		}

		public int SlopeModeSelectedIndex
		{
			get => (int)GetValue(SlopeModeSelectedIndexProperty);
			set => SetValue(SlopeModeSelectedIndexProperty, value);
		}
		/// <summary>
		/// Default -1 means no selection; e.g. a value of 0 selects the first entry supplied
		/// through SlopeModeItems.
		/// </summary>
		public static readonly DependencyProperty SlopeModeSelectedIndexProperty = DependencyProperty.Register
					(
						"SlopeModeSelectedIndex", typeof(int), typeof(UcSettingsCompSlopeMode),
						new PropertyMetadata(-1, OnSlopeModeSelectedIndexChanged)
					);
		private static void OnSlopeModeSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as UcSettingsCompSlopeMode).OnSlopeModeSelectedIndexChanged(e);
		}
		private void OnSlopeModeSelectedIndexChanged(DependencyPropertyChangedEventArgs e)
		{
			SlopeModeList.SelectedIndex = (int)e.NewValue;
		}

		public Visibility RadioOverridesVisibility
		{
			get => (Visibility)GetValue(RadioOverridesVisibilityProperty);
			set => SetValue(RadioOverridesVisibilityProperty, value);
		}
		public static readonly DependencyProperty RadioOverridesVisibilityProperty = DependencyProperty.Register
		(
			"RadioOverridesVisibility", typeof(Visibility), typeof(UcSettingsCompSlopeMode),
			new PropertyMetadata(Visibility.Visible, OnRadioOverridesVisibilityChanged)
		);
		private static void OnRadioOverridesVisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as UcSettingsCompSlopeMode).OnRadioOverridesVisibilityChanged(e);
		}
		private void OnRadioOverridesVisibilityChanged(DependencyPropertyChangedEventArgs e)
		{
			// Shows or hides the override radio group as one unit; Collapsed also removes it from
			// layout.
			OverrideRadioOptions.Visibility = (Visibility)e.NewValue;
		}

		public bool RadioOverrideUseGlobals
		{
			get => (bool)GetValue(RadioOverrideUseGlobalsProperty);
			set => SetValue(RadioOverrideUseGlobalsProperty, value);
		}
		/// <summary>
		/// Default false, while the locals property defaults to true. Neither callback updates the
		/// other property.
		/// </summary>
		public static readonly DependencyProperty RadioOverrideUseGlobalsProperty = DependencyProperty.Register
		(
			"RadioOverrideUseGlobals", typeof(bool), typeof(UcSettingsCompSlopeMode),
			new PropertyMetadata(false, OnRadioOverrideUseGlobalsChanged)
		);
		private static void OnRadioOverrideUseGlobalsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as UcSettingsCompSlopeMode).OnRadioOverrideUseGlobalsChanged(e);
		}
		private void OnRadioOverrideUseGlobalsChanged(DependencyPropertyChangedEventArgs e)
		{
			OverrideSMOptionUseGlobals.IsChecked = (bool)e.NewValue;
		}

		public bool RadioOverrideUseLocals
		{
			get => (bool)GetValue(RadioOverrideUseLocalsProperty);
			set => SetValue(RadioOverrideUseLocalsProperty, value);
		}
		public static readonly DependencyProperty RadioOverrideUseLocalsProperty = DependencyProperty.Register
		(
			"RadioOverrideUseLocals", typeof(bool), typeof(UcSettingsCompSlopeMode),
			new PropertyMetadata(true, OnRadioOverrideUseLocalsChanged)
		);
		private static void OnRadioOverrideUseLocalsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as UcSettingsCompSlopeMode).OnRadioOverrideUseLocalsChanged(e);
		}
		private void OnRadioOverrideUseLocalsChanged(DependencyPropertyChangedEventArgs e)
		{
			// Writes only the locals radio button; the globals property keeps its own value.
			OverrideSMOptionUseLocals.IsChecked = (bool)e.NewValue;
		}
	}
}
