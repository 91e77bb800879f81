/*
 * Static helpers that work with Civil 3D alignments in the active drawing: reading an alignment
 * handle stored in an entity's XDATA, converting between alignment ObjectIds, handles and names,
 * computing station and offset at a point, and listing alignment names. Each method fetches the
 * active document itself and opens objects read-only inside its own transaction, which is disposed
 * without a commit, so nothing is written to the drawing. The handle string returned by
 * XDATAGetAssociatedAlignHandle has the form GetAlignIdByHandle compares against, so the two can
 * be chained to reach an ObjectId for GetAlignmentStationAtPoint. No state is shared between
 * calls.
 */
using System.Collections.Generic;

namespace PipeNetworkTools.UI
{
    public class GenAlignmentFunctions
    {
        #region General Alignment Functions
        /// <summary>
        /// Gets attached XDATA for alignment handle of object
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="appName"></param>
        /// <returns>alignment handle as a string</returns>
        public static string XDATAGetAssociatedAlignHandle(Autodesk.AutoCAD.DatabaseServices.ObjectId objId, string appName)
        {
            Autodesk.AutoCAD.ApplicationServices.Document docCur = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.EditorInput.Editor ed = docCur.Editor;
            // Stays null unless an XDATA string entry containing "ALIGN" is found.
            string xdata = null;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = docCur.TransactionManager.StartTransaction())
            {
                // ObjectId.GetObject opens through the transaction started above; objId must refer
                // to an entity, since a non-entity gives null here and the next line dereferences
                // it.
                Autodesk.AutoCAD.DatabaseServices.Entity ent = objId.GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                // Returns null when the entity carries no XDATA registered under appName, which is
                // why the buffer is checked before enumerating.
                using (Autodesk.AutoCAD.DatabaseServices.ResultBuffer rb = ent.GetXDataForApplication(appName))
                {
                    if (rb != null)
                    {
                        Autodesk.AutoCAD.DatabaseServices.ResultBufferEnumerator rbEnum = rb.GetEnumerator();
                        while (rbEnum.MoveNext())
                        {
                            Autodesk.AutoCAD.DatabaseServices.TypedValue val = rbEnum.Current;
                            // Only ASCII string entries (DXF group 1000) are examined; reals,
                            // handles and other typed values are skipped.
                            if (val.TypeCode == (int)Autodesk.AutoCAD.DatabaseServices.DxfCode.ExtendedDataAsciiString)
                            {
                                if (val.Value.ToString().Contains("ALIGN"))
                                {
                                    // The entry is split on '|' and the second piece kept, e.g.
                                    // "ALIGN|1F3" yields "1F3". An entry with no '|' has no index
                                    // 1 and throws. The loop does not stop, so if several entries
                                    // match, the last one wins.
                                    xdata = val.Value.ToString().Split(new char[] { '|' })[1];
                                }
                            }
                        }
                    }
                }
            }
            // Null when the entity has no XDATA for appName or no matching entry.
            return xdata;
        }

