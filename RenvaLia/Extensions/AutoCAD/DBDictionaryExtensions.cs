/*
 * Stores and reads values in a DBDictionary as Xrecords keyed by name: either a single text value
 * or a list of ObjectIds. The string pair swallows exceptions, so a missing or mistyped entry gets
 * a fresh Xrecord on write, or yields the caller's default on read. The ObjectId pair works inside
 * a transaction the caller supplies and converts through ResultBuffer helpers, and its reads skip
 * erased or invalid ids.
 */
using Autodesk.AutoCAD.DatabaseServices;
using RenvaLia.Extensions.AutoCAD;
using System;
using System.Linq;

namespace RenvaLia.Extensions.AutoCAD
{
    public static class DBDictionaryExtensions
    {
        public static void WriteStringValue(this DBDictionary dbDictionary, string key, string value)
        {
            //Check if there is already a DBDictionaryEntry for key in dextionary
            try
            {
                using (Xrecord xRecord = (Xrecord)dbDictionary.GetAt(key).GetObject(OpenMode.ForWrite))
                {
                    xRecord.Data = new ResultBuffer(new TypedValue[] { new TypedValue((int)DxfCode.Text, value) });
                }
            }
            catch
            {
                // Reached when GetAt finds no key or the entry is not an Xrecord; a new Xrecord is
                // made in a transaction on the working database and committed here.
                using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    using (Xrecord xRecord = new Xrecord())
                    {
                        xRecord.Data = new ResultBuffer(new TypedValue[] { new TypedValue((int)DxfCode.Text, value) });
                        dbDictionary.SetAt(key, xRecord);
                        tr.AddNewlyCreatedDBObject(xRecord, true);
                    }
                    tr.Commit();
                }
            }
        }

        public static string ReadStringValue(this DBDictionary dbDictionary, string key, string defaultValue)
        {
            string value = defaultValue;
            try
            {
                using (Xrecord xRecord = (Xrecord)dbDictionary.GetAt(key).GetObject(OpenMode.ForRead))
                {
                    TypedValue[] data = xRecord.Data.AsArray();
                    // Any failure, such as a missing key, null Data or a non-string first value,
                    // leaves defaultValue as the result.
                    value = (string)data[0].Value;
                }
            }
            catch { }
            return value;
        }

        public static void WriteObjectIdCollection(this DBDictionary dbDictionary, Transaction tr, string key, ObjectIdCollection objIds)
        {
            Xrecord xRecord = null;
            bool needTrAdd = false;

            dbDictionary.UpgradeOpen();
            if (dbDictionary.Contains(key))
            {
                //Update existing
                xRecord = tr.GetObject(dbDictionary.GetAt(key), OpenMode.ForWrite) as Xrecord;
            }
            // Covers both a missing key and an entry that is not an Xrecord; SetAt then puts the
            // new record under the key.
            if (xRecord == null)
            {
                //Write new
                xRecord = new Xrecord();
                needTrAdd = true;
            }

            // Lets the stored ObjectIds be translated when the record is cloned, for example into
            // another drawing.
            xRecord.XlateReferences = true;
            xRecord.Data = objIds.ToResultBuffer();
            if (needTrAdd)
            {
                dbDictionary.SetAt(key, xRecord);
                tr.AddNewlyCreatedDBObject(xRecord, true);
            }
        }

        public static ObjectIdCollection ReadObjectIdCollection(this DBDictionary dbDictionary, Transaction tr, string key)
        {
            if (dbDictionary.Contains(key))
            {
                Xrecord xRecord = (Xrecord)tr.GetObject(dbDictionary.GetAt(key), OpenMode.ForRead);
                return xRecord.Data.ToObjectIds(false);
            }
            else return new ObjectIdCollection();
        }
    }

}
