/*
 * View model for the pipe section of the structure report, grouping one polyline view model and
 * two block view models for the in and out directions. It saves by composing each child's settings
 * into one SettingsSRPipes. It restores by handing each nested part back to the matching child.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using PipeNetworkStructureReport.Extensions;
using PipeNetworkStructureReport.StructureReport.UI.ViewModels.Blocks;
using PipeNetworkStructureReport.Utilities.UI.ViewModels;
using Pipe_Network_Structure_Report_Settings;
using System.Collections.Generic;

namespace PipeNetworkStructureReport.StructureReport.UI.ViewModels
{
    public class VmPipes : BaseViewModel<SettingsSRPipes>
    {
        #region Properties

        private VmPolylines _polylines;

        public VmPolylines Polylines
        {
            get { return _polylines; }
            set { SetProperty(ref _polylines, value); }
        }

        private VmBlocks _inDirection;

        public VmBlocks InDirection
        {
            get { return _inDirection; }
            set { SetProperty(ref _inDirection, value); }
        }

        
        private VmBlocks _outDirection;

        public VmBlocks OutDirection
        {
            get { return _outDirection; }
            set { SetProperty(ref _outDirection, value); }
        }

        #endregion

        /// <summary>
        /// Children get this instance as parent and are assigned to the backing fields, bypassing
        /// the setters. Both block view models receive the same block definition ids and pipe
        /// properties.
        /// </summary>
        public VmPipes(
            VmStructureReport parent,
            List<ObjectId> blkDefObjIds,
            IEnumerable<VmObjectProperty> pipeProperties) : base(parent)
        {
            _polylines = new VmPolylines(this);
            _outDirection = new VmBlocks(this, blkDefObjIds, pipeProperties, false);
            _inDirection = new VmBlocks(this, blkDefObjIds, pipeProperties, false);
        }


        public override SettingsSRPipes ToSetting()
        {
            return new SettingsSRPipes()
            {
                Polylines = Polylines.ToSetting(),
                InDirection = InDirection.ToSetting(),
                OutDirection = OutDirection.ToSetting()
            };
        }

        public override void ApplySettings(SettingsSRPipes setting)
        {
            // A null settings object leaves all three children unchanged; otherwise each child
            // gets its own nested part, which may itself be null.
            if (setting == null) return;

            Polylines.ApplySettings(setting.Polylines);
            InDirection.ApplySettings(setting.InDirection);
            OutDirection.ApplySettings(setting.OutDirection);
        }
    }
}
