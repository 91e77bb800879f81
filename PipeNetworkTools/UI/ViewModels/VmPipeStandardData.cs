/*
 * Wraps one catalog row for editing in a grid. Every setter changes the wrapped PipeStandardData,
 * writes the whole catalog file back through SaveData and then notifies. The slope is stored as a
 * decimal and converted to and from the slope mode in the pipe slope settings, which are read when
 * the object is built.
 */
using PipeNetworkTools.UI;

using Settings;

using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmPipeStandardData : INotifyPropertyChanged
    {
        private SettingsPipeSlopeSingleMultiple _pipeSlopeSettings;
        private PipeStandardData _staticData;
        /// <summary>
        /// The folder holding the catalog files; SaveData combines it with the row's catalog name.
        /// </summary>
        private string RootCatalogPath;

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void TriggerChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        public int ID
        {
            get { return _staticData.ID; }
            set
            {
                _staticData.ID = value;
                SaveData();
                OnPropertyChanged(nameof(ID));
            }
        }

        public string CatalogName
        {
            get { return _staticData.Catalog; }
            set { _staticData.Catalog = value; SaveData(); OnPropertyChanged(nameof(CatalogName)); }
        }

        public int PipeHeight
        {
            get { return _staticData.PipeHeight; }
            set
            {
                _staticData.PipeHeight = value;

                // For circular pipes the width follows the height: a height of 300 gives a width
                // of 300.
                if (_staticData.PipeShape == PipeStandardData.PipeCrossShape.Circleular)
                {
                    _staticData.PipeWidth = value;
                    TriggerChanged(nameof(PipeWidth));
                }

                SaveData();
                OnPropertyChanged(nameof(PipeHeight));
            }
        }

        public int PipeWidth
        {
            get { return _staticData.PipeWidth; }
            set { _staticData.PipeWidth = value; SaveData(); OnPropertyChanged(nameof(PipeWidth)); }
        }

        public PipeStandardData.PipeCrossShape Shape
        {
            get { return _staticData.PipeShape; }
            set
            {
                _staticData.PipeShape = value;

                // Switching to circular copies the current height into the width.
                if (_staticData.PipeShape == PipeStandardData.PipeCrossShape.Circleular)
                {
                    _staticData.PipeWidth = PipeHeight;
                    TriggerChanged(nameof(PipeWidth));
                }
                SaveData();
                OnPropertyChanged(nameof(Shape));
            }
        }

        public PipeStandardData.MeasUnitType UnitSize
        {
            get { return _staticData.Unit; }
            set { _staticData.Unit = value; SaveData(); OnPropertyChanged(nameof(UnitSize)); }
        }

        public double PipeSlope
        {
            // The file keeps the decimal value, and the grid shows it in the configured slope
            // mode.
            get { return GenMath.ConvertDecimalToSlope(_staticData.PipeSlope, _pipeSlopeSettings.SlopeMode); }
            set
            {
                _staticData.PipeSlope = GenMath.ConvertSlopeToDecimal(value, _pipeSlopeSettings.SlopeMode);
                SaveData();
                OnPropertyChanged(nameof(PipeSlope));
            }
        }


        public VmPipeStandardData(string rootCatalogPath)
        {
            RootCatalogPath = rootCatalogPath;
            GetSettings();
        }

        public VmPipeStandardData(PipeStandardData data, string rootCatalogPath)
        {
            RootCatalogPath = rootCatalogPath;
            _staticData = data;
            GetSettings();
        }

        public VmPipeStandardData(PipeStandardData data, string rootCatalogPath, string catalogName)
        {
            RootCatalogPath = rootCatalogPath;
            _staticData = data;
            // Goes through the CatalogName setter, so the row is written to that catalog file
            // during construction.
            CatalogName = catalogName;
            GetSettings();
        }

        private void GetSettings()
        {
            var settings = PipeNetworkTools.PipeNetworkToolsCommands.appDataObject.ReadSettings();
            // Reads the slope mode once; later changes to settings reach the row only when it is
            // rebuilt.
            _pipeSlopeSettings = settings.GetSettingsByType(typeof(SettingsPipeSlopeSingleMultiple)) as SettingsPipeSlopeSingleMultiple;
        }

        /// <summary>
        /// Re-reads the file and replaces the entry at position ID, so the row's ID must equal its
        /// index in the list. For example, ID 2 in a three-row file replaces the third entry. An ID
        /// past the end, or an empty catalog name, saves nothing.
        /// </summary>
        private void SaveData()
        {
            var stdCatalog = new SlopeCatalogSettings();
            if (!string.IsNullOrEmpty(CatalogName))
            {
                stdCatalog.ReadSettings(Path.Combine(RootCatalogPath, CatalogName));

                if (ID < stdCatalog.SlopeCatalogList.Count)
                {
                    stdCatalog.SlopeCatalogList[ID] = _staticData;
                    SlopeCatalogSettings.WriteSettings(RootCatalogPath, stdCatalog);
                }
            }
        }
    }
}
