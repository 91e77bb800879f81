/*
 * Binds a dialog to a SettingsModifyPartDescriptions object: the include flags for pipes and
 * structures and their description texts are read from and written to that object. Getters return
 * false or "" while no settings object is held. Setters write straight through and always raise a
 * change, even for an equal value. The constructor takes the settings and the app data and uses
 * them for the window title and command name. Select closes the window with a true result.
 */
using System.Windows.Input;
using FlexLicense;
using MELMEVEX_AppCoreResources.Core;
using Settings;
using PipeNetworkTools.Graphics;
using PipeNetworkTools.UI.Views;
using System.Windows;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmModifyPartDescriptions : VmPNPTContainerBase
    {
        /// <summary>
        /// Null after the parameterless constructor, and the property setters need it to be set.
        /// </summary>
        private SettingsModifyPartDescriptions _modPartDescSettings;
        private ICommand _select;
        private FlexAppData _appData;

        public bool IncludePipes
        {
            get
            {
                if (_modPartDescSettings != null) { return _modPartDescSettings.IncludePipe; }
                else return false;
            }
            set
            {
                _modPartDescSettings.IncludePipe = value; OnPropertyChanged("IncludePipes");
            }
        }
        public bool IncludeStructures
        {
            get
            {
                if (_modPartDescSettings != null) { return _modPartDescSettings.IncludeStructure; }
                else return false;
            }
            set
            {
                _modPartDescSettings.IncludeStructure = value; OnPropertyChanged("IncludeStructures");
            }
        }
        public string StructureDescription
        {
            get
            {
                if (_modPartDescSettings != null) { return _modPartDescSettings.StructureDescription; }
                else return "";
            }
            set
            {
                _modPartDescSettings.StructureDescription = value;
                OnPropertyChanged("StructureDescription");
            }
        }
        public string PipeDescription
        {
            get
            {
                if (_modPartDescSettings != null) { return _modPartDescSettings.PipeDescription; }
                else return "";
            }
            set
            {
                _modPartDescSettings.PipeDescription = value;
                OnPropertyChanged("PipeDescription");
            }
        }
        public SettingsModifyPartDescriptions Settings
        {
            get { return _modPartDescSettings; }
            // Replacing the whole object raises only "Settings", not the four properties that read
            // from it.
            set { _modPartDescSettings = value; OnPropertyChanged("Settings"); }
        }

        public VmModifyPartDescriptions()
        { }
        public VmModifyPartDescriptions(ref SettingsModifyPartDescriptions modPartDescSettings, FlexAppData appData)
        {

            _appData = appData;
            _modPartDescSettings = modPartDescSettings;
            // Only this constructor sets the window size, title and icons; the parameterless one
            // leaves the base defaults.
            this.WindowTitle = _appData.AppName + " | " + modPartDescSettings.CommandName;
            this.CommandName = modPartDescSettings.CommandName;
            this.WindowWidth = 500;
            this.WindowHeight = 500;
            this.HelpVisibility = true;
            this.WindowIconPath = Ui.AppLogo;
            this.CommandIconPath = Commands.ModifyDescriptions;

        }

        public ICommand CommandSelect
        {
            get
            {
                // Built once and cached. The parameter must be the dialog Window; a null parameter
                // does nothing.
                return _select ?? (_select = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        Window window = (Window)x;
                        
                        window.DialogResult = true;
                        window.Close();
                        return;
                    }
                }));
            }
        }

    }
}
