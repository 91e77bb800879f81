/*
 * Presents the column layout of a services table as one row of properties: a visibility flag and a
 * position index for each of seven columns. The properties read and write the
 * SettingsServicesTable held in the inherited Settings. They edit the same settings fields as the
 * matching properties of VmSettingsServicesTable, several under different names. Getters fall back
 * to true for flags and to 0 through 6 for indices when Settings is not a SettingsServicesTable.
 * Setters cast directly, so they need such settings attached, and then call OnPropertyChanged with
 * their own name.
 */
using Settings;
using Settings.Enums;

namespace PipeNetworkTools.UI.ViewModels
{
    public class VmSettingsServicesTableColumns : VmPNPTContainerBase
    {
        /// <summary>
        /// Leaves Settings unset, so every getter returns its fallback until Settings is assigned.
        /// </summary>
        public VmSettingsServicesTableColumns()
        {
        }

        /// <summary>
        /// VmSettingsServicesTable passes its own settings object here, so writes through this row
        /// change the values the table view model reads.
        /// </summary>
        public VmSettingsServicesTableColumns(SettingsServicesTable settings)
        {
            Settings = settings;
        }

        #region Show Main Pipe Name?

        public bool ShowMainPipeNameColumn
        {
            get
            {
                if (Settings is SettingsServicesTable settings)
                    return settings.ShowMainPipeName;
                else
                    return true;
            }
            // A null Settings makes this assignment throw NullReferenceException, and another
            // settings type makes the cast throw InvalidCastException. The same holds for every
            // setter below.
            set
            {
                ((SettingsServicesTable)Settings).ShowMainPipeName = value;
                OnPropertyChanged(nameof(ShowMainPipeNameColumn));
            }
        }

        /// <summary>
        /// Same settings field as VmSettingsServicesTable.ShowMainPipeNameColumnIndex, with the
        /// same fallback 0.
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

        /// <summary>
        /// Fallback 1, the same as in the table view model.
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

        #region Show Service Elevation at main?

        /// <summary>
        /// Maps to ShowServiceElevationAtMain. The index that follows maps to
        /// ShowServicePipeElevationColumnIndex.
        /// </summary>
        public bool ShowServiceElevationColumn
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
                OnPropertyChanged(nameof(ShowServiceElevationColumn));
            }
        }

        /// <summary>
        /// Named ShowServiceElevationColumnIndex here but stored as
        /// ShowServicePipeElevationColumnIndex; fallback 2.
        /// </summary>
        public int ShowServiceElevationColumnIndex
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
                OnPropertyChanged(nameof(ShowServiceElevationColumnIndex));
            }
        }

        #endregion

        #region Show Main Pipe Elevation?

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

        /// <summary>
        /// Stored as ShowMainPipeElevationColumnIndex; fallback 3.
        /// </summary>
        public int ShowMainElevationColumnIndex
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
                OnPropertyChanged(nameof(ShowMainElevationColumnIndex));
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

        /// <summary>
        /// Although this index sits in the actual slope region, it maps to
        /// ShowElevationAdjustmentColumnIndex, the elevation adjustment column, with fallback 4.
        /// </summary>
        public int ShowServiceElevationAdjustmentColumnIndex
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
                OnPropertyChanged(nameof(ShowServiceElevationAdjustmentColumnIndex));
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

        /// <summary>
        /// Although this index sits in the assigned slope region, it is the actual slope position,
        /// fallback 5. Each property binds by its own name, not by region.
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

        #region Show Connection Adjustment Column?

        /// <summary>
        /// Maps to ShowConnectionAdjustment, the same field as ShowConnectionAdjustmentColumn in
        /// the table view model.
        /// </summary>
        public bool ShowServiceElevationAdjustmentColumn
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
                OnPropertyChanged(nameof(ShowServiceElevationAdjustmentColumn));
            }
        }

        /// <summary>
        /// Although this index sits in the connection adjustment region, it is the assigned slope
        /// position, fallback 6.
        /// </summary>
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
    }
}
