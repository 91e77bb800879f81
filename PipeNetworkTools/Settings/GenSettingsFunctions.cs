/*
 * Stores the serialised settings XML inside the active drawing and chooses between drawing and
 * file storage. The drawing copy lives in the named objects dictionary, in a sub-dictionary keyed
 * by appData.AppName. That sub-dictionary holds one Xrecord keyed "Settings" whose first value is
 * the text. Reads, writes and removal each lock the active document and use an open-close
 * transaction, and any exception is swallowed, so a failed read gives null and a failed write or
 * removal does nothing. SaveSettings picks the target from the SettingsStartup entry in the
 * collection.
 */
using FlexLicense;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Settings
{
    public static class GenSettingsFunctions
    {
        /// <summary>
        /// Key of the Xrecord inside the application dictionary; reads, writes and removal must all
        /// use it.
        /// </summary>
        static string SettingsTag = "Settings";

        /// <summary>
        /// Read in the Settings from the drawing
        /// </summary>
        /// <param name="appData"></param>
        public static string ReadSettingsFromDrawing(FlexAppData appData)
        {
            // Stays null when there is no active document or the lookup throws, so callers must
            // treat null as no stored settings.
            string settingData = null;
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
                if (doc != null)
                {
                    Database db = doc.Database;
                    if (settingData == null)
                    {
                        // Delegates to the overload, passing the active document's database.
                        settingData = GenSettingsFunctions.ReadSettingsFromDrawing(appData, db); ;
                    }
                }
            }
            catch (System.Exception) { }

            return settingData;
        }

        /// <summary>
        /// Read in the Settings from the drawing
        /// </summary>
        /// <param name="appData"></param>
        public static string ReadSettingsFromDrawing(FlexAppData appData, Database db)
        {
            string settingData = null;
            try
            {
                // The lock is taken on the active document even though the lookup runs against the
                // db argument.
                Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
                if (doc != null)
                {
                    using (DocumentLock docLock = doc.LockDocument())
                    {
                        using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                        {
                            DBDictionary nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                            // Each missing level (app dictionary, Settings entry, data) leaves the
                            // result null rather than throwing.
                            if (nod.Contains(appData.AppName))
                            {
                                DBDictionary appDict = (DBDictionary)tr.GetObject(nod.GetAt(appData.AppName), OpenMode.ForRead);
                                if (appDict.Contains(SettingsTag))
                                {
                                    Xrecord settings = (Xrecord)tr.GetObject(appDict.GetAt(SettingsTag), OpenMode.ForWrite);

                                    if (settings.Data != null)
                                    {
                                        // Only the first TypedValue is read and converted with
                                        // ToString, which matches the single Text value that
                                        // WriteSettingsToDrawing stores.
                                        settingData = settings.Data.AsArray()[0].Value.ToString();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception) { }

            return settingData;
        }


        /// <summary>
        /// Write settings to the drawing
        /// </summary>
        /// <param name="settingsData"></param>
        public static void WriteSettingsToDrawing(FlexAppData appData, string settingsData)
        {
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
                if (doc != null)
                {
                    Database db = doc.Database;
                    using (DocumentLock docLock = doc.LockDocument())
                    {
                        using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                        {
                            DBDictionary nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                            DBDictionary appDict;
                            // The app dictionary is created on first write. The named objects
                            // dictionary was opened for read and is upgraded only in this case,
                            // and the new object must be registered with the transaction before
                            // the commit.
                            if (!nod.Contains(appData.AppName))
                            {
                                appDict = new DBDictionary();
                                nod.UpgradeOpen();
                                nod.SetAt(appData.AppName, appDict);
                                tr.AddNewlyCreatedDBObject(appDict, true);
                            }
                            else
                            {
                                appDict = (DBDictionary)tr.GetObject(nod.GetAt(appData.AppName), OpenMode.ForRead);
                            }

                            Xrecord settings;
                            if (appDict.Contains(SettingsTag))
                            {
                                settings = (Xrecord)tr.GetObject(appDict.GetAt(SettingsTag), OpenMode.ForWrite);
                            }
                            else
                            {
                                settings = new Xrecord();

                                // A freshly created app dictionary is already write-enabled, while
                                // an existing one was opened ForRead, so it is upgraded only when
                                // needed.
                                if (!appDict.IsWriteEnabled)
                                {
                                    appDict.UpgradeOpen();
                                }

                                appDict.SetAt(SettingsTag, settings);

                                tr.AddNewlyCreatedDBObject(settings, true);
                            }

                            // Replaces any previous content with a single Text value holding the
                            // whole XML string.
                            settings.Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, settingsData));

                            // The new dictionary, Xrecord and data are kept only through this
                            // commit.
                            tr.Commit();
                        }
                    }
                }
            }
            catch (System.Exception ex) { }
        }

        /// <summary>
        /// Remove the settings from the drawing
        /// </summary>
        public static void RemoveSettingsFromDrawing(FlexAppData appData)
        {
            try
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
                if (doc != null)
                {
                    Database db = doc.Database;
                    using (DocumentLock docLock = doc.LockDocument())
                    {
                        using (Transaction tr = db.TransactionManager.StartOpenCloseTransaction())
                        {
                            DBDictionary nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                            DBDictionary appDict;
                            // Nothing is removed unless both the app dictionary and its Settings
                            // entry exist. In that case the Xrecord is erased when it has data,
                            // and then the whole app dictionary is erased.
                            if (nod.Contains(appData.AppName))
                            {
                                appDict = (DBDictionary)tr.GetObject(nod.GetAt(appData.AppName), OpenMode.ForWrite);

                                if (appDict.Contains(SettingsTag))
                                {
                                    Xrecord settings = (Xrecord)tr.GetObject(appDict.GetAt(SettingsTag), OpenMode.ForWrite);
                                    if (settings.Data != null)
                                    {
                                        settings.Erase();
                                    }

                                    appDict.Erase();
                                }
                            }

                            tr.Commit();
                        }
                    }
                }
            }
            catch (System.Exception ex) { }
        }

        /// <summary>
        /// Save the settings to destination set in the Startup settings
        /// </summary>
        /// <param name="settings"></param>
        public static void SaveSettings(FlexAppData appData, SettingsCollection settings)
        {
            // The startup settings decide the store; if the collection has none, the file branch
            // below is used.
            SettingsStartup startSettings = settings.GetSettingsByType(typeof(SettingsStartup)) as SettingsStartup;
            if (startSettings != null)
            {
                if (startSettings.StoreInDrawing)
                {
                    // WriteSettings(true) strips the XML declaration before the text goes into the
                    // Xrecord; in this branch no file is written.
                    WriteSettingsToDrawing(appData, settings.WriteSettings(true));
                }
                else
                {
                    // The drawing copy is cleared first, so a later drawing read no longer returns
                    // older settings than the file holds.
                    RemoveSettingsFromDrawing(appData);
                    settings.WriteSettingsFile();
                }
            }
            else
            {
                RemoveSettingsFromDrawing(appData);
                settings.WriteSettingsFile();
            }
        }

        /// <summary>
        /// Extension method that turns the {0} and {1} placeholders into spaces; for example,
        /// "Pipe{0}Size" becomes "Pipe Size". Other placeholders are left as they are.
        /// </summary>
        public static string FormatCommandName(this string name)
        {
            return name.Replace("{0}", " ").Replace("{1}", " ");
        }
    }
}
