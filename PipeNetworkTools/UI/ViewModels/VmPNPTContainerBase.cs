/*
 * Base view model for the tool windows, extending VmContainerBase with a settings object,
 * application data and an AppCommon holder. The constructors take AppData from their argument or,
 * when it is null, from RaldaTia.Modules.Globals.AppData. SetValuesFromSettings then copies the
 * command name, icons and window title from the settings and fills the menu button labels. The
 * commands are created on first read and cached in their fields, and TrainingClick opens the video
 * link held by AppCommon.
 */
using System.Windows;
using System.Windows.Input;
using PipeNetworkTools.Graphics;
using RaldaTia.Modules;
using System.Diagnostics;
using Autodesk.AutoCAD.DatabaseServices;
using MELMEVEX_AppCoreResources.Core;


using FlexLicense;


namespace PipeNetworkTools.UI.ViewModels
{

  /// <summary>
  /// View Model for the InputBase
  /// </summary>
  public class VmPNPTContainerBase : MELMEVEX_AppCoreResources.Core.VmContainerBase
  {
    #region Variables
    /// <summary>
    /// Command settings. The Settings setter re-runs SetValuesFromSettings, while the constructors
    /// assign this field directly and call that method themselves.
    /// </summary>
    private Settings.SettingsBase _settings = null;
    private FlexAppData _appData = null;
    private AppCommon _appCommon = null;
    /// <summary>
    /// The default Visibility.Collapsed keeps the override hidden unless the value is set. Held
    /// as int so that the view models load where WPF cannot (the console host under Mono).
    /// </summary>
    private int _overrideVisibilityForBralario = (int)Visibility.Collapsed;
    private ICommand _helpClick;
    private ICommand _trainingClick;
    private ICommand _newClick;
    #endregion
    #region Public Variables
    #region Value Variables
    public Settings.SettingsBase Settings
    {
      get { return _settings; }
      set { _settings = value; SetValuesFromSettings(); OnPropertyChanged(); }
    }
    public FlexAppData AppData
    {
      get { return _appData; }
      set { _appData = value; OnPropertyChanged(); }
    }
    public AppCommon AppCommon
    {
      get { return _appCommon; }
      set { _appCommon = value; OnPropertyChanged(); }
    }
    public Visibility OverrideVisibilityForBralario
    {
      get { return (Visibility)_overrideVisibilityForBralario; }
      set { _overrideVisibilityForBralario = (int)value; OnPropertyChanged(); }
    }
    #endregion

    #endregion
    #region Methods
    #region Constructors
    /// <summary>
    /// Default Constructor
    /// </summary>
    public VmPNPTContainerBase()
    {
      // Only AppData is set here: no defaults are applied and SetValuesFromSettings is not called.
      this.AppData = RaldaTia.Modules.Globals.AppData;
    }
    /// <summary>
    /// Constructor 
    /// </summary>
    /// <param name="appData"></param>
    public VmPNPTContainerBase(FlexAppData appData)
    {
      // Defaults are applied before AppData here, while the two settings constructors apply them
      // after AppData.
      this.SetDefaults();

      if (appData != null)
      {
        this.AppData = appData;
      }
      else
      {
        this.AppData = RaldaTia.Modules.Globals.AppData;
      }
      this.SetValuesFromSettings();
    }
    public VmPNPTContainerBase(Settings.SettingsBase settings, FlexAppData appData)
    {
      if (appData != null)
      {
        this.AppData = appData;
      }
      else
      {
        this.AppData = RaldaTia.Modules.Globals.AppData;
      }

      this.SetDefaults();
      // Assigned to the field rather than the property, so SetValuesFromSettings runs once, on the
      // next line, after the defaults.
      _settings = settings;

      this.SetValuesFromSettings();
    }

    public VmPNPTContainerBase(Settings.SettingsBase settings, FlexAppData appData, AppCommon appCommon)
    {
      // Of the constructors, only this one supplies AppCommon. Without it TrainingClick does
      // nothing.
      this._appCommon = appCommon;

      if (appData != null)
      {
        this.AppData = appData;
      }
      else
      {
        this.AppData = RaldaTia.Modules.Globals.AppData;
      }

      this.SetDefaults();
      _settings = settings;

      this.SetValuesFromSettings();
    }
    #endregion
    #region Public
    public void SetValuesFromSettings()
    {
      if (this._settings != null)
      {
        // The title needs both objects: AppName "Tools" and CommandName "Runs" give "Tools |
        // Runs". Without app data the previous title stays.
        if (this._appData != null)
        {
          this.WindowTitle = this._appData.AppName + " | " + this._settings.CommandName;
          this.TriggerChanged("WindowTitle");
        }

        this.CommandName = this._settings.CommandName;
        this.TriggerChanged("CommandName");

        this.ActiveIconPath = this._settings.CommandActiveIconPath;
        this.InactiveIconPath = this._settings.CommandInactiveIconPath;

        this.CommandIconPath = this._settings.CommandIconName;

        this.WindowIconPath = PipeNetworkTools.Graphics.Ui.AppLogo;
      }

      // The menu is shown and labelled even when no settings are present.
      this.MenuVisibility = true;
      this.MenuButton1Text = MELMEVEX_AppCoreResources.Localization.Translation.Label_MenuExportSettings;
      this.MenuButton2Text = MELMEVEX_AppCoreResources.Localization.Translation.Label_MenuImportSettingsXml;
      this.MenuButton3Text = MELMEVEX_AppCoreResources.Localization.Translation.Label_MenuImportSettingsDwg;

    }
    public virtual void SaveStyleData()
    {

    }

    #endregion

    #region Commands
    public ICommand HelpClick
    {
      get
      {
        return _helpClick ?? (_helpClick = new MELMEVEX_AppCoreResources.Core.RelayCommand(x =>
        {

        }, null));
      }
    }
    public ICommand TrainingClick
    {
      get
      {
        // The command is built on the first read and cached in the field, so every binding shares
        // one instance.
        return _trainingClick ?? (_trainingClick = new MELMEVEX_AppCoreResources.Core.RelayCommand(x =>
        {

          if (this._appCommon != null)
          {
            var url = this._appCommon.software.VideoLink;
            try
            {
              // Process.Start with only the link relies on the system's handler for it. If that
              // throws, the link is passed to the IExplorer executable instead, and a failure
              // there is not caught.
              Process.Start(url);
            }
            catch
            {
              Process.Start("IExplorer", url);
            }
          }
        }, null));
      }
    }
    public ICommand NewClick
    {
      get
      {
        return _newClick ?? (_newClick = new MELMEVEX_AppCoreResources.Core.RelayCommand(x =>
        {

        }, null));
      }
    }
    #endregion


    #endregion
  }
}
