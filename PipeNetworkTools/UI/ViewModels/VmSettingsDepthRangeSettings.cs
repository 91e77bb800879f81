/*
 * View model for a dialog that edits depth range settings: separate lists of pipe ranges and
 * structure ranges, plus a sample frequency. It does not keep its own copies: every read and write
 * goes straight to the wrapped DepthRangeSettings object. The collection getters build a new
 * ObservableCollection from the stored lists on each access, so the grids only see edits after a
 * property change is raised. The add and remove commands take the DataGrid itself as their
 * parameter and choose the list by the grid's name. After each change they renumber IDs and raise
 * the change notification, and any edit sets HasChanges.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using MELMEVEX_AppCoreResources.Core;
using RaldaTia.Localization;

using PipeNetworkTools.NetworkQuantityLabel;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmSettingsDepthRangeSettings : VmPNPTContainerBase
    {
        #region Private Properties

        /// <summary>
        /// Set only by the constructor that takes a settings object; all properties and methods
        /// below read and write through it.
        /// </summary>
        private DepthRangeSettings _depthRangeSettings = null;
        /// <summary>
        /// Turned on by the setters and by the add and remove methods; nothing in this class turns
        /// it back off.
        /// </summary>
        public bool HasChanges = false;
        #endregion


        #region Public Properties


        public DepthRangeSettings DepthRangeSettings
        {
            get { return _depthRangeSettings; }
        }

        public ObservableCollection<VmSettingDepthRange> PipeDepthRanges
        {
            get
            {
                // Built fresh on each read, so adding to the returned collection does not reach
                // PipeRanges; changes must go through the setter or the Add/Remove methods.
                ObservableCollection<VmSettingDepthRange> collection = new ObservableCollection<VmSettingDepthRange>();

                foreach (DepthRange item in _depthRangeSettings.PipeRanges)
                {
                    collection.Add((VmSettingDepthRange)item);
                }
                return collection;
            }
            set
            {
                // Creates the list when it is missing, then replaces its whole contents with the
                // incoming items, converted one by one to DepthRange.
                if (_depthRangeSettings.PipeRanges == null) { _depthRangeSettings.PipeRanges = new List<DepthRange>(); }
                _depthRangeSettings.PipeRanges.Clear();

                foreach (VmSettingDepthRange item in value)
                {
                    _depthRangeSettings.PipeRanges.Add((DepthRange)item);
                }

                if (!HasChanges) { HasChanges = true; }
                OnPropertyChanged("PipeDepthRanges");
            }
        }

        public ObservableCollection<VmSettingDepthRange> StructureDepthRanges
        {
            get
            {
                ObservableCollection<VmSettingDepthRange> collection = new ObservableCollection<VmSettingDepthRange>();

                foreach (DepthRange item in _depthRangeSettings.StructureRanges)
                {
                    collection.Add((VmSettingDepthRange)item);
                }
                return collection;
            }
            set
            {
                if (_depthRangeSettings.StructureRanges == null) { _depthRangeSettings.StructureRanges = new List<DepthRange>(); }
                _depthRangeSettings.StructureRanges.Clear();

                foreach (VmSettingDepthRange item in value)
                {
                    _depthRangeSettings.StructureRanges.Add((DepthRange)item);
                }

                if (!HasChanges) { HasChanges = true; }
                OnPropertyChanged("StructureDepthRanges");
            }
        }

        public double Frequency
        {
            get { return _depthRangeSettings.SampleFrequency; }
            set
            {
                // Only a real change is stored, so setting the same value raises no notification
                // and leaves HasChanges as it is.
                if (_depthRangeSettings.SampleFrequency != value)
                {
                    _depthRangeSettings.SampleFrequency = value;
                    OnPropertyChanged("Frequency");
                    if (!HasChanges) { HasChanges = true; }
                }
            }
        }
        #endregion

        #region Constructor(s)
        /// <summary>
        /// Sets only the dialog defaults; no settings object is attached.
        /// </summary>
        public VmSettingsDepthRangeSettings() : base()
        {
            SetDialogDefaults();
        }

        public VmSettingsDepthRangeSettings(DepthRangeSettings depthRangeSettings) : base()
        {
            _depthRangeSettings = depthRangeSettings;
            SetDialogDefaults();
        }


        #endregion

        #region Public Methods
        internal void SetDialogDefaults()
        {
            WindowWidth = 500;
            WindowHeight = 600;

            WindowTitle = UIStrings.NetworkQuantityLabelDepthRangeSettings;
            CommandName = UIStrings.NetworkQuantityLabelDepthRangeSettings;

            // Marks the dialog as secondary.
            IsSecondaryDlg = true;

        }
        internal void AddPipeDepthRange(VmSettingDepthRange pipeRange)
        {
            _depthRangeSettings.PipeRanges.Add((DepthRange)pipeRange);
            if (!HasChanges) { HasChanges = true; }
        }

        internal void AddStructureDepthRange(VmSettingDepthRange structureRange)
        {
            _depthRangeSettings.StructureRanges.Add((DepthRange)structureRange);
            if (!HasChanges) { HasChanges = true; }
        }

        internal void RemovePipeDepthRange(VmSettingDepthRange pipeRange)
        {
            // Scans from the end and stops at the first entry that matches on ID, Min and Max
            // together. If it reaches a null entry first, it removes that instead and stops.
            for (int row = _depthRangeSettings.PipeRanges.Count - 1; row >= 0; row--)
            {
                if (_depthRangeSettings.PipeRanges[row] != null)
                {
                    if (_depthRangeSettings.PipeRanges[row].ID == pipeRange.ID
                        && _depthRangeSettings.PipeRanges[row].Min == pipeRange.Min
                        && _depthRangeSettings.PipeRanges[row].Max == pipeRange.Max)
                    {
                        _depthRangeSettings.PipeRanges.RemoveAt(row);
                        return;
                    }
                }
                else { _depthRangeSettings.PipeRanges.RemoveAt(row); return; }
            }

            // Reached only when the loop finds nothing to remove, because both removal branches
            // return first.
            if (!HasChanges) { HasChanges = true; }
        }

        internal void RemovePipeDepthRanges(List<VmSettingDepthRange> pipeRanges)
        {
            // For each requested item, at most one entry is removed: the last one matching on ID,
            // Min and Max. A null entry met first is removed in its place, and that item's search
            // ends.
            foreach (VmSettingDepthRange item in pipeRanges)
            {
                for (int row = _depthRangeSettings.PipeRanges.Count - 1; row >= 0; row--)
                {
                    if (_depthRangeSettings.PipeRanges[row] != null)
                    {
                        if (_depthRangeSettings.PipeRanges[row].ID == item.ID
                        && _depthRangeSettings.PipeRanges[row].Min == item.Min
                        && _depthRangeSettings.PipeRanges[row].Max == item.Max)
                        {
                            _depthRangeSettings.PipeRanges.RemoveAt(row);
                            break;
                        }
                    }
                    else { _depthRangeSettings.PipeRanges.RemoveAt(row); break; }
                }
            }

            if (!HasChanges) { HasChanges = true; }
        }

        internal void RemoveStructureDepthRanges(List<VmSettingDepthRange> structureRanges)
        {
            foreach (VmSettingDepthRange item in structureRanges)
            {
                for (int row = _depthRangeSettings.StructureRanges.Count - 1; row >= 0; row--)
                {
                    if (_depthRangeSettings.StructureRanges[row] != null)
                    {
                        if (_depthRangeSettings.StructureRanges[row].ID == item.ID
                            && _depthRangeSettings.StructureRanges[row].Min == item.Min
                            && _depthRangeSettings.StructureRanges[row].Max == item.Max)
                        {
                            _depthRangeSettings.StructureRanges.RemoveAt(row);
                            break;
                        }
                    }
                    else { _depthRangeSettings.StructureRanges.RemoveAt(row); break; }
                }

            }

            if (!HasChanges) { HasChanges = true; }
        }

        internal void RemoveStructureDepthRange(VmSettingDepthRange structureRange)
        {
            // Removes the first entry equal to the converted range under List.Remove, rather than
            // matching field by field as the other remove methods do.
            _depthRangeSettings.StructureRanges.Remove((DepthRange)structureRange);

            if (!HasChanges) { HasChanges = true; }
        }

        internal void ReOrderPipeIDNumbers()
        {
            // Gives each row its index as ID, so three rows get 0, 1 and 2. Each access to
            // PipeDepthRanges rebuilds the collection from PipeRanges.
            for (int row = 0; row < PipeDepthRanges.Count; row++)
            {
                PipeDepthRanges[row].ID = row;
            }
        }

        internal void ReOrderStructureIDNumbers()
        {
            for (int row = 0; row < StructureDepthRanges.Count; row++)
            {
                StructureDepthRanges[row].ID = row;
            }
        }

        #endregion

        #region Commands

        ICommand _add = null;
        public ICommand CommandAdd
        {
            get
            {
                // Created once and then reused. The parameter must be a DataGrid: the name
                // "StructureDepthRangeDataGrid" picks the structure list, and any other name picks
                // the pipe list.
                _add = _add ?? new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        if (((DataGrid)x).Name == "StructureDepthRangeDataGrid")
                        {
                            VmSettingDepthRange structureRange = new VmSettingDepthRange();

                            AddStructureDepthRange(structureRange);
                            ReOrderStructureIDNumbers();

                            // Tells the binding to read the getter again, which rebuilds the
                            // collection and so shows the new row.
                            TriggerChanged("StructureDepthRanges");
                        }
                        else
                        {
                            VmSettingDepthRange pipeRange = new VmSettingDepthRange();

                            AddPipeDepthRange(pipeRange);
                            ReOrderPipeIDNumbers();

                            TriggerChanged("PipeDepthRanges");
                        }
                    }

                });

                return _add;
            }
        }

        ICommand _remove = null;
        public ICommand CommandRemove
        {
            get
            {
                _remove = _remove ?? new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        DataGrid grid = (DataGrid)x;
                        if (grid.SelectedItems.Count > 0)
                        {

                            List<VmSettingDepthRange> items = new List<VmSettingDepthRange>();
                            // Copies the selection before anything is removed, because removing
                            // rows can change grid.SelectedItems while it is being read.
                            foreach (object item in grid.SelectedItems) { items.Add((VmSettingDepthRange)item); }

                            // Removes all copied rows in a single pass; the loop exits after that
                            // pass.
                            for (int row = grid.SelectedItems.Count; row > 0; row--)
                            {
                                // Uses the same grid-name rule as CommandAdd: the structure grid's
                                // name picks the structure list, and anything else picks the pipe
                                // list.
                                if (grid.Name == "StructureDepthRangeDataGrid")
                                {
                                    RemoveStructureDepthRanges(items);
                                    ReOrderStructureIDNumbers();

                                    TriggerChanged("StructureDepthRanges");
                                }
                                else
                                {
                                    RemovePipeDepthRanges(items);
                                    ReOrderPipeIDNumbers();

                                    TriggerChanged("PipeDepthRanges");
                                }
                                break;
                            }

                        }
                    }

                });

                return _remove;
            }
        }

        ICommand _select = null;
        public ICommand CommandSelect
        {
            get
            {
                _select = _select ?? new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        // WPF throws when DialogResult is set on a window not shown with
                        // ShowDialog. The exception is swallowed so that Close still runs.
                        try
                        {
                            ((Window)x).DialogResult = true;
                        }
                        catch (Exception ) { }

                        ((Window)x).Close();
                    }

                });

                return _select;
            }
        }
        #endregion
    }

}
