/*
 * Static AutoCAD helpers that measure a planar angle between two points, draw a straight polyline
 * in model space, and import a named block definition from DWG bytes. They also list the
 * byte-array entries of the assembly resources, which can supply such bytes, and insert a block
 * reference. CreatePolyline and ImportBlockResource open and commit their own transactions.
 * CreateBlock works inside the caller's transaction.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using PipeNetworkStructureReport.Extensions;
using PipeNetworkStructureReport.Utilities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Resources;

namespace PipeNetworkStructureReport.StructureReport
{
    public static class Utility
    {
        /// <summary>
        /// Drops Z and returns the direction from start to end in radians, counterclockwise from +X
        /// in the range 0 to 2π. For example, (0,0,5) to (-1,0,0) gives π.
        /// </summary>
        public static double AngleFromXAxis(Point3d startPt, Point3d endPt)
        {
            Vector2d vec = startPt
                .ToPoint2d()
                .GetVectorTo(endPt.ToPoint2d());

            return vec.Angle;
        }

        /// <summary>
        /// Adds one straight segment to model space of the working database in its own transaction;
        /// Z values are lost in the 2D vertices. The default colorIndex of 0 is ByBlock.
        /// </summary>
        public static void CreatePolyline(Point3d startPt, Point3d endPt, int colorIndex = 0)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction actT = db.TransactionManager.StartTransaction())
            {
                using (Polyline pLine = new Polyline())
                {
                    // Returning before Commit disposes the transaction uncommitted, so nothing is
                    // added if either table can't be opened as expected.
                    if (!(db.BlockTableId.GetObject(OpenMode.ForRead) is BlockTable bt)) return;

                    if (!(bt[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite) is BlockTableRecord btr)) return;

                    // Appending at NumberOfVertices keeps start before end. A bulge of 0 and
                    // widths of 0 give a straight, thin segment.
                    pLine.AddVertexAt(pLine.NumberOfVertices, startPt.ToPoint2d(), 0, 0, 0);
                    pLine.AddVertexAt(pLine.NumberOfVertices, endPt.ToPoint2d(), 0, 0, 0);

                    pLine.ColorIndex = colorIndex;

                    btr.AppendEntity(pLine);
                    actT.AddNewlyCreatedDBObject(pLine, true);
                }

                actT.Commit();
            }
        }

        /// <summary>
        /// Writes the bytes to a temporary DWG, reads it into a side database and clones the
        /// definition named blockName into the active drawing, returning the new id. It returns
        /// ObjectId.Null and writes a message when the bytes are empty, the name is empty, the
        /// block is absent, the drawing already has that name, or any exception occurs.
        /// </summary>
        public static ObjectId ImportBlockResource(string blockName, byte[] blockFileBytes)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database targetDb = doc.Database;

            if (blockFileBytes == null || blockFileBytes.Length == 0)
            {
                Utils.WriteMessage($"\nError: Empty or null block file bytes.");
                return ObjectId.Null;
            }


            // The document lock lets the active drawing's database be written during the import.
            using (doc.LockDocument())
            {
                string tempFilePath = null;
                try
                {
                    // A GUID name keeps repeated imports from sharing a file; the finally block
                    // deletes it on every exit, early returns included.
                    tempFilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dwg");
                    File.WriteAllBytes(tempFilePath, blockFileBytes);

                    // The side database starts empty and has no document, and it is disposed once
                    // the clone is done.
                    using (Database sourceDb = new Database(false, true))
                    {
                        sourceDb.ReadDwgFile(tempFilePath, FileOpenMode.OpenForReadAndAllShare, true, null);

                        using (Transaction tr = sourceDb.TransactionManager.StartTransaction())
                        {
                            if (!(tr.GetObject(sourceDb.BlockTableId, OpenMode.ForRead) is BlockTable sourceBT))
                            {
                                Utils.WriteMessage($"\nError: Could not find block in drawing. {blockName}");
                                return ObjectId.Null;
                            }

                            if (string.IsNullOrEmpty(blockName))
                            {
                                Utils.WriteMessage($"\nError: Could not determine block name from file.");
                                return ObjectId.Null;
                            }

                            if (!sourceBT.Has(blockName))
                            {
                                Utils.WriteMessage($"\nError: Block '{blockName}' not found in the DWG resource.");
                                return ObjectId.Null;
                            }

                            ObjectId sourceBTRId = sourceBT[blockName];

                            using (Transaction tr2 = targetDb.TransactionManager.StartTransaction())
                            {
                                if (!(targetDb.BlockTableId.TryGetForWrite() is BlockTable targetBT))
                                {
                                    Utils.WriteMessage($"\nError: Could not open BlockTable in current drawing.");
                                    return ObjectId.Null;
                                }

                                // An existing definition is left untouched, and the caller gets
                                // ObjectId.Null rather than its id.
                                if (targetBT.Has(blockName))
                                {
                                    Utils.WriteMessage($"\nBlock '{blockName}' already exists. Skipping import.");
                                    tr2.Commit();
                                    return ObjectId.Null;
                                }

                                ObjectIdCollection idsToClone = new ObjectIdCollection { sourceBTRId };
                                IdMapping mapping = new IdMapping();
                                // Ignore keeps any record that already exists under the same name,
                                // so the drawing's own layers, linetypes and nested blocks stay as
                                // they are; the check above already rules that out for the block
                                // itself.
                                sourceDb.WblockCloneObjects(idsToClone, targetDb.BlockTableId, mapping, DuplicateRecordCloning.Ignore, false);

                                // The mapping pairs each source id with its clone in the target
                                // drawing.
                                ObjectId clonedId = mapping[sourceBTRId].Value;

                                tr2.Commit();

                                Utils.WriteMessage($"\nImported block '{blockName}' into the current drawing.");
                                return clonedId;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteMessage($"\nError importing block: {ex.Message}");
                    return ObjectId.Null;
                }
                finally
                {
                    // Clean up: delete the temp file
                    if (tempFilePath != null && File.Exists(tempFilePath))
                    {
                        try { File.Delete(tempFilePath); } catch (Exception ex) { Utils.WriteMessage($"\nWarning: Could not delete temporary file {tempFilePath}: {ex.Message}"); }
                    }
                }
            }
        }

        /// <summary>
        /// Lazily yields each byte-array resource for the current UI culture with its key, falling
        /// back to parent cultures; strings and other types are skipped.
        /// </summary>
        public static IEnumerable<(string ResourceName, byte[] FileBytes)> GetByteArrayResources()
        {
            ResourceManager rm = Properties.Resources.ResourceManager;
            var rs = rm.GetResourceSet(CultureInfo.CurrentUICulture, createIfNotExists: true, tryParents: true);
            if (rs == null) yield break;

            foreach (System.Collections.DictionaryEntry item in rs)
            {
                var value = item.Value;
                if (value is byte[] bytes)
                {
                    yield return ((string)item.Key, bytes);
                }
            }
        }

        /// <summary>
        /// Inserts a reference to the definition at blkInsertPt with unit scale and ByLayer
        /// linetype and lineweight. The caller supplies the transaction, must have btr open for
        /// write and commits. An invalid id writes a message and returns null.
        /// </summary>
        public static BlockReference CreateBlock(Transaction tr, BlockTableRecord btr, ObjectId blkRefObjId, Point3d blkInsertPt)
        {
            if (!blkRefObjId.IsValid)
            {
                ReportWriter.WriteMessage("Unable to create block! Block not set.");
                return null;
            }

            BlockReference block = new BlockReference(blkInsertPt, blkRefObjId)
            {
                ScaleFactors = new Scale3d(1.0, 1.0, 1.0),
                Linetype = "ByLayer",
                LineWeight = LineWeight.ByLayer
            };
            BlockReference blkRef = block;

            btr.AppendEntity(blkRef);
            tr.AddNewlyCreatedDBObject(blkRef, true);

            return blkRef;
        }
    }
}
