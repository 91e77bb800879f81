using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using LorroRen.Enums;
using LorroRen.Interfaces;
using Settings.Enums;
using System;
using Pipe = Autodesk.Civil.DatabaseServices.Pipe;

namespace PipeNetworkToolsCore.Objects
{
    /// <summary>
    /// A pipe of the drawing seen as an IPipe; every value is read from the pipe as it is now.
    /// </summary>
    public class NetworkPipe : DrawingCivilEntity<Pipe>, IPipe
    {
        public NetworkPipe(ObjectId pipeId) : base(pipeId)
        {
        }

        public double Slope => Part().Slope;

        public double InnerHeight => PipeCrossing.InnerHeightOf(Part());

        public double InnerWidth => Part().InnerDiameterOrWidth;

        public double OuterHeight => InnerHeight + 2 * WallThickness;

        public double OuterWidth => InnerWidth + 2 * WallThickness;

        public double WallThickness => Part().WallThickness;

        public bool IsCurve => Part().SubEntityType == PipeSubEntityType.Curved;

        public string PartSizeName => Part().PartSizeName;

        public string Material => Part().Material;

        public double GetStartElevation(AlignMode alignMode) => PipeCrossing.ElevationOf(Tuple.Create(Part(), Part().StartPoint.Z), alignMode);

        public double GetEndElevation(AlignMode alignMode) => PipeCrossing.ElevationOf(Tuple.Create(Part(), Part().EndPoint.Z), alignMode);

        public void SetSlopeFromStart(double slope) => Part(OpenMode.ForWrite).SetSlopeHoldStart(slope);

        public void SetSlopeFromEnd(double slope) => Part(OpenMode.ForWrite).SetSlopeHoldEnd(slope);

        // The members below hand out or take objects the plug-in has no own model of (points to
        // move the pipe to, structures, networks, curve pipes) or measure what nothing asks for.
        public IPoint StartPoint { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public IPoint EndPoint { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public double Radius { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public IPipeNetwork Network => throw new NotSupportedException();

        public IStructure StartStructure { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public IStructure EndStructure { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public double GetElevationAtDistance(AlignMode alignMode, double distance) => throw new NotSupportedException();

        public double GetElevationAtPoint(AlignMode alignMode, IPoint point) => throw new NotSupportedException();

        public double GetLength(PipeLengthType pipeLengthType) => throw new NotSupportedException();
    }
}
