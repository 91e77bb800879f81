/*
 * View model for one object property, holding its name, object type, display label and property
 * name, and able to turn itself back into a SettingsSRObjectProperty. The label is built once in
 * the constructor. Pipe properties show only the split name, while every other object type is
 * prefixed with the type name and a colon.
 */
using PipeNetworkStructureReport.Extensions;
using Pipe_Network_Structure_Report_Settings;
using PipeNetworkStructureReport.Utilities.UI.ViewModels;

namespace PipeNetworkStructureReport.StructureReport.UI.ViewModels
{
    public class VmObjectProperty : BaseViewModel<SettingsSRObjectProperty>
    {
        public const string Default = "<default>";
        public const string Empty = "<empty>";
        public const string Text = "<text>";

        public string Name { get; set; }
        public ObjectType ObjectType { get; set; }
        public string DisplayName { get; set; }
        public string PropertyName { get; set; }

        public VmObjectProperty(BaseViewModel<SettingsStructureReport> parent, string name, string propName, ObjectType objType,
            SettingsSRObjectProperty settings = null) : base(parent)
        {
            this.Name = name;
            this.DisplayName = (objType == ObjectType.Pipe ? "" : objType.ToString() + ": ") + Name.SplitCamelCase();
            this.ObjectType = objType;
            this.PropertyName = propName;
            ApplySettings(settings);
        }


        /// <summary>
        /// Copies all four values into a new settings object, including the label already built in
        /// the constructor, so the saved DisplayName is the one currently shown.
        /// </summary>
        public override SettingsSRObjectProperty ToSetting()
        {
            SettingsSRObjectProperty sett = new SettingsSRObjectProperty();
            sett.Name = Name;
            sett.ObjectType = ObjectType;
            sett.DisplayName = DisplayName;
            sett.PropertyName = PropertyName;
            return sett;
        }

        public override void ApplySettings(SettingsSRObjectProperty setting)
        {
            if (setting == null) return;
        }
    }
}
