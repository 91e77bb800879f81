/*
 * Backs a palette that lists the pipe-network structures carrying this application's structure
 * XData and lets the user clear it or assign it again. The named constructor reads the skip and
 * drop settings first and then builds the list. RefreshData repeats that same order after emptying
 * everything, because each row is built with the settings objects held at that moment. The assign
 * commands run document commands under a document lock and then rebuild the list. The remove
 * command strips both drop and skip XData from each selected structure and drops its row.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;

using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Aec.DatabaseServices;
using Autodesk.Civil.DatabaseServices;

using PipeNetworkToolsCore;
using PipeNetworkToolsCore.PaletteSets;

using MELMEVEX_AppCoreResources.Core;

using RaldaTia.Modules;
using RaldaTia.Localization;

using DialogHelper = PipeNetworkTools.Objects.DialogHelper;

using FlexLicense;

using PipeNetworkTools.UI;

using Settings;
using Settings.Enums;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmPaletteAssignedStructureDepths : VmPaletteBase
    {
        #region Fields

        /// <summary>
        /// Backing list for the grid. GetStructureData only appends to it, so a rebuild must clear
        /// it first.
        /// </summary>
        private ObservableCollection<VmPaletteStructureSkips> _structureSkips;

        /// <summary>
        /// Settings snapshots handed to every new row. They stay null when Globals.AppData is null,
        /// because GetSettings then reads nothing.
        /// </summary>
        private SettingsAssignStructureSkips _settingsSkips;
        private SettingsAssignStructureDropValues _settingsDrops;
        #endregion

        #region Properties

        public ObservableCollection<VmPaletteStructureSkips> StructureSkips
        {
            get
            {
                // Created on first read so that a binding on an instance made by the parameterless
                // constructor never gets null.
                if(_structureSkips == null)
                {
                    _structureSkips = new ObservableCollection<VmPaletteStructureSkips>();
                }
                return _structureSkips;
            }
            set
            {
                // Replacing the whole collection raises the change so that bound grids attach to
                // the new instance.
                _structureSkips = value;
                OnPropertyChanged("StructureSkips");
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Leaves the settings null and the list empty; the collection is created on the first read
        /// of StructureSkips.
        /// </summary>
        public VmPaletteAssignedStructureDepths()
        {

        }

        public VmPaletteAssignedStructureDepths(string paletteName)
        {
            PaletteName = paletteName;

            // Settings must be loaded before the rows are built, since each row receives them in
            // its constructor.
            GetSettings();
            GetStructureData();
        }

        #endregion

        #region Functions

        /// <summary>
        /// Scans every structure from CollectAllStructures and adds a row for each one that passes
        /// the XData check with only the fifth flag set. It appends without clearing, so calling it
        /// twice without a Clear lists structures twice.
        /// </summary>
        public void GetStructureData()
        {
            ObjectIdCollection structureIds = GenPipeNetworkFunctions.CollectAllStructures();

            // Guards the direct field use when this runs before the StructureSkips getter has
            // created the list.
            if (_structureSkips == null)
            {
                _structureSkips = new ObservableCollection<VmPaletteStructureSkips>();
            }

            foreach (ObjectId id in structureIds)
            {
                
                if (GenPipeNetworkFunctions.CheckForXData(id, false, false, false, true, false, Globals.AppData))
                {
                    _structureSkips.Add(new VmPaletteStructureSkips(id, _settingsDrops, _settingsSkips));
                }
            }
        }

        /// <summary>
        /// Reads the whole settings collection through a new app object and picks out the two
        /// structure settings by type. The direct casts throw if another type comes back, while a
        /// null result simply stays null.
        /// </summary>
        private void GetSettings()
        {
            if (Globals.AppData != null)
            {
                PipeNetworkToolsApp app = new PipeNetworkToolsApp();
                SettingsCollection settings = app.ReadSettings(false, "");
                _settingsSkips = (SettingsAssignStructureSkips)settings.GetSettingsByType(typeof(SettingsAssignStructureSkips));
                _settingsDrops = (SettingsAssignStructureDropValues)settings.GetSettingsByType(typeof(SettingsAssignStructureDropValues));
            }

            
        }

        /// <summary>
        /// Rebuilds from scratch: clears the settings and the rows, then follows the constructor's
        /// order so the new rows see the new settings.
        /// </summary>
        public override void RefreshData()
        {
            _settingsSkips = null;
            _settingsDrops = null;

            _structureSkips.Clear();

            GetSettings();
            GetStructureData();
        }

        #endregion

        #region Commands

        private ICommand _refresh;
        public override ICommand CommandRefresh
        {
            get
            {
                // Each command is created once and cached in its field, so every binding gets the
                // same instance.
                return _refresh ?? (_refresh = new RelayCommand(x =>
                {
                    //Refresh Data in Palette...
                    RefreshData();

                }));
            }
        }

        private ICommand _settingsCommand;
        public ICommand CommandSettings
        {
            get
            {
                return _settingsCommand ?? (_settingsCommand = new RelayCommand(x =>
                {
                    // Opens the settings dialog on the current settings with the pipe-slope
                    // settings type. Only a confirmed result (true, not false or null) asks the
                    // palette set to update the control registered under this palette's name.
                    bool? result = DialogHelper.ShowSettings(PipeNetworkToolsCommands.appDataObject.ReadSettings(false, ""), typeof(SettingsPipeSlopeSingleMultiple), null);

                    if (result == true)
                    {
                        PaletteSetPipeNetworkTools.NotifyControlUpdate(PaletteName);
                    }

                }));
            }
        }

        private ICommand _removeSelectedItem;
        public ICommand CommandRemoveSelectedItems
        {
            get
            {
                return _removeSelectedItem ?? (_removeSelectedItem = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        // The command parameter must be the DataGrid itself; any other object
                        // fails this cast.
                        System.Windows.Controls.DataGrid g = (System.Windows.Controls.DataGrid)x;

                        if (g.SelectedItems.Count > 0)
                        {
                            VmPaletteAssignedStructureDepths dataContext = (VmPaletteAssignedStructureDepths)g.DataContext;

                            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                            {
                                // Walks the selection from the end, because removing a row from
                                // StructureSkips can also remove it from the grid's SelectedItems
                                // and shift later indices.
                                for (int i = g.SelectedItems.Count - 1; i >= 0; i--)
                                {
                                    VmPaletteStructureSkips svr = g.SelectedItems[i] as VmPaletteStructureSkips;

                                    using(Application.DocumentManager.MdiActiveDocument.LockDocument())
                                    {
                                        // Both drop and skip XData are stripped from the structure
                                        // so the drawing matches the list once the row is removed.
                                        GenPipeNetworkFunctions.RemoveStructureDropXDATA(svr.PipeStructureId, Globals.AppData);
                                        GenPipeNetworkFunctions.RemoveStructureSkipXDATA(svr.PipeStructureId, Globals.AppData);
                                    }
                                    dataContext.StructureSkips.Remove(svr);
                                }
                            }

                            // Notifies bindings that watch the StructureSkips property as well as
                            // the collection itself.
                            TriggerChanged("StructureSkips");
                        }
                    }

                }));
            }
        }

        private ICommand _assignDrops;
        public ICommand CommandAssignDrops
        {
            get
            {
                return _assignDrops ?? (_assignDrops = new RelayCommand(x =>
                {
                    

                    // The document command edits the drawing from a palette context, so it needs
                    // the lock. The refresh runs inside the lock so the rebuilt list reads the
                    // updated XData.
                    using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                    {
                        PipeNetworkToolsCommands.AssignStructureDropValuesCommand();
                        RefreshData();
                    }
                }));
            }
        }


        private ICommand _assignSkips;
        public ICommand CommandAssignSkips
        {
            get
            {
                return _assignSkips ?? (_assignSkips = new RelayCommand(x =>
                {

                    // Same pattern as the drop command: assign skips, then rebuild the list while
                    // the document is still locked.
                    using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                    {
                        PipeNetworkToolsCommands.AssignStructureSkipsCommand();
                        RefreshData();
                    }
                }));
            }
        }
        #endregion
    }
}
