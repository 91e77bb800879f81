/*
 * Checks, on the shared test drawing, how align modes turn a pipe's centre into its top, crown,
 * invert or bottom. It also checks how those levels reach pipe labels and surface adjustment, how
 * structures are resized to their pipes, and the slope, station and precision helpers. Most tests
 * first call Host.Run, which loads the plug-in and opens network.xml as a fresh active document.
 * Id and Open then resolve handles in that document's database. The slope, station and precision
 * tests need no drawing.
 */
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkTools.UI;
using Settings;
using Settings.Enums;
using Xunit;

namespace PipeNetworkTools.Tests
{
    // The rules the elevation jobs rest on, on network.xml's P1 (144: centre 98.15 -> 97.85, inner diameter 0.3, wall 0.05)
    // and its manholes (1200 mm); the surface EG is z = 100 + 0.01x + 0.02y.
    public class ElevationRulesTests
    {
        /// <summary>
        /// Resolves a handle in whichever drawing Host.Run opened last, so it only means something
        /// after that call.
        /// </summary>
        static ObjectId Id(long handle) => Host.Database.GetObjectId(false, new Handle(handle), 0);

        /// <summary>
        /// Opens read-only inside the caller's transaction, so the object is usable only while that
        /// transaction lives.
        /// </summary>
        static T Open<T>(Transaction tr, long handle) where T : DBObject => (T)tr.GetObject(Id(handle), OpenMode.ForRead);

        // The settings' reference on the section: the level it names from the centre, and back.
        [Theory]
        [InlineData(AlignMode.Top, 100.2)]
        [InlineData(AlignMode.Crown, 100.15)]
        [InlineData(AlignMode.Centerline, 100)]
        [InlineData(AlignMode.Invert, 99.85)]
        [InlineData(AlignMode.Bottom, 99.8)]
        public void PipeElevationsByAlignMode(AlignMode mode, double level)
        {
            // Empty input only opens the drawing, so each case starts from network.xml without
            // edits made by earlier tests.
            Host.Run("network.xml", "");
            using (var tr = Host.Database.TransactionManager.StartTransaction())
            {
                var pipe = Open<Pipe>(tr, 0x144);
                // With the centre at 100, Top adds half the 0.3 bore and the 0.05 wall (100.2) and
                // Crown only the half bore (100.15); Invert and Bottom subtract the same amounts.
                Assert.Equal(level, GenPipeNetworkFunctions.CalculatePipeOutputElevation(pipe, 100, mode), 9);
                // The input direction must undo the output one, bringing the mode's level back to
                // the centre of 100.
                Assert.Equal(100, GenPipeNetworkFunctions.CalculatePipeInputElevation(pipe, level, mode), 9);
                // The ends keep the same offset from their real centres; for example, Top at the
                // start is 98.15 + 0.2 = 98.35.
                Assert.Equal(level - 100 + 98.15, GenPipeNetworkFunctions.GetPipeStartElevation(pipe, mode), 9);
                Assert.Equal(level - 100 + 97.85, GenPipeNetworkFunctions.GetPipeEndElevation(pipe, mode), 9);
            }
        }

        // The elevation label's reference levels, 20 m down P1 (centre 98).
        [Theory]
        [InlineData(AlignMode.Top, "CWE: 98.20")]
        [InlineData(AlignMode.Crown, "CE: 98.15")]
        [InlineData(AlignMode.Invert, "IE: 97.85")]
        [InlineData(AlignMode.Bottom, "IWE: 97.80")]
        public void PipeElevationLabelByAlignMode(AlignMode mode, string text)
        {
            // The pick 30,52 lies 20 m along P1, which runs from x 10 to x 50; at the 0.75 % grade
            // the centre there is 98.15 - 0.15 = 98.00.
            Host.Run("network.xml", "MELMEVEX_LabelPipeElevation\n144\n30,52\n");
            var settings = new SettingsPipeLabel { ElevationMode = mode, Precision = 2, AbbreviationCrown = "CE: ", AbbreviationCrownWithWall = "CWE: ", AbbreviationInvert = "IE: ", AbbreviationInvertWithWall = "IWE: " };
            // ConvertPipeElevation is private and static, so it is reached by reflection after the
            // command has run; the prefix follows the mode and the value is rounded to Precision
            // 2.
            Assert.Equal(text, typeof(PipeNetworkToolsCommands).GetMethod("ConvertPipeElevation", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { settings }));
        }

