/*
 * A view model for a dialog that swaps the sizes of selected pipe network parts. It sorts the IDs
 * in SelectedParts into pipe and structure collections by opening each object in the active
 * document under a read-only transaction. Pipe and structure part list view models are created by
 * the settings constructor, and their PropertyChanged events clear the tab alerts and re-evaluate
 * the Apply button. Assigning a non-empty ID collection reveals its tab, and tab visibility
 * chooses the selected tab index. The Select command closes the window with a true DialogResult
 * and sets ShowAgain so the caller can react after the dialog ends.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;

using PipeNetworkTools.Graphics;
using RaldaTia.Localization;
using FlexLicense;

using MELMEVEX_AppCoreResources.Core;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmSwapMultipleParts : VmPNPTContainerBase
    {
        private Settings.SettingsSwapMultipleNetworkParts _settings;

        /// <summary>
        /// Pushed into both child part list view models by SelectedPartListId and read by
        /// SelectedPartListName.
        /// </summary>
        private ObjectId _selectedPartListId;

        public VmPartsListPipes PipePartsList { get; set; }

        public VmPartsListStructures StructurePartsList { get; set; }

        /// <summary>
        /// Set to true only by CommandSelect; the code that opened the dialog reads it after the
        /// dialog closes.
        /// </summary>
        public bool ShowAgain { get; set; }

        private ObjectIdCollection _selectedPipeIds;
        private ObjectIdCollection _selectedStructureIds;
        private FlexAppData _appData;

        private bool _showStructureTab;
        private bool _showStructureAlert;
        private bool _showPipeTab;
        private bool _showPipeAlert;

        public bool ShowPipeTab
        {
            get { return _showPipeTab; }
            set
            {
                _showPipeTab = value;
                // Tab 0 is selected only when pipes are shown and structures are not. When both
                // tabs are visible, the current index is left unchanged.
                if (ShowPipeTab && !ShowStructureTab)
                {
                    SelectedTabIndex = 0;
                }
                OnPropertyChanged("ShowPipeTab");
            }
        }

        public bool ShowStructureTab
        {
            get { return _showStructureTab; }
            set
            {
                _showStructureTab = value;
                if (!ShowPipeTab && ShowStructureTab)
                {
                    // Tab 1 is selected only when structures are the sole visible tab.
                    SelectedTabIndex = 1;
                }
                OnPropertyChanged("ShowStructureTab");
            }
        }

        public bool PipeAlert
        {
            get { return _showPipeAlert; }
            set
            {
                _showPipeAlert = value;
                OnPropertyChanged("PipeAlert");
            }
        }

        public bool StructureAlert
        {
            get { return _showStructureAlert; }
            set
            {
                _showStructureAlert = value;
                OnPropertyChanged("StructureAlert");
            }
        }

        private int _selectedTabIndex;
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                _selectedTabIndex = value;
                OnPropertyChanged("SelectedTabIndex");
            }
        }

        public bool ButtonApplyIsEnabled
        {
            get
            {
                // Apply is enabled when either list has a size chosen; OnPartSelectionChanged
                // raises the change notification for this property.
                if ((PipePartsList.SelectedPipePartSize != null) || (StructurePartsList.SelectedStructurePartSize != null))
                {
                    return true;
                }
                return false;
            }
        }

        public bool MaintainDescriptions
        {
            get
            {
                if (_settings != null)
                    return _settings.MaintainDescriptions;

                return false;
            }
            set
            {
                // The setter writes straight to _settings, so it relies on the settings
                // constructor having run.
                _settings.MaintainDescriptions = value;
                OnPropertyChanged("MaintainDescriptions");
            }
        }

        public bool AlignModeUseGlobals
        {
            get
            {
                if (_settings != null)
                    return _settings.AlignModeUseGlobals;

                return false;
            }
            set
            {
                _settings.AlignModeUseGlobals = value;
                OnPropertyChanged("AlignModeUseGlobals");
            }
        }

        public ListItem AlignMode
        {
            get 
            {
                if (_settings != null)
                {
                    // The getter matches a list entry whose Text equals the enum name of the
                    // current ElevationMode.
                    foreach (ListItem item in VmItemSources.ElevationModeList)
                    {
                        if (item.Text == _settings.ElevationMode.ToString())
                        {
                            return item;
                        }
                    }
                }
                // Falls back to the first list entry when there are no settings or no entry
                // matches.
                return VmItemSources.ElevationModeList[0]; 
            }
            set 
            {
                string text = value.Text;
                // The setter maps the text back through the Keywords constants, not enum names, so
                // the getter and setter must agree on those texts.
                if (text == Keywords.KeywordCrown)
                {
                    _settings.ElevationMode = global::Settings.Enums.AlignMode.Crown;
                }
                else if (text == Keywords.KeywordCenterline)
                {
                    _settings.ElevationMode = global::Settings.Enums.AlignMode.Centerline;
                }
                else if (text == Keywords.KeywordInvert)
                {
                    _settings.ElevationMode = global::Settings.Enums.AlignMode.Invert;
                }
                // Raised even when the text matched no keyword and ElevationMode was left
                // unchanged.
                OnPropertyChanged("AlignMode");
            }
        }

        public Settings.Enums.AlignMode ElevationMode
        {
            get
            {
                if (_settings != null)
                {
                    return _settings.ElevationMode;
                }
                // Invert is the fallback when no settings object exists.
                return global::Settings.Enums.AlignMode.Invert;
            }
            set
            {
                if (_settings != null)
                {
                    _settings.ElevationMode = value;
                }
                OnPropertyChanged("ElevationMode");
            }
        }

        public ObjectIdCollection SelectedParts { get; set; }

        public ObjectIdCollection SelectedPipeIds
        {
            get
            {
                // Lazily creates the collection so callers never receive null.
                if (_selectedPipeIds == null)
                {
                    _selectedPipeIds = new ObjectIdCollection();
                }
                // Every read rescans SelectedParts and adds each pipe ID not already present. IDs
                // accumulate and are never removed, so an ID later dropped from SelectedParts
                // stays in the collection.
                if (SelectedParts != null)
                {
                    using (Transaction transaction = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId objectId in SelectedParts)
                        {
                            // Opens each object for reading; objects that are not Civil entities
                            // give null from the as cast and fail the Pipe test.
                            if (objectId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Entity is Pipe && !_selectedPipeIds.Contains(objectId))
                            {
                                _selectedPipeIds.Add(objectId);
                            }
                        }
                        // Only reads happened, so the transaction is aborted instead of committed.
                        transaction.Abort();
                    }
                }
                return _selectedPipeIds;
            }
            set
            {
                _selectedPipeIds = value;
                // Reading SelectedPipeIds here runs the getter, which merges pipe IDs from
                // SelectedParts into the newly assigned collection, and replaces a null value with
                // an empty one, before the count is checked.
                if (SelectedPipeIds != null)
                {
                    if (SelectedPipeIds.Count > 0)
                    {
                        // The tab is only ever revealed here; an empty collection never hides it
                        // again.
                        ShowPipeTab = true;
                    }
                }
                OnPropertyChanged("SelectedPipeIds");
            }
        }

        public ObjectIdCollection SelectedStructureIds
        {
            get
            {
                if (_selectedStructureIds == null)
                {
                    _selectedStructureIds = new ObjectIdCollection();
                }
                if (SelectedParts != null)
                {
                    using (Transaction transaction = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId objectId in SelectedParts)
                        {
                            // Same scan as the pipe getter, keeping only Structure objects.
                            if (objectId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Entity is Structure && !_selectedStructureIds.Contains(objectId))
                            {
                                _selectedStructureIds.Add(objectId);
                            }
                        }
                        transaction.Abort();
                    }
                }

                return _selectedStructureIds;
            }
            set
            {
                _selectedStructureIds = value;
                if (SelectedStructureIds != null)
                {
                    if (SelectedStructureIds.Count > 0)
                    {
                        // Reveals the structure tab, which selects tab 1 when the pipe tab is
                        // still hidden.
                        ShowStructureTab = true;
                    }
                }
                OnPropertyChanged("SelectedStructureIds");
            }
        }

        public int SelectedStructureCount
        {
            get
            {
                // Each read reruns the full scan and opens a new transaction.
                return SelectedStructureIds.Count;
            }
        }
        public int SelectedPipeCount
        {
            get
            {
                return SelectedPipeIds.Count;
            }
        }

        public ObjectId SelectedPartListId
        {
            get { return _selectedPartListId; }
            set
            {
                _selectedPartListId = value;
                // The same parts list ID goes to both child lists, and a change notification for
                // the child property name follows each assignment.
                if (StructurePartsList != null)
                {
                    StructurePartsList.SelectedPipeNetworkPartsListId = value;
                    TriggerChanged("SelectedPipeNetworkPartsListId");
                }
                if (PipePartsList != null)
                {
                    PipePartsList.SelectedPipeNetworkPartsListId = value;
                    TriggerChanged("SelectedPipeNetworkPartsListId");
                }
                OnPropertyChanged("SelectedPartListId");
            }
        }

        public string SelectedPartListName
        {
            get
            {
                // Open the transaction
                if (_selectedPartListId != ObjectId.Null)
                {
                    using (Transaction tr = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
                    {
                        PartsList retrievedPartList = _selectedPartListId.GetObject(OpenMode.ForRead) as PartsList;

                        if (retrievedPartList != null)
                        {
                            // Returning inside the using block ends the transaction by disposal;
                            // the Abort call is reached only when the cast fails.
                            return retrievedPartList.Name;
                        }
                        tr.Abort();
                    }
                }
                return "";
            }
        }


        /// <summary>
        /// Without arguments there are no settings, app data or part list view models, and the
        /// defaults skip the window title.
        /// </summary>
        public VmSwapMultipleParts()
        {
            SetDefaultValues();
        }
        /// <summary>
        /// Settings and _settings both hold the caller's object, so changes made through the dialog
        /// are applied to that object.
        /// </summary>
        public VmSwapMultipleParts(ref Settings.SettingsSwapMultipleNetworkParts settings, FlexAppData appData)
        {
            Settings = settings;
            _settings = settings;
            _appData = appData;
            // Must follow the assignments of _settings and _appData, because SetDefaultValues
            // reads both to build the title.
            SetDefaultValues();

            PipePartsList = new VmPartsListPipes();
            StructurePartsList = new VmPartsListStructures();

            // Any property change in either child list runs OnPartSelectionChanged.
            PipePartsList.PropertyChanged += OnPartSelectionChanged;
            StructurePartsList.PropertyChanged += OnPartSelectionChanged;

        }

        private void SetDefaultValues()
        {
            HelpVisibility = true;
            WindowHeight = 550;
            WindowWidth = 550;
            // Assigns the base class member, not the computed ButtonApplyIsEnabled declared in
            // this class, which hides it.
            base.ButtonApplyIsEnabled = true;

            if (_settings != null)
            {
                CommandName = _settings.CommandName;
                // The title is the app name and the command name joined by " | ".
                WindowTitle = _appData.AppName + " | " + Settings.CommandName;
            }
            CommandIconPath = Graphics.Commands.SwapMultipleParts;

            // Both tabs start hidden with alerts on, until the ID setters reveal tabs and part
            // selections clear alerts.
            ShowStructureTab = false;
            StructureAlert = true;

            ShowPipeTab = false;
            PipeAlert = true;
        }


        private ICommand _select;
        public ICommand CommandSelect
        {
            get
            {
                // Created on first access and cached in _select.
                return _select ?? (_select = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        System.Windows.Window window = (Window)x;
                        // Setting DialogResult on a modal WPF window closes it, and ShowDialog
                        // returns true to the caller.
                        window.DialogResult = true;
                        this.ShowAgain = true;
                    }
                }));
            }
        }


        private void OnPartSelectionChanged(object sender, PropertyChangedEventArgs args)
        {
            // Alerts are only cleared here, never set back, even if a selection later becomes
            // null.
            if (PipePartsList.SelectedPipePartSize != null)
                PipeAlert = false;
            if (StructurePartsList.SelectedStructurePartSize != null)
                StructureAlert = false;
            TriggerChanged("ButtonApplyIsEnabled");

        }
    }
}
