/*
 * Finds or creates a named subdictionary under an object's extension dictionary, where
 * per-application data is kept, and tests whether one exists. GetApplicationExtensionDictionary
 * creates the extension dictionary if needed, then hands off to GetSubentry, which creates the
 * subdictionary when lookup fails. These open objects without an explicit transaction argument, so
 * an active transaction is needed. HasApplicationExtensionDictionary only reads and never creates.
 */
using Autodesk.AutoCAD.DatabaseServices;
using RenvaLia.Extensions.AutoCAD;
using System;
using System.Linq;

namespace RenvaLia.Extensions.AutoCAD
{
    public static class DBObjectExtensions
    {
        public static DBDictionary GetApplicationExtensionDictionary(this DBObject obj, string appNODName)
        {
            ObjectId extentionDictionaryId = obj.ExtensionDictionary;
            if (extentionDictionaryId.Equals(ObjectId.Null))
            {
                if (!obj.IsWriteEnabled)
                    obj.UpgradeOpen();
                obj.CreateExtensionDictionary();
                extentionDictionaryId = obj.ExtensionDictionary;
            }
            DBDictionary extensionDictionary = extentionDictionaryId.GetObject(OpenMode.ForWrite) as DBDictionary;
            return GetSubentry(extensionDictionary, appNODName);
        }

        public static DBDictionary GetSubentry(DBDictionary parentEntry, string subentryName)
        {
            DBDictionary dbSearchEntry;
            try
            {
                dbSearchEntry = (DBDictionary)parentEntry.GetAt(subentryName).GetObject(OpenMode.ForWrite);
            }
            catch
            {
                parentEntry.UpgradeOpen();
                dbSearchEntry = new DBDictionary();
                parentEntry.SetAt(subentryName, dbSearchEntry);
                // The new dictionary is added to the active document's transaction, so the parent
                // should belong to that document's database.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager.AddNewlyCreatedDBObject(dbSearchEntry, true);
            }
            return dbSearchEntry;

        }

        public static bool HasApplicationExtensionDictionary(this DBObject obj, string appNODName)
        {
            ObjectId extentionDictionaryId = obj.ExtensionDictionary;
            if (!ObjectIdExtensions.IsValid(extentionDictionaryId))
            {
                return false;
            }
            DBDictionary extensionDictionary = extentionDictionaryId.GetObject(OpenMode.ForRead) as DBDictionary;
            if (extensionDictionary == null)
            {
                return false;
            }
            // Only checks for the key; the entry is not opened, so its type is not checked.
            return extensionDictionary.Contains(appNODName);
        }
    }
}