        // P1's ends on EG (101.1 and 101.5) one below: the centre, the crown hung under it with or without the wall, the invert set on it.
        [Theory]
        [InlineData(false, AlignMode.Centerline, 100.1)]
        [InlineData(true, AlignMode.Sewer, 99.9)]
        [InlineData(false, AlignMode.Sewer, 99.95)]
        [InlineData(true, AlignMode.Utility, 100.3)]
        [InlineData(false, AlignMode.Utility, 100.25)]
        public void AdjustPipeToSurfaceByMode(bool inclWall, AlignMode mode, double start)
        {
            Host.Run("network.xml", "");
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // Both ends are set, so the count is 2. For example, Sewer with the wall hangs the
            // outer top one below 101.1, giving a centre of 100.1 - 0.15 - 0.05 = 99.9.
            Assert.Equal(2, GenPipeNetworkFunctions.AdjustPipeToSurface(doc, Id(0x144), Id(0x120), inclWall, -1, -1, mode));
            using (var tr = Host.Database.TransactionManager.StartTransaction())
            {
                var pipe = Open<Pipe>(tr, 0x144);
                Assert.Equal(start, pipe.StartPoint.Z, 9);
                // EG rises 0.01 per metre in x, so over the 40 m the end lies 0.4 higher whatever
                // the mode.
                Assert.Equal(start + 0.4, pipe.EndPoint.Z, 9);
            }
        }

        // An end off the surface is reported and left; the other end is still set and counted.
        [Fact]
        public void AdjustPipeToSurfaceLeavesAnEndOffTheSurface()
        {
            Host.Run("network.xml", "");
            using (var tr = Host.Database.TransactionManager.StartTransaction())
            {
                // P2's end is moved out to x 150, beyond the surface, and committed before the job
                // reads it.
                var pipe = (Pipe)tr.GetObject(Id(0x145), OpenMode.ForWrite);
                pipe.EndPoint = new Point3d(150, 50, 97);
                tr.Commit();
            }
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // Only the start is counted: its centre is one below the EG of 101.5 at (50, 50),
            // hence 100.5, while the end keeps its z of 97.
            Assert.Equal(1, GenPipeNetworkFunctions.AdjustPipeToSurface(doc, Id(0x145), Id(0x120), false, -1, -1, AlignMode.Centerline));
            using (var tr = Host.Database.TransactionManager.StartTransaction())
            {
                var pipe = Open<Pipe>(tr, 0x145);
                Assert.Equal(100.5, pipe.StartPoint.Z, 9);
                Assert.Equal(97, pipe.EndPoint.Z, 9);
            }
        }

        // Only the structures of the collection are resized to their pipes (S2's sump now 0.35 above P1's lowered invert).
        [Fact]
        public void UpdateStructuresResizesOnlyTheStructures()
        {
            Host.Run("network.xml", "");
            using (var tr = Host.Database.TransactionManager.StartTransaction())
            {
                // P1's downstream centre drops from 97.85 to 97.5, so its invert falls to 97.35
                // and S2 has to follow it on the update.
                var pipe = (Pipe)tr.GetObject(Id(0x144), OpenMode.ForWrite);
                pipe.EndPoint = new Point3d(50, 50, 97.5);
                tr.Commit();
            }
            // Of the pipe, the structure and the null id, only the structure S2 is resized and
            // counted.
            Assert.Equal(1, GenPipeNetworkFunctions.UpdateStructures(new ObjectIdCollection(new[] { Id(0x144), Id(0x142), ObjectId.Null })));
            using (var tr = Host.Database.TransactionManager.StartTransaction())
                Assert.Equal(-0.35, Open<Structure>(tr, 0x142).SumpDepth, 9);
        }

