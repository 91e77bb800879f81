/*
 * A view model for startup options: whether the ribbon is shown, whether settings are stored in
 * the drawing, and a set of Recall switches. Each property reads and writes through the inherited
 * Settings object, cast directly to SettingsPNTStartup, so a Settings object of any other type
 * throws InvalidCastException. While Settings is null, every getter reports true and every setter
 * discards the value without raising PropertyChanged. An export command takes the hosting window
 * as its parameter and writes the settings collection of that window's VmSettings data context to
 * an XML file the user picks.
 */
using Settings;
using MELMEVEX_AppCoreResources.Core;
using System.Windows.Input;
using System.Windows;

namespace PipeNetworkTools.UI.ViewModels
{
    /// <summary>
    /// Holds no state of its own beyond the cached export command; all values live in the Settings
    /// object assigned by the constructor or by the base class.
    /// </summary>
    public class VmSettingsStartup : VmPNPTContainerBase
    {
        //--------------------------------------------------------------------------------------------
        //  Opening Properties
        //--------------------------------------------------------------------------------------------
        /// <summary>
        /// this is only used at start-up
        /// </summary>
        public bool ShowRibbonAtStartup
        {
            get
            {
                if (Settings != null)
                {
                    Settings.SettingsPNTStartup settings = (Settings.SettingsPNTStartup)Settings;
                    if (settings != null)
                        return settings.ShowRibbon;
                }
                // True is the fallback while no Settings object is attached, the same default
                // every other getter in this class uses.
                return true;
            }
            set
            {
                if (Settings != null)
                {
                    ((Settings.SettingsPNTStartup)Settings).ShowRibbon = value;
                    // The notification is raised only after a value has actually been stored; with
                    // Settings null the binding keeps showing the default.
                    OnPropertyChanged("ShowRibbonAtStartup");
                }
            }
        }

        /// <summary>
        /// Read or write the Startup Settings from the drawing.
        /// </summary>
        public bool StoreSettingsInDrawing
        {
            get 
            {
                // Null Settings reads as true, consistent with ShowRibbonAtStartup.
                if (Settings == null)
                    return true;
                return ((Settings.SettingsPNTStartup)Settings).StoreInDrawing;
            }
            set
            {
                if (Settings != null)
                {
                    ((Settings.SettingsPNTStartup)Settings).StoreInDrawing = value;
                    OnPropertyChanged("StoreSettingsInDrawing");
                }
            }
        }

        //--------------------------------------------------------------------------------------------
        //  Recall Properties
        //--------------------------------------------------------------------------------------------

        public bool RecallSwapMatchInsert
        {
            get
            {
                if (Settings == null)
                    return true;
                return ((Settings.SettingsPNTStartup)Settings).RecallSwapMatchInsert;
            }
            set
            {
                if (Settings != null)
                {
                    ((Settings.SettingsPNTStartup)Settings).RecallSwapMatchInsert = value;
                    OnPropertyChanged("RecallSwapMatchInsert");
                }
            }
        }

        public bool RecallModifyParts
        {
            get
            {
                if (Settings == null)
                    return true;
                return ((Settings.SettingsPNTStartup)Settings).RecallModifyParts;
            }
            set
            {
                if (Settings != null)
                {
                    ((Settings.SettingsPNTStartup)Settings).RecallModifyParts = value;
                    OnPropertyChanged("RecallModifyParts");
                }
            }
        }

        public bool RecallSlopesAcrossPipes
        {
            get
            {
                if (Settings == null)
                    return true;
                // The view model property is named RecallSlopesAcrossPipes, but the backing member
                // is RecallSlopeAcrossPipes; bindings must use the view model name.
                return ((Settings.SettingsPNTStartup)Settings).RecallSlopeAcrossPipes;
            }
            set
            {
                if (Settings != null)
                {
                    ((Settings.SettingsPNTStartup)Settings).RecallSlopeAcrossPipes = value;
                    OnPropertyChanged("RecallSlopesAcrossPipes");
                }
            }
        }

