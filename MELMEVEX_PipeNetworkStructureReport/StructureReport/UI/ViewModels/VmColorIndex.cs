/*
 * Each instance is one row of a pipe-to-color table: a pipe number plus a color choice taken from
 * a fixed list of strings. AssignColor turns that choice into an AutoCAD color index on an entity.
 * GetModels builds a default set of ten rows with consecutive colors. ToSetting copies a row into
 * a settings object.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Pipe_Network_Structure_Report_Settings;
using PipeNetworkStructureReport.Extensions;
using PipeNetworkStructureReport.Utilities.UI.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PipeNetworkStructureReport.StructureReport.UI.ViewModels
{
    public class VmColorIndex : BaseViewModel<SettingsSRColorIndex>
    {
        private int _pipeIndex;
        private string _colorIndex;

        public int PipeIndex { get => _pipeIndex; set => SetProperty(ref _pipeIndex, value); }
        public string ColorIndex { get => _colorIndex; set => SetProperty(ref _colorIndex, value); }
        public ObservableCollection<string> ColorIndices { get; set; }

        public VmColorIndex(BaseViewModel parent, int pipeIndex, string colorIndex, SettingsSRColorIndex settings) : base(parent)
        {
            // The picker holds 257 entries: the two logical colors first, then "1" through "255".
            ColorIndices = new ObservableCollection<string> { "ByLayer", "ByBlock" };
            for (int i = 1; i < 256; i++) ColorIndices.Add(i.ToString());
            _pipeIndex = pipeIndex;
            _colorIndex = colorIndex;
            ApplySettings(settings);
        }

        /// <summary>
        /// "ByLayer" maps to 256 and "ByBlock" maps to 0. Any other text is converted by ToInt, so
        /// choosing "7" sets index 7.
        /// </summary>
        public void AssignColor(Entity ent) => ent.ColorIndex = ColorIndex switch
        {
            "ByLayer" => 256,
            "ByBlock" => 0,
            _ => ColorIndex.ToInt(),
        };

        public static List<VmColorIndex> GetModels(BaseViewModel parent, int startColorOffset)
        {
            var models = new List<VmColorIndex>();
            // Pipe numbers run from 1 to 10, and each color is the pipe number plus the offset. An
            // offset of 0 gives "1".."10", and an offset of 5 gives "6".."15". Settings are passed
            // as null, so ApplySettings returns at once.
            for (int i = 0; i < 10; i++) models.Add(new VmColorIndex(parent, i + 1, (i + 1 + startColorOffset).ToString(), null));
            return models;
        }

        public override SettingsSRColorIndex ToSetting() => new SettingsSRColorIndex { ColorIndex = ColorIndex, PipeIndex = PipeIndex };

        public override void ApplySettings(SettingsSRColorIndex setting)
        {
            if (setting is null) return;
        }
    }
}
