/*
 * Ensures named symbol table records exist in a drawing database: a layer, whose id is returned,
 * and a registered application name. Each method looks the name up first, and creates and commits
 * a new record in its own transaction only when the name is absent.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;

namespace RenvaLia.Extensions.AutoCAD
{
    public static class DatabaseExtensions
    { 
        public static ObjectId GetLayerId(this Database db, string layerName, short colorIndex)
        {
            var lyrTbl = db.LayerTableId.GetObject(OpenMode.ForRead) as LayerTable;
            // An existing layer is returned as is; colorIndex is applied only to a newly created
            // layer, as an ACI color index.
            if (lyrTbl.Has(layerName))
            {
                return lyrTbl[layerName];
            }
            using (var trans = db.TransactionManager.StartTransaction())
            {
                ObjectId layerId = ObjectId.Null;
                using (var layerTblRec = new LayerTableRecord())
                {
                    layerTblRec.Name = layerName;
                    layerTblRec.Color = Color.FromColorIndex(ColorMethod.ByAci, colorIndex);
                    lyrTbl.UpgradeOpen();
                    layerId = lyrTbl.Add(layerTblRec);
                    trans.AddNewlyCreatedDBObject(layerTblRec, true);
                    trans.Commit();
                    return layerId;
                }
            }
        }

        /// <summary>
        /// Xdata can only be attached under an application name present in the RegAppTable, so this
        /// runs before writing such data.
        /// </summary>
        public static void CheckRegAppName(this Database db, string regAppName)
        {
            var regAppTable = db.RegAppTableId.GetObject(OpenMode.ForRead) as RegAppTable;
            if (regAppTable.Has(regAppName))
            {
                return;
            }
            using (var regAppTblRec = new RegAppTableRecord())
            using (var trans = db.TransactionManager.StartTransaction())
            {
                regAppTblRec.Name = regAppName;
                regAppTable.UpgradeOpen();
                regAppTable.Add(regAppTblRec);
                regAppTable.DowngradeOpen();
                trans.AddNewlyCreatedDBObject(regAppTblRec, true);
                trans.Commit();
            }
        }
    }
}
