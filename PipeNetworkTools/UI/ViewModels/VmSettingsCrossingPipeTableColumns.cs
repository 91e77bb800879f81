/*
 * Exposes the crossing pipe table's column settings to a bound view: for each column, whether it
 * is shown, its display position and its header text, plus replacement texts for non-numeric
 * values. Every property reads from the SettingsCrossingPipeTable held in the inherited Settings,
 * casting it each time, and returns a fixed default while Settings is null. Every setter writes
 * straight through to that object and then raises a change notification, so the settings object is
 * the only state the view model keeps. Settings must be assigned, normally through the
 * constructor, before any setter runs. PipeTableColumn is a separate read-only record of one
 * column's id, visibility, header and position.
 */
using Settings;
using RaldaTia.Localization;

namespace PipeNetworkTools.UI.ViewModels
{
    /// <summary>
    /// Immutable column description: its four values are set only by the public constructor and
    /// exposed through get-only properties.
    /// </summary>
    public class PipeTableColumn
    {
        private string _id;
        private bool _show;
        private string _headerName;
        private int _displayIndex;

        /// <summary>
        /// Keeps outside code from creating a column without its four values; only members of this
        /// class can call it.
        /// </summary>
        private PipeTableColumn() { }

        public PipeTableColumn(string id, bool show, string headerName, int displayIndex)
        {
            _id = id;
            _show = show;
            _headerName = headerName;
            _displayIndex = displayIndex;
        }

        public string Id { get { return _id; } }
        public bool Show { get { return _show; } }
        public string HeaderName { get { return _headerName; } }
        public int DisplayIndex { get { return _displayIndex; } }
    }

    /// <summary>
    /// Each property follows the same pattern: getter with a null fallback, and a setter that
    /// writes through and then notifies.
    /// </summary>
    public class VmSettingsCrossingPipeTableColumns : VmPNPTContainerBase
    {
        // ----------- CONSTRUCTOR ------------

        public VmSettingsCrossingPipeTableColumns() { }

        /// <summary>
        /// Stores the given object in the inherited Settings, which is where every getter reads and
        /// every setter writes. With the parameterless constructor, the getters return their
        /// defaults for as long as Settings stays null.
        /// </summary>
        public VmSettingsCrossingPipeTableColumns(SettingsCrossingPipeTable settings)
        {
            Settings = settings;
        }

        // ---------------- BIND PROPERTIES BETWEEN VM AND SETTINGS (WITH OBSERVER PATTERN) ----------------

        #region Columns

        public bool ShowCounterColumn
        {
            get
            {
                // A null Settings reports the column as shown. The comparison with true means that
                // if ShowCounter is a nullable bool, a null value reads as false.
                return Settings == null ? true : ((SettingsCrossingPipeTable)Settings).ShowCounter == true;
            }
            // No null check: with a null Settings, the member access after the cast throws
            // NullReferenceException. The same holds for every setter in this class.
            set
            {
                ((SettingsCrossingPipeTable)Settings).ShowCounter = value;
                // The string must match the property name exactly, or bound controls will not
                // refresh. The event is raised on every set, even when the value is unchanged.
                OnPropertyChanged("ShowCounterColumn");
            }
        }

        public int ShowCounterColumnIndex
        {
            get
            {
                // The fallback indices give the default left-to-right order: counter 0, alignment
                // 1, offset 2, surface 3, higher pipe 4, lower pipe 5, separation 6.
                return Settings == null ? 0 : ((SettingsCrossingPipeTable)Settings).ShowCounterColumnIndex;
            }
            // Any int is accepted. Nothing here keeps the seven indices unique or within 0 to 6.
            set
            {
                ((SettingsCrossingPipeTable)Settings).ShowCounterColumnIndex = value;
                OnPropertyChanged("ShowCounterColumnIndex");
            }
        }

        public bool ShowAlignmentColumn
        {
            get
            {
                return Settings == null ? true : ((SettingsCrossingPipeTable)Settings).ShowAlignment == true;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).ShowAlignment = value;
                OnPropertyChanged("ShowAlignmentColumn");
            }
        }

