/*
 * Wraps a Civil 3D structure with its connected pipes, split by the PipeDirection each
 * PipeInformation reports relative to that structure.
 */
using Autodesk.Civil.DatabaseServices;
using PipeNetworkStructureReport.Extensions;
using Pipe_Network_Structure_Report_Settings;
using System.Collections.Generic;
using System.Linq;

namespace PipeNetworkStructureReport.StructureReport
{
    public class StructureInformation
    {
        #region Public Properties

        public Structure Structure { get; set; }
        public List<PipeInformation> PipeInfosIn { get; set; }

        public List<PipeInformation> PipeInfosOut { get; set; }

        #endregion Public Properties

        public StructureInformation(Structure structure)
        {
            Structure = structure;

            // The query is deferred, so each list below builds its own PipeInformation objects;
            // pipes neither In nor Out land in neither list.
            var pipeinfos = structure.GetPipes().Select(x => new PipeInformation(structure, x));
            PipeInfosIn = pipeinfos.Where(x => x.PipeDirection == PipeDirection.In).ToList();
            PipeInfosOut = pipeinfos.Where(x => x.PipeDirection == PipeDirection.Out).ToList();

        }
    }
}
