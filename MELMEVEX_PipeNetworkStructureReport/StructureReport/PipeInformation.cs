/*
 * Describes how one pipe meets one structure: which pipe end touches the structure, whether the
 * pipe counts as entering or exiting, its direction in plan view, its invert elevation at that
 * end, and its opening angle in the structure wall.
 */
using Autodesk.Civil.DatabaseServices;
using PipeNetworkStructureReport.Extensions;
using Pipe_Network_Structure_Report_Settings;

namespace PipeNetworkStructureReport.StructureReport
{
    public class PipeInformation
    {
        #region Public Constructors

        public PipeInformation(Structure structure, Pipe pipe)
        {
            Pipe = pipe;
            // The structure is matched against the pipe's start structure id, and any other
            // structure is treated as the end structure.
            IsStart = structure.ObjectId == pipe.StartStructureId;
            if (IsStart)
            {
                // The pipe is Entering when the end at the structure is lower than its far end.
                // Rotation is measured from the structure's end toward the far end.
                PipeDirection = pipe.StartPoint.Z < pipe.EndPoint.Z ? PipeDirection.Entering : PipeDirection.Exiting;
                Rotation = Utility.AngleFromXAxis(pipe.StartPoint, pipe.EndPoint);
            }
            else
            {
                PipeDirection = pipe.EndPoint.Z < pipe.StartPoint.Z ? PipeDirection.Entering : PipeDirection.Exiting;
                Rotation = Utility.AngleFromXAxis(pipe.EndPoint, pipe.StartPoint);
            }
            InvertElevation = pipe.GetInvertElevation(IsStart);
            // Equals the pipe width divided by the structure circumference, times 2π. This is the
            // angle the opening spans on the wall; for example, pipe 1 and structure 4 give 0.5
            // rad.
            Radians = Pipe.InnerDiameterOrWidth / (structure.InnerDiameterOrWidth * System.Math.PI) * System.Math.PI * 2;
        }

        #endregion Public Constructors

        #region Public Properties

        public PipeDirection PipeDirection { get; set; }
        public Pipe Pipe { get; set; }
        public double Radians { get; set; }
        public double InvertElevation { get; set; }
        public double Rotation { get; set; }
        public bool IsStart { get; set; }

        #endregion Public Properties
    }
}
