/*
 * Backs a palette that lists pipe crossing labels, lets the user pick a surface and an alignment,
 * and applies both to the rows selected in a data grid. Rows are VmCrossingLabel wrappers, built
 * either from the shared CrossingLabels.Crossings list or from a list passed to the constructor.
 * When app data is present, the crossing label settings are read through PipeNetworkToolsApp; they
 * drive the elevation column headers and, after the settings dialog, each row's CrossingSettings.
 * RefreshData rereads the settings, rebuilds the rows and raises change notifications so that
 * bindings pick up the new values.
 */
using FlexLicense;
using PipeNetworkTools.Objects;
using Settings;
using PipeNetworkTools.UI.Extensions;
using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using PipeNetworkToolsCore.Objects;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmPaletteCrossingLabels : VmPaletteBase
	{
		/// <summary>
		/// Once settings are loaded, the header names the configured HighPipe mode; until then, or
		/// when there is no app data, the plain header is used.
		/// </summary>
		public string HigherPipeElevationHeader
		{
			get
			{
				if (this.pipeCrossingsSettings != null)
				{
					return string.Format(UIStrings.DataGridColumnHeaderHigherPipeElevationWithMode, this.pipeCrossingsSettings.HighPipe.ToString());
				}
				return UIStrings.DataGridColumnHeaderHigherPipeElevation;
			}
		}

		public string LowerPipeElevationHeader
		{
			get
			{
				if (this.pipeCrossingsSettings != null)
				{
					return string.Format(UIStrings.DataGridColumnHeaderLowerPipeElevationWithMode, this.pipeCrossingsSettings.LowPipe.ToString());
				}
				return UIStrings.DataGridColumnHeaderLowerPipeElevation;
			}
		}

		/// <summary>
		/// Created on first read if no list exists yet. ConvertCrossings copies this list into
		/// Labels.
		/// </summary>
		public ObservableCollection<CrossingLabel> Crossings
		{
			get
			{
				if (this._crossings == null)
				{
					this._crossings = new ObservableCollection<CrossingLabel>();
				}
				return this._crossings;
			}
			set
			{
				this._crossings = value;
				this.OnPropertyChanged("Crossings");
			}
		}

		public ObservableCollection<ListItem> Surfaces
		{
			get
			{
				return VmItemSources.SurfacesWithNone;
			}
		}

		public ObservableCollection<ListItem> Alignments
		{
			get
			{
				return VmItemSources.AlignmentsWithNone;
			}
		}

		public ObservableCollection<VmCrossingLabel> Labels
		{
			get
			{
				if (this._labels == null)
				{
					this._labels = new ObservableCollection<VmCrossingLabel>();
				}
				return this._labels;
			}
			set
			{
				this._labels = value;
				this.OnPropertyChanged("Labels");
			}
		}

        public string ToolTipRightClickToZoomOrSelect
        {
            get
            {
                return string.Format(Tooltips.ToolTipRightClickToZoomOrSelect, MessageStrings.MessageCrossingDefaultLabel.ToLower(), MessageStrings.MessageCrossingDefaultLabel.ToLower());

			}
		}

        /// <summary>
        /// The setter stores an empty string for null, empty or the None text, and the getter then
        /// reports the first entry of SurfacesWithNone instead.
        /// </summary>
        public string SelectedSurfaceValue
		{
			get
			{
				if (string.IsNullOrEmpty(this._selectedSurfaceValue))
				{
					return VmItemSources.SurfacesWithNone[0].Text;
				}
				return this._selectedSurfaceValue;
			}
			set
			{
				if (string.IsNullOrEmpty(value) || value == UIStrings.FilterListItemNone)
				{
					value = "";
				}
				this._selectedSurfaceValue = value;
				this.OnPropertyChanged("SelectedSurfaceValue");
			}
		}

		public string SelectedAlignmentValue
		{
			get
			{
				if (string.IsNullOrEmpty(this._selectedAlignmentValue))
				{
					return VmItemSources.AlignmentsWithNone[0].Text;
				}
				return this._selectedAlignmentValue;
			}
			set
			{
				if (string.IsNullOrEmpty(value) || value == UIStrings.FilterListItemNone)
				{
					value = "";
				}
				this._selectedAlignmentValue = value;
				this.OnPropertyChanged("SelectedAlignmentValue");
			}
		}

		/// <summary>
		/// No app data is set here, so ReadSettings loads no settings and both elevation headers
		/// keep their plain text.
		/// </summary>
		public VmPaletteCrossingLabels()
		{
			this.GetCrossingData();
			this.ReadSettings();
		}

		public VmPaletteCrossingLabels(string paletteName, FlexAppData appData)
		{
			this._crossings = new ObservableCollection<CrossingLabel>();
			this.PaletteName = paletteName;
			this._appData = appData;
			this.GetCrossingData();
			this.ReadSettings();
		}

		/// <summary>
		/// Rows come from the given list instead of the shared one. A later RefreshData clears them
		/// and rebuilds them from CrossingLabels.Crossings.
		/// </summary>
		public VmPaletteCrossingLabels(string paletteName, List<CrossingLabel> crossingsList, FlexAppData appData)
		{
			this._crossings = new ObservableCollection<CrossingLabel>();
			this.PaletteName = paletteName;
			this._appData = appData;
			foreach (CrossingLabel crossingLabel in crossingsList)
			{
				this.Labels.Add(new VmCrossingLabel(crossingLabel));
			}
			this.ReadSettings();
		}

		/// <summary>
		/// Reloads settings and rows, then notifies every binding that depends on them, including
		/// the item sources and the headers.
		/// </summary>
		public override void RefreshData()
		{
			this.ReadSettings();
			this.GetCrossingData();
			this.TriggerChanged("Alignments");
			this.TriggerChanged("Surfaces");
			this.TriggerChanged("HigherPipeElevationHeader");
			this.TriggerChanged("LowerPipeElevationHeader");
			this.TriggerChanged("Labels");
		}

		internal void ReadSettings()
		{
			// Settings are only read when app data exists; otherwise pipeCrossingsSettings keeps
			// its current value.
			if (this._appData != null)
			{
				PipeNetworkToolsApp pipeNetworkToolsApp = new PipeNetworkToolsApp
				{
					appData = this._appData
				};
				SettingsCollection settingsCollection = pipeNetworkToolsApp.ReadSettings(false);
				this.pipeCrossingsSettings = (SettingsCrossingPipeLabel)settingsCollection.GetSettingsByType(typeof(SettingsCrossingPipeLabel));
			}
			// Selections that are still empty are set to the first list entry, and a notification
			// is raised so the combo boxes show it.
			if (string.IsNullOrEmpty(this._selectedSurfaceValue))
			{
				this._selectedSurfaceValue = VmItemSources.SurfacesWithNone[0].Text;
				this.TriggerChanged("SelectedSurfaceValue");
			}
			if (string.IsNullOrEmpty(this._selectedAlignmentValue))
			{
				this._selectedAlignmentValue = VmItemSources.AlignmentsWithNone[0].Text;
				this.TriggerChanged("SelectedAlignmentValue");
			}
		}

		internal void GetCrossingData()
		{
			// Rows are cleared and rebuilt. The inner scan skips a crossing whose ID already has a
			// row, so for IDs 5, 7, 5 only two rows are made, and the first 5 is kept.
			this.Labels.Clear();
			foreach (CrossingLabel item in CrossingLabels.Crossings)
			{
				bool flag = false;
				foreach (VmCrossingLabel vmCrossingLabel in this.Labels)
				{
					if (vmCrossingLabel.CrossingLabel.ID == item.ID)
					{
						flag = true;
					}
				}
				if (!flag)
				{
					this.Labels.Add(new VmCrossingLabel(item));
				}
			}
		}

		/// <summary>
		/// Replaces every row with a fresh wrapper for each entry in Crossings, using the backing
		/// fields directly.
		/// </summary>
		internal void ConvertCrossings()
		{
			this._labels.Clear();
			foreach (CrossingLabel item in this._crossings)
			{
				this._labels.Add(new VmCrossingLabel(item));
			}
		}

		public ICommand CommandSettings
		{
			get
			{
				ICommand result;
				// The command is built on first access and then reused.
				if ((result = this._settingsCommand) == null)
				{
					result = (this._settingsCommand = new RelayCommand(delegate (object x)
					{
						if (PipeNetworkToolsCommands.appDataObject == null)
						{
							PipeNetworkToolsCommands.appDataObject = new PipeNetworkToolsApp();
						}
						// The shared app object is created on demand and its settings are passed
						// by reference to the dialog. The dialog itself gets a new app object
						// bound to this palette's app data.
						SettingsCollection appSettings = PipeNetworkToolsCommands.appDataObject.ReadSettings(false);

						bool? flag = DialogHelper.ShowSettings(new PipeNetworkToolsApp()
						{
							appData = this._appData
						}, typeof(SettingsCrossingPipeLabel), ref appSettings);
						bool flag2 = true;
						// True only when the dialog returned true; false or null leaves the
						// settings and rows as they were.
						if (flag.GetValueOrDefault() == flag2 & flag != null)
						{
							// After the dialog is accepted, the settings are reread and given to
							// every row, and the headers are refreshed to show the new modes.
							appSettings = PipeNetworkToolsCommands.appDataObject.ReadSettings(false);
							this.pipeCrossingsSettings = (SettingsCrossingPipeLabel)appSettings.GetSettingsByType(typeof(SettingsCrossingPipeLabel));
							foreach (VmCrossingLabel vmCrossingLabel in this.Labels)
							{
								vmCrossingLabel.CrossingSettings = this.pipeCrossingsSettings;
							}
							this.TriggerChanged("HigherPipeElevationHeader");
							this.TriggerChanged("LowerPipeElevationHeader");
						}
					}, null));
				}
				return result;
			}
		}
		public ICommand CommandUpdate
		{
			get
			{
				ICommand result;
				if ((result = this._updateCommand) == null)
				{
					result = (this._updateCommand = new RelayCommand(delegate (object x)
					{
						// The command parameter is expected to be the data grid. Each selected row
						// gets the current alignment and surface and is updated while the active
						// document is locked.
						if (x != null)
						{
							DataGrid dataGrid = x as DataGrid;
							using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
							{
								foreach (VmCrossingLabel vmCrossingLabel in dataGrid.SelectedItems)
								{
									vmCrossingLabel.AlignmentName = this.SelectedAlignmentValue;
									vmCrossingLabel.SurfaceName = this.SelectedSurfaceValue;
									vmCrossingLabel.UpdateCrossing();
								}
							}
						}
						// Raised even when no grid was passed, so the grid rereads its rows.
						this.TriggerChanged("Labels");
					}, null));
				}
				return result;
			}
		}

		private ObservableCollection<VmCrossingLabel> _labels;

		/// <summary>
		/// Null until ReadSettings runs with app data, and the headers fall back to plain text
		/// while it is null.
		/// </summary>
		private SettingsCrossingPipeLabel pipeCrossingsSettings;

		private ObservableCollection<CrossingLabel> _crossings;

		private string _selectedSurfaceValue;

		private string _selectedAlignmentValue;

		private FlexAppData _appData;

		private ICommand _settingsCommand;

		private ICommand _updateCommand;
	}
}
