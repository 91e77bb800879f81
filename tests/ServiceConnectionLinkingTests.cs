using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using CadHost;
using RenvaLia.Extensions.AutoCAD;
using RenvaLia.Extensions.Civil3D;
using RenvaLia.ServiceConnections;
using RenvaLia.ServiceConnections.Linking;
using RenvaLia.ServiceConnections.Models;
using RenvaLia.Services;
using SCSettings.Enums;
using Xunit;
using ZalteVia.ViewModels.ServiceConnections;
using ZalteVia.ViewModels.Settings.RuleSets;

namespace PipeNetworkTools.Tests
{
    // The service connection jobs of RenvaLia (011) on serviceconnection.xml: connection SC-1 (slope) of main M1 144 made of polyline 150,
    // service pipe L1 145 and cleanout S1 141; unlinked polylines 160, 161 (off the main) and 162 (apart), lateral pipe L2 147; water pipe W1 146.
    // SelleNorApp.Initialize registers the overrules (the console-host test below); the harness test drives the overrule's Erase
    // and ProcessErase (its quiescent-state handler's work) directly, to answer the question both ways.
    public class ServiceConnectionLinkingTests
    {
        static readonly Guid Sc1 = new Guid("5c0a1e00-0000-4000-8000-000000000001");
        static readonly Type LinkingService = typeof(ServiceConnectionService).Assembly.GetType("RenvaLia.Services.ServiceConnectionsLinkingService");

        static ObjectId Id(long handle) => Host.Database.GetObjectId(false, new Handle(handle), 0);

        static object Linking(string method, params object[] args) => LinkingService.GetMethod(method).Invoke(null, args);

        static void OpenWithTolerance(double mainsTolerance)
        {
            Host.Run("serviceconnection.xml", "");
            var tolerances = new ServiceConnectionService().GetTolerancesService();
            tolerances.SetTestDistanceMains(mainsTolerance);
            tolerances.SetTestDistanceNodes(0.1);
        }

        [Theory]
        [InlineData("ServiceConnectionsToggleDeletePrompt")]
        [InlineData("MELMEVEX_BetaServiceConnectionsToggleDeletePrompt")]
        public void ToggleDeletePromptFlipsTheEraseQuestion(string command)
        {
            Host.Run("serviceconnection.xml", "");
            bool before = EraseOverrule.AskForErase;
            string transcript = Host.Run("serviceconnection.xml", command + "\n");
            Assert.Equal(!before, EraseOverrule.AskForErase);
            Assert.Contains("New value: " + !before, transcript);
        }

        // The user's ERASE of the service pipe, answering the overrule's question.
        [Theory]
        [InlineData("Yes")]
        [InlineData("No")]
        public void ErasingAServicePipeAsksAndRemovesTheConnectionWhenConfirmed(string answer)
        {
            Host.Run("serviceconnection.xml", "");
            EraseOverrule.AddOverrule();
            CopyOverrule.AddOverrule();
            EraseOverrule.AskForErase = true;
            var output = new StringWriter();
            var oldOut = Console.Out;
            Console.SetOut(output);
            Console.SetIn(new StringReader(answer + "\n"));
            try
            {
                using (var tr = Host.Database.TransactionManager.StartTransaction())
                {
                    var erase = Record.Exception(() => tr.GetObject(Id(0x145), OpenMode.ForWrite).Erase());
                    Assert.Equal(answer == "No", erase is Autodesk.AutoCAD.Runtime.Exception);
                    tr.Commit();
                }
                EraseOverrule.ProcessErase();
            }
            finally { Console.SetOut(oldOut); }
            Assert.Contains("Do you want to proceed?", output.ToString());
            bool confirmed = answer == "Yes";
            Assert.All(new long[] { 0x145, 0x150, 0x141, 0x192 }, h => Assert.Equal(confirmed, Id(h).IsErased));
            Assert.Equal(confirmed, MServiceConnectionBase.GetMServiceConnection(Sc1, ServiceConnectionType.Slope) == null);
        }