        public int ShowAlignmentColumnIndex
        {
            get
            {
                // The alignment column sits second by default, at index 1.
                return Settings == null ? 1 : ((SettingsCrossingPipeTable)Settings).ShowAlignmentColumnIndex;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).ShowAlignmentColumnIndex = value;
                OnPropertyChanged("ShowAlignmentColumnIndex");
            }
        }

        public bool ShowOffsetColumn
        {
            get
            {
                return Settings == null ? true : ((SettingsCrossingPipeTable)Settings).ShowOffset == true;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).ShowOffset = value;
                OnPropertyChanged("ShowOffsetColumn");
            }
        }

        public int ShowOffsetColumnIndex
        {
            get
            {
                // The offset column sits third by default, at index 2.
                return Settings == null ? 2 : ((SettingsCrossingPipeTable)Settings).ShowOffsetColumnIndex;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).ShowOffsetColumnIndex = value;
                OnPropertyChanged("ShowOffsetColumnIndex");
            }
        }

        public bool ShowSurfaceColumn
        {
            get
            {
                return Settings == null ? true : ((SettingsCrossingPipeTable)Settings).ShowSurface == true;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).ShowSurface = value;
                OnPropertyChanged("ShowSurfaceColumn");
            }
        }

        public int ShowSurfaceColumnIndex
        {
            get
            {
                // The surface column sits fourth by default, at index 3.
                return Settings == null ? 3 : ((SettingsCrossingPipeTable)Settings).ShowSurfaceColumnIndex;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).ShowSurfaceColumnIndex = value;
                OnPropertyChanged("ShowSurfaceColumnIndex");
            }
        }

        public bool ShowHigherPipeColumn
        {
            get
            {
                return Settings == null ? true : ((SettingsCrossingPipeTable)Settings).ShowHigherPipe == true;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).ShowHigherPipe = value;
                OnPropertyChanged("ShowHigherPipeColumn");
            }
        }

        public int ShowHigherPipeColumnIndex
        {
            get
            {
                // The view property is named HigherPipe, but the settings member it maps to is
                // ShowHighPipeColumnIndex. Renaming one does not rename the other.
                return Settings == null ? 4 : ((SettingsCrossingPipeTable)Settings).ShowHighPipeColumnIndex;
            }
            // Writes to ShowHighPipeColumnIndex but notifies under the view-facing name
            // ShowHigherPipeColumnIndex.
            set
            {
                ((SettingsCrossingPipeTable)Settings).ShowHighPipeColumnIndex = value;
                OnPropertyChanged("ShowHigherPipeColumnIndex");
            }
        }

        public bool ShowLowerPipeColumn
        {
            get
            {
                return Settings == null ? true : ((SettingsCrossingPipeTable)Settings).ShowLowerPipe == true;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).ShowLowerPipe = value;
                OnPropertyChanged("ShowLowerPipeColumn");
            }
        }

        public int ShowLowerPipeColumnIndex
        {
            get
            {
                // Maps to the settings member ShowLowPipeColumnIndex, whose name differs from this
                // property's. The default position is 5.
                return Settings == null ? 5 : ((SettingsCrossingPipeTable)Settings).ShowLowPipeColumnIndex;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).ShowLowPipeColumnIndex = value;
                OnPropertyChanged("ShowLowerPipeColumnIndex");
            }
        }

        public bool ShowSeparationColumn
        {
            get
            {
                return Settings == null ? true : ((SettingsCrossingPipeTable)Settings).ShowSeparation == true;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).ShowSeparation = value;
                OnPropertyChanged("ShowSeparationColumn");
            }
        }

        public int ShowSeparationColumnIndex
        {
            get
            {
                // Separation is the last default position, index 6.
                return Settings == null ? 6 : ((SettingsCrossingPipeTable)Settings).ShowSeparationColumnIndex;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).ShowSeparationColumnIndex = value;
                OnPropertyChanged("ShowSeparationColumnIndex");
            }
        }

        #endregion

        #region ColumnHeaders

        public string ShowCounterColumnHeader
        {
            get
            {
                // Without settings, the header falls back to the localized text from UIStrings.
                // With settings, the stored header is returned as it is, even when it is null.
                return Settings == null ? UIStrings.DataGridColumnHeaderCounter : ((SettingsCrossingPipeTable)Settings).ShowCounterColumnHeader;
            }
            // Overwrites the stored header text; the UIStrings default is only used when Settings
            // is null.
            set
            {
                ((SettingsCrossingPipeTable)Settings).ShowCounterColumnHeader = value;
                OnPropertyChanged("ShowCounterColumnHeader");
            }
        }

        public string ShowAlignmentColumnHeader
        {
            get
            {
                return Settings == null ? UIStrings.DataGridColumnHeaderAlignment : ((SettingsCrossingPipeTable)Settings).ShowAlignmentColumnHeader;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).ShowAlignmentColumnHeader = value;
                OnPropertyChanged("ShowAlignmentColumnHeader");
            }
        }

        public string ShowOffsetColumnHeader
        {
            get
            {
                return Settings == null ? UIStrings.DataGridColumnHeaderOffset : ((SettingsCrossingPipeTable)Settings).ShowOffsetColumnHeader;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).ShowOffsetColumnHeader = value;
                OnPropertyChanged("ShowOffsetColumnHeader");
            }
        }

        public string ShowSurfaceColumnHeader
        {
            get
            {
                return Settings == null ? UIStrings.DataGridColumnHeaderSurface : ((SettingsCrossingPipeTable)Settings).ShowSurfaceColumnHeader;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).ShowSurfaceColumnHeader = value;
                OnPropertyChanged("ShowSurfaceColumnHeader");
            }
        }

        public string ShowHigherPipeColumnHeader
        {
            get
            {
                // Unlike the other headers, the settings member here has no Show prefix:
                // HigherPipeColumnHeader.
                return Settings == null ? UIStrings.DataGridColumnHeaderHigherPipe : ((SettingsCrossingPipeTable)Settings).HigherPipeColumnHeader;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).HigherPipeColumnHeader = value;
                OnPropertyChanged("ShowHigherPipeColumnHeader");
            }
        }

        public string ShowLowerPipeColumnHeader
        {
            get
            {
                // Maps to LowerPipeColumnHeader in the settings, which also lacks the Show prefix.
                return Settings == null ? UIStrings.DataGridColumnHeaderLowerPipe : ((SettingsCrossingPipeTable)Settings).LowerPipeColumnHeader;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).LowerPipeColumnHeader = value;
                OnPropertyChanged("ShowLowerPipeColumnHeader");
            }
        }

        public string ShowSeparationColumnHeader
        {
            get
            {
                // Uses the localized separation header when Settings is null.
                return Settings == null ? UIStrings.DataGridColumnHeaderSeparation : ((SettingsCrossingPipeTable)Settings).ShowSeparationColumnHeader;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).ShowSeparationColumnHeader = value;
                OnPropertyChanged("ShowSeparationColumnHeader");
            }
        }

        #endregion
        
        #region NonNumericOverrideValues

        public string AlignmentOverrideText
        {
            get
            {
                // The override texts fall back to empty text when there is no settings object. Six
                // columns have an override property here; the counter column has none.
                return Settings == null ? "" : ((SettingsCrossingPipeTable)Settings).OverrideAlignmentInTableText;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).OverrideAlignmentInTableText = value;
                OnPropertyChanged("AlignmentOverrideText");
            }
        }

        public string AlignmentOffsetOverrideText
        {
            get
            {
                // Backs the offset column's override, through the settings member
                // OverrideAlignmentOffsetInTableText.
                return Settings == null ? "" : ((SettingsCrossingPipeTable)Settings).OverrideAlignmentOffsetInTableText;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).OverrideAlignmentOffsetInTableText = value;
                OnPropertyChanged("AlignmentOffsetOverrideText");
            }
        }

        public string SurfaceOverrideText
        {
            get
            {
                // Reads the surface override text from OverrideSurfaceInTableText.
                return Settings == null ? "" : ((SettingsCrossingPipeTable)Settings).OverrideSurfaceInTableText;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).OverrideSurfaceInTableText = value;
                OnPropertyChanged("SurfaceOverrideText");
            }
        }

        public string HigherPipeOverrideText
        {
            get
            {
                // Reads the higher pipe override from OverrideHigherPipeInTableText.
                return Settings == null ? "" : ((SettingsCrossingPipeTable)Settings).OverrideHigherPipeInTableText;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).OverrideHigherPipeInTableText = value;
                OnPropertyChanged("HigherPipeOverrideText");
            }
        }

        public string LowerPipeOverrideText
        {
            get
            {
                // Reads the lower pipe override from OverrideLowerPipeInTableText.
                return Settings == null ? "" : ((SettingsCrossingPipeTable)Settings).OverrideLowerPipeInTableText;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).OverrideLowerPipeInTableText = value;
                OnPropertyChanged("LowerPipeOverrideText");
            }
        }

        public string SeparationOverrideText
        {
            get
            {
                // Reads the separation override from OverrideSeparationInTableText.
                return Settings == null ? "" : ((SettingsCrossingPipeTable)Settings).OverrideSeparationInTableText;
            }
            set
            {
                ((SettingsCrossingPipeTable)Settings).OverrideSeparationInTableText = value;
                OnPropertyChanged("SeparationOverrideText");
            }
        }

        #endregion
    }
}
