using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Pipe_Network_Structure_Report_Settings.Extensions;
using PipeNetworkStructureReport.StructureReport.UI.ViewModels;
using Xunit;
using Barrels = PipeNetworkStructureReport.PrecastBarrels.PrecastBarrels;

namespace PipeNetworkTools.Tests
{
    // Structure report and precast barrels (006, 015) and 009's commands that reach them by name.
    // The report settings window and the barrel window need WPF, which Mono lacks: the report's settings
    // are stored in the drawing as the window's OK stores them, and the barrel folder is handed on.
    public class StructureReportTests
    {
        static ObjectId Id(long handle) => Host.Database.GetObjectId(false, new Handle(handle), 0);

        [Fact]
        public void TestPrecastBarrelsWritesTheStackingOfTheSelectedStructures()
        {
            var start = DateTime.Now.AddSeconds(-1);
            Host.Run("barrels.xml", "TestPrecastBarrels\n141 142\n\n");
            var report = new DirectoryInfo(Path.GetTempPath()).GetFiles("*.html")
                .Where(f => f.LastWriteTime >= start).OrderBy(f => f.LastWriteTime).Last();
            string html = File.ReadAllText(report.FullName);
            Assert.Contains("<td align=\"left\">B1</td><td align=\"left\">10.00</td><td align=\"left\">12.00 in</td><td align=\"left\">6.00 in</td><td align=\"left\">2 pieces of 48 in<BR>1 pieces of 6 in<BR></td><td align=\"left\">+0.00</td>", html);
            Assert.Contains("<td align=\"left\">1 pieces of 6 in<BR>4 pieces of 48 in<BR></td>", html);
        }

        // Largest barrels first in whole pieces, one more piece when the rest is within the tolerance of
        // its height, none for a null structure; metric sizes are mm, imperial ones inches.
        [Theory]
        [InlineData("barrels.xml", 0x141L, "48,36,24,12,6", "B1", "48:2 6:1", 0.0)]
        [InlineData("barrels.xml", 0x142L, "48,36,24,12,6", "B2", "48:2", -0.1)]
        [InlineData("barrels.xml", 0x143L, "48,36,24,12,6", "B3 Null Structure", "", 0.0)]
        [InlineData("network.xml", 0x141L, "250,500,1000", "S1", "1000:2 500:1", 0.15)]
        public void BarrelStacking(string drawing, long handle, string sizes, string name, string pieces, double remainder)
        {
            Host.Run(drawing, "");
            double top = drawing == "network.xml" ? 150 : 6, bottom = drawing == "network.xml" ? 300 : 12;
            var info = Barrels.Run(new List<ObjectId> { Id(handle) }, top, bottom, sizes.Split(',').Select(double.Parse).ToList(), 0.2).Single();
            Assert.Equal(name, info.Name);
            Assert.Equal(pieces, string.Join(" ", info.Barrels.Where(b => b.Count > 0).Select(b => b.HeightMMorInch + ":" + b.Count)));
            Assert.Equal(remainder, info.Remainder, 6);
        }

        // The resource blocks side by side, 1 unit apart in a metric drawing and 10 in an imperial one:
        // from 009's settings command (reaching the report assembly by name) and from the LISP function.
        [Theory]
        [InlineData("network.xml", "MELMEVEX_StructureDetailReportSettings\nBlocks\n0,0\n", 1.0)]
        [InlineData("barrels.xml", "(TestPlaceResourceBlocksApi)\n0,0\n", 10.0)]
        public void ResourceBlocksArePlacedSideBySide(string drawing, string input, double gap)
        {
            Host.Run(drawing, input);
            using (var tr = Host.Database.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(Host.Database.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                var refs = space.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>().ToList();
                Assert.Equal(new[] { "InPipe", "OutPipe", "StructTableCircular", "StructTableRectangular", "StructureReportForm" }, refs.Select(r => r.Name).OrderBy(n => n));
                Assert.Equal(Point3d.Origin, refs[0].Position);
                for (int i = 1; i < refs.Count; i++)
                    Assert.Equal(refs[i - 1].GeometricExtents.MaxPoint.X + gap, refs[i].Position.X, 6);
            }
        }

        // The folder the dialog hands on: every block definition goes to its own drawing file there; an
        // existing file is left as it is.
        [Fact]
        public void ExportAllBlocksWritesEachBlockDefinitionToAFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "export-blocks-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "InPipe.dwg"), "kept");
            Host.Run("network.xml", "(TestPlaceResourceBlocksApi)\n0,0\n");
            Barrels.ExportAllBlocks(folder);
            Assert.Equal(5, Directory.GetFiles(folder, "*.dwg").Length);
            Assert.Equal("kept", File.ReadAllText(Path.Combine(folder, "InPipe.dwg")));
            var saved = XDocument.Load(Path.Combine(folder, "StructureReportForm.dwg")).Root;
            var block = saved.Elements("BlockTableRecord").Single(e => (string)e.Attribute("Name") == "StructureReportForm");
            Assert.Equal(4, saved.Elements("Line").Count(e => (string)e.Attribute("Owner") == (string)block.Attribute("Handle")));
        }

