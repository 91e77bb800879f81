using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil;
using LorroRen.Interfaces;
using System;
using Alignment = Autodesk.Civil.DatabaseServices.Alignment;

namespace PipeNetworkToolsCore.Objects
{
    /// <summary>
    /// An alignment of the drawing seen as an IAlignment, as the crossing label editor picks it;
    /// its name, stations and offsets are read from the alignment as it is now.
    /// </summary>
    public class DrawingAlignment : DrawingCivilEntity<Alignment>, IAlignment
    {
        public DrawingAlignment(ObjectId alignmentId) : base(alignmentId) { }

        /// <summary>
        /// Station and signed offset (right positive); NaN for both beyond the alignment's ends.
        /// </summary>
        public Tuple<double, double> StationOffsetAtPoint(IPoint point)
        {
            double station = 0, offset = 0;
            try
            {
                Part().StationOffset(point.X, point.Y, ref station, ref offset);
            }
            catch (PointNotOnEntityException)
            {
                return Tuple.Create(double.NaN, double.NaN);
            }
            return Tuple.Create(station, offset);
        }

        // The members below give what nothing asks for (sides, station equations).
        public string Side(double offset) => throw new NotSupportedException();

        public string GetStationStringWithEquations(double rawStation) => throw new NotSupportedException();
    }
}