        // From the console host's start: SelleNorApp.Initialize joins the erase overrule, so the user's ERASE asks and removes the connection.
        [Fact]
        public void ErasingAServicePipeInTheConsoleHostGoesThroughTheEraseOverrule()
        {
            string saved = Path.Combine(Path.GetTempPath(), "erased-service.xml");
            string output = ConsoleHost.Run("ERASE\n145\n\nYes\nSAVEAS " + saved + "\n", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "serviceconnection.xml"));
            Assert.Contains("Do you want to proceed?", output);
            var handles = System.Xml.Linq.XDocument.Load(saved).Root.Elements().Select(e => (string)e.Attribute("Handle")).ToList();
            Assert.All(new[] { "145", "150", "141" }, h => Assert.DoesNotContain(h, handles));
        }

        // An ERASE answered No ends in the overrule's exception; the idle events still follow it, so the next ERASE asks again.
        [Fact]
        public void AnEraseAnsweredNoAsksAgainAtTheNextErase()
        {
            EraseOverrule.AskForErase = true;
            Host.Run("serviceconnection.xml", "ERASE\n145\n\nNo\nERASE\n145\n\nYes\n");
            Assert.All(new long[] { 0x145, 0x150 }, h => Assert.True(Id(h).IsErased));
        }

        // A polyline end joins the graph when it lies within the mains tolerance of a main pipe; a piece reaching no main is dropped.
        [Theory]
        [InlineData(1.0, 1)]
        [InlineData(0.1, 0)]
        public void GraphsAreBuiltFromThePiecesThatReachTheMain(double mainsTolerance, int graphCount)
        {
            OpenWithTolerance(mainsTolerance);
            using (Host.Database.TransactionManager.StartTransaction())
            {
                var graphs = (List<ServiceConnectionGraph>)Linking("GetGraphsFromObjIds", new List<ObjectId> { Id(0x160), Id(0x161), Id(0x162) }, Id(0x140), ObjectId.Null);
                Assert.Equal(graphCount, graphs.Count);
                if (graphCount == 0) return;
                var graph = graphs[0];
                Assert.Equal(Id(0x144), graph.MainPipeObjId);
                Assert.Equal(99.3, graph.MainPipeCenterElevation, 6);
                Assert.Equal(3, graph.Graph.Count);
                Assert.Equal(14.8 + Math.Sqrt(200), Assert.Single(graph.Branches).Length, 6);
            }
        }

        // The conflicts of a new connection are the other networks' parts crossing its envelope, not its main pipe: water pipe W1 crosses 160.
        [Fact]
        public void PotentialConflictsAreTheOtherPartsCrossingTheConnection()
        {
            OpenWithTolerance(1.0);
            using (Host.Database.TransactionManager.StartTransaction())
            {
                var graph = ((List<ServiceConnectionGraph>)Linking("GetGraphsFromObjIds", new List<ObjectId> { Id(0x160), Id(0x161) }, Id(0x140), ObjectId.Null)).Single();
                Assert.Equal(new[] { Id(0x146) }, graph.GetLongitudePotentialConflicts(Id(0x142)).Select(e => e.ObjId));
            }
        }

