/*
 * Handles the crossing-labels palette's grid events inside AutoCAD. Its context-menu items zoom to
 * or select the crossing labels, or the higher or lower pipes, of the rows selected in a grid.
 * Selection and focus changes re-highlight the selected labels in the drawing. Every handler that
 * touches the drawing holds a lock on the active document while it runs. The menu handlers move
 * focus to the AutoCAD main window before zooming or selecting, and return it to the palette
 * afterwards.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using PipeNetworkTools.UI.ViewModels;
using PipeNetworkToolsCore.Classes;
using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Window = Autodesk.AutoCAD.Windows.Window;

namespace PipeNetworkTools.UI.Views
{
	/// <summary>
	/// Interaction logic for UcPaletteCrossingLabels.xaml
	/// </summary>
	public partial class UcPaletteCrossingLabels : System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Leaves DataContext unset, so bindings resolve only once a view model is assigned.
		/// </summary>
		public UcPaletteCrossingLabels()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Binds the palette to the pipe-crossings view model.
		/// </summary>
		internal UcPaletteCrossingLabels(VmPalettePipeCrossings vm)
		{
			InitializeComponent();
			DataContext = vm;
		}

		/// <summary>
		/// Casts every selected row to VmPipeCrossingLabel, so it expects rows of that type.
		/// </summary>
		private void ZoomToCrossingLabel(object sender, RoutedEventArgs e)
		{
			using (var dc = Application.DocumentManager.MdiActiveDocument.LockDocument())
			{
				// The grid is found through the MenuItem's parent ContextMenu and its
				// PlacementTarget, so the menu must sit directly on a DataGrid.
				DataGrid dg = ((ContextMenu)((MenuItem)sender).Parent).PlacementTarget as DataGrid;

				Window.FromHandle(Application.MainWindow.Handle).Focus();
				foreach (var item in dg.SelectedItems)
				{
					// ID holds the entity handle as a number; ToString("X") gives its hexadecimal
					// text, e.g. 675 becomes "2A3", which is then resolved to an ObjectId.
					GenACADFunctions.ZoomToEntityById(GenACADFunctions.GetObjectIdFromHandle(((VmPipeCrossingLabel)item).ID.ToString("X")));
				}
				this.Focus();
			}
		}
		private void SelectCrossingLabel(object sender, RoutedEventArgs e)
		{
			using (var dc = Application.DocumentManager.MdiActiveDocument.LockDocument())
			{
				DataGrid dg = ((ContextMenu)((MenuItem)sender).Parent).PlacementTarget as DataGrid;

				// Sized from the selection count before the check; with an empty selection,
				// nothing is selected and focus is not moved.
				ObjectId[] ids = new ObjectId[dg.SelectedItems.Count];

				if (dg.SelectedItems.Count > 0)
				{
					for (int i = 0; i < dg.SelectedItems.Count; i++)
					{
						VmPipeCrossingLabel lab = (VmPipeCrossingLabel)dg.SelectedItems[i];
						ids[i] = GenACADFunctions.GetObjectIdFromHandle(lab.ID.ToString("X"));
					}

					Window.FromHandle(Application.MainWindow.Handle).Focus();
					GenACADFunctions.SelectEntities(ids);
					this.Focus();
				}
			}
		}
		private void SelectLowerPipe(object sender, RoutedEventArgs e)
		{
			using (var dc = Application.DocumentManager.MdiActiveDocument.LockDocument())
			{
				DataGrid dg = ((ContextMenu)((MenuItem)sender).Parent).PlacementTarget as DataGrid;

				ObjectId[] ids = new ObjectId[dg.SelectedItems.Count];

				if (dg.SelectedItems.Count > 0)
				{
					for (int i = 0; i < dg.SelectedItems.Count; i++)
					{
						// Rows may be crossing labels or plain crossings, matched by exact type; a
						// row of any other type leaves its slot as a default ObjectId.
						if (dg.SelectedItems[i].GetType() == typeof(VmPipeCrossingLabel))
						{
							VmPipeCrossingLabel lab = dg.SelectedItems[i] as VmPipeCrossingLabel;
							ids[i] = GenACADFunctions.GetObjectIdFromHandle(lab.LowerPipeId.ToString("X"));
						}
						else if (dg.SelectedItems[i].GetType() == typeof(VmPipeCrossing))
						{
							VmPipeCrossing lab = dg.SelectedItems[i] as VmPipeCrossing;
							ids[i] = GenACADFunctions.GetObjectIdFromHandle(lab.LowerPipeId.ToString("X"));
						}
					}

					Window.FromHandle(Application.MainWindow.Handle).Focus();
					GenACADFunctions.SelectEntities(ids);
					this.Focus();
				}
			}
		}
		/// <summary>
		/// Mirrors SelectLowerPipe but reads HigherPipeId.
		/// </summary>
		private void SelectHigherPipe(object sender, RoutedEventArgs e)
		{
			using (var dc = Application.DocumentManager.MdiActiveDocument.LockDocument())
			{
				DataGrid dg = ((ContextMenu)((MenuItem)sender).Parent).PlacementTarget as DataGrid;
				ObjectId[] ids = new ObjectId[dg.SelectedItems.Count];

				if (dg.SelectedItems.Count > 0)
				{
					for (int i = 0; i < dg.SelectedItems.Count; i++)
					{
						if (dg.SelectedItems[i].GetType() == typeof(VmPipeCrossingLabel))
						{
							VmPipeCrossingLabel lab = dg.SelectedItems[i] as VmPipeCrossingLabel;
							ids[i] = GenACADFunctions.GetObjectIdFromHandle(lab.HigherPipeId.ToString("X"));
						}
						else if (dg.SelectedItems[i].GetType() == typeof(VmPipeCrossing))
						{
							VmPipeCrossing lab = dg.SelectedItems[i] as VmPipeCrossing;
							ids[i] = GenACADFunctions.GetObjectIdFromHandle(lab.HigherPipeId.ToString("X"));
						}
					}

					Window.FromHandle(Application.MainWindow.Handle).Focus();
					GenACADFunctions.SelectEntities(ids);
					this.Focus();
				}
			}
		}
		/// <summary>
		/// Unlike the select handlers, it has no count check: with nothing selected it only moves
		/// focus to the main window and back.
		/// </summary>
		private void ZoomToHigherPipe(object sender, RoutedEventArgs e)
		{
            using (var dc = Application.DocumentManager.MdiActiveDocument.LockDocument())
			{
				DataGrid dg = ((ContextMenu)((MenuItem)sender).Parent).PlacementTarget as DataGrid;

				Window.FromHandle(Application.MainWindow.Handle).Focus();
				for (int i = 0; i < dg.SelectedItems.Count; i++)
				{
					if (dg.SelectedItems[i].GetType() == typeof(VmPipeCrossingLabel))
					{
						GenACADFunctions.ZoomToEntityById(GenACADFunctions.GetObjectIdFromHandle(((VmPipeCrossingLabel)dg.SelectedItems[i]).HigherPipeId.ToString("X")));
					}
					else if (dg.SelectedItems[i].GetType() == typeof(VmPipeCrossing))
					{
						GenACADFunctions.ZoomToEntityById(GenACADFunctions.GetObjectIdFromHandle(((VmPipeCrossing)dg.SelectedItems[i]).HigherPipeId.ToString("X")));
					}

				}
				this.Focus();
			}
		}
		/// <summary>
		/// Mirrors ZoomToHigherPipe but reads LowerPipeId.
		/// </summary>
		private void ZoomToLowerPipe(object sender, RoutedEventArgs e)
		{
            using (var dc = Application.DocumentManager.MdiActiveDocument.LockDocument())
			{
				DataGrid dg = ((ContextMenu)((MenuItem)sender).Parent).PlacementTarget as DataGrid;

				Window.FromHandle(Application.MainWindow.Handle).Focus();
				for (int i = 0; i < dg.SelectedItems.Count; i++)
				{
					if (dg.SelectedItems[i].GetType() == typeof(VmPipeCrossingLabel))
					{
						GenACADFunctions.ZoomToEntityById(GenACADFunctions.GetObjectIdFromHandle(((VmPipeCrossingLabel)dg.SelectedItems[i]).LowerPipeId.ToString("X")));
					}
					else if (dg.SelectedItems[i].GetType() == typeof(VmPipeCrossing))
					{
						GenACADFunctions.ZoomToEntityById(GenACADFunctions.GetObjectIdFromHandle(((VmPipeCrossing)dg.SelectedItems[i]).LowerPipeId.ToString("X")));
					}
				}
				this.Focus();
			}
		}
		private void CrossingListSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
            using (var dc = Application.DocumentManager.MdiActiveDocument.LockDocument())
			{
				DataGrid dg = (DataGrid)sender;
				// HighlightSelectedCrossings also takes its own document lock inside this one.
				HighlightSelectedCrossings(dg);
			}
		}
		private void CrossingLabelsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
            using (var dc = Application.DocumentManager.MdiActiveDocument.LockDocument())
			{
				DataGrid dg = (DataGrid)sender;
				HighlightSelectedCrossings(dg);
			}
		}
		private void PassScrollingEventToParent(object sender, System.Windows.Input.MouseWheelEventArgs e)
		{
			if (sender as DataGrid == null)
				return;

			// Non-grid senders return early above; the wheel event is handed to UiUtility to pass
			// on to the grid's parent.
			UiUtility.PassScrollingEventToParent(sender as DataGrid, DataGrid.MouseWheelEvent, e);
		}
		/// <summary>
		/// Suppresses the context menu by marking the event handled as soon as any selected row is
		/// read-only. The cast requires every selected row to be a VmPipeCrossingLabel.
		/// </summary>
		private void HandlerForCMO(object sender, ContextMenuEventArgs e)
		{
			DataGrid list = e.Source as DataGrid;

			if (list.SelectedItems.Count > 0)
			{
				for (int i = 0; i < list.SelectedItems.Count; i++)
				{
					if (((VmPipeCrossingLabel)list.SelectedItems[i]).IsReadOnly == true)
					{
						e.Handled = true;
						return;
					}
				}
			}
		}

		private void HandleRowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
		{
		}
		private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
		}

		/// <summary>
		/// Clears every highlight in the drawing while holding a document lock.
		/// </summary>
		internal void UnhighlightEntities()
		{
            using (var dc = Application.DocumentManager.MdiActiveDocument.LockDocument())
			{
				GenACADFunctions.UnhighlightAllEntities();
			}
		}

		private void Palette_GotFocus(object sender, RoutedEventArgs e)
		{
            using (var dc = Application.DocumentManager.MdiActiveDocument.LockDocument())
			{
				// Focus events from senders other than a DataGrid are ignored.
				if (sender is DataGrid)
				{
					DataGrid dg = (DataGrid)sender;
					HighlightSelectedCrossings(dg);
				}
			}
		}
		/// <summary>
		/// Clears all highlights first, so only the current selection stays highlighted, and an
		/// empty selection leaves nothing highlighted. OfType skips rows that are not
		/// VmPipeCrossingLabel.
		/// </summary>
		internal void HighlightSelectedCrossings(DataGrid dg)
		{
            using (var dc = Application.DocumentManager.MdiActiveDocument.LockDocument())
			{
				GenACADFunctions.UnhighlightAllEntities();
				ObjectIdCollection ids = new ObjectIdCollection();

				if (dg.SelectedItems.Count > 0)
				{
					foreach (VmPipeCrossingLabel item in dg.SelectedItems.OfType<VmPipeCrossingLabel>())
					{
						// Resolves the numeric ID through AutoCAD.GetObjectId, not through the
						// hexadecimal handle text used by the menu handlers.
						ids.Add(AutoCAD.GetObjectId(item.ID));
					}

					GenACADFunctions.HighlightSelectedEntities(ids);
				}
			}
		}
	}
}
