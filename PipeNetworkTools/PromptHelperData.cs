using System;
using Autodesk.AutoCAD.ApplicationServices;
using Settings;

namespace PipeNetworkTools
{
    /// <summary>
    /// Options and results of the GenSelectionPrompts prompts.
    /// </summary>
    public class PromptHelperData
    {
        public Document doc;
        public string prmptStrg = "";
        /// <summary>
        /// Offers the Settings keyword, which opens the settings of SettingsType and prompts again.
        /// </summary>
        public bool settings;
        public Type SettingsType;
        public SettingsCollection settingsCollection;
        /// <summary>
        /// Enter without a pick ends the prompt with ObjectId.Null instead of asking again.
        /// </summary>
        public bool allowNone;
        /// <summary>
        /// With allowNone, the prompt tells that Enter gives none.
        /// </summary>
        public bool showNone = true;
        public bool allowProfileSelection;
        public bool profPartBool;
        /// <summary>
        /// DXF names of the objects PromptForObjectsByType accepts; null accepts any object.
        /// </summary>
        public string[] ObjectTypes;
        public string PromptRemoveString;
        /// <summary>
        /// The keyword chosen in the prompt; PromptForInteger takes its default value from it.
        /// </summary>
        public string selKWord;
        /// <summary>
        /// Set when the prompt was cancelled with Escape.
        /// </summary>
        public bool escapeFromPrompt;
    }
}
