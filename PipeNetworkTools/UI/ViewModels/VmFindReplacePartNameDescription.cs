/*
 * Holds the options for a find-and-replace over the names and descriptions of pipes and
 * structures. Each bound property reads and writes the SettingsFindReplaceNameDesc taken from the
 * shared settings collection, and falls back to private fields only when that object is null.
 * CommandSelect performs no search itself. It puts the settings object back into the collection,
 * saves the collection for the application, and closes the window with a true result.
 */
using Settings;
using MELMEVEX_AppCoreResources.Core;
using MELMEVEX_AppCoreResources.Localization;
using System;
using System.Windows;
using System.Windows.Input;

namespace PipeNetworkTools.UI.ViewModels
{
  public class VmFindReplacePartNameDescription : VmPNPTContainerBase
  {
    /// <summary>
    /// When non-null, this object is the single store for all six options, and the matching private
    /// fields below are then ignored.
    /// </summary>
    SettingsFindReplaceNameDesc _settingsFindReplaceNameDesc = null;
    /// <summary>
    /// Set true by the only constructor, so CommandSelect always saves.
    /// </summary>
    bool madeSettingsInternally = false;
    SettingsCollection _settingsCollection = null;
    string _find;
    string _replace;
    bool _findInName;
    bool _findInDescription;
    bool _includePipes;
    bool _includeStructures;
    FlexLicense.FlexAppData _appData = null;

    public string Find
    {
      get
      {
        if (_settingsFindReplaceNameDesc != null)
        {
          return _settingsFindReplaceNameDesc.FindString;
        }
        else
        {
          return _find;
        }
      }
      set
      {
        if (_settingsFindReplaceNameDesc != null)
        {
          _settingsFindReplaceNameDesc.FindString = value;
        }
        else
        {
          _find = value;
        }
        // Apply is enabled only while the find text is non-empty. SetDefaults disables it, so a
        // find string already stored in settings leaves Apply off until this setter runs.
        this.ButtonApplyIsEnabled = (value.Length > 0);
        OnPropertyChanged("Find");
      }
    }
    public string Replace
    {
      get
      {
        if (_settingsFindReplaceNameDesc != null)
        {
          return _settingsFindReplaceNameDesc.ReplaceString;
        }
        else
        {
          return _replace;
        }
      }
      set
      {
        if (_settingsFindReplaceNameDesc != null)
        {
          _settingsFindReplaceNameDesc.ReplaceString = value;
        }
        else
        {
          _replace = value;
        }
        OnPropertyChanged("Replace");
      }
    }
    /// <summary>
    /// Unlike Find, the remaining setters change no button state; they only store the value and
    /// raise PropertyChanged.
    /// </summary>
    public bool IncludePipes
    {
      get
      {
        if (_settingsFindReplaceNameDesc != null)
        {
          return _settingsFindReplaceNameDesc.FindInPipes;
        }
        else
        {
          return _includePipes;
        }
      }
      set
      {
        if (_settingsFindReplaceNameDesc != null)
        {
          _settingsFindReplaceNameDesc.FindInPipes = value;
        }
        else
        {
          _includePipes = value;
        }
        OnPropertyChanged("IncludePipes");
      }
    }
    public bool IncludeStructures
    {
      get
      {
        if (_settingsFindReplaceNameDesc != null)
        {
          return _settingsFindReplaceNameDesc.FindInStructures;
        }
        else
        {
          return _includeStructures;
        }
      }
      set
      {
        if (_settingsFindReplaceNameDesc != null)
        {
          _settingsFindReplaceNameDesc.FindInStructures = value;
        }
        else
        {
          _includeStructures = value;
        }
        OnPropertyChanged("IncludeStructures");
      }
    }
    public bool FindInName
    {
      get
      {
        if (_settingsFindReplaceNameDesc != null)
        {
          return _settingsFindReplaceNameDesc.FindInName;
        }
        else
        {
          return _findInName;
        }
      }
      set
      {
        if (_settingsFindReplaceNameDesc != null)
        {
          _settingsFindReplaceNameDesc.FindInName = value;
        }
        else
        {
          _findInName = value;
        }
        OnPropertyChanged("FindInName");
      }
    }
    public bool FindInDescription
    {
      get
      {
        if (_settingsFindReplaceNameDesc != null)
        {
          return _settingsFindReplaceNameDesc.FindInDesc;
        }
        else
        {
          return _findInDescription;
        }
      }
      set
      {
        if (_settingsFindReplaceNameDesc != null)
        {
          _settingsFindReplaceNameDesc.FindInDesc = value;
        }
        else
        {
          _findInDescription = value;
        }
        OnPropertyChanged("FindInDescription");
      }
    }
    /// <summary>
    /// Takes the find-replace settings out of the collection by type. _appData and the settings
    /// object must be assigned before SetDefaults, which reads both for the title and command name.
    /// </summary>
    public VmFindReplacePartNameDescription(FlexLicense.FlexAppData appData, ref SettingsCollection settingsCollection)
    {
      _appData = appData;
      _settingsCollection = settingsCollection;
      _settingsFindReplaceNameDesc = (SettingsFindReplaceNameDesc)settingsCollection.GetSettingsByType(typeof(SettingsFindReplaceNameDesc));
      madeSettingsInternally = true;
      SetDefaults();
    }
    public void SetDefaults()
    {
      this.ButtonApplyText = Translation.Label_Apply;
      this.ButtonCancelText = Translation.Label_Cancel;
      this.HelpVisibility = false;
      this.ButtonApplyIsEnabled = false;
      this.ButtonCancelIsEnabled = true;
      this.ButtonNextIsEnabled = false;
      this.ButtonPreviousIsEnabled = false;
      this.HideButtonPrevious = true;
      this.HideButtonNext = true;
      this.WindowHeight = 400;
      this.WindowWidth = 600;
      this.WindowMinWidth = 600;
      this.WindowMinHeight = 400;
      // The title is the application name and the settings object's CommandName joined with a
      // separator.
      this.WindowTitle = _appData.AppName + " | " + _settingsFindReplaceNameDesc.CommandName;
      this.CommandName = _settingsFindReplaceNameDesc.CommandName;
      this.WindowIconPath = Graphics.Ui.AppLogo;
    }
    ICommand _findAndReplaceCommand;
    public ICommand CommandSelect
    {
      get
      {
        return _findAndReplaceCommand ??
            (_findAndReplaceCommand = new RelayCommand(_ =>
            {
              //save the settings
              if (madeSettingsInternally)
              {
                // ReplaceSettings puts the edited object into the collection before SaveSettings
                // runs, so the save includes the current options.
                _settingsCollection.ReplaceSettings(new SettingsBase[] { this._settingsFindReplaceNameDesc });
                global::Settings.GenSettingsFunctions.SaveSettings(_appData, _settingsCollection);
              }
              // Settings are already saved by this point, so a null parameter saves without
              // closing the window.
              if (_ != null)
              {
                Window window = (Window)_;
                window.DialogResult = true;
                window.Close();
              }
            }));

      }
    }


  }

}
