using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using RaldaTia.Localization;
using System;
using System.Collections.Generic;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Surface = Autodesk.Civil.DatabaseServices.Surface;

namespace PipeNetworkTools.UI
{
    /// <summary>
    /// Surface lookups and XData helpers against the active document.
    /// </summary>
    public class GenSurfaceFunctions
    {
        /// <summary>
        /// Retrieves the elevation at an XY location of a surface in Civil3D
        /// </summary>
        /// <param name="surfId"></param>
        /// <param name="loc"></param>
        /// <returns></returns>
        public static double GetSurfaceElevationAtPoint(ObjectId surfId, Point3d loc)
        {
            // NaN, not 0, marks "no elevation", so callers must test with double.IsNaN because NaN
            // never equals itself.
            double newElev = 0.0;

            if (surfId != ObjectId.Null)
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
                using (var transaction = doc.TransactionManager.StartOpenCloseTransaction())
                {
                    try
                    {
                        Surface surface = transaction.GetObject(surfId, OpenMode.ForRead) as Surface;
                        // This throws PointNotOnEntityException when the XY lies outside the
                        // surface; that case is turned into NaN below.
                        newElev = surface.FindElevationAtXY(loc.X, loc.Y);
                    }
                    catch (PointNotOnEntityException)
                    {
                        // Only the outside-surface case is caught; a surfId that is not a Surface
                        // makes the cast null and throws a different exception.
                        newElev = Double.NaN;
                    }
                }
            }
            else
            {
                newElev = Double.NaN;
            }

            return newElev;
        }
        
        /// <summary>
        /// Retrieves an existing associated surface handle from the XDATA of an ML drawn in a previous version of the toolset
        /// </summary>
        /// <param name="objId">The object ID of the ML</param>
        /// <returns>A handle value as a string</returns>
        public static string XDATAGetLEGACYAssociatedSurfHandle(ObjectId objId)
        {
            // Get the current document
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // Null is returned when the entity has no XData for the fixed legacy app name or no
            // matching entry.
            string s_surfHandle = null;

            using (var t = acDoc.TransactionManager.StartTransaction())
            {
                // The legacy name is fixed here, while the newer method below takes the app name
                // as a parameter.
                using (ResultBuffer rb = (objId.GetObject(OpenMode.ForRead) as Entity).GetXDataForApplication("Pipe Network Tools"))
                {
                    //check if null
                    if (rb == null)
                    {
                        return s_surfHandle;
                    }

                    // Iterate the XData
                    var xdataValues = rb.GetEnumerator();
                    while (xdataValues.MoveNext())
                    {
                        TypedValue entry = xdataValues.Current;  // Type: TypedValue
                        // Only string entries (type code 1000) that contain "SURF" count, and the
                        // handle is the text after the first '|'. For example, "SURF|2A3" gives
                        // "2A3".
                        if (entry.TypeCode == (int)DxfCode.ExtendedDataAsciiString && entry.Value.ToString().Contains("SURF"))
                        {
                            // When several entries match, the last one wins. An entry without '|'
                            // throws IndexOutOfRangeException.
                            s_surfHandle = entry.Value.ToString().Split('|')[1];
                        }
                    }
                }
            }

            return s_surfHandle;
        }

        /// <summary>
        /// Retrieves an existing associated surface handle from the XDATA of an ML (also used to retrieve from other AutoCAD entities)
        /// </summary>
        /// <param name="objId">The object ID of the entity</param>
        /// <param name="appName">The name of the app</param>
        /// <returns>A handle value as a string</returns>
        public static string XDATAGetAssociatedSurfHandle(ObjectId objId, string appName)
        {
            // Get the current document
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // Same parsing as the legacy method, but under the app name the caller supplies.
            string s_surfHandle = null;

            using (var t = acDoc.TransactionManager.StartTransaction())
            {
                using (ResultBuffer rb = (objId.GetObject(OpenMode.ForRead) as Entity).GetXDataForApplication(appName))
                {
                    //check if null
                    if (rb == null)
                    {
                        return s_surfHandle;
                    }

                    // Iterate the XData
                    var xdataValues = rb.GetEnumerator();
                    while (xdataValues.MoveNext())
                    {
                        TypedValue entry = xdataValues.Current;  // Type: TypedValue
                        if (entry.TypeCode == (int)DxfCode.ExtendedDataAsciiString && entry.Value.ToString().Contains("SURF"))
                        {
                            // As above, the last matching entry wins and the value must contain
                            // '|'.
                            s_surfHandle = entry.Value.ToString().Split('|')[1];
                        }
                    }
                }
            }

            return s_surfHandle;
        }

        /// <summary>
        /// Returns the handle as a hex string, the same form the XData entries and
        /// GetSurfIdByHandle compare against.
        /// </summary>
        public static string GetSurfaceHandle(ObjectId surfId)
        {
            string handleVal = null;

            //Get the current document and identify if we are in a Civil3D drawing
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;

            using (var t = acDoc.TransactionManager.StartTransaction())
            {
                // Capture the handle from the surface object ID
                Surface surface = (surfId.GetObject(OpenMode.ForRead) as Surface);
                handleVal = surface.Handle.ToString();
            }

            return handleVal;
        }

