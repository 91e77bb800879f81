/*
 * Works out, for one selected structure, how many middle precast barrels fill the height left
 * after fixed top and bottom barrels. The constructor reads the structure inside the caller's open
 * transaction, converts the top and bottom sizes to the height unit and subtracts them, then
 * GetSizes fills the largest middle sizes first and leaves the rest in Remainder.
 */
using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.Civil.DatabaseServices;

using PipeNetworkStructureReport.Extensions;
using PipeNetworkStructureReport.Utilities;

using System.Collections.Generic;
using System.Linq;

namespace PipeNetworkStructureReport.PrecastBarrels
{
    public class StructureInformation
    {
        public List<Barrel> Barrels { get; set; }

        public string Name { get; set; }
        public double ElevDiff { get; set; }

        public double TopBarrelSize { get; set; }
        public double TopBarrelSizeMMorInch { get; set; }

        public double BottomBarrelSize { get; set; }
        public double BottomBarrelSizeMMorInch { get; set; }

        public double Remainder { get; set; }

        public double Tolerance { get; set; }

        public StructureInformation(List<double> middleBarrelSizes, ObjectId structureId, double topBarrelSize, double bottomBarrelSize, double tolerance)
        {
            // Largest first, which the greedy fill in GetSizes depends on.
            Barrels = middleBarrelSizes.OrderByDescending(x => x).Select(x => new Barrel(x)).ToList();
            Tolerance = tolerance;

            // Ids that are not structures leave every number at 0 and every barrel count at 0.
            if (structureId.GetObject(OpenMode.ForRead) is Structure structure && structure != null)
            {
                switch (structure.PartType)
                {
                    // Null and inlet/outlet structures get no barrels: GetSizes is not called and
                    // all sizes stay 0.
                    case PartType.Null:
                        Name = structure.Name + " Null Structure";
                        ElevDiff = 0;
                        TopBarrelSize = 0;
                        TopBarrelSizeMMorInch = 0;
                        BottomBarrelSize = 0;
                        BottomBarrelSizeMMorInch = 0;
                        Remainder = 0;
                        break;

                    case PartType.InletOutlet:
                        Name = structure.Name + " InletOutlet Structure";
                        ElevDiff = 0;
                        TopBarrelSize = 0;
                        TopBarrelSizeMMorInch = 0;
                        BottomBarrelSize = 0;
                        BottomBarrelSizeMMorInch = 0;
                        Remainder = 0;
                        break;

                    default:
                        Name = structure.Name;
                        ElevDiff = structure.Height.RoundDouble(3, Autodesk.Civil.RoundingType.ToNearest); //Unit is Foot (US)

                        TopBarrelSize = topBarrelSize / (ReportConverter.IsMetric ? 1000 : 12);
                        TopBarrelSizeMMorInch = topBarrelSize;

                        BottomBarrelSize = bottomBarrelSize / (ReportConverter.IsMetric ? 1000 : 12);
                        BottomBarrelSizeMMorInch = bottomBarrelSize;

                        // Example: a height of 10 ft with a 6 in top (0.5 ft) and a 12 in bottom
                        // (1.0 ft) leaves 8.5 ft.
                        Remainder = (structure.Height - TopBarrelSize - BottomBarrelSize).RoundDouble(3, Autodesk.Civil.RoundingType.ToNearest);
                        GetSizes();
                        break;
                }
            }
            else
            {
                Name = $"Invalid Structure";
            }
        }

        private void GetSizes()
        {
            foreach (var barrel in Barrels)
            {
                if (Remainder >= barrel.Height)
                {
                    // With 8.5 ft left and 48 in (4 ft) barrels, floor(2.125) = 2 pieces, leaving
                    // 0.5 ft, which a later 6 in barrel takes.
                    int quotient = (int)System.Math.Floor(Remainder / barrel.Height);
                    barrel.Count += quotient;
                    Remainder -= quotient * barrel.Height;
                }

                // When IsClose judges the rest to be within Tolerance of this barrel, one more
                // piece is added even if it overshoots, so Remainder can go negative.
                if (Remainder.IsClose(barrel.Height, Tolerance))
                {
                    barrel.Count += 1;
                    Remainder -= barrel.Height;
                }

                // Stops once nothing meaningful is left or the fill has overshot; smaller sizes
                // stay at Count 0.
                if (Remainder.IsClose(0, Tolerance) || Remainder < 0)
                {
                    return;
                }
            }
        }
    }
}
