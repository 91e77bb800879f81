/*
 * Acts as the binding object for a FlexLM license usage window. It reads license server entries of
 * the form port@host from the FLEXRTC_LICENSE_FILE value under the current user's FLEXlm License
 * Manager registry key and turns each entry into a Server. It exposes those servers, and a
 * flattened list of their products, for data binding. The constructor builds the software
 * definition, runs an update check, then loads the registry servers into Servers. UI-bound
 * commands add, remove and refresh servers, and while RememberServer is on, adding and removing
 * also rewrite the same registry value. Because Products is rebuilt on every read, the add and
 * remove commands raise its change notification by hand after altering Servers.
 */
using MELMEVEX_AppCoreResources.Core;
using IxdaNo.UI;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace IxdaNo
{
    public class NetworkData : INotifyPropertyChanged
    {

        #region Fields for Bindings and Methods

        /// <summary>
        /// Every caller in this class passes the property name explicitly. When the name is
        /// omitted, CallerMemberName supplies the calling member's name. The name must match the
        /// public property exactly, including the SoftwareDefintion spelling, or bindings will not
        /// refresh.
        /// </summary>
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public counterpart of OnPropertyChanged, so code outside this class can raise
        /// notifications. The handler is copied to a local first, so an unsubscribe between the
        /// null check and the call cannot leave a null delegate to invoke.
        /// </summary>
        public void TriggerChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Fields
        /// <summary>
        /// Backing list for Servers; Products is derived from it each time it is read.
        /// </summary>
        private ObservableCollection<Server> _servers = new ObservableCollection<Server>();
        /// <summary>
        /// Full key path including the hive name, which is the form the static Registry.GetValue
        /// and SetValue calls take. GetValue returns null when the key or value is absent, and
        /// every reader below turns that null into an empty string.
        /// </summary>
        private const string REGPATH = @"HKEY_CURRENT_USER\SOFTWARE\FLEXlm License Manager";
        /// <summary>
        /// Holds semicolon-separated entries; only segments containing '@' are treated as servers,
        /// and other segments are kept in place when the value is rewritten.
        /// </summary>
        private const string REGNAME = "FLEXRTC_LICENSE_FILE";
        #endregion

        #region Commands
        /// <summary>
        /// Each command is created on the first access of its property and reused after that.
        /// </summary>
        private ICommand _close;
        private ICommand _refreshAll;
        private ICommand _addServer;
        private ICommand _removeServer;
        private ICommand _about;
        private ICommand _updates;
        private ICommand _help;
        #endregion

        #region Properties
        private SoftwareDefinition _softwareDefinition;
        /// <summary>
        /// Seeded from the user-scoped setting, whose default is false.
        /// </summary>
        private bool _rememberServer = Properties.Settings.Default.RememberServer;
        private string _statusUpdate = "";

        /// <summary>
        /// Definition of this software (links, version and update information).
        /// </summary>
        public SoftwareDefinition SoftwareDefintion
        {
            get { return _softwareDefinition; }
            set
            {
                _softwareDefinition = value;
                OnPropertyChanged("SoftwareDefintion");
            }
        }

        /// <summary>
        /// Collection of flexlm license servers (under investigation)
        /// </summary>
        public ObservableCollection<Server> Servers
        {
            get { return _servers; }
            set
            {
                _servers = value;
                OnPropertyChanged("Servers");
            }
        }

        /// <summary>
        /// Collection of products/licenses
        /// </summary>
        public ObservableCollection<Product> Products
        {
            get
            {
                // Builds a new collection on every read by concatenating each server's products in
                // server order. Bindings therefore see changes only when the Products notification
                // is raised, which the add and remove commands do.
                ObservableCollection<Product> tmpProd = new ObservableCollection<Product>();
                foreach (Server server in _servers)
                {
                    foreach (Product product in server.Products)
                    {
                        tmpProd.Add(product);
                    }
                }
                return tmpProd;
            }
        }

        /// <summary>
        /// Determines if changes in server list should be remebered between application launches
        /// </summary>
        public bool RememberServer
        {
            get { return _rememberServer; }
            set
            {
                _rememberServer = value;
                OnPropertyChanged("RememberServer");
            }
        }

        /// <summary>
        /// Contains status updates to the to the user
        /// </summary>
        public string StatusUpdate
        {
            get { return _statusUpdate; }
            set
            {
                _statusUpdate = value;
                OnPropertyChanged("StatusUpdate");
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Creates a new instance of application
        /// </summary>
        public NetworkData()
        {
            // Files expected next to the running assembly; the list is handed to the software
            // definition.
            List<string> embeddedResourcePaths = new List<string>();
            UriBuilder uriBuilder = new UriBuilder(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
            // CodeBase is a file URI. Reading its path through UriBuilder and unescaping it turns
            // sequences such as %20 back into spaces before the folder is taken.
            string networkInstallPath = Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path));
            embeddedResourcePaths.Add(Path.Combine(networkInstallPath, @"WelriDex-NetworkWhoHas-Resources.dll"));
            embeddedResourcePaths.Add(Path.Combine(networkInstallPath, @"FlexDll.dll"));
            embeddedResourcePaths.Add(Path.Combine(networkInstallPath, @"FlexRTC.exe"));
            embeddedResourcePaths.Add(Path.Combine(networkInstallPath, @"LmBorrow.exe"));
            embeddedResourcePaths.Add(Path.Combine(networkInstallPath, @"LmHostId.exe"));
            embeddedResourcePaths.Add(Path.Combine(networkInstallPath, @"LmUtil.exe"));

            List<string> userDataResourcePaths = new List<string>();
            // The constructor arguments are blanks; the object initializer below sets the values
            // actually used for title, links, version and icon.
            SoftwareDefintion = new SoftwareDefinition(
                    prodCode: string.Empty,
                    longTitle: string.Empty,
                    description: string.Empty,
                    termsUrl: string.Empty,
                    securityCenterUrl: string.Empty,
                    productVersion: new System.Version(),
                    buildDate: "",
                    embeddedResourcePaths: embeddedResourcePaths,
                    userDataResourcePaths: userDataResourcePaths,
                    dataPathsAreInstallationRelative: false,
                    registryPath: "",
                    menuRegistryPath: "",
                    useSeparateUpgradeCode: false,
                    upgradeCode: "")
            {
                ProductFeatCode = "melmevexFlexNetworkWhoHas",
                LongTitle = "Network License Usage Visualizer",
                Description = Localization.Translation.UIWindowDescription,
                EndUserLicenseAgreementLink = "https://software-vendor.example/software-eula/",
                VideoLink = "",
                HelpDeskLink = Utility.AddLanguageArgument("https://software-vendor.example/support/"),
                VersionHistoryLink = Utility.AddLanguageArgument("https://helpdesk.example/support/solutions/folders/43000331760"),
                CurrentVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version,
                PrivacyStatementLink = "https://software-vendor.example/privacy-policy/",
                AppIconPath = @"pack://application:,,,/WelriDex-NetworkWhoHas-Resources;component/Resources/AboutLogo.png"
            };

            //Check for Updates
            SoftwareDefintion.CheckForUpdates();
            //Notify user that updated version is available
            if (SoftwareDefintion.Updates.UpdateAvailable)
            {
                // The update check and this message box both run inside the constructor, before
                // any registry servers are loaded.
                UiUtility.ShowMessageBoxInfo(SoftwareDefintion.LongTitle, Localization.Translation.UiInfoUpdatedVersionFound, Localization.Translation.UiInfoUpdatedVersionHelp);
            }

            //Setup data-bind values needed to run the application
            _rememberServer = Properties.Settings.Default.RememberServer;
            // Servers are appended to the collection, which is still empty here, so the registry
            // order becomes the list order.
            ProcessServers(this, GetServers());
        }

        /// <summary>
        /// Builds one Server per segment containing '@', each with a back-reference to this object.
        /// For '27000@lic1;27001@lic2' it yields Server('lic1', '27000') and Server('lic2',
        /// '27001'). Segments without '@' are skipped, including the empty one after a trailing
        /// semicolon, and an absent value gives an empty list.
        /// </summary>
        public List<Server> GetServers()
        {
            List<Server> tempServers = new List<Server>();
            //get value from registry (on Current User hive)
            string val = (Registry.GetValue(REGPATH, REGNAME, null) ?? string.Empty).ToString();
            //split string by delimiter
            string[] licensePaths = val.Split(Convert.ToChar(";"));
            foreach (string licensePath in licensePaths)
            {
                if (licensePath.Contains("@"))
                {
                    // Splits into the port before '@' and the host after it. A segment containing
                    // '@' always splits into at least two parts, so components[1] exists; when
                    // there are extra '@' signs, only the first two parts are used.
                    string[] components = licensePath.Split("@".ToArray());
                    if (components.Length > 0)
                    {
                        Server svr = new Server(components[1], components[0]);
                        // The back-reference is set on every server created here and in AddServer.
                        svr.NetworkData = this;
                        tempServers.Add(svr);
                    }
                }
            }
            return tempServers;
        }

        /// <summary>
        /// Appends serverToSave.ToString() as a new entry, adding a separator first only when the
        /// stored value is non-empty and lacks a trailing one. For example, '27000@lic1' becomes
        /// '27000@lic1;' followed by the new entry, while an empty value takes the entry alone.
        /// </summary>
        public void SaveServerToRegistry(Server serverToSave)
        {
            //get value from registry (on Current User hive)
            string val = (Registry.GetValue(REGPATH, REGNAME, null) ?? string.Empty).ToString();
            //add end delimiter if missing
            if (val.Length > 0 && val[val.Length - 1].ToString() != ";")
            {
                val = val + ";";
            }
            val = val + serverToSave.ToString();
            //save string back to registry
            Registry.SetValue(REGPATH, REGNAME, val);
        }

        /// <summary>
        /// serverIndex counts only segments containing '@', the same numbering RegistryIndexOf
        /// uses, and the loop maps it to the raw segment position. For 'x;27000@h1;27001@h2' with
        /// index 1, the second '@' segment sits at position 2, so the value is rewritten as
        /// 'x;27000@h1'. Non-server segments are kept.
        /// </summary>
        public void RemoveServerFromRegistry(int serverIndex)
        {
            //get value from registry (on Current User hive)
            string regValues = (Registry.GetValue(REGPATH, REGNAME, null) ?? string.Empty).ToString();
            //split string by delimiter
            string[] licensePaths = regValues.Split(Convert.ToChar(";"));
            List<string> tmpList = new List<string>();
            // Stays -1 when serverIndex is negative or past the last server entry. In that case
            // every segment is kept and the value is written back with only its trailing
            // semicolons trimmed.
            int indexToRemove = -1;
            for (int i = 0; i < licensePaths.Length; i++)
            {
                if (licensePaths[i].Contains("@"))
                {
                    tmpList.Add(licensePaths[i]);
                    if (tmpList.Count == serverIndex+1)
                    {
                        indexToRemove = i;
                    }
                }
            }

            string newValues = "";
            for (int i = 0; i < licensePaths.Length; i++)
            {
                if (i != indexToRemove)
                {
                    newValues = newValues + licensePaths[i] + ";";
                }
            }
            // Removes the separator appended after the last kept segment, along with any other
            // trailing semicolons.
            newValues = newValues.TrimEnd(Convert.ToChar(";"));
            //save string back to registry
            Registry.SetValue(REGPATH, REGNAME, newValues);
        }

        /// <summary>
        /// Returns the position, counted among '@' segments only, of the first entry whose text
        /// exactly equals server.ToString(), or -1 when none matches. The comparison is
        /// case-sensitive.
        /// </summary>
        private int RegistryIndexOf(Server server)
        {
            string regValues = (Registry.GetValue(REGPATH, REGNAME, null) ?? string.Empty).ToString();
            List<string> entries = regValues.Split(Convert.ToChar(";")).Where(p => p.Contains("@")).ToList();
            return entries.IndexOf(server.ToString());
        }

        /// <summary>
        /// Appends each server in list order; the ObservableCollection raises CollectionChanged
        /// once per added item.
        /// </summary>
        public static void ProcessServers(NetworkData nData, List<Server> servers)
        {
            foreach (Server server in servers)
            {
                nData.Servers.Add(server);
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Close the application with proper close rules
        /// </summary>
        public ICommand Close
        {
            get
            {
                // The command parameter is the window to close; a null parameter does nothing.
                return _close ?? (_close = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        ((Window)x).Close();
                    }
                }));
            }
        }

        /// <summary>
        /// Refresh status of all servers
        /// </summary>
        public ICommand RefreshAll
        {
            get
            {
                return _refreshAll ?? (_refreshAll = new RelayCommand(x =>
                {
                    // With no servers, the command does nothing and leaves StatusUpdate unchanged.
                    if (Servers.Count>0)
                    {
                        List<string> failedServers = new List<string>();
                        foreach (Server server in Servers)
                        {
                            // Servers are refreshed one after another, and IsUp is read right
                            // after each refresh to collect the ones that are down.
                            server.Refresh();
                            if (!server.IsUp)
                            {
                                failedServers.Add(server.ToString());
                            }
                        }

                        if (failedServers.Count > 0)
                        {
                            string failMsg = Localization.Translation.StatusUpdateRefreshAllFailed;
                            foreach (string svr in failedServers)
                            {
                                failMsg = failMsg + svr + ", ";
                            }
                            // Trim removes commas and spaces from both ends. A message ending in
                            // '27000@h1, 27001@h2, ' loses its final ', ', and any leading commas
                            // or spaces of the translated prefix are removed as well.
                            failMsg = failMsg.Trim(", ".ToCharArray());
                            StatusUpdate = failMsg;
                        }
                        else
                        {
                            StatusUpdate = Localization.Translation.StatusUpdateRefreshedAllServers;
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Add a new server
        /// </summary>
        public ICommand AddServer
        {
            get
            {
                return _addServer ?? (_addServer = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        // The parameter must be a Grid whose first child is the port box and whose
                        // second child is the server name box. The port must parse as an int, but
                        // the server stores the typed text.
                        TextBox portNo = (x as Grid).Children[0] as TextBox;
                        TextBox svrName = (x as Grid).Children[1] as TextBox;
                        int portNoAsInt;
                        if (portNo != null && int.TryParse(portNo.Text, out portNoAsInt) && svrName.Text != null)
                        {
                            Server tmpSvr = new Server(svrName.Text, portNo.Text);
                            tmpSvr.NetworkData = this;
                            Servers.Add(tmpSvr);
                            // While RememberServer is off, the new server is not written to the
                            // registry, so GetServers will not find it at the next launch.
                            if (RememberServer)
                            {
                                this.SaveServerToRegistry(tmpSvr);
                            }

                            StatusUpdate = Localization.Translation.StatusUpdateAddedServer + tmpSvr.ToString();
                            // Products is computed from Servers, so its notification must be
                            // raised here for product bindings to pick up the new server's
                            // entries.
                            OnPropertyChanged("Servers");
                            OnPropertyChanged("Products");
                        }
                    }

                }));
            }
        }

        /// <summary>
        /// Remove selected server
        /// </summary>
        public ICommand RemoveServer
        {
            get
            {
                return _removeServer ?? (_removeServer = new RelayCommand(x =>
                {
                    if (x != null)
                    {
                        // The command parameter is the selected Server instance taken from the
                        // bound list.
                        Server svrToRemove = x as Server;
                        if (RememberServer)
                        {
                            // The position is looked up among the stored entries, since servers
                            // added while RememberServer was off are not in the registry.
                            RemoveServerFromRegistry(RegistryIndexOf(svrToRemove));
                        }
                        // Removes this instance from the collection. The registry step above works
                        // from the stored text and does not depend on the collection.
                        Servers.Remove(svrToRemove);
                        StatusUpdate = Localization.Translation.StatusUpdateRemovedServer + svrToRemove.ToString();

                        OnPropertyChanged("Servers");
                        OnPropertyChanged("Products");
                    }
                }));
            }
        }

        /// <summary>
        /// About this software
        /// </summary>
        public ICommand About
        {
            get
            {
                return _about ?? (_about = new RelayCommand(x =>
                {
                    // Shows the about view built from the software definition set up in the
                    // constructor.
                    UiUtility.ShowAbout(SoftwareDefintion);
                }));
            }
        }


        /// <summary>
        /// Check for updates to software
        /// </summary>
        public ICommand Updates
        {
            get
            {
                return _updates ?? (_updates = new RelayCommand(x =>
                {
                    string msg = "";
                    // Reads Updates.UpdateAvailable as it stands, without calling CheckForUpdates
                    // again.
                    if (SoftwareDefintion.Updates.UpdateAvailable)
                    {
                        msg = "There is a new version available";
                    }
                    else
                    {
                        msg = "Current version is the latest.";
                    }

                    UiUtility.ShowUpdates(SoftwareDefintion, msg);
                }));
            }
        }

        /// <summary>
        /// Show the help file within the application
        /// </summary>
        public ICommand Help
        {
            get
            {
                return _help ?? (_help = new RelayCommand(x =>
                {
                    // The help window receives this object as its data context.
                    HelpWindow helpWin = new HelpWindow(this);
                    WindowInteropHelper wih = new WindowInteropHelper(helpWin);
                    // Setting the owner through WindowInteropHelper to the process's main window
                    // handle ties the modal help dialog to the main window using a raw window
                    // handle rather than a WPF Window reference.
                    wih.Owner = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
                    helpWin.ShowDialog();
                }));
            }
        }
        #endregion

    }
}