        /// <summary>
        /// Retrieves the object id of a surface given the surface handle
        /// </summary>
        /// <param name="hndlStrg">The handle of the surface as a string</param>
        /// <param name="fnd">Set to true when the surface is found</param>
        /// <returns>The object id of the surface</returns>
        public static ObjectId GetSurfIdByHandle(string hndlStrg, ref bool fnd)
        {
            //Get the current document and identify if we are in a Civil3D drawing
            Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument cDoc = CivilDocument.GetCivilDocument(db);
            // ObjectId.Null is returned when nothing matches; fnd is only ever set to true here,
            // never reset, so callers must start it as false.
            ObjectId surfaceId = ObjectId.Null;

            using (var t = db.TransactionManager.StartTransaction())
            {
                // Loop through each surface in the drawing and compare the handles
                ObjectIdCollection idsSurfaces = cDoc.GetSurfaceIds();
                foreach (ObjectId idSurf in idsSurfaces)
                {
                    Surface surface = (idSurf.GetObject(OpenMode.ForRead) as Surface);
                    // All surfaces are scanned without breaking early, so if handles repeated the
                    // last match would win.
                    if (surface.Handle.ToString() == hndlStrg)
                    {
                        surfaceId = surface.ObjectId;
                        fnd = true;
                    }
                }
            }

            return surfaceId;
        }

        /// <summary>
        /// Retrieves the object id of a surface given the surface name
        /// </summary>
        /// <param name="surfname">The name of the surface</param>
        /// <returns></returns>
        public static ObjectId GetSurfaceIdByName(string surfname)
        {
            //Get the current document and identify if we are in a Civil3D drawing
            Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument cDoc = CivilDocument.GetCivilDocument(db);
            // The first surface with this exact name wins, and the loop stops there.
            ObjectId surfaceId = ObjectId.Null;

            using (var t = db.TransactionManager.StartOpenCloseTransaction())
            {
                // Loop through each surface in the drawing and compare the names
                ObjectIdCollection idsSurfaces = cDoc.GetSurfaceIds();
                foreach (ObjectId idSurf in idsSurfaces)
                {
                    Surface surface = t.GetObject(idSurf, OpenMode.ForRead) as Surface;
                    if (surface.Name == surfname)
                    {
                        surfaceId = surface.ObjectId;
                        break;
                    }
                }
            }

            return surfaceId;
        }

        /// <summary>
        /// Retrieves the name of a surface given the surface object id
        /// </summary>
        /// <param name="surfId">The surface object id</param>
        /// <returns>The name of the surface</returns>
        public static string GetSurfaceNameById(ObjectId surfId)
        {
            //Get the current document and identify if we are in a Civil3D drawing
            Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument cDoc = CivilDocument.GetCivilDocument(db);
            // string.Empty is only a starting value; a surfId that is not a surface throws when
            // Name is read.
            string surfname = string.Empty;

            using (var t = db.TransactionManager.StartOpenCloseTransaction())
            {
                 // Get the surface from the ID and extract the name
                Surface surface = t.GetObject(surfId, OpenMode.ForRead) as Surface;
                surfname = surface.Name;
            }

            return surfname;
        }

        /// <summary>
        /// Retrieves a list of all the surfaces in the drawing
        /// </summary>
        /// <param name="includeSelect">Specifies if a userelect option should be added to the list</param>
        /// <returns>A list of strings of surface names in the drawing</returns>
        public static List<string> GetListOfSurfacesInDwg(bool includeSelect)
        {
            // Names are gathered in drawing order and sorted at the end.
            List<string> surfacesInDwg = new List<string>();
            Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument cDoc = CivilDocument.GetCivilDocument(db);

            using (var t = db.TransactionManager.StartOpenCloseTransaction())
            {
                ObjectIdCollection idsSurfaces = cDoc.GetSurfaceIds();
                foreach (ObjectId idSurf in idsSurfaces)
                {
                    Surface surface = t.GetObject(idSurf, OpenMode.ForRead) as Surface;

                    surfacesInDwg.Add(surface.Name);
                }

                if (includeSelect)
                {
                    // The leading underscore gives the select option its own sort position among
                    // the names; it is not a surface name.
                    surfacesInDwg.Add("_" + PromptStrings.PromptSelectSurface);
                }
            }

            surfacesInDwg.Sort();
            return surfacesInDwg;
        }

        /// <summary>
        /// Is true when there are surfaces in the drawing
        /// </summary>
        /// <returns>bool: If there are surfaces in the CivilDocument</returns>
        public static bool HasSurfacesInDwg()
        {
            bool surfaceExists = false;
            // Get drawing database
            Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument cDoc = CivilDocument.GetCivilDocument(db);

            using (var t = db.TransactionManager.StartTransaction())
            {
                ObjectIdCollection idsSurfaces = cDoc.GetSurfaceIds();
                // The null check guards against GetSurfaceIds returning null.
                if (idsSurfaces != null && idsSurfaces.Count > 0)
                {
                    surfaceExists = true;
                }
            }

            return surfaceExists;
        }

        /// <summary>
        /// Retrieves the surface based on the name input.
        /// </summary>
        /// <param name="name">The name of the surface</param>
        /// <returns>the surface object</returns>
        public static Surface GetSurfByName(string name, ref bool fnd)
        {
            //Get the current document and identify if we are in a Civil3D drawing
            Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            CivilDocument cDoc = CivilDocument.GetCivilDocument(db);

            // The surfaces are opened in the caller's transaction, so the surface returned stays
            // open while the caller reads it.
            Surface surface = null;

            // Loop through each surface in the drawing and compare the names
            ObjectIdCollection idsSurfaces = cDoc.GetSurfaceIds();
            foreach (ObjectId idSurf in idsSurfaces)
            {
                Surface tmpSurf = idSurf.GetObject(OpenMode.ForRead) as Surface;
                // All surfaces are scanned, so when names are duplicated the last match is
                // returned. As above, fnd is only set to true here.
                if (tmpSurf.Name.ToString() == name)
                {
                    surface = tmpSurf;
                    fnd = true;
                }
            }

            return surface;
        }
    }
}
