/*
 * Exposes the settings of a services table as bindable properties: the heading, capitalisation, a
 * visibility flag and position for each column, the column header texts, number precisions,
 * elevation and slope modes, table style and layer, and the use-globals switches. Each property
 * reads and writes a SettingsServicesTable held in the inherited Settings property, and after a
 * write it calls OnPropertyChanged with its own name. When Settings is not a
 * SettingsServicesTable, the getters return fixed fallback values. TableShowColumns wraps the same
 * settings object in a single VmSettingsServicesTableColumns row, so both view models edit one
 * shared settings instance.
 */
using Settings;
using Settings.Enums;
using System.Collections.ObjectModel;
using FontFamily = System.Windows.Media.FontFamily;

namespace PipeNetworkTools.UI.ViewModels
{
    /// <summary>
    /// Getters use a pattern match, so a null or differently typed Settings gives the fallback. The
    /// setters up to the precision properties cast directly and so require a SettingsServicesTable
    /// to be attached. The setters from SelectedSlopeMode on pattern-match instead and drop the
    /// value when there is none.
    /// </summary>
    public class VmSettingsServicesTable : VmPNPTContainerBase
    {
        /// <summary>
        /// With no services-table settings attached, the heading reads as an empty string.
        /// </summary>
        public string TableHeading
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.TableHeading;
                else
                    return "";
            }
            // The direct cast is a precondition. If Settings is null, the cast yields null and the
            // assignment throws NullReferenceException. If Settings is another settings type, the
            // cast throws InvalidCastException.
            set
            {
                ((SettingsServicesTable)Settings).TableHeading = value;
                OnPropertyChanged(nameof(TableHeading));
            }
        }

        #region All Caps

        /// <summary>
        /// Only the stored flag is read and written here; the fallback is false.
        /// </summary>
        public bool AllCaps
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.AllCaps;
                else
                    return false;
            }
            set
            {
                ((SettingsServicesTable)Settings).AllCaps = value;
                OnPropertyChanged(nameof(AllCaps));
            }
        }

        #endregion

        #region Show Main Pipe Name in Column

        /// <summary>
        /// Column positions. The fallbacks 0 to 6 give the order main pipe name, service pipe name,
        /// service pipe elevation, main pipe elevation, elevation adjustment, actual slope,
        /// assigned slope. Nothing here keeps indices in range or distinct: any int is stored as
        /// given.
        /// </summary>
        public int ShowMainPipeNameColumnIndex
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.ShowMainPipeNameColumnIndex;
                else
                    return 0;
            }
            set
            {
                ((SettingsServicesTable)Settings).ShowMainPipeNameColumnIndex = value;
                OnPropertyChanged(nameof(ShowMainPipeNameColumnIndex));
            }
        }

        #endregion

        #region Show Service Pipe name in Column

        /// <summary>
        /// Fallback position 1, directly after the main pipe name column.
        /// </summary>
        public int ShowServicePipeNameColumnIndex
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.ShowServicePipeNameColumnIndex;
                else
                    return 1;
            }
            set
            {
                ((SettingsServicesTable)Settings).ShowServicePipeNameColumnIndex = value;
                OnPropertyChanged(nameof(ShowServicePipeNameColumnIndex));
            }
        }

        #endregion

        #region Show Service Pipe Elevation in Column

        /// <summary>
        /// Position of the service pipe elevation column, whose visibility flag is
        /// ShowServiceElevationAtMainColumn; fallback 2.
        /// </summary>
        public int ShowServicePipeElevationColumnIndex
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.ShowServicePipeElevationColumnIndex;
                else
                    return 2;
            }
            set
            {
                ((SettingsServicesTable)Settings).ShowServicePipeElevationColumnIndex = value;
                OnPropertyChanged(nameof(ShowServicePipeElevationColumnIndex));
            }
        }

        #endregion

        #region Show Main Pipe Elevation

        /// <summary>
        /// Fallback position 3; the header for this column is ShowMainPipeElevationColumnHeader.
        /// </summary>
        public int ShowMainPipeElevationColumnIndex
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.ShowMainPipeElevationColumnIndex;
                else
                    return 3;
            }
            set
            {
                ((SettingsServicesTable)Settings).ShowMainPipeElevationColumnIndex = value;
                OnPropertyChanged(nameof(ShowMainPipeElevationColumnIndex));
            }
        }

        #endregion

        #region Show Connection Adjustment Column

        /// <summary>
        /// Reads ShowElevationAdjustmentColumnIndex. The region calls it connection adjustment, and
        /// the matching visibility flag is ShowConnectionAdjustmentColumn; fallback 4.
        /// </summary>
        public int ShowElevationAdjustmentColumnIndex
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.ShowElevationAdjustmentColumnIndex;
                else
                    return 4;
            }
            set
            {
                ((SettingsServicesTable)Settings).ShowElevationAdjustmentColumnIndex = value;
                OnPropertyChanged(nameof(ShowElevationAdjustmentColumnIndex));
            }
        }

        #endregion

        #region Show Actual Service Slope Column

        /// <summary>
        /// Fallback 5, placing actual slope before assigned slope (6).
        /// </summary>
        public int ShowServiceActualSlopeColumnIndex
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.ShowServiceActualSlopeColumnIndex;
                else
                    return 5;
            }
            set
            {
                ((SettingsServicesTable)Settings).ShowServiceActualSlopeColumnIndex = value;
                OnPropertyChanged(nameof(ShowServiceActualSlopeColumnIndex));
            }
        }

        #endregion

        #region Show Assigned Service Slope Column

        public int ShowServiceAssignedSlopeColumnIndex
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.ShowServiceAssignedSlopeColumnIndex;
                else
                    return 6;
            }
            set
            {
                ((SettingsServicesTable)Settings).ShowServiceAssignedSlopeColumnIndex = value;
                OnPropertyChanged(nameof(ShowServiceAssignedSlopeColumnIndex));
            }
        }

        #endregion

        #region Show Main Pipe Name?

        /// <summary>
        /// Visibility flags fall back to true, so with no settings attached every column reports as
        /// shown. The view-model name adds a Column suffix to the settings field name.
        /// </summary>
        public bool ShowMainPipeNameColumn
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.ShowMainPipeName;
                else
                    return true;
            }
            set
            {
                ((SettingsServicesTable)Settings).ShowMainPipeName = value;
                OnPropertyChanged(nameof(ShowMainPipeNameColumn));
            }
        }

        #endregion

        #region Show Service Pipe Name?

        public bool ShowServicePipeNameColumn
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.ShowServicePipeName;
                else
                    return true;
            }
            set
            {
                ((SettingsServicesTable)Settings).ShowServicePipeName = value;
                OnPropertyChanged(nameof(ShowServicePipeNameColumn));
            }
        }

        #endregion

        #region Show Service Elevation at main?

        /// <summary>
        /// Maps to the settings field ShowServiceElevationAtMain. The position of this column is
        /// ShowServicePipeElevationColumnIndex.
        /// </summary>
        public bool ShowServiceElevationAtMainColumn
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.ShowServiceElevationAtMain;
                else
                    return true;
            }
            set
            {
                ((SettingsServicesTable)Settings).ShowServiceElevationAtMain = value;
                OnPropertyChanged(nameof(ShowServiceElevationAtMainColumn));
            }
        }

        #endregion

        #region Show Main Pipe Elevation?

        /// <summary>
        /// Maps to ShowMainElevation; the position is ShowMainPipeElevationColumnIndex.
        /// </summary>
        public bool ShowMainElevationColumn
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.ShowMainElevation;
                else
                    return true;
            }
            set
            {
                ((SettingsServicesTable)Settings).ShowMainElevation = value;
                OnPropertyChanged(nameof(ShowMainElevationColumn));
            }
        }

        #endregion

        #region Show Actual Slope?

        public bool ShowServiceActualSlopeColumn
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.ShowServiceActualSlope;
                else
                    return true;
            }
            set
            {
                ((SettingsServicesTable)Settings).ShowServiceActualSlope = value;
                OnPropertyChanged(nameof(ShowServiceActualSlopeColumn));
            }
        }

        #endregion

        #region Show Assigned Service Slope?

        public bool ShowServiceAssignedSlopeColumn
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.ShowServiceAssignedSlope;
                else
                    return true;
            }
            set
            {
                ((SettingsServicesTable)Settings).ShowServiceAssignedSlope = value;
                OnPropertyChanged(nameof(ShowServiceAssignedSlopeColumn));
            }
        }

        #endregion

        #region Show Connection Adjustment Column?

        /// <summary>
        /// Maps to ShowConnectionAdjustment; the position is ShowElevationAdjustmentColumnIndex.
        /// </summary>
        public bool ShowConnectionAdjustmentColumn
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.ShowConnectionAdjustment;
                else
                    return true;
            }
            set
            {
                ((SettingsServicesTable)Settings).ShowConnectionAdjustment = value;
                OnPropertyChanged(nameof(ShowConnectionAdjustmentColumn));
            }
        }

        #endregion

        #region Show Connection Pipe Elevation Header

        public string ShowServicePipeElevationColumnHeader
        {
            get
            {
                // The stored header is a composite format string, and {0} is filled with the name
                // of a mode. If AlignModeUseGlobals is true, the table-wide AlignPipesMode is
                // used; otherwise ServicePipeElevationMode is used. For example, with
                // AlignModeUseGlobals false and ServicePipeElevationMode OD, the argument is "OD".
                // A template without {0} comes back unchanged. Stray braces make string.Format
                // throw FormatException.
                if (Settings is SettingsServicesTable settings)
                    return string.Format(settings.ShowServicePipeElevationColumnHeader, settings.AlignModeUseGlobals ? settings.AlignPipesMode.ToString() : settings.ServicePipeElevationMode.ToString());
                else
                    return string.Format(RaldaTia.Localization.UIStrings.PaletteServiceConnectionsDataGridHeaderServicePipeElevation, AlignMode.OD.ToString());
            }
            // The raw template is stored, so reading the property back returns the formatted text,
            // not the value just written.
            set
            {
                ((SettingsServicesTable)Settings).ShowServicePipeElevationColumnHeader = value;
                OnPropertyChanged(nameof(ShowServicePipeElevationColumnHeader));
            }
        }

        #endregion

        #region Main Pipe Elevation Header

        public string ShowMainPipeElevationColumnHeader
        {
            get
            {
                // Same scheme as the service header, but MainPipeElevationMode is the argument
                // when AlignModeUseGlobals is false. MainPipeElevationMode's setter requests a
                // refresh of this header.
                if (Settings is SettingsServicesTable settings)
                    return string.Format(settings.ShowMainPipeElevationColumnHeader, settings.AlignModeUseGlobals ? settings.AlignPipesMode.ToString() : settings.MainPipeElevationMode.ToString());
                else
                    return string.Format(RaldaTia.Localization.UIStrings.PaletteServiceConnectionsDataGridHeaderServicePipeElevation, AlignMode.OD.ToString());
            }
            set
            {
                ((SettingsServicesTable)Settings).ShowMainPipeElevationColumnHeader = value;
                OnPropertyChanged(nameof(ShowMainPipeElevationColumnHeader));
            }
        }

        #endregion

        #region Elevation Adjustment Column Header

        /// <summary>
        /// This header is not formatted. The stored text is returned as is, and the fallback is the
        /// offset header resource string.
        /// </summary>
        public string ShowElevationAdjustmentColumnHeader
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.ShowElevationAdjustmentColumnHeader;
                else
                    return RaldaTia.Localization.UIStrings.DataGridColumnHeaderOffset;
            }
            set
            {
                ((SettingsServicesTable)Settings).ShowElevationAdjustmentColumnHeader = value;
                OnPropertyChanged(nameof(ShowElevationAdjustmentColumnHeader));
            }
        }

        #endregion

        #region Actual Service Slope Column Header

        public string ShowActualServiceSlopeColumnHeader
        {
            get
            {
                // The slope headers use the same AlignModeUseGlobals switch as the elevation
                // headers. They choose AlignPipesMode when it is true and SlopeMode when it is
                // false.
                if (Settings is SettingsServicesTable settings)
                    return string.Format(settings.ShowActualServiceSlopeColumnHeader,
                        settings.AlignModeUseGlobals ? settings.AlignPipesMode.ToString() : settings.SlopeMode.ToString());
                else
                    return string.Format(RaldaTia.Localization.UIStrings.PaletteServiceConnectionsDataGridHeaderActualServiceSlope, AlignMode.OD.ToString());
            }
            set
            {
                ((SettingsServicesTable)Settings).ShowActualServiceSlopeColumnHeader = value;
                OnPropertyChanged(nameof(ShowActualServiceSlopeColumnHeader));
            }
        }

        #endregion

        #region Service Pipe Name Column Header

        /// <summary>
        /// Plain-text header, returned and stored without formatting; the fallback is the service
        /// pipe name resource string.
        /// </summary>
        public string ShowServicePipeColumnHeader
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.ShowServicePipeColumnHeader;
                else
                    return RaldaTia.Localization.UIStrings.PaletteServiceConnectionsDataGridHeaderServicePipeName;
            }
            set
            {
                ((SettingsServicesTable)Settings).ShowServicePipeColumnHeader = value;
                OnPropertyChanged(nameof(ShowServicePipeColumnHeader));
            }
        }

        #endregion

        #region Main Pipe Name Column Header

        public string ShowMainPipeColumnHeader
        {
            get
            {
                // Plain-text header, like the service pipe name header; the fallback is the main
                // pipe name resource string.
                if (Settings is SettingsServicesTable settings)
                    return settings.ShowMainPipeColumnHeader;
                else
                    return RaldaTia.Localization.UIStrings.PaletteServiceConnectionsDataGridHeaderMainPipeName;
            }
            set
            {
                ((SettingsServicesTable)Settings).ShowMainPipeColumnHeader = value;
                OnPropertyChanged(nameof(ShowMainPipeColumnHeader));
            }
        }

        #endregion

        #region Assigned Service Slope Column Header

        public string ShowAssignedServiceSlopeColumnHeader
        {
            get
            {
                // Formatted like the actual slope header. The fallback fills the set-service-slope
                // resource string with OD.
                if (Settings is SettingsServicesTable settings)
                    return string.Format(settings.ShowAssignedServiceSlopeColumnHeader,
                        settings.AlignModeUseGlobals ? settings.AlignPipesMode.ToString() : settings.SlopeMode.ToString());
                else
                    return string.Format(RaldaTia.Localization.UIStrings.PaletteServiceConnectionsDataGridHeaderSetServiceSlope, AlignMode.OD.ToString());
            }
            set
            {
                ((SettingsServicesTable)Settings).ShowAssignedServiceSlopeColumnHeader = value;
                OnPropertyChanged(nameof(ShowAssignedServiceSlopeColumnHeader));
            }
        }

        #endregion

        #region Main Pipe Elevation Precision

        /// <summary>
        /// All three precisions fall back to 2 and are stored without a range check.
        /// </summary>
        public int MainPipeElevationPrecision
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.MainPipeElevationPrecision;
                else
                    return 2;
            }
            set
            {
                ((SettingsServicesTable)Settings).MainPipeElevationPrecision = value;
                OnPropertyChanged(nameof(MainPipeElevationPrecision));
            }
        }

        #endregion

        #region Service Pipe Elevation Precision

        public int ServicePipeElevationPrecision
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.ServicePipeElevationPrecision;
                else
                    return 2;
            }
            set
            {
                ((SettingsServicesTable)Settings).ServicePipeElevationPrecision = value;
                OnPropertyChanged(nameof(ServicePipeElevationPrecision));
            }
        }

        #endregion

        #region Slope Precision

        public int SlopePrecision
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.SlopePrecision;
                else
                    return 2;
            }
            set
            {
                ((SettingsServicesTable)Settings).SlopePrecision = value;
                OnPropertyChanged(nameof(SlopePrecision));
            }
        }

        #endregion

        #region Slope Mode

        /// <summary>
        /// The local is named set, which is legal because set is only a contextual keyword.
        /// </summary>
        public SlopeMode SelectedSlopeMode
        {
            get
            {
                if (Settings is SettingsServicesTable set)
                    return set.SlopeMode;
                else
                    return SlopeMode.Change;
            }
            set
            {
                // Both slope headers embed SlopeMode when AlignModeUseGlobals is false, so after
                // the write TriggerChanged is called with both header names. When no
                // services-table settings are attached, nothing is stored and no notification is
                // raised.
                if (Settings is SettingsServicesTable set)
                {
                    set.SlopeMode = value;
                    OnPropertyChanged(nameof(SelectedSlopeMode));
                    TriggerChanged(nameof(ShowActualServiceSlopeColumnHeader));
                    TriggerChanged(nameof(ShowAssignedServiceSlopeColumnHeader));
                }
            }
        }

        #endregion

        #region Main Elevation Mode

        public AlignMode MainPipeElevationMode
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.MainPipeElevationMode;
                else
                    return AlignMode.OD;
            }
            set
            {
                if (Settings is SettingsServicesTable settings)
                {
                    // Write the mode before TriggerChanged, so that the header getter then formats
                    // with the new value.
                    settings.MainPipeElevationMode = value;
                    OnPropertyChanged(nameof(MainPipeElevationMode));
                    TriggerChanged(nameof(ShowMainPipeElevationColumnHeader));
                }
            }
        }

        #endregion

        #region Service Elevation Mode

        public AlignMode ServicePipeElevationMode
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.ServicePipeElevationMode;
                else
                    return AlignMode.OD;
            }
            set
            {
                if (Settings is SettingsServicesTable settings)
                {
                    // Same order as for the main mode: store first, then request the service pipe
                    // elevation header by name.
                    settings.ServicePipeElevationMode = value;
                    OnPropertyChanged(nameof(ServicePipeElevationMode));
                    TriggerChanged(nameof(ShowServicePipeElevationColumnHeader));
                }
            }
        }

        #endregion

        #region Selected Table Style

        /// <summary>
        /// The table style is kept as a name string; the fallback is "Standard".
        /// </summary>
        public string SelectedTableStyleValue
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                {
                    return settings.TableStyle;
                }
                else
                    return "Standard";
            }
            set
            {
                if (Settings is SettingsServicesTable settings)
                {
                    settings.TableStyle = value;
                    OnPropertyChanged(nameof(SelectedTableStyleValue));
                }
            }
        }

        #endregion

        #region Selected Table Layer

        /// <summary>
        /// The layer is kept as a name string; the fallback is "0".
        /// </summary>
        public string SelectedTableLayerValue
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                {
                    return settings.TableLayer;
                }
                else
                    return "0";
            }
            set
            {
                if (Settings is SettingsServicesTable settings)
                {
                    settings.TableLayer = value;
                    OnPropertyChanged(nameof(SelectedTableLayerValue));
                }
            }
        }

        #endregion

        #region AlignModeUseGlobals

        public bool AlignModeUseGlobals
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.AlignModeUseGlobals;
                else
                    return false;
            }
            set
            {
                // Both the null test and the type test guard the write. A value set while no
                // services-table settings are attached is dropped without notification.
                if (Settings != null)
                {
                    if (Settings is SettingsServicesTable settings)
                    {
                        settings.AlignModeUseGlobals = value;
                        OnPropertyChanged(nameof(AlignModeUseGlobals));
                    }
                }
            }
        }

        #endregion

        #region SlopeModeUseGlobals

        /// <summary>
        /// Same guarded write as AlignModeUseGlobals, with fallback false.
        /// </summary>
        public bool SlopeModeUseGlobals
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.SlopeModeUseGlobals;
                else
                    return false;
            }
            set
            {
                if (Settings != null)
                {
                    if (Settings is SettingsServicesTable settings)
                    {
                        settings.SlopeModeUseGlobals = value;
                        OnPropertyChanged(nameof(SlopeModeUseGlobals));
                    }
                }
            }
        }

        #endregion

        #region Stations Label AbbrevUseGlobals

        /// <summary>
        /// Same guarded write, with fallback false.
        /// </summary>
        public bool AbbrevUseGlobals
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.AbbrevUseGlobals;
                else
                    return false;
            }
            set
            {
                if (Settings != null)
                {
                    if (Settings is SettingsServicesTable settings)
                    {
                        settings.AbbrevUseGlobals = value;
                        OnPropertyChanged(nameof(AbbrevUseGlobals));
                    }
                }
            }
        }

        #endregion

        #region Table Show Columns

        /// <summary>
        /// Backing field. It stays null until the settings constructor runs or TableShowColumns is
        /// first read.
        /// </summary>
        private ObservableCollection<VmSettingsServicesTableColumns> _tableColumns;
        public ObservableCollection<VmSettingsServicesTableColumns> TableShowColumns
        {
            get
            {
                // Lazy build, reached after the parameterless constructor. If Settings is still
                // null, the row receives null settings and reports its fallbacks. If Settings
                // holds another type, the cast in CreateTableColumns throws InvalidCastException.
                if (_tableColumns == null)
                    CreateTableColumns();

                return _tableColumns;
            }
            set
            {
                // Replaces the whole collection. The old row keeps whatever settings it was built
                // with.
                _tableColumns = value;
                OnPropertyChanged(nameof(TableShowColumns));
            }
        }

        #endregion

        /// <summary>
        /// Leaves Settings unset. Getters return their fallbacks, and direct-cast setters throw
        /// until Settings is assigned.
        /// </summary>
        public VmSettingsServicesTable()
        {
        }

        public VmSettingsServicesTable(SettingsServicesTable settings)
        {
            // Settings must be assigned before CreateTableColumns, because that method reads it to
            // build the row.
            Settings = settings;
            CreateTableColumns();
        }

        /// <summary>
        /// Builds a one-item collection whose single row edits the same settings object. A write
        /// through the row changes what this view model's properties return. However, each setter
        /// calls OnPropertyChanged only on the instance it was written through.
        /// </summary>
        private void CreateTableColumns()
        {
            SettingsServicesTable settings = (SettingsServicesTable)Settings;
            _tableColumns = new ObservableCollection<VmSettingsServicesTableColumns>
            {
                new VmSettingsServicesTableColumns(settings)
            };
        }
    }
}
