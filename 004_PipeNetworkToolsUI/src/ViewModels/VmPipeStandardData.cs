/*
 * Exposes one pipe standard entry of a slope catalog for binding, and every property reads from
 * and writes to a wrapped PipeStandardData object. Each setter changes that object, then SaveData
 * reloads the catalog named by CatalogName under the root path, replaces the entry at index ID and
 * writes the catalog back, so each edit is kept at once. Round pipes keep PipeWidth equal to
 * PipeHeight. PipeSlope is shown in the form chosen by the pipe slope settings, which are looked
 * up when the object is built.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using MELMEVEX_PipeNetworkSettings;
using MELMEVEX_PipeNetworkSettings.Commands.StyleManager;
using RaldaTia.Modules;
using PipeNetworkTools.Graphics;
using MELMEVEX_PipeNetworkSettings.Modules;
using MigrationResources.Modules;
using MigrationResources.Localization;
using MigrationResources.Com.Galterio.Resources;
using System.IO;
using MELMEVEX_PipeNetworkSettings.Settings.SubSettings.Display.PipeStandards;
using MigrationResources.Com.Galterio.Fileops;
using MigrationResources.Com.Galterio.Modules;



using FlexLicense;

namespace PipeNetworkTools.UI.ViewModels
{
  public class VmPipeStandardData : INotifyPropertyChanged
  {
    #region Variables
    private SettingsPipeSlopeSingleMultiple _pipeSlopeSettings = null;
    private SettingsCollection _settingsCollection = null;

    /// <summary>
    /// The wrapped entry. Only the second constructor sets it, and all public properties read and
    /// write through it.
    /// </summary>
    private PipeStandardData _staticData = null;
    private FlexAppData _appData;
    #endregion

    #region Properties
    private string RootCatalogPath;
    #endregion

    #region Events
    public event PropertyChangedEventHandler PropertyChanged;
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    public void TriggerChanged(string propertyName)
    {
      if (this.PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    #endregion
    #region Public Properties

    public int ID
    {
      get { return _staticData.ID; }
      // A new ID changes which catalog index SaveData overwrites, so the entry is written at its
      // new position.
      set { _staticData.ID = value; SaveData(); OnPropertyChanged(); }
    }
    public string CatalogName
    {
      get { return _staticData.Catalog; }
      // SaveData builds its read path from CatalogName, so after this change the entry is placed
      // into the catalog of the new name.
      set { _staticData.Catalog = value; SaveData(); OnPropertyChanged(); }
    }
    public int PipeHeight
    {
      get { return _staticData.PipeHeight; }
      set
      {
        _staticData.PipeHeight = value;

        // For a round cross section the width follows the height. The width change is raised under
        // its own name so that bound width fields refresh too.
        if (_staticData.PipeShape == PipeStandardData.PipeCrossShape.Round)
        {
          _staticData.PipeWidth = value;
          TriggerChanged("PipeWidth");
        }

        SaveData();
        OnPropertyChanged();
      }
    }
    public int PipeWidth
    {
      get { return _staticData.PipeWidth; }
      set { _staticData.PipeWidth = value; SaveData(); OnPropertyChanged(); }
    }
    public PipeStandardData.PipeCrossShape Shape
    {
      get { return _staticData.PipeShape; }
      set
      {
        _staticData.PipeShape = value;
        // PipeShape is assigned first so this check sees the new shape. Switching to Round copies
        // the current height into the width, so a height of 300 gives a width of 300.
        if (_staticData.PipeShape == PipeStandardData.PipeCrossShape.Round)
        {
          _staticData.PipeWidth = this.PipeHeight;
          TriggerChanged("PipeWidth");
        }

        SaveData();
        OnPropertyChanged();
      }
    }
    public PipeStandardData.MeasUnitType UnitSize
    {
      get { return _staticData.Unit; }
      set { _staticData.Unit = value; SaveData(); OnPropertyChanged(); }
    }
    public double PipeSlope
    {
      // The entry keeps the slope in decimal form. GenMath converts to and from the form set by
      // SlopeMode of the pipe slope settings.
      get { return GenMath.ConvertDecimalToSlope(_staticData.PipeSlope, this._pipeSlopeSettings.SlopeMode); }
      set { _staticData.PipeSlope = GenMath.ConvertSlopeToDecimal(value, this._pipeSlopeSettings.SlopeMode); SaveData(); OnPropertyChanged(); }
    }
    #endregion

    #region Constructor
    public VmPipeStandardData(String rootCatalogPath, FlexAppData appData, SettingsCollection settingsCollection)
    {
      this._appData = appData;
      this._settingsCollection = settingsCollection;
      this.RootCatalogPath = rootCatalogPath;
      GetSettings();
    }
    public VmPipeStandardData(PipeStandardData data, String rootCatalogPath, FlexAppData appData, SettingsCollection settingsCollection)
    {
      this._appData = appData;
      this._settingsCollection = settingsCollection;
      this.RootCatalogPath = rootCatalogPath;
      this._staticData = data;
      GetSettings();
    }
    #endregion
    #region Methods
    private void GetSettings()
    {
      // The settings are looked up by type. The as cast yields null when the match is of another
      // type, and PipeSlope relies on this field.
      SettingsBase tSetting = this._settingsCollection.GetSettingsByType(typeof(SettingsPipeSlopeSingleMultiple));
      this._pipeSlopeSettings = tSetting as SettingsPipeSlopeSingleMultiple;
    }
    private void SaveData()
    {
      SlopeCatalogSettings tCtSettings = new SlopeCatalogSettings();
      // The catalog is read fresh on each save, so the other entries keep the values now on disk
      // and only the entry at ID is replaced.
      tCtSettings.ReadSettings(Path.Combine(this.RootCatalogPath, this.CatalogName));

      // An ID at or beyond the catalog's count is not written, so the file stays unchanged.
      if (this.ID < tCtSettings.SlopeCatalogList.Count)
      { 
        tCtSettings.SlopeCatalogList[this.ID] = this._staticData;
        SlopeCatalogSettings.WriteSettings(this.RootCatalogPath, tCtSettings);
      }
    }
    #endregion
  }
}