        // The settings are written to the drawing as the settings window's OK writes them (the sample
        // settings imported; Layout1, given the two viewports of an opened layout, is their layout tab);
        // the command, its LISP function and 009's command (by name) then take them without the window: one
        // sheet with the border, a structure block per structure, a pipe block per pipe end, and a copy of
        // Layout1 viewing the border's centre. S2's in pipe block (given size and bottom attributes) shows
        // P1's size in mm and its outer bottom (97.85 - 0.15 - 0.05) in a drawing in metres.
        [Theory]
        [InlineData("CreateStructureReport\n141 142\n\n0,0\n")]
        [InlineData("CreateStructureReport\n141 142 141 142 141 142\n\n0,0\n")]
        [InlineData("(CreateStructureReportApi (ssget))\n141 142\n\n0,0\n")]
        [InlineData("MELMEVEX_StructureDetailReport\nMultiple\n141 142\n\nNo\n0,0\n")]
        public void CreateStructureReportDrawsTheSheetsWithTheSettingsStoredInTheDrawing(string input)
        {
            Host.Run("network.xml", "");
            using (var tr = Host.Database.TransactionManager.StartTransaction())
            {
                var paper = (BlockTableRecord)tr.GetObject(((Layout)tr.GetObject(LayoutManager.Current.GetLayoutId("Layout1"), OpenMode.ForRead)).BlockTableRecordId, OpenMode.ForWrite);
                for (int i = 0; i < 2; i++)
                    tr.AddNewlyCreatedDBObject(tr.GetObject(paper.AppendEntity(new Viewport()), OpenMode.ForWrite), true);
                tr.Commit();
            }
            PipeNetworkStructureReport.StructureReport.Utility.ImportBlockResource("InPipe", System.Text.Encoding.UTF8.GetBytes("<Drawing><BlockTableRecord Handle=\"100\" Name=\"InPipe\" />"
                + "<AttributeDefinition Handle=\"101\" Owner=\"100\" Tag=\"SIZE\" /><AttributeDefinition Handle=\"102\" Owner=\"100\" Tag=\"BOT\" /></Drawing>"));
            var model = new VmStructureReport(Host.Database, new Pipe_Network_Structure_Report_Settings.SettingsStructureReport());
            model.ImportSample.Execute(null);
            model.Pipes.InDirection.Block.Attributes[0].ObjectProperty = model.Pipes.InDirection.Properties.Single(p => p.Name == "InnerDiameterOrWidth");
            model.Pipes.InDirection.Block.Attributes[1].ObjectProperty = model.Pipes.InDirection.Properties.Single(p => p.Name == "BottomElevation");
            var assembly = typeof(VmStructureReport).Assembly;
            string key = (string)assembly.GetType("PipeNetworkStructureReport.StructureReport.StructureReport").GetField("SettingsKey", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            assembly.GetType("PipeNetworkStructureReport.Utilities.CommandDefault").GetMethod("WriteDrawingLongString").Invoke(null, new object[] { key, model.ToSetting().ToXML() });
            string drawing = Path.Combine(Path.GetTempPath(), "report-settings-" + Guid.NewGuid().ToString("N") + ".xml");
            Host.Database.Save(drawing);
            Host.Run(drawing, input);
            using (var tr = Host.Database.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(Host.Database.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                var refs = space.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<BlockReference>().ToList();
                Assert.Equal(new[] { "InPipe", "OutPipe", "OutPipe", "StructTableCircular", "StructTableCircular", "StructureReportForm" }, refs.Select(r => r.Name).OrderBy(n => n));
                var inPipe = refs.Single(r => r.Name == "InPipe").AttributeCollection.Cast<ObjectId>().Select(id => ((AttributeReference)tr.GetObject(id, OpenMode.ForRead)).TextString);
                Assert.Equal(new[] { "300.00mm", "97.65" }, inPipe);
                var sheet = (Layout)tr.GetObject(LayoutManager.Current.GetLayoutId("StructureReport_1"), OpenMode.ForRead);
                var view = Host.Database.GetViewports(true).Cast<ObjectId>().Select(id => (Viewport)tr.GetObject(id, OpenMode.ForRead)).Where(v => v.OwnerId == sheet.BlockTableRecordId).ElementAt(1);
                var border = refs.Single(r => r.Name == "StructureReportForm").GeometricExtents;
                Assert.Equal(new Point3d((border.MinPoint.X + border.MaxPoint.X) / 2, (border.MinPoint.Y + border.MaxPoint.Y) / 2, 0), view.ViewTarget);
            }
        }

        // A structure's pipes go to the in or out pipe blocks by the way they fall, turned from the structure along the pipe.
        [Fact]
        public void PipesOfAStructureAreSplitIntoInAndOutByTheirFall()
        {
            Host.Run("network.xml", "");
            using (var tr = Host.Database.TransactionManager.StartTransaction())
            {
                var info = new PipeNetworkStructureReport.StructureReport.StructureInformation((Autodesk.Civil.DatabaseServices.Structure)tr.GetObject(Id(0x142), OpenMode.ForRead));
                Assert.Equal("P1", info.PipeInfosIn.Single().Pipe.Name);
                Assert.Equal(Math.PI, info.PipeInfosIn[0].Rotation, 6);
                Assert.Equal("P2", info.PipeInfosOut.Single().Pipe.Name);
                Assert.Equal(0, info.PipeInfosOut[0].Rotation, 6);
            }
        }

        // Report forms go along a line, then wrap to the next line after NumberPerDirection forms, each
        // step by the form's size plus the offset in the direction's sense.
        [Theory]
        [InlineData("Top Down, Left to Right", 110, 0, 0, -55)]
        [InlineData("Left to Right, Top Down", 0, -55, 110, 0)]
        public void ReportFormsFollowTheReportDirection(string direction, double x1, double y1, double x2, double y2)
        {
            var placements = (VmPlacements)FormatterServices.GetUninitializedObject(typeof(VmPlacements));
            placements.StructureLocations = new ObservableCollection<VmStructureLocation> { new VmStructureLocation(null, 0, 2, 3) };
            placements.ReportDirection = direction;
            placements.NumberPerDirection = 2;
            placements.ReportXOffset = 10;
            placements.ReportYOffset = 5;
            var first = placements.GetNextBasePt(Point3d.Origin, Point3d.Origin, 50, 100);
            var second = placements.GetNextBasePt(Point3d.Origin, first, 50, 100);
            Assert.Equal(new Point3d(x1, y1, 0), first);
            Assert.Equal(new Point3d(x2, y2, 0), second);
            Assert.Equal(new Point3d(x2 + 2, y2 + 3, 0), placements.GetStructureBlockLocation(second, 0));
        }

        // Placements made without stored settings go the first direction (rows, left to right); stored settings that hold
        // fewer locations than structures per report set the ones they hold and leave the others.
        [Fact]
        public void PlacementsStartInTheFirstDirectionAndTakeFewerStoredLocations()
        {
            Host.Run("network.xml", "");
            var placements = new VmPlacements(null, Host.Database) { NumberPerDirection = 2 };
            Assert.Equal("Number of rows: ", placements.DirectionString);
            Assert.Equal(new Point3d(100, 0, 0), placements.GetNextBasePt(Point3d.Origin, Point3d.Origin, 50, 100));
            var setting = placements.ToSetting();
            setting.NumberOfStructuresPerReport = 2;
            setting.StructureLocations = new[] { new Pipe_Network_Structure_Report_Settings.SettingsSRStructureLocation { XOffset = 7 } };
            placements.ApplySettings(setting);
            Assert.Equal(new[] { 7.0, 100.0 }, placements.StructureLocations.Select(l => l.XOffset));
        }
    }
}
