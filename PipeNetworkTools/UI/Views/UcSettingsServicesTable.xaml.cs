using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PipeNetworkTools.UI.Views
{
	/// <summary>
	/// Interaction logic for UcSettingsServicesTable.xaml
	/// </summary>
	public partial class UcSettingsServicesTable : UserControl
	{
		// ==================================================
		//							PRIVATE FIELDS
		// ==================================================
		private TextBox ActiveTextBox;

		// ==================================================
		//							CONSTRUCTOR
		// ==================================================
		public UcSettingsServicesTable()
		{
			InitializeComponent();

			// At this point DataContext may still be unset; OnDataContextChanged repeats the call
			// once a view model arrives.
			UpdateDataGridDisplayIndex();
		}

		// ==================================================
		//								   METHODS
		// ==================================================
		private void UpdateDataGridDisplayIndex()
		{
			var viewModel = DataContext as ViewModels.VmSettingsServicesTable;

			// Nothing is reordered until the grid's ItemsSource is a column collection. The view
			// model is dereferenced only inside this guard.
			if (TableFormatGrid != null && TableFormatGrid.ItemsSource is ObservableCollection<ViewModels.VmSettingsServicesTableColumns>)
			{
				// Loop over the gridData columns to set their display index:
				foreach (var column in TableFormatGrid.Columns)
				{
					// Headers are compared with ==, which on object is reference equality, so a
					// column matches only if it holds the very same header instance.
					if (column.Header == viewModel.ShowServicePipeElevationColumnHeader)
					{
						column.DisplayIndex = viewModel.ShowServicePipeElevationColumnIndex;
					}
					else if (column.Header == viewModel.ShowMainPipeElevationColumnHeader)
					{
						column.DisplayIndex = viewModel.ShowMainPipeElevationColumnIndex;
					}
					else if (column.Header == viewModel.ShowElevationAdjustmentColumnHeader)
					{
						column.DisplayIndex = viewModel.ShowElevationAdjustmentColumnIndex;
					}
					else if (column.Header == viewModel.ShowActualServiceSlopeColumnHeader)
					{
						column.DisplayIndex = viewModel.ShowServiceActualSlopeColumnIndex;
					}
					else if (column.Header == viewModel.ShowServicePipeColumnHeader)
					{
						column.DisplayIndex = viewModel.ShowServicePipeNameColumnIndex;
					}
					else if (column.Header == viewModel.ShowMainPipeColumnHeader)
					{
						column.DisplayIndex = viewModel.ShowMainPipeNameColumnIndex;
					}
					else if (column.Header == viewModel.ShowAssignedServiceSlopeColumnHeader)
					{
						column.DisplayIndex = viewModel.ShowServiceAssignedSlopeColumnIndex;
					}
				}
			}
		}

		// ==================================================
		//						   EVENTS HANDLERS
		// ==================================================
		private void DataGrid_ColumnDisplayIndexChanged(object sender, DataGridColumnEventArgs e)
		{
			// Every settings row gets the full set of current display indexes, so all rows always
			// share one column order.
			var grid = (DataGrid)sender;
			var viewModel = grid.DataContext as ViewModels.VmSettingsServicesTable;

			// The view model is cast with as and then used directly, so a different DataContext
			// type fails here.
			foreach (ViewModels.VmSettingsServicesTableColumns menuItem in viewModel.TableShowColumns)
			{
				foreach (var column in grid.Columns)
				{
					if (column.Header == viewModel.ShowMainPipeColumnHeader)
					{
						menuItem.ShowMainPipeNameColumnIndex = column.DisplayIndex;
					}
					else if (column.Header == viewModel.ShowServicePipeColumnHeader)
					{
						menuItem.ShowServicePipeNameColumnIndex = column.DisplayIndex;
					}
					else if (column.Header == viewModel.ShowServicePipeElevationColumnHeader)
					{
						menuItem.ShowServiceElevationColumnIndex = column.DisplayIndex;
					}
					else if (column.Header == viewModel.ShowMainPipeElevationColumnHeader)
					{
						menuItem.ShowMainElevationColumnIndex = column.DisplayIndex;
					}
					else if (column.Header == viewModel.ShowElevationAdjustmentColumnHeader)
					{
						menuItem.ShowServiceElevationAdjustmentColumnIndex = column.DisplayIndex;
					}
					else if (column.Header == viewModel.ShowActualServiceSlopeColumnHeader)
					{
						menuItem.ShowServiceActualSlopeColumnIndex = column.DisplayIndex;
					}
					else if (column.Header == viewModel.ShowAssignedServiceSlopeColumnHeader)
					{
						menuItem.ShowServiceAssignedSlopeColumnIndex = column.DisplayIndex;
					}
				}
			}
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			UpdateDataGridDisplayIndex();
		}

		private void HandleMouseInput(object sender, MouseEventArgs args)
		{
			// The cast assumes a mouse-button event; any other MouseEventArgs would throw here.
			if (((MouseButtonEventArgs)args).ClickCount == 2)
			{
				// Retrieve the textbox on which the mouse event occured to activate it
				TextBox sourceTextBox = args.Source as TextBox;

				if (sourceTextBox == null)
				{
					return;
				}

				// If there is no textbox currently activated, activate the source textbox
				if (ActiveTextBox == null)
				{
					Activate(sourceTextBox);
				}
				// Else, deactivate the current textbox
				else
				{
					Deactivate(ActiveTextBox);
				}
			}
		}

		private void HandleKeyInput(object sender, KeyEventArgs args)
		{
			// Retrieve the textbox on which the key event occured
			TextBox sourceTextBox = (args.Source as TextBox);

			// If the textbox is valid
			if (sourceTextBox != null)
			{
				// Check if the textbox should be deactivated
				if ((args.Key == Key.Return) | (args.Key == Key.Escape))
				{
					Deactivate(sourceTextBox);
				}
			}

		}

		private void HandleLostFocus(object sender, EventArgs args)
		{
			// Retrieve the textbox that lost the focus
			TextBox sourceTextBox = sender as TextBox;

			// Deactivate the textbox
			if (sourceTextBox != null)
			{
				Deactivate(sourceTextBox);
			}
		}

		/// <summary>
		/// Both style keys must resolve from tb's resources, because FindResource throws when a key
		/// is missing.
		/// </summary>
		private void Activate(TextBox tb)
		{
			// Change the style to activate the textbox
			tb.Style = (Style)tb.FindResource("TextBoxBaseStyle");

			// Give focus to the textbox and select all of its text
			tb.Focus();
			tb.SelectAll();
			tb.InvalidateVisual();

			// Subscribe to the events regarding the loss of focus and the return key stoke                
			tb.LostFocus += HandleLostFocus;
			tb.KeyDown += HandleKeyInput;

			// Remember that this is the currently active textbox
			ActiveTextBox = tb;

		}

		/// <summary>
		/// Deactivate is safe to run more than once on the same box, because removing a handler
		/// that is not attached does nothing.
		/// </summary>
		private void Deactivate(TextBox tb)
		{
			// Change the style to deactivate the textbox
			tb.Style = (Style)tb.FindResource("BasicTextBox");

			// Unsubscribe to the events regarding the loss of focus and the return key stoke
			tb.LostFocus -= HandleLostFocus;
			tb.KeyDown -= HandleKeyInput;

			// Forget about the currently active textbox
			ActiveTextBox = null;
		}
	}
}
