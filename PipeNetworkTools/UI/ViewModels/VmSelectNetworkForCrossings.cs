/*
 * View model for a dialog where the user picks pipe networks and sets two crossing options. The
 * constructor takes the crossing-label settings out of the shared collection, and SetDefaults uses
 * them with the app data to set up buttons, window size and title. The caller fills Networks.
 * Apply reads the selected items from the list box in the hosted user control, appends them to
 * SelectedNetworks and closes the window with a true result. The caller then reads
 * SelectedNetworks and the two option flags, which are plain fields and are not written back to
 * any settings object in this class.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using PipeNetworkTools.Graphics;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Localization;
using MELMEVEX_AppCoreResources.UI;
using FlexLicense;
using Settings;
using PipeNetworkTools.UI.Views;

namespace PipeNetworkTools.UI.ViewModels
{
    /// <summary>
    /// Dialog for picking networks whose crossing pipes get labels. The picked items are copied
    /// into SelectedNetworks when Apply runs.
    /// </summary>
    public class VmSelectNetworkForCrossings : VmPNPTContainerBase
    {
        /// <summary>
        /// Read only by SetDefaults, for the window title and command name.
        /// </summary>
        private SettingsCrossingPipeLabel _settingsCrossingPipeLabel;

        private SettingsCollection _settingsCollection;

        private FlexAppData _appData;

        private ICommand _select;

        /// <summary>
        /// Starts as an empty collection so the list box can bind before the caller fills it. The
        /// setter swaps the whole collection and raises a change notice so the binding follows.
        /// </summary>
        private ObservableCollection<ListItem> _networks = new ObservableCollection<ListItem>();

        public ObservableCollection<ListItem> Networks
        {
            get => _networks;
            set
            {
                _networks = value;
                OnPropertyChanged(nameof(Networks));
            }
        }

        /// <summary>
        /// Also starts empty, so after Apply with nothing picked it is empty rather than null.
        /// </summary>
        private ObservableCollection<ListItem> _selectedNetworks = new ObservableCollection<ListItem>();

        public ObservableCollection<ListItem> SelectedNetworks
        {
            get => _selectedNetworks;
            set
            {
                _selectedNetworks = value;
                OnPropertyChanged(nameof(SelectedNetworks));
            }
        }

        /// <summary>
        /// Both crossing options start enabled.
        /// </summary>
        private bool _selectSameNetwork = true;
        public bool SelectFromSameNetwork
        {
            get => _selectSameNetwork;
            set
            {
                _selectSameNetwork = value;
                OnPropertyChanged(nameof(SelectFromSameNetwork));
            }
        }

        private bool _selectDifferentNetwork = true;
        public bool SelectFromDifferentNetwork
        {
            get => _selectDifferentNetwork;
            set
            {
                _selectDifferentNetwork = value;
                OnPropertyChanged(nameof(SelectFromDifferentNetwork));
            }
        }




        public VmSelectNetworkForCrossings()
        {
            
        }

        /// <summary>
        /// Needs a SettingsCrossingPipeLabel entry in the collection; the title and command name
        /// are read from it in SetDefaults.
        /// </summary>
        public VmSelectNetworkForCrossings(FlexAppData appData, ref SettingsCollection settingsCollection)
        {
            this._appData = appData;
            this._settingsCollection = settingsCollection;
            // The cast throws InvalidCastException if the entry is of another type. A null entry
            // passes the cast, but SetDefaults then fails when it reads CommandName.
            this._settingsCrossingPipeLabel = (SettingsCrossingPipeLabel)settingsCollection
                .GetSettingsByType(typeof(SettingsCrossingPipeLabel));
            // Runs last because the title is built from both _appData and the settings assigned
            // above.
            SetDefaults();
        }

        public void SetDefaults()
        {
            this.ButtonApplyText = Translation.Label_Apply;
            this.ButtonCancelText = Translation.Label_Cancel;
            this.HelpVisibility = false;
            this.ButtonApplyIsEnabled = true;
            this.ButtonCancelIsEnabled = true;
            // Next and Previous are disabled and hidden, so only Apply and Cancel appear and the
            // dialog has a single page.
            this.ButtonNextIsEnabled = false;
            this.ButtonPreviousIsEnabled = false;
            this.HideButtonPrevious = true;
            this.HideButtonNext = true;
            this.WindowHeight = 500;
            this.WindowWidth = 400;
            // The minimum size equals the starting size, so the window can grow but not shrink
            // below 400 by 500.
            this.WindowMinWidth = 400;
            this.WindowMinHeight = 500;
            this.WindowTitle = _appData.AppName + " | " + _settingsCrossingPipeLabel.CommandName;
            this.CommandName = _settingsCrossingPipeLabel.CommandName;
            this.WindowIconPath = Ui.AppLogo;
        }

        /// <summary>
        /// Expects the dialog window as parameter. The selection is collected only when it is a
        /// Dlg_Container whose first content child is ucSelectNetworkForCrossings; the window is
        /// closed with a true result in every case where the parameter is not null.
        /// </summary>
        public ICommand CommandSelect
        {
            get
            {
                return _select ?? (_select = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        // This is a direct cast, so any parameter that is not a Window throws
                        // here.
                        var window = (System.Windows.Window)x;

                        // The type check is exact, so a subclass of Dlg_Container skips collecting
                        // the selection but the window is still closed with a true result.
                        if (window.GetType() == typeof(Dlg_Container))
                        {
                            var contentGrid = window.FindName("ContentGrid") as System.Windows.Controls.Grid;
                            // Only the first child of ContentGrid is examined, so the user control
                            // must be added there first.
                            if (contentGrid.Children[0].GetType() == typeof(ucSelectNetworkForCrossings))
                            {
                                if (((ucSelectNetworkForCrossings)contentGrid.Children[0])
                                        .FindName("NetworksList") is System.Windows.Controls.ListBox)
                                {
                                    System.Windows.Controls.ListBox networkList = (System.Windows.Controls.ListBox)
                                        ((ucSelectNetworkForCrossings)contentGrid.Children[0])
                                        .FindName("NetworksList");
                                    if (networkList != null)
                                    {
                                        // Items are appended, so running the command twice on one
                                        // instance adds the selection again.
                                        if (SelectedNetworks == null)
                                            SelectedNetworks = new ObservableCollection<ListItem>();
                                        // Each selected entry is cast to ListItem, so the list box
                                        // must hold ListItem objects, as Networks does.
                                        foreach (var s in networkList.SelectedItems)
                                            SelectedNetworks.Add((ListItem)s);
                                    }
                                }
                            }
                        }

                        ((System.Windows.Window)x).DialogResult = true;
                        ((System.Windows.Window)x).Close();
                    }
                }));
            }
        }
    }
}
