using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Settings;

namespace PipeNetworkTools
{
    /// <summary>
    /// Options and results of SelectionHelper.PrimarySelectionHelper. The helper writes the chosen
    /// mode keyword, filter key and selection mode back, so callers can save them.
    /// </summary>
    public class SelectionHelperData
    {
        public Document myDwg;
        public Editor myEd;
        /// <summary>
        /// Selection mode keyword offered as the default, and the one chosen on return.
        /// </summary>
        public string kwordname = "";
        /// <summary>
        /// Yes/No keyword of the part filter, offered as the default and chosen on return.
        /// </summary>
        public string fwordname = "";
        public bool pipeOnly;
        public bool structureOnly;
        public bool pipeOrStructure = true;
        public bool inclSettings;
        public int settingsTab;
        public bool inclNetworkKeyword = true;
        public bool singleNetworkSelection;
        public bool inclMultiple = true;
        public bool inclFilter;
        public bool inclAlignments;
        /// <summary>
        /// Offers the All keyword, which selects the parts of every network in the drawing.
        /// </summary>
        public bool allNetworks;
        public Type SettingsType;
        public SettingsCollection settingsCollection;
        public Settings.Enums.SelectionMode selectionMode = Settings.Enums.SelectionMode.NA;
        /// <summary>
        /// Profile view parts picked in the selection; the result itself holds their plan parts.
        /// </summary>
        public ObjectIdCollection retProfObjIdColl;
    }
}
