/*
 * Helpers that work on the active document's drawing. Each public method opens its own short
 * transaction, except highlighting, which can also run inside the caller's. New lines, arcs,
 * texts, tables and multileaders all go through AppendToModelSpace, which adds them to model space
 * in one committed transaction and returns the new id. The name lists and name lookups for layers,
 * styles and materials share GetNames and GetIdByName, which accept either a symbol table or a
 * dictionary. The service-table methods write "Service|handle" strings into a table's XData and
 * parse them back, and the progress methods share one static meter that InitializeProgressBar
 * starts and ClearProgressBar ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using FlexLicense;
using PipeNetworkToolsCore.Objects;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using ColorDialog = Autodesk.AutoCAD.Windows.ColorDialog;
using ProgressMeter = Autodesk.AutoCAD.Runtime.ProgressMeter;

namespace PipeNetworkTools.UI
{
    /// <summary>
    /// Drawing helpers against the active document: highlighting, temporary and label geometry,
    /// named styles, layers and materials, and the XData of service tables.
    /// </summary>
    public class GenACADFunctions
    {
        /// <summary>
        /// The one meter used by the progress methods; it is null whenever no bar is running, and
        /// StepProgressbar and ClearProgressBar both test for that.
        /// </summary>
        private static ProgressMeter progressMeter;

        #region Highlighting, selection and zoom

        /// <summary>
        /// Unhighlights every entity in the drawing, using the caller's transaction when given.
        /// </summary>
        public static void UnhighlightAllEntities(Transaction tr = null)
        {
            // Any status other than OK leaves every highlight as it is, because SetHighlight is
            // not called.
            PromptSelectionResult result = Application.DocumentManager.MdiActiveDocument.Editor.SelectAll();
            if (result.Status == PromptStatus.OK)
            {
                SetHighlight(tr, new ObjectIdCollection(result.Value.GetObjectIds()), false);
            }
        }

        public static void HighlightSelectedEntities(ObjectIdCollection objIdColl)
        {
            SetHighlight(null, objIdColl, true);
        }

        public static void HighlightSelectedEntities(Transaction tr, ObjectIdCollection objIdColl)
        {
            SetHighlight(tr, objIdColl, true);
        }

        /// <summary>
        /// The id of a handle given in hex in db (the active drawing when none is given); ObjectId.Null when the drawing has no such handle.
        /// </summary>
        public static ObjectId GetObjectIdFromHandle(string handle, Database db = null)
        {
            db = db ?? Application.DocumentManager.MdiActiveDocument.Database;
            try
            {
                // The handle text is read as base 16, so "1A3" becomes 419. Bad hex text, or a
                // handle the drawing lacks (createIfNotFound is false), raises an exception that
                // the catch turns into ObjectId.Null.
                return db.GetObjectId(false, new Handle(Convert.ToInt64(handle, 16)), 0);
            }
            catch (Exception)
            {
                return ObjectId.Null;
            }
        }

        /// <summary>
        /// Zooms to the entity; it is left selected, as the zoom works on the selection.
        /// </summary>
        public static void ZoomToEntityById(ObjectId objId)
        {
            // The selection must be made before ZoomObjects runs, because the zoom acts on what is
            // currently selected.
            Autodesk.AutoCAD.Internal.Utils.SelectObjects(new[] { objId });
            Autodesk.AutoCAD.Internal.Utils.ZoomObjects(true);
        }

        /// <summary>
        /// Makes the entities the current (pickfirst) selection.
        /// </summary>
        public static void SelectEntities(ObjectId[] objIds)
        {
            Application.DocumentManager.MdiActiveDocument.Editor.SetImpliedSelection(objIds);
        }

        #endregion

        #region Geometry

        public static ObjectId AddLine(Point3d startPoint, Point3d endPoint)
        {
            return AppendToModelSpace(new Line(startPoint, endPoint), null);
        }

        /// <summary>
        /// Arc from the first through the second to the third point.
        /// </summary>
        public static ObjectId AddArcBy3Pts(Point3d startPoint, Point3d midPoint, Point3d endPoint)
        {
            return AppendToModelSpace(Curve.CreateFromGeCurve(new CircularArc3d(startPoint, midPoint, endPoint)), null);
        }

        public static void EraseObject(ObjectId objId)
        {
            using (Transaction t = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                // The erase takes effect only through the Commit that follows; a disposed,
                // uncommitted transaction would undo it.
                t.GetObject(objId, OpenMode.ForWrite).Erase();
                t.Commit();
            }
        }

        /// <summary>
        /// Plan distance from a point to the endless line through two points.
        /// </summary>
        public static double DistanceToLine(Point3d linePoint1, Point3d linePoint2, Point3d point)
        {
            double dx = linePoint2.X - linePoint1.X;
            double dy = linePoint2.Y - linePoint1.Y;
            double length = Math.Sqrt(dx * dx + dy * dy);
            // When both points coincide, the line has no direction and dividing by its length
            // would fail, so the distance to that single point is returned instead.
            if (length == 0)
            {
                return Math.Sqrt(Math.Pow(point.X - linePoint1.X, 2) + Math.Pow(point.Y - linePoint1.Y, 2));
            }
            // The cross product gives the area of the parallelogram on the line and the point;
            // dividing by the base gives its height. For example, a line from (0,0) to (4,0) and
            // the point (1,3) give dx=4 and dy=0, so |4·3 − 0·1| / 4 = 3. Z is ignored throughout.
            return Math.Abs(dx * (point.Y - linePoint1.Y) - dy * (point.X - linePoint1.X)) / length;
        }

        /// <summary>
        /// The vector from the start to the end of a line.
        /// </summary>
        public static Vector3d GetVector3d(ObjectId lineId)
        {
            return ReadLine(lineId, line => line.StartPoint.GetVectorTo(line.EndPoint));
        }

        /// <summary>
        /// Moves the start of the line back and its end forward by the vector; returns the same line.
        /// </summary>
        public static ObjectId ExtendBothEndsOfLine(ObjectId lineId, Vector3d extension)
        {
            using (Transaction t = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                Line line = t.GetObject(lineId, OpenMode.ForWrite) as Line;
                // The vector is applied as given and not normalised. Extending (0,0)–(10,0) by
                // (2,0) gives (-2,0)–(12,0), a length gain of twice the vector's length. A vector
                // pointing against the line moves both ends inward.
                line.StartPoint = line.StartPoint - extension;
                line.EndPoint = line.EndPoint + extension;
                t.Commit();
            }
            return lineId;
        }

        public static Point3d GetLinestartPoint(ObjectId lineId)
        {
            return ReadLine(lineId, line => line.StartPoint);
        }

        public static Point3d GetLineEndPoint(ObjectId lineId)
        {
            return ReadLine(lineId, line => line.EndPoint);
        }

        public static Point3d GetPointAtDistanceOnLine(ObjectId lineId, double distance)
        {
            return ReadLine(lineId, line => line.GetPointAtDist(distance));
        }

        /// <summary>
        /// True when the curve can give a distance at the point, that is when the point lies on it.
        /// </summary>
        public static bool IsPointOnCurveGDAP(Curve curve, Point3d point)
        {
            try
            {
                // The returned distance is discarded, because only whether the call throws matters
                // here.
                curve.GetDistAtPoint(point);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static Point3d PolarPoints3D(Point3d point, double angle, double distance)
        {
            // The call is passed straight to GenMath.
            return GenMath.PolarPoints3D(point, angle, distance);
        }

        #endregion

        #region Layers, styles and materials

        /// <summary>
        /// True when any of the entities lies on a locked layer.
        /// </summary>
        public static bool IsLayerLocked(Document doc, ObjectIdCollection objIdColl)
        {
            using (Transaction t = doc.TransactionManager.StartTransaction())
            {
                foreach (ObjectId objId in objIdColl)
                {
                    // Ids that do not open as entities are skipped by the pattern match, so they
                    // never count as locked.
                    if (t.GetObject(objId, OpenMode.ForRead) is Entity entity &&
                        ((LayerTableRecord)t.GetObject(entity.LayerId, OpenMode.ForRead)).IsLocked)
                    {
                        // The search stops at the first entity on a locked layer. The transaction
                        // was only reading, so leaving without a commit loses nothing.
                        return true;
                    }
                }
                // An empty collection, or one with no locked layers, reaches this point and gives
                // false.
                t.Commit();
            }
            return false;
        }

        public static List<string> GetLayers()
        {
            return GetNames(Application.DocumentManager.MdiActiveDocument.Database.LayerTableId);
        }

        public static List<string> GetTextStyles()
        {
            return GetNames(Application.DocumentManager.MdiActiveDocument.Database.TextStyleTableId);
        }

        /// <summary>
        /// Table styles and multileader styles live in dictionaries, not symbol tables, so GetNames
        /// takes its dictionary branch for these two.
        /// </summary>
        public static List<string> GetTableStyles()
        {
            return GetNames(Application.DocumentManager.MdiActiveDocument.Database.TableStyleDictionaryId);
        }

        public static List<string> GetMultiLeaderStyles()
        {
            return GetNames(Application.DocumentManager.MdiActiveDocument.Database.MLeaderStyleDictionaryId);
        }

        public static StringCollection GetRenderMaterials()
        {
            StringCollection materials = new StringCollection();
            // GetNames returns a List, which is copied through an array because a StringCollection
            // only accepts arrays in AddRange.
            materials.AddRange(GetNames(Application.DocumentManager.MdiActiveDocument.Database.MaterialDictionaryId).ToArray());
            return materials;
        }

        public static ObjectId GetLayerIdByName(string name)
        {
            // A null or empty name returns ObjectId.Null without opening anything, as does a name
            // the table lacks.
            return GetIdByName(Application.DocumentManager.MdiActiveDocument.Database.LayerTableId, name);
        }

        public static ObjectId GetTextStyleId(string name)
        {
            return GetIdByName(Application.DocumentManager.MdiActiveDocument.Database.TextStyleTableId, name);
        }

        public static ObjectId GetTableStyleID(string name)
        {
            return GetIdByName(Application.DocumentManager.MdiActiveDocument.Database.TableStyleDictionaryId, name);
        }

        public static ObjectId GetMaterialIdByName(string name)
        {
            return GetIdByName(Application.DocumentManager.MdiActiveDocument.Database.MaterialDictionaryId, name);
        }

        public static AnnotativeStates GetMlAnnotative(ObjectId mLeaderStyleId)
        {
            using (Transaction t = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                // Only the property value leaves the transaction; the style object itself is never
                // returned.
                return ((MLeaderStyle)t.GetObject(mLeaderStyleId, OpenMode.ForRead)).Annotative;
            }
        }

        public static double GetMlStyleTextHeight(ObjectId mLeaderStyleId)
        {
            using (Transaction t = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                return ((MLeaderStyle)t.GetObject(mLeaderStyleId, OpenMode.ForRead)).TextHeight;
            }
        }

        /// <summary>
        /// Shows the colour dialog and returns the chosen colour index ("256" ByLayer, "0" ByBlock),
        /// or the given colour when the dialog is cancelled.
        /// </summary>
        public static string PromptForColorAsString(string color)
        {
            ColorDialog dialog = new ColorDialog();
            // A numeric string such as "1" preselects that index in the dialog; any other text
            // leaves the dialog's own default colour.
            if (short.TryParse(color, out short colorIndex))
            {
                dialog.Color = Color.FromColorIndex(ColorMethod.ByAci, colorIndex);
            }
            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                // On cancel, the caller's string comes back unchanged, even when it was not a
                // number.
                return color;
            }
            return dialog.Color.ColorIndex.ToString();
        }

        #endregion

        #region Labels and tables

        /// <summary>
        /// A null style id, layer or a height of 0 keep the drawing's current ones.
        /// </summary>
        public static ObjectId CreateMTEXT(Point3d location, string contents, ObjectId textStyleId, string layer, double height)
        {
            MText mText = new MText();
            // The defaults are applied first, so each explicit setting below overrides them.
            mText.SetDatabaseDefaults();
            mText.Location = location;
            mText.Contents = contents;
            if (!textStyleId.IsNull)
            {
                mText.TextStyleId = textStyleId;
            }
            // A zero or negative height keeps the default height.
            if (height > 0)
            {
                mText.TextHeight = height;
            }
            return AppendToModelSpace(mText, layer);
        }

        /// <summary>
        /// One table with the arrays stacked from the top, as wide as the widest array.
        /// </summary>
        public static ObjectId CreateTable(Point3d position, List<string[,]> data, ObjectId tableStyleId, string layer)
        {
            // Rows are the total across all arrays, and columns come from the widest array. For
            // example, a 2×3 and a 4×5 array give a 6×5 table; the second array starts at row 2,
            // and columns 3 and 4 of the first two rows are left empty.
            int rows = data.Sum(d => d.GetLength(0));
            if (rows == 0)
            {
                // An empty list, or arrays with no rows, create nothing. Returning here also keeps
                // Max below from running on an empty list.
                return ObjectId.Null;
            }
            Table table = new Table();
            table.SetDatabaseDefaults();
            table.Position = position;
            if (!tableStyleId.IsNull)
            {
                table.TableStyle = tableStyleId;
            }
            table.SetSize(rows, data.Max(d => d.GetLength(1)));
            int firstRow = 0;
            foreach (string[,] cells in data)
            {
                for (int row = 0; row < cells.GetLength(0); row++)
                {
                    for (int column = 0; column < cells.GetLength(1); column++)
                    {
                        // A null cell is written as an empty string.
                        table.Cells[firstRow + row, column].TextString = cells[row, column] ?? "";
                    }
                }
                // The offset moves past the rows just written, so the next array starts directly
                // below them.
                firstRow += cells.GetLength(0);
            }
            return AppendToModelSpace(table, layer);
        }

        /// <summary>
        /// Multileader with one leader line per arrow point and the text at the last text point.
        /// </summary>
        public static ObjectId CreateMultileader(Point3dCollection arrowPoints, Point3dCollection textPoints, string styleName, string contents, string layer)
        {
            MLeader mLeader = new MLeader();
            mLeader.SetDatabaseDefaults();
            // An unknown or empty style name gives ObjectId.Null, and the multileader then keeps
            // its default style.
            ObjectId styleId = GetIdByName(Application.DocumentManager.MdiActiveDocument.Database.MLeaderStyleDictionaryId, styleName);
            if (!styleId.IsNull)
            {
                mLeader.MLeaderStyle = styleId;
            }
            mLeader.ContentType = ContentType.MTextContent;
            MText mText = new MText();
            mText.SetDatabaseDefaults();
            mText.Contents = contents;
            mLeader.MText = mText;
            // Only the last text point is used; any earlier points are ignored.
            mLeader.TextLocation = textPoints[textPoints.Count - 1];
            foreach (Point3d arrowPoint in arrowPoints)
            {
                // Each arrow point gets its own leader line, so three points give three leader
                // lines to the one text.
                mLeader.AddLeaderLine(arrowPoint);
            }
            return AppendToModelSpace(mLeader, layer);
        }

        #endregion

        #region Services table XData

        /// <summary>
        /// Stores the handles of the service pipes on the table as "Service|handle" strings under
        /// the application name, replacing earlier ones.
        /// </summary>
        public static void XDATAAddServicesToTable(ObjectId tableId, List<ServiceConnection> serviceConnections, FlexAppData appData)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                Entity ent = acTrans.GetObject(tableId, OpenMode.ForWrite) as Entity;
                RegAppTable regTable = acTrans.GetObject(db.RegAppTableId, OpenMode.ForRead) as RegAppTable;
                // XData can only be stored under an application name that is registered in the
                // RegApp table, so the name is added the first time it is needed.
                if (!regTable.Has(appData.AppName))
                {
                    // The table was opened for read and is switched to write only when a record
                    // actually has to be added.
                    regTable.UpgradeOpen();
                    RegAppTableRecord regRec = new RegAppTableRecord();
                    regRec.Name = appData.AppName;
                    regTable.Add(regRec);
                    acTrans.AddNewlyCreatedDBObject(regRec, true);
                }

                // The buffer must begin with the application name (group code 1001); each service
                // follows as an ASCII string (group code 1000).
                ResultBuffer rb = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appData.AppName));
                foreach (ServiceConnection serviceConnection in serviceConnections)
                {
                    // Handle.ToString gives hexadecimal text, so an entry looks like
                    // "Service|2A4F"; the reader parses it back in base 16.
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, @"Service" + "|" + serviceConnection.ServicePipeId.Handle.ToString()));
                }
                // The whole buffer is assigned at once. With an empty connection list, the buffer
                // holds only the application name.
                ent.XData = rb;

                acTrans.Commit();
            }
        }

        /// <summary>
        /// The service pipe handles stored on a table by XDATAAddServicesToTable.
        /// </summary>
        public static List<Handle> XDATAGetServicesFromTable(ObjectId tableId, FlexAppData appData)
        {
            List<Handle> handles = new List<Handle>();
            using (Transaction acTrans = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                Entity ent = acTrans.GetObject(tableId, OpenMode.ForRead) as Entity;
                // The buffer is null when the table has no XData under this name, and the result
                // is then an empty list.
                using (ResultBuffer rb = ent.GetXDataForApplication(appData.AppName))
                {
                    if (rb != null)
                    {
                        foreach (TypedValue tempVal in rb)
                        {
                            // Only strings with the "Service|" prefix are taken, so the
                            // application name entry and any other strings are skipped.
                            if (tempVal.TypeCode == (int)DxfCode.ExtendedDataAsciiString && tempVal.Value.ToString().StartsWith(@"Service|"))
                            {
                                // The text after the bar is the hexadecimal handle written by
                                // XDATAAddServicesToTable.
                                handles.Add(new Handle(Convert.ToInt64(tempVal.Value.ToString().Split('|')[1], 16)));
                            }
                        }
                    }
                }
            }
            return handles;
        }

        #endregion

        #region Progress bar and version

        public static void InitializeProgressBar(string message, int limit)
        {
            // Any meter still running is stopped and disposed first, so starting a new bar never
            // leaves an old one on screen.
            ClearProgressBar();
            progressMeter = new ProgressMeter();
            progressMeter.Start(message);
            // The limit sets how many StepProgressbar calls fill the bar.
            progressMeter.SetLimit(limit);
        }

        public static void StepProgressbar()
        {
            // With no bar running, a step does nothing.
            progressMeter?.MeterProgress();
        }

        public static void ClearProgressBar()
        {
            if (progressMeter != null)
            {
                progressMeter.Stop();
                progressMeter.Dispose();
                // Resetting to null makes a second ClearProgressBar call, or a later step, a
                // no-op.
                progressMeter = null;
            }
        }

        /// <summary>
        /// The host's version string (system variable ACADVER).
        /// </summary>
        public static string GetAcadVersion()
        {
            return Application.GetSystemVariable("ACADVER").ToString();
        }

        #endregion

        #region Private helpers

        /// <summary>
        /// Opens the entities in the caller's transaction, or in one of their own without it.
        /// </summary>
        private static void SetHighlight(Transaction tr, ObjectIdCollection objIdColl, bool highlight)
        {
            // With a caller's transaction, `own` is null. A using block accepts null and disposes
            // nothing, so the caller keeps ownership of its transaction.
            using (Transaction own = tr == null ? Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction() : null)
            {
                foreach (ObjectId objId in objIdColl)
                {
                    // Null and erased ids are skipped before opening, and objects that are not
                    // entities are skipped by the pattern match.
                    if (!objId.IsNull && !objId.IsErased && (tr ?? own).GetObject(objId, OpenMode.ForRead) is Entity entity)
                    {
                        if (highlight)
                        {
                            entity.Highlight();
                        }
                        else
                        {
                            entity.Unhighlight();
                        }
                    }
                }
                // Only a transaction started here is committed; the caller's stays open for the
                // caller to finish.
                own?.Commit();
            }
        }

        private static T ReadLine<T>(ObjectId lineId, Func<Line, T> read)
        {
            using (Transaction t = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                // The value is read inside the transaction and only the result is returned. An id
                // that is not a Line reaches the delegate as null.
                return read(t.GetObject(lineId, OpenMode.ForRead) as Line);
            }
        }

        /// <summary>
        /// Adds the entity to model space on the given layer (the current one when null).
        /// </summary>
        internal static ObjectId AppendToModelSpace(Entity entity, string layer)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction t = db.TransactionManager.StartTransaction())
            {
                // A null or empty layer name leaves the layer that SetDatabaseDefaults or the
                // caller already gave the entity.
                if (!string.IsNullOrEmpty(layer))
                {
                    entity.Layer = layer;
                }
                BlockTable blockTable = t.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                // Model space is opened for write because appending changes its record.
                BlockTableRecord modelSpace = t.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                ObjectId objId = modelSpace.AppendEntity(entity);
                // The transaction must be told about the new entity, so that the entity is
                // committed along with it.
                t.AddNewlyCreatedDBObject(entity, true);
                t.Commit();
                return objId;
            }
        }

        /// <summary>
        /// Names of the records of a symbol table or the entries of a dictionary.
        /// </summary>
        private static List<string> GetNames(ObjectId containerId)
        {
            List<string> names = new List<string>();
            using (Transaction t = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                DBObject container = t.GetObject(containerId, OpenMode.ForRead);
                // A symbol table enumerates record ids, and each record must be opened to read its
                // Name. A dictionary entry carries its key directly.
                if (container is SymbolTable table)
                {
                    foreach (ObjectId recordId in table)
                    {
                        names.Add(((SymbolTableRecord)t.GetObject(recordId, OpenMode.ForRead)).Name);
                    }
                }
                else
                {
                    foreach (DBDictionaryEntry entry in (DBDictionary)container)
                    {
                        names.Add(entry.Key);
                    }
                }
                // Committing a read-only transaction changes nothing in the drawing.
                t.Commit();
            }
            return names;
        }

        /// <summary>
        /// The record of a symbol table or the entry of a dictionary with that name; ObjectId.Null
        /// when there is none.
        /// </summary>
        private static ObjectId GetIdByName(ObjectId containerId, string name)
        {
            // An empty name returns before any transaction is started.
            if (string.IsNullOrEmpty(name))
            {
                return ObjectId.Null;
            }
            using (Transaction t = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                DBObject container = t.GetObject(containerId, OpenMode.ForRead);
                if (container is SymbolTable table)
                {
                    // The name is checked with Has before the indexer is used, so a missing name
                    // gives ObjectId.Null rather than a failed lookup.
                    return table.Has(name) ? table[name] : ObjectId.Null;
                }
                DBDictionary dictionary = (DBDictionary)container;
                // The same applies to dictionaries: Contains guards GetAt, so a missing entry
                // gives ObjectId.Null.
                return dictionary.Contains(name) ? dictionary.GetAt(name) : ObjectId.Null;
            }
        }

        #endregion
    }
}
