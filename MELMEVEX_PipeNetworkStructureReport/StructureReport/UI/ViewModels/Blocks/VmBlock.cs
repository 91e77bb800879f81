/*
 * A view model for one block definition: its name, the attribute and dynamic-property view models
 * collected from it, and its conversion to and from SettingsSRBlock. GetBlocks supplies the ids of
 * candidate definitions. The first constructor records a definition's name. CollectAttsAndDynamics
 * fills both collections at most once, guarded by HasCollectedAtts. ApplySettings pushes stored
 * settings onto children whose tag or name matches, so it only affects children already collected.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using PipeNetworkStructureReport.Extensions;
using PipeNetworkStructureReport.Utilities.UI.ViewModels;
using Pipe_Network_Structure_Report_Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PipeNetworkStructureReport.StructureReport.UI.ViewModels.Blocks
{
    public class VmBlock : BaseViewModel<SettingsSRBlock>
    {
        private string _name;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public ObjectId ObjId { get; set; }

        public bool HasCollectedAtts { get; set; }

        public ObservableCollection<VmAttribute> Attributes { get; set; }
        public ObservableCollection<VmDynamic> Dynamics { get; set; }

        public SettingsSRBlock Settings { get; set; }
        public VmBlock(BaseViewModel<SettingsSRBlocks> parent, ObjectId objId)
            :base(parent)
        {
            Attributes = new ObservableCollection<VmAttribute>();
            Dynamics = new ObservableCollection<VmDynamic>();
            // A missing or non-block id gives the name "Not found" instead of failing.
            if ((objId.GetObject(0) is BlockTableRecord btr))
            {
                _name = btr.Name;
            }
            else
            {
                _name = "Not found";
            }
            ObjId = objId;
            HasCollectedAtts = false;
        }

        /// <summary>
        /// Copies name and id from an existing block but starts with empty collections. The
        /// ApplySettings call below therefore finds nothing to update and in effect only stores the
        /// settings in Settings.
        /// </summary>
        public VmBlock(VmBlock block, SettingsSRBlock settings)
            : base(block.Parent)
        {
            _name = string.Empty;
            Attributes = new ObservableCollection<VmAttribute>();
            Dynamics = new ObservableCollection<VmDynamic>();
            Name = block.Name;
            ObjId = block.ObjId;
            HasCollectedAtts = false;
            ApplySettings(settings);
        }

        public void CollectAttsAndDynamics()
        {
            // The guard stops repeated calls from adding the same attributes and dynamics twice.
            // If the id is not a BlockTableRecord, the flag stays false and a later call tries
            // again.
            if (HasCollectedAtts) return;
            if ((ObjId.GetObject(0) is BlockTableRecord btr))
            {
                // Dynamics are gathered before the attribute check, so blocks without attribute
                // definitions still get theirs.
                foreach (var dyn in btr.GetDynamics(this))
                {
                    Dynamics.Add(dyn);
                }
                // A block with dynamic properties but no attribute definitions sets the flag and
                // returns here, as there is nothing more to collect.
                if (!btr.HasAttributeDefinitions) { HasCollectedAtts = true; return; }
                // Attribute definitions are picked out by their runtime class from the
                // definition's entity ids, and each one becomes a child view model.
                foreach (ObjectId id in btr.Cast<ObjectId>().Where(x => x.ObjectClass.IsDerivedFrom(RXClass.GetClass(typeof(AttributeDefinition)))))
                {
                    VmAttribute att = new VmAttribute(this, id);
                    Attributes.Add(att);
                }
                HasCollectedAtts = true;
            } 
        }

        /// <summary>
        /// Returns an empty list if the block table cannot be opened. Otherwise it keeps only block
        /// definitions that are not layouts and whose names do not begin with "*".
        /// </summary>
        internal static List<ObjectId> GetBlocks(Database db)
        {
            List<ObjectId> ids = new List<ObjectId>();
            if (!(db.BlockTableId.GetObject(0) is BlockTable bt)) return ids;
            return bt.Cast<ObjectId>()
                .Where(o => o.ObjectClass.IsDerivedFrom(RXClass.GetClass(typeof(BlockTableRecord))))
                .Select(o => o.GetObject(0))
                .OfType<BlockTableRecord>()
                .Where(blkDef => blkDef != null && !blkDef.IsLayout && !blkDef.Name.StartsWith("*"))
                .Select(blkDef => blkDef.ObjectId)
                .ToList();
        }

        public override SettingsSRBlock ToSetting()
        {
            return new SettingsSRBlock()
            {
                Name = Name,
                Handle = ObjId.Handle.ToString(),
                Attributes = Attributes.Select(x => x.ToSetting()).ToArray(),
                Dynamics = Dynamics.Select(x => x.ToSetting()).ToArray(),
            };
        }

        /// <summary>
        /// Attributes are matched by Tag and dynamics by Name, both ignoring case. A setting with
        /// no match is skipped. If two children share a key, only the first one gets the setting.
        /// Settings is stored even when nothing matches.
        /// </summary>
        public override void ApplySettings(SettingsSRBlock setting)
        {
            if (setting == null) return;
            
            Settings = setting;
            foreach (var attSetting in setting.Attributes)
            {
                var att = Attributes.FirstOrDefault(a => a.Tag.Equals(attSetting.Tag, StringComparison.OrdinalIgnoreCase));
                if (att == null) continue;
                att.ApplySettings(attSetting);
            }

            foreach (var dynSetting in setting.Dynamics)
            {
                var dyn = Dynamics.FirstOrDefault(a => a.Name.Equals(dynSetting.Name, StringComparison.OrdinalIgnoreCase));
                if (dyn == null) continue;
                dyn.ApplySettings(dynSetting);
            }
        }


    }
}