        /// <summary>
        /// Gets the handle of a alignment by ID.
        /// </summary>
        /// <param name="alignId"></param>
        /// <returns>alignment handle as a string</returns>
        public static string GetAlignmentHandle(Autodesk.AutoCAD.DatabaseServices.ObjectId alignId)
        {
            string _hndlStr = null;

            Autodesk.AutoCAD.ApplicationServices.Document _doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database _db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction _tr = _doc.TransactionManager.StartTransaction())
            {
                // alignId must refer to an Alignment, otherwise the cast yields null and this line
                // throws. The handle is returned in the string form of Handle.ToString.
                _hndlStr = (alignId.GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Alignment).Handle.ToString();
            }
            return _hndlStr;
        }

        /// <summary>
        /// Get an alignment ObjectID by reference handle.
        /// </summary>
        /// <param name="hndlStrg"></param>
        /// <param name="fnd"></param>
        /// <returns>aligment ObjectId</returns>
        public static Autodesk.AutoCAD.DatabaseServices.ObjectId GetAlignIdByHandle(string hndlStrg, ref bool fnd)
        {
            Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Autodesk.Civil.ApplicationServices.CivilDocument cDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
            // Returned unchanged as ObjectId.Null when no alignment matches.
            Autodesk.AutoCAD.DatabaseServices.ObjectId foundId = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Scans every alignment in the document without breaking early, reading each one
                // through the top transaction.
                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId alignId in cDoc.GetAlignmentIds())
                {
                    Autodesk.Civil.DatabaseServices.Alignment align = alignId.GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Alignment;
                    // Exact, case-sensitive string comparison, so hndlStrg must match the
                    // Handle.ToString format, such as the value GetAlignmentHandle returns.
                    if (align.Handle.ToString() == hndlStrg)
                    {
                        foundId = align.ObjectId;
                        // fnd is only ever set to true, never reset, so the caller must pass it in
                        // as false to tell a miss from a hit.
                        fnd = true;
                    }
                }
            }
            return foundId;
        }

        /// <summary>
        /// Get an alignment ObjectID by the alignment name.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="fnd"></param>
        /// <returns>alignment ObjectId</returns>
        public static Autodesk.AutoCAD.DatabaseServices.ObjectId GetAlignIdByName(string name, ref bool fnd)
        {
            Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Autodesk.Civil.ApplicationServices.CivilDocument cDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
            // Returned as ObjectId.Null when no alignment has the given name.
            Autodesk.AutoCAD.DatabaseServices.ObjectId foundId = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId alignId in cDoc.GetAlignmentIds())
                {
                    Autodesk.Civil.DatabaseServices.Alignment align = alignId.GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Alignment;
                    // Case-sensitive comparison; the break means the first alignment with this
                    // name is returned and later ones are ignored. As above, fnd is only set to
                    // true, never cleared.
                    if (align.Name == name)
                    {
                        foundId = align.ObjectId;
                        fnd = true;
                        break;
                    }
                }
            }
            return foundId;
        }

        /// <summary>
        /// Gets the alignment name by ID.
        /// </summary>
        /// <param name="alignId"></param>
        /// <returns>alignment name as a string</returns>
        public static string GetAlignmentNameById(Autodesk.AutoCAD.DatabaseServices.ObjectId alignId)
        {
            Autodesk.AutoCAD.DatabaseServices.Database _db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Autodesk.Civil.ApplicationServices.CivilDocument _cDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
            string name = string.Empty;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = _db.TransactionManager.StartOpenCloseTransaction())
            {
                // alignId must refer to an Alignment; a different object type gives null and the
                // next line throws.
                var align = tr.GetObject(alignId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Alignment;
                name = align.Name;
            }
            return name;
        }

        /// <summary>
        /// Gets the alignment station at point.
        /// </summary>
        /// <param name="alignId"></param>
        /// <param name="loc"></param>
        /// <param name="alignSta"></param>
        /// <param name="alignOff"></param>
        public static void GetAlignmentStationAtPoint(
            Autodesk.AutoCAD.DatabaseServices.ObjectId alignId,
            Autodesk.AutoCAD.Geometry.Point3d loc,
            ref double alignSta,
            ref double alignOff
            )
        {
            Autodesk.AutoCAD.ApplicationServices.Document _doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database _db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = _doc.TransactionManager.StartOpenCloseTransaction())
            {
                try
                {
                    // A null id short-circuits to NaN for both outputs instead of attempting to
                    // open an object.
                    if (alignId != Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
                    {
                        Autodesk.Civil.DatabaseServices.Alignment alignmentObject = tr.GetObject(alignId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Alignment;
                        // StationOffset projects only the X and Y of loc onto the alignment, so Z
                        // is ignored, and it writes station and offset straight into the caller's
                        // ref variables.
                        alignmentObject.StationOffset(loc.X, loc.Y, ref alignSta, ref alignOff);
                    }
                    else
                    {
                        alignSta = double.NaN;
                        alignOff = double.NaN;
                    }
                }
                catch (Autodesk.Civil.PointNotOnEntityException)
                {
                    alignSta = double.NaN;
                    alignOff = double.NaN;
                    return;
                }
            }
        }

        /// <summary>
        /// Gets the list of alignments in DWG.
        /// </summary>
        /// <param name="includeSelect"></param>
        /// <returns>list of alignments</returns>
        public static List<string> GetListOfAlignmentsInDwg(bool includeSelect)
        {
            List<string> alignmentNames = new List<string>();
            Autodesk.AutoCAD.DatabaseServices.Database _db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            Autodesk.Civil.ApplicationServices.CivilDocument _cDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = _db.TransactionManager.StartOpenCloseTransaction())
            {
                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in _cDoc.GetAlignmentIds())
                {
                    // Each id is opened read-only through the open/close transaction just to read
                    // its name.
                    var align = tr.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Alignment;
                    alignmentNames.Add(align.Name);
                }
                // When includeSelect is true, a localized prompt entry prefixed with "_" is added
                // alongside the real alignment names, to be listed as an extra choice.
                if (includeSelect)
                {
                    alignmentNames.Add("_" + RaldaTia.Localization.PromptStrings.PromptSelectSurface);
                }
            }
            // Sorted with the default culture-sensitive string comparer, so the prompt entry is
            // ordered together with the alignment names rather than being kept at a fixed
            // position.
            alignmentNames.Sort();

            // Empty (or holding only the prompt entry) when the drawing has no alignments.
            return alignmentNames;
        }
        #endregion
    }
}