        // The linking window's Add with its choice "By Polyline Layer", layer 0 and main network Sewer: the search finds the layer's
        // polylines that no connection holds (160, 161 reach the main, 162 does not) and builds their graph.
        [Fact]
        public void LinkingByPolylineLayerFindsTheLayersNewPolylines()
        {
            OpenWithTolerance(1.0);
            var service = (ZalteVia.Services.IServiceConnectionsLinkingService)Activator.CreateInstance(LinkingService, true);
            var linking = (ZalteVia.ViewModels.Linking.VmServiceConnectionLinking)FormatterServices.GetUninitializedObject(typeof(ZalteVia.ViewModels.Linking.VmServiceConnectionLinking));
            typeof(ZalteVia.ViewModels.Linking.VmServiceConnectionLinking).GetField("_selectionType", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(linking, ServiceConnectionSelectionType.ByPolylineLayer);
            linking.Layer = new MELMEVEX_AppCoreResources.Core.ListItem("0");
            linking.MainlineNetwork = service.GetPipeNetworks(false).Single(n => n.Text == "Sewer");
            var args = new object[] { linking, new List<string>() };
            using (Host.Database.TransactionManager.StartTransaction())
            {
                var graphs = (List<ServiceConnectionGraph>)LinkingService.GetMethod("GetServiceConnectionGraphs", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
                Assert.Empty((List<string>)args[1]);
                Assert.Equal(Id(0x144), Assert.Single(graphs).MainPipeObjId);
            }
        }

        // Linking "By Network" / "By Pipe Selection" takes the lateral pipes: L2 147 reaches toward main M1, so the link from the pipe
        // is extended and its main node moved onto the main.
        [Fact]
        public void LinkingAPipeExtendsItToTheMain()
        {
            OpenWithTolerance(1.0);
            using (Host.Database.TransactionManager.StartTransaction())
            {
                var graph = ((List<ServiceConnectionGraph>)Linking("GetGraphsFromObjIds", new List<ObjectId> { Id(0x147) }, Id(0x140), ObjectId.Null)).Single();
                Assert.Equal(-0.01, graph.Graph.Single(n => n.Id == graph.MainNodeId).Location.Y, 6);
            }
        }

        // The extended link starts where its main node was moved, on the main.
        [Fact]
        public void LinkingAPipeStartsTheExtendedLinkAtTheMovedMainNode()
        {
            OpenWithTolerance(1.0);
            using (Host.Database.TransactionManager.StartTransaction())
            {
                var graph = ((List<ServiceConnectionGraph>)Linking("GetGraphsFromObjIds", new List<ObjectId> { Id(0x147) }, Id(0x140), ObjectId.Null)).Single();
                Assert.Equal(-0.01, graph.Graph.Single(n => n.Id == graph.MainNodeId).Links.Single().LocationA.Y, 6);
            }
        }

        // A branch's piece of a polyline runs from the first point asked toward the second, also against the polyline's direction.
        [Fact]
        public void APartialPolylineRunsFromItsStartPoint()
        {
            var poly = new Polyline();
            poly.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
            poly.AddVertexAt(1, new Point2d(20, 0), 0, 0, 0);
            Assert.Equal(15, poly.GetPartialPolyline(new Point3d(15, 0, 0), new Point3d(5, 0, 0)).StartPoint.X, 6);
        }

        // A rule condition with a decimal is checked alike where the decimal separator is a comma.
        [Fact]
        public void RuleConditionsEvaluateUnderACommaDecimalCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try { Assert.Equal(EvaluatorStatus.Success, new ExpressionEvaluator(2.5, 10, 0, 0, 0, 0, 0, 0).Evaluate("D > 2.4")); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        // A conflict of water pipe W1 with main M1 (10 apart in plan) gives the point on W1 as the part's point and the one on M1 as the conflict's.
        [Fact]
        public void AConflictPutsThePartPointOnThePart()
        {
            Host.Run("serviceconnection.xml", "");
            using (var tr = Host.Database.TransactionManager.StartTransaction())
            {
                var w1 = (Autodesk.Civil.DatabaseServices.Pipe)tr.GetObject(Id(0x146), OpenMode.ForRead);
                var conflict = w1.GetConflicts(new ZalteVia.ViewModels.VmConflictParameters { TestDistance = 11, UseGravityNetworks = true }, Guid.Empty, ObjectId.Null).Single();
                Assert.Equal(new[] { 10.0, 0.0 }, new[] { conflict.OnPartPoint.Y, conflict.OnConflictPoint.Y }.Select(y => Math.Round(y)));
            }
        }

        // A stored link's conflicts are read back with it (the hand-written record holds no plan points; a stored link has them).
        [Fact]
        public void AStoredLinkIsReadBackWithItsConflicts()
        {
            Host.Run("serviceconnection.xml", "");
            using (Host.Database.TransactionManager.StartTransaction())
            {
                var record = MServiceConnectionBase.GetMServiceConnection(Sc1, ServiceConnectionType.Slope);
                var stored = record.BranchLinks[0];
                stored.MidPoint = stored.LocationA = stored.LocationB = new MPoint2d();
                stored.Conflicts.Add(new PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Models.MConflict { ConflictHandle = "146", OnPartPoint = new MPoint3d(), OnConflictPoint = new MPoint3d() });
                var link = stored.ToVmBranchLink(record.BranchNodes, record.BranchLinks, new Dictionary<Guid, VmBranchNode>(), new Dictionary<Guid, VmBranchLink>());
                Assert.Equal("146", Assert.Single(link.Conflicts).ConflictHandle);
            }
        }

        // The conflict tree built from the drawing holds every segment of a 3D polyline (an element each, under the polyline's id).
        [Fact]
        public void TheBuiltConflictTreeHoldsEverySegmentOfA3dPolyline()
        {
            Host.Run("serviceconnection.xml", "");
            using (var tr = Host.Database.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(Host.Database.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                var poly = new Polyline3d(Poly3dType.SimplePoly, new Point3dCollection(new[] { new Point3d(30, -5, 99), new Point3d(30, 5, 99), new Point3d(35, 10, 99) }), false);
                space.AppendEntity(poly);
                tr.AddNewlyCreatedDBObject(poly, true);
                var tree = PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts.MutableSTRtree.CreateFromDatabase(Host.Database);
                var found = tree.Query(new NetTopologySuite.Geometries.Envelope(29, 36, -6, 11), new ZalteVia.ViewModels.VmConflictParameters { UsePolyline3d = true }, ObjectId.Null, ObjectId.Null, ObjectId.Null);
                Assert.Equal(new[] { 0, 1 }, found.OfType<PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts.Elements.ElementSegment3d>().Select(s => s.Segment).OrderBy(s => s));
            }
        }

        // The linking window's Apply Rule Set and Update Conflicts pass by a selected connection whose template has no type, as no
        // graph is built for it, and go on with the rest of the selection: no error is written.
        [Fact]
        public void ApplyRuleSetAndUpdateConflictsPassByAConnectionWithoutAGraph()
        {
            Host.Run("serviceconnection.xml", "");
            var untyped = (VmServiceConnectionSlope)FormatterServices.GetUninitializedObject(typeof(VmServiceConnectionSlope));
            untyped.Template = (ZalteVia.ViewModels.Settings.Templates.VmTemplateSlope)FormatterServices.GetUninitializedObject(typeof(ZalteVia.ViewModels.Settings.Templates.VmTemplateSlope));
            var selected = new List<VmServiceConnectionBase> { untyped };
            var service = (ZalteVia.Services.IServiceConnectionsLinkingService)Activator.CreateInstance(LinkingService, true);
            var output = new StringWriter();
            var oldOut = Console.Out;
            Console.SetOut(output);
            try
            {
                service.ApplyRuleSet(new System.Collections.ObjectModel.ObservableCollection<VmServiceConnectionBase>(selected), selected, service);
                service.UpdateConflicts(selected);
            }
            finally { Console.SetOut(oldOut); }
            Assert.Equal("", output.ToString());
        }

        // Linking skips the curves and pipes already held by a saved connection.
        [Fact]
        public void ExistingConnectionsHoldTheirCurvesAndPipes()
        {
            Host.Run("serviceconnection.xml", "");
            using (Host.Database.TransactionManager.StartTransaction())
                Assert.Equal(new[] { Id(0x150), Id(0x145) }, (List<ObjectId>)Linking("GetExistingObjectIds", false));
        }
    }
}
