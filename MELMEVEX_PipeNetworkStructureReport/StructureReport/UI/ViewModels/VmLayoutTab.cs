/*
 * Pairs a layout's display name with its database ObjectId. When saved, the layout is stored as
 * its name plus the handle string, because a handle stays with the drawing while an ObjectId is
 * valid only for the current session.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Pipe_Network_Structure_Report_Settings;
using PipeNetworkStructureReport.Utilities.UI.ViewModels;

namespace PipeNetworkStructureReport.StructureReport.UI.ViewModels
{
    public class VmLayoutTab : BaseViewModel<SettingsSRLayoutTab>
    {
        public string Name { get; set; }
        public ObjectId ObjId { get; set; }

        public VmLayoutTab(BaseViewModel parent, string name, ObjectId objId, SettingsSRLayoutTab settings = null) : base(parent)
        {
            Name = name;
            ObjId = objId;
            ApplySettings(settings);
        }

        public override SettingsSRLayoutTab ToSetting() => new SettingsSRLayoutTab
        {
            Name = Name,
            Handle = ObjId.Handle.ToString()
        };

        public override void ApplySettings(SettingsSRLayoutTab setting)
        {
            if (setting is null) return;
        }
    }
}