        public bool RecallSlopePipeStructures
        {
            get
            {
                if (Settings == null)
                    return true;
                return ((Settings.SettingsPNTStartup)Settings).RecallSlopePipeStructures;
            }
            set
            {
                if (Settings != null)
                {
                    ((Settings.SettingsPNTStartup)Settings).RecallSlopePipeStructures = value;
                    OnPropertyChanged("RecallSlopePipeStructures");
                }
            }
        }

        public bool RecallStructurePipeSumps
        {
            get
            {
                if (Settings == null)
                    return true;
                // RecallStructurePipeSumps is backed by RecallSlopeStructureSumps, so the two
                // names differ between the view and the settings class.
                return ((Settings.SettingsPNTStartup)Settings).RecallSlopeStructureSumps;
            }
            set
            {
                if (Settings != null)
                {
                    ((Settings.SettingsPNTStartup)Settings).RecallSlopeStructureSumps = value;
                    // The notification uses the view model name, which is the name bound controls
                    // listen for.
                    OnPropertyChanged("RecallStructurePipeSumps");
                }
            }
        }

        public bool RecallLabelCrossings
        {
            get
            {
                if (Settings == null)
                    return true;
                return ((Settings.SettingsPNTStartup)Settings).RecallLabelCrossings;
            }
            set
            {
                if (Settings != null)
                {
                    ((Settings.SettingsPNTStartup)Settings).RecallLabelCrossings = value;
                    OnPropertyChanged("RecallLabelCrossings");
                }
            }
        }

        public bool RecallTableCrossings
        {
            get
            {
                if (Settings == null)
                    return true;
                return ((Settings.SettingsPNTStartup)Settings).RecallTableCrossings;
            }
            set
            {
                if (Settings != null)
                {
                    ((Settings.SettingsPNTStartup)Settings).RecallTableCrossings = value;
                    OnPropertyChanged("RecallTableCrossings");
                }
            }
        }



        /// <summary>
        /// Both icon paths return the same resource URI, so the icon does not change between the
        /// active and inactive states.
        /// </summary>
        public string CommandActiveIconPath { get { return "pack://application:,,,/TelteVio;component/Resources/PNPT_Lbl_32"; } }
        public string CommandInactiveIconPath { get { return "pack://application:,,,/TelteVio;component/Resources/PNPT_Lbl_32"; } }
        /// <summary>
        /// Without a settings argument Settings stays unset, so the page shows all defaults and
        /// ignores edits until a base class member assigns it.
        /// </summary>
        public VmSettingsStartup()
        { }
        public VmSettingsStartup(Settings.SettingsPNTStartup settings)
        {
            // Assigns the inherited Settings that every property in this class casts and reads.
            Settings = settings;
        }
        
        //--------------------------------------------------------------------------------------------
        //  Commands
        //--------------------------------------------------------------------------------------------
        private ICommand _export;
        public ICommand CommandExport
        {
            get
            {
                // The RelayCommand is created on first access and cached in _export, so bindings
                // always receive the same instance.
                return _export ?? (_export = new RelayCommand(x =>
                {
                    // The command parameter is expected to be the owning Window; a null parameter
                    // does nothing, and a non-Window object throws at the cast.
                    if(x!=null)
                    {
                        System.Windows.Window window = (Window)x;
                        // A Windows Forms save dialog is used from WPF code; it is shown without
                        // an owner window.
                        System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
                        saveFileDialog.DefaultExt = ".xml";
                        saveFileDialog.Filter = "Settings File|*.xml";
                        saveFileDialog.AddExtension = true;
                        // OverwritePrompt asks the user before an existing file is replaced;
                        // AddExtension appends .xml when the typed name has no extension.
                        saveFileDialog.OverwritePrompt = true;
                        // Cancelling the dialog writes nothing.
                        if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            VmSettings vmSettings = window.DataContext as VmSettings;
                            // The whole SettingsCollection of the window's VmSettings is written,
                            // not only the startup values held by this page.
                            vmSettings.SettingsCollection.WriteSettingsFile(saveFileDialog.FileName);
                        }
                    }
                }));
            }
        }
    }
}
