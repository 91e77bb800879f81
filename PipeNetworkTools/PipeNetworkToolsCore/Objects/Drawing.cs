/*
 * Wraps one host document for the plug-in. Name and Path come from the document's file name. Layer
 * and style lists come from helper functions, and civil objects are read through the CivilDocument
 * of its database. State kept between commands lives in the document's UserData under one key, so
 * it outlives any single wrapper. A static event passes on the host's document switch, wrapping
 * the new document in a fresh Drawing. Equality compares databases, not wrapper instances. The
 * members after the inline comment throw NotSupportedException.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.Settings;
using CysaVia;
using LorroRen.Enums;
using LorroRen.Interfaces;
using LorroRen.Interfaces.Collections;
using LorroRen.Interfaces.Labels;
using LorroRen.Interfaces.Styles;
using PipeNetworkTools.UI;
using RaldaTia.Modules;
using Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using DocumentCollectionEventArgs = Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs;

namespace PipeNetworkToolsCore.Objects
{
    /// <summary>
    /// What the plug-in keeps for one open drawing between commands.
    /// </summary>
    public class DrawingUserData
    {
        /// <summary>
        /// Keyed by object id and held through UserData, so every Drawing over the same document
        /// sees the same dictionary.
        /// </summary>
        public Dictionary<ObjectId, IPipeCrossingLabel> RemovedCrossingLabels { get; } = new Dictionary<ObjectId, IPipeCrossingLabel>();
    }

    /// <summary>
    /// A drawing open in the host (the active one unless given): its settings, crossings, label
    /// styles and expressions, and the names of its tables.
    /// </summary>
    public class Drawing : IDrawing
    {
        /// <summary>
        /// The key under which DrawingUserData is stored in the document's UserData.
        /// </summary>
        private const string UserDataKey = "MelmevexDrawingUserData";

        private readonly Document document;

        /// <summary>
        /// Binds to whichever document is active at construction; the readonly field does not
        /// follow later switches.
        /// </summary>
        public Drawing() : this(AcAp.DocumentManager.MdiActiveDocument) { }

        public Drawing(Document document)
        {
            this.document = document;
        }

        /// <summary>
        /// Null when no document is bound, which is what IsValid tests.
        /// </summary>
        private Database Database => document?.Database;

        /// <summary>
        /// Both split the document's full name: folder\plan.dwg gives Name plan.dwg and Path
        /// folder.
        /// </summary>
        public string Name => System.IO.Path.GetFileName(document?.Name ?? "");

        public string Path => System.IO.Path.GetDirectoryName(document?.Name ?? "");

        public bool IsSaved { get; set; }

        public bool IsValid => Database != null;

        public DrawingUserData UserData
        {
            get
            {
                // The holder is created and stored on first access, so later reads through any
                // wrapper of this document return that same instance.
                if (!(document.UserData[UserDataKey] is DrawingUserData userData))
                {
                    userData = new DrawingUserData();
                    document.UserData[UserDataKey] = userData;
                }
                return userData;
            }
        }

        /// <summary>
        /// Read through the application's settings cache; null when there is no application or the
        /// settings are not a SettingsCollection.
        /// </summary>
        public SettingsCollection SettingsCollection => Globals.Application?.GetSettings() as SettingsCollection;

        /// <summary>
        /// True only when the civil drawing units are feet; any other unit gives false.
        /// </summary>
        public bool UnitIsFeet => CivilDocument.GetCivilDocument(Database).Settings.DrawingSettings.UnitZoneSettings.DrawingUnits == DrawingUnitType.Feet;

        public List<string> LayerNames => GenACADFunctions.GetLayers();

        public List<string> TextStyleNames => GenACADFunctions.GetTextStyles();

        public List<string> MLeaderStyleNames => GenACADFunctions.GetMultiLeaderStyles();

        public List<string> TableStyleNames => GenACADFunctions.GetTableStyles();

        /// <summary>
        /// The same list as TableStyleNames.
        /// </summary>
        public List<string> TableStyleStrings => TableStyleNames;

        public List<string> SurfaceNames => NamesOf(CivilDocument.GetCivilDocument(Database).GetSurfaceIds());

        public List<string> AlignmentNames => NamesOf(CivilDocument.GetCivilDocument(Database).GetAlignmentIds());

        public List<string> SitesNames => NamesOf(CivilDocument.GetCivilDocument(Database).GetSiteIds());

        /// <summary>
        /// Wraps each id without opening it here.
        /// </summary>
        public List<ISurface> Surfaces => CivilDocument.GetCivilDocument(Database).GetSurfaceIds().Cast<ObjectId>().Select(id => new DrawingSurface(id)).ToList<ISurface>();

        public List<IAlignment> Alignments => CivilDocument.GetCivilDocument(Database).GetAlignmentIds().Cast<ObjectId>().Select(id => new DrawingAlignment(id)).ToList<IAlignment>();

        /// <summary>
        /// Opens each id with GetObject, which uses the database's top transaction, so the caller
        /// needs an open transaction.
        /// </summary>
        private static List<string> NamesOf(ObjectIdCollection ids)
        {
            // Ids that do not open as civil entities are dropped instead of being listed as null.
            return ids.Cast<ObjectId>().Select(id => (id.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Entity)?.Name).Where(n => n != null).ToList();
        }

        public string GetCurrentLayer()
        {
            // Clayer is the id of the current layer; the result is null if it opens as something
            // other than a LayerTableRecord.
            return (Database.Clayer.GetObject(OpenMode.ForRead) as LayerTableRecord)?.Name;
        }

        public ICollectionBase CrossingLabelStyles => StylesCollections.CrossingLabelStylesCollection;

        public ICollectionBase PipeCrossings => CysaVia.CysaVia.CrossingsCollection;

        /// <summary>
        /// Each read constructs a new collection, and its constructor adds the default expression
        /// when none are stored.
        /// </summary>
        public ICollectionBase ExpressionsCollection => new ExpressionsCollection();

        // The members below hand out objects of kinds the plug-in has no own model of
        // (dimension, civil style, surface kind, profile view, polyline, network wrappers).
        public List<string> DimensionStyleNames => throw new NotSupportedException();

        public List<string> NonVolumeSurfaceNames => throw new NotSupportedException();

        public List<string> AlignmentStyles => throw new NotSupportedException();

        public List<string> FeatureLineStyleNames => throw new NotSupportedException();

        public List<string> SurfaceStyleNames => throw new NotSupportedException();

        public List<string> SurfaceLabelContourStyleNames => throw new NotSupportedException();

        public List<string> SurfaceLabelSpotStyleNames => throw new NotSupportedException();

        public List<string> SurfaceLabelSpotMarkerStyleNames => throw new NotSupportedException();

        public List<string> SurfaceLabelSlopeStyleNames => throw new NotSupportedException();

        public List<string> ProfileStyleNames => throw new NotSupportedException();

        public List<string> SectionStyleNames => throw new NotSupportedException();

        public List<IDrawing> ExternalReferences => throw new NotSupportedException();

        public List<IProfileView> ProfileViews => throw new NotSupportedException();

        public Dictionary<StyleType, List<IStyle>> Styles => throw new NotSupportedException();

        public IPolyline GetPolyline() => throw new NotSupportedException();

        public List<IPipeNetwork> PipeNetworks(bool includePipeNetworks = true, bool includePressureNetworks = true, bool includeXrefs = false) => throw new NotSupportedException();

        /// <summary>
        /// Static, so subscriptions made through any Drawing share one list and one host hook.
        /// </summary>
        private static EventHandler activeDrawingChanged;

        /// <summary>
        /// Raised, with the newly active drawing as sender, when another drawing becomes the
        /// active one.
        /// </summary>
        public event EventHandler ActiveDrawingChanged
        {
            add
            {
                // The host event is hooked only while the subscriber list is empty; remove leaves
                // it hooked.
                if (activeDrawingChanged == null)
                    AcAp.DocumentManager.DocumentBecameCurrent += OnDocumentBecameCurrent;
                activeDrawingChanged += value;
            }
            remove { activeDrawingChanged -= value; }
        }

        private static void OnDocumentBecameCurrent(object sender, DocumentCollectionEventArgs e)
        {
            // Switches that report no document are dropped; each raise makes a new wrapper.
            if (e.Document != null)
                activeDrawingChanged?.Invoke(new Drawing(e.Document), EventArgs.Empty);
        }

        public bool Equals(IDrawing other)
        {
            // Wrappers made separately are equal when they share a database; a non-Drawing is
            // never equal.
            return other is Drawing drawing && drawing.Database == Database;
        }

        public bool Equals(IDrawing x, IDrawing y)
        {
            // Null equals only null; otherwise the result comes from x's Equals.
            return x?.Equals(y) ?? y == null;
        }

        public int GetHashCode(IDrawing obj)
        {
            // Matches Equals: the database's hash, or 0 for null, a non-Drawing or a wrapper
            // without a database.
            return (obj as Drawing)?.Database?.GetHashCode() ?? 0;
        }
    }
}