        /// <summary>
        /// Percentage 2 is 0.02 as a decimal while Decimal passes through unchanged; each case is
        /// checked in both directions.
        /// </summary>
        [Theory]
        [InlineData(SlopeMode.Percentage, 2, 0.02)]
        [InlineData(SlopeMode.Decimal, 0.02, 0.02)]
        public void SlopeConversions(SlopeMode mode, double slope, double decimalSlope)
        {
            Assert.Equal(decimalSlope, GenMath.ConvertSlopeToDecimal(slope, mode), 12);
            Assert.Equal(slope, GenMath.ConvertDecimalToSlope(decimalSlope, mode), 12);
        }

        // P1 meets S1's wall 0.6 from its centre; without a structure there is no point.
        [Fact]
        public void PipeIntersectionsOfStructure()
        {
            Host.Run("network.xml", "");
            // The 1200 mm manhole has a radius of 0.6, so P1 leaving S1's centre at x 10 crosses
            // its wall at x 10.6 on the line y 50.
            var points = GenMath.GetPipeIntersectionsOfStructure(Id(0x144), Id(0x141));
            Assert.Equal(1, points.Count);
            Assert.Equal(10.6, points[0].X, 9);
            Assert.Equal(50, points[0].Y, 9);
            // A null structure yields an empty list rather than an error.
            Assert.Equal(0, GenMath.GetPipeIntersectionsOfStructure(Id(0x144), ObjectId.Null).Count);
        }

        // From the nearer end along P1's grade (0.75 %).
        [Theory]
        [InlineData(20, 98.075)]
        [InlineData(45, 97.8875)]
        public void ElevationOnPipeAtPoint(double x, double elevation)
        {
            // Levels are measured from the nearer end: x 20 gives 98.15 - 10 × 0.0075 = 98.075,
            // and x 45 gives 97.85 + 5 × 0.0075 = 97.8875.
            Host.Run("network.xml", "");
            using (var tr = Host.Database.TransactionManager.StartTransaction())
                Assert.Equal(elevation, GenPipeNetworkFunctions.GetElevOnMainAtPoint(Open<Pipe>(tr, 0x144), new Point2d(x, 50)), 9);
        }

        /// <summary>
        /// Stations are written as hundreds, a plus and the remainder padded to two digits: 1234.56
        /// gives 12+34.56, 1205 at precision 0 gives 12+05, 0.001 rounds to 0+00, and NaN gives an
        /// empty string.
        /// </summary>
        [Theory]
        [InlineData(0.001, 2, "0+00")]
        [InlineData(1234.56, 2, "12+34.56")]
        [InlineData(1205, 0, "12+05")]
        [InlineData(double.NaN, 2, "")]
        public void StationFormatting(double station, int precision, string text)
        {
            Assert.Equal(text, Formatting.ConvertToStation(station, precision));
        }

        // Under a comma culture the zeros are added around the culture's own decimal mark.
        [Fact]
        public void CorrectPrecisionUnderACommaCulture()
        {
            // The thread culture is saved and restored in finally, so later tests on this thread
            // do not run under de-DE.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // Both the number and a string already written with a comma are padded to two
                // decimals.
                Assert.Equal("7,80", Formatting.CorrectPrecision(7.8, 2));
                Assert.Equal("7,80", Formatting.CorrectPrecision("7,8", 2));
                // LeadingDigits(…, 1) turns 7,80 into 07,80, splitting the number at the comma
                // rather than at a point.
                Assert.Equal("07,80", Formatting.LeadingDigits("7,80", 1));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
