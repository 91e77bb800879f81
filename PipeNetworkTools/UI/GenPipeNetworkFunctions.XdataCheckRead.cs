/*
 * Reads, writes and migrates AutoCAD extended entity data (XData) that ties drawing entities to
 * other objects and settings. Most values are stored as ASCII strings of the form "Key|Value"
 * under a registered application name built from appData.AppName plus an optional suffix such as
 * "-WyePipe". Writers first make sure the name is in the RegAppTable, then assign the entity's
 * XData. Getters open the entity in a short transaction, scan its ASCII entries for a key
 * substring, and return the text after the first '|'. Several methods first call
 * ResolveLegacyAppName so that names using '|' are renamed to the dashed form before lookup, and
 * UpgradeXDATAMainApp and UpgradeToServiceXData move older data layouts to the current names.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using FlexLicense;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace PipeNetworkTools.UI
{
    public partial class GenPipeNetworkFunctions
    {
        /// <summary>
        /// Writes the service record for a pipe as three entries under AppName+"-WyePipe".
        /// XDATAGetAssociatedPipe1Handle with wye true and XDATAGetAssociatedServiceConnAdj read
        /// these back. Example: pipe1Handle "ABC", connAdj "L" and connMode "" store "Pipe1|ABC",
        /// "ConnAdj|L" and "ConnMode|".
        /// </summary>
        public static void AddServiceXdata(ObjectId objId, string pipe1Handle, string connAdj, string connMode, FlexAppData appData)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // This runs and commits in its own transaction before the one below starts, so a
            // legacy "AppName|..." registration has already been renamed when Has checks the
            // dashed name.
            ResolveLegacyAppName(objId, appData);

            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                // ObjectId.GetObject opens the entity through the top transaction, which is
                // acTrans here, so the XData change is committed or aborted together with the
                // registration.
                Entity ent = objId.GetObject(OpenMode.ForWrite) as Entity;
                RegAppTable regTable = acTrans.GetObject(db.RegAppTableId, OpenMode.ForRead) as RegAppTable;
                // The application name must be registered before XData that names it is assigned,
                // so registration comes first. The table is opened for read and upgraded to write
                // only when a record has to be added.
                if (!regTable.Has(appData.AppName + @"-WyePipe"))
                {
                    regTable.UpgradeOpen();
                    RegAppTableRecord regRec = new RegAppTableRecord();
                    regRec.Name = appData.AppName + @"-WyePipe";
                    regTable.Add(regRec);
                    acTrans.AddNewlyCreatedDBObject(regRec, true);
                }

                // Assigning XData replaces the existing data for the application name at the head
                // of the buffer. Calling this again therefore overwrites the three entries rather
                // than adding more, and data under other application names is kept.
                ent.XData = new ResultBuffer(
                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, appData.AppName + @"-WyePipe"),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, @"Pipe1" + "|" + pipe1Handle),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, @"ConnAdj" + "|" + connAdj),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, @"ConnMode" + "|" + connMode));                

                // Disposing the transaction without Commit would abort both the registration and
                // the XData.
                acTrans.Commit();
            }
        }

        /// <summary>
        /// Marks an entity with a single ASCII "Skip" entry under AppName+"-StructureSkip". It
        /// follows the same register-then-assign order as AddServiceXdata.
        /// </summary>
        public static void AddStructureSkipXdata(ObjectId objId, FlexAppData appData)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            ResolveLegacyAppName(objId, appData);

            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                Editor ed = doc.Editor;
                Entity ent = objId.GetObject(OpenMode.ForWrite) as Entity;
                RegAppTable regTable = acTrans.GetObject(db.RegAppTableId, OpenMode.ForRead) as RegAppTable;
                if (!regTable.Has(appData.AppName + @"-StructureSkip"))
                {
                    regTable.UpgradeOpen();
                    RegAppTableRecord regRec = new RegAppTableRecord();
                    regRec.Name = appData.AppName + @"-StructureSkip";
                    regTable.Add(regRec);
                    acTrans.AddNewlyCreatedDBObject(regRec, true);
                }

                // The entry has no "Key|" prefix; CheckForSkipXData finds it by substring, and
                // CheckForXData only tests whether the name has data.
                ent.XData = new ResultBuffer(
                                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, appData.AppName + @"-StructureSkip"),
                                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Skip"));

                acTrans.Commit();
            }
        }

        /// <summary>
        /// Tells whether the entity carries XData under the flagged application names. Each flagged
        /// check assigns giveThis afresh, so with several flags the last check evaluated decides.
        /// For example, with mainApp and wyeApp both true on an entity that has only main data, the
        /// result is false. When no flag is set the result is false.
        /// </summary>
        public static bool CheckForXData(ObjectId objId, bool mainApp, bool wyeApp, bool pipeSlopeApp, bool structureSkipDropApp, bool pipeCasing, FlexAppData appData)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            ResolveLegacyAppName(objId, appData);

            bool giveThis = false;

            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {
                Entity ent = objId.GetObject(OpenMode.ForRead) as Entity;

                // The first two checks are skipped when appData is null.
                if (mainApp && appData != null)
                {
                    using (ResultBuffer rb = ent.GetXDataForApplication(appData.AppName))
                    {
                        if (rb == null)
                        {
                            giveThis = false;
                        }
                        else
                        {
                            giveThis = true;
                        }
                    }
                }
                if (wyeApp && appData != null)
                {
                    using (ResultBuffer rb = ent.GetXDataForApplication(appData.AppName + @"-WyePipe"))
                    {
                        if (rb == null)
                        {
                            giveThis = false;
                        }
                        else
                        {
                            giveThis = true;
                        }
                    }
                }
                // Only the presence of -PipeSlope data is tested here; its content is read by
                // XDATAGetAssociatedPipeSlope.
                if (pipeSlopeApp)
                {
                    using (ResultBuffer rb = ent.GetXDataForApplication(appData.AppName + @"-PipeSlope"))
                    {
                        if (rb == null)
                        {
                            giveThis = false;
                        }
                        else
                        {
                            giveThis = true;
                        }
                    }

                }
                // The result is true when the entity has -StructureSkip data, -StructureDrop data
                // or both, and false when it has neither. The counter only records whether at
                // least one was found.
                if (structureSkipDropApp)
                {
                    int foundXdata = 0;
                    using (ResultBuffer rb = ent.GetXDataForApplication(appData.AppName + @"-StructureSkip"))
                    {
                        if (rb == null)
                        {
                        }
                        else
                        {
                            foundXdata = foundXdata + 1;
                        }
                    }

                    using (ResultBuffer rb = ent.GetXDataForApplication(appData.AppName + @"-StructureDrop"))
                    {
                        if (rb == null)
                        {
                        }
                        else
                        {
                            foundXdata = foundXdata + 1;
                        }
                    }

                    if (foundXdata > 0)
                    {
                        giveThis = true;
                    }
                    else
                    {
                        giveThis = false;
                    }
                }
                // This branch returns directly from inside the using blocks. Whenever pipeCasing
                // is true, the result reflects only -PipeCasing data.
                if (pipeCasing)
                {
                    using (ResultBuffer rb = ent.GetXDataForApplication(appData.AppName + @"-PipeCasing"))
                    {
                        if (rb == null)
                        {
                            giveThis = false;
                            return giveThis;
                        }
                        else
                        {
                            giveThis = true;
                            return giveThis;
                        }
                    }
                }
            }
            return giveThis;
        }

        /// <summary>
        /// Renames the registered application "Pipe Network Tools" to appData.AppName. It acts only
        /// when the old record exists and the new name is not yet registered. Otherwise the
        /// transaction is disposed without Commit and nothing changes.
        /// </summary>
        public static void UpgradeXDATAMainApp(FlexAppData appData)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                RegAppTable regTable = tr.GetObject(db.RegAppTableId, OpenMode.ForWrite) as RegAppTable;
                if (regTable.Has(@"Pipe Network Tools") && !regTable.Has(appData.AppName))
                {
                    RegAppTableRecord regRec = regTable[@"Pipe Network Tools"].GetObject(OpenMode.ForWrite) as RegAppTableRecord;
                    regRec.Name = appData.AppName;
                    // Commit is called only inside the branch, so the write-open of the table has
                    // no effect when the condition fails.
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Moves each pipe that has both Pipe1 and Pipe2 entries under the main name to the service
        /// layout. The service data is written under -WyePipe, with Pipe2 stored as ConnAdj and an
        /// empty ConnMode. Example: main entries "Pipe1|A" and "Pipe2|B" become "Pipe1|A",
        /// "ConnAdj|B" and "ConnMode|", after which RemoveXDATA is called for the pipe.
        /// </summary>
        public static void UpgradeToServiceXData(FlexAppData appData)
        {
            ObjectIdCollection collectPipe = CollectAllPipes();
            foreach (ObjectId pipeObjId in collectPipe)
            {
                // The non-short-circuit & evaluates both lookups even when the first returns null.
                // With wye false, Pipe1 is read from the plain AppName record. The same two
                // lookups are repeated on the next line, so each qualifying pipe is read four
                // times.
                if (XDATAGetAssociatedPipe1Handle(pipeObjId, false, appData) != null & XDATAGetAssociatedPipe2Handle(pipeObjId, appData) != null)
                {
                    AddServiceXdata(pipeObjId, XDATAGetAssociatedPipe1Handle(pipeObjId, false, appData), XDATAGetAssociatedPipe2Handle(pipeObjId, appData), "", appData);
                    // AddServiceXdata has already committed, so the handles are stored under
                    // -WyePipe before RemoveXDATA is called.
                    RemoveXDATA(pipeObjId, appData);
                }
            }            
        }

        /// <summary>
        /// Returns true when any ASCII entry under AppName+"-StructureSkip" contains "Skip". It
        /// returns false when that name has no data on the entity or no entry matches. The test is
        /// a case-sensitive substring match, so an entry such as "SkipAll" also counts.
        /// </summary>
        public static bool CheckForSkipXData(ObjectId objId, FlexAppData appData)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            ResolveLegacyAppName(objId, appData);
            bool giveThis = false;

            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {
                Entity ent = objId.GetObject(OpenMode.ForRead) as Entity;

                using (ResultBuffer rb = ent.GetXDataForApplication(appData.AppName + "-StructureSkip"))
                {
                    if (rb == null)
                    {
                    }
                    else
                    {
                        foreach (TypedValue tempVal in rb)
                        {
                            if (tempVal.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                            {
                                if (tempVal.Value.ToString().Contains(@"Skip"))
                                {
                                    giveThis = true;
                                }
                            }
                        }
                    }
                }
            }

            return giveThis;
        }

        /// <summary>
        /// Renames each registered application whose name contains AppName+"|", turning every '|'
        /// in the name into '-'. For example, with AppName "A", "A|B|C" becomes "A-B-C". The entity
        /// is used only to reach its database, and the whole RegAppTable is scanned. When appData
        /// is null nothing is renamed, but the transaction is still committed.
        /// </summary>
        public static void ResolveLegacyAppName(ObjectId objId, FlexAppData appData)
        {
            // legacy app names have a '|' in the name - this needs to be replaced with a regular '-'
            // example: BBMMDYYYY|XDATAAPPNAME
            // example: BBMMDYYYY|AECC_SA_CONNECT_ADJ|L-WyePipe
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Entity ent = objId.GetObject(OpenMode.ForRead) as Entity;
                SymbolTable appTable = tr.GetObject(ent.Database.RegAppTableId, OpenMode.ForRead) as SymbolTable;
                foreach (ObjectId tableObj in appTable)
                {
                    try
                    {
                        RegAppTableRecord regRec = tr.GetObject(tableObj, OpenMode.ForRead) as RegAppTableRecord;
                        string regName = regRec.Name;
                        if (appData != null)
                        {
                            if (regName.Contains(appData.AppName + "|"))
                            {
                                // Both the table and the record are switched to write mode before
                                // the rename is attempted.
                                appTable.UpgradeOpen();
                                regRec.UpgradeOpen();
                                // Replace changes every '|' in the name, not only the one after
                                // AppName.
                                regName = regName.Replace(@"|", @"-");
                                try
                                {
                                    regRec.Name = regName;
                                }
                                catch(Exception ex)
                                {
                                    // When the dashed name is already registered, the rename
                                    // throws and the legacy record is erased instead, leaving the
                                    // existing dashed registration in place. The exception is
                                    // recognised by exact message text. Any other exception is
                                    // swallowed, and the record keeps its old name while the loop
                                    // continues.
                                    if(ex.Message == "eDuplicateRecordName")
                                    {
                                        regRec.Erase(true);
                                    }
                                }
                            }
                        }
                    }
                    catch (InvalidCastException)
                    {

                    }
                }

                // Committing here makes the renames visible to the transaction that each caller
                // opens afterwards.
                tr.Commit();
            }
        }

        /// <summary>
        /// Reads the entry containing "Pipe1" under the fixed legacy name "Pipe Network Tools", the
        /// same name that UpgradeXDATAMainApp renames. It returns the text after the first '|', or
        /// null when the entity has no data under that name or no entry matches. Example:
        /// "Pipe1|ABC" gives "ABC".
        /// </summary>
        public static string XDATAGetLEGACYAssociatedPipe1Handle(ObjectId objId)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            string giveThis = null;

            // The transaction is only read from and is disposed without Commit, which aborts it
            // with nothing lost. A return from inside the using blocks disposes both the buffer
            // and the transaction.
            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {
                Entity ent = objId.GetObject(OpenMode.ForRead) as Entity;

                using (ResultBuffer rb = ent.GetXDataForApplication(@"Pipe Network Tools"))
                {
                    if (rb == null)
                    {
                        return giveThis;
                    }
                    else
                    {
                        foreach (TypedValue tempVal in rb)
                        {
                            if (tempVal.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                            {
                                if (tempVal.Value.ToString().Contains(@"Pipe1"))
                                {
                                    // Only the second field is taken, so "Pipe1|A|B" gives "A". An
                                    // entry with no '|' makes the index throw
                                    // IndexOutOfRangeException. A later matching entry overwrites
                                    // an earlier one.
                                    giveThis = (tempVal.Value.ToString().Split('|')[1]);
                                }
                            }
                        }
                    }
                }
            }
            return giveThis;
        }

        /// <summary>
        /// Uses the same scan as the legacy Pipe1 getter but looks for the key "Pipe2". "Pipe1"
        /// entries do not contain "Pipe2", so the two getters do not pick up each other's values.
        /// </summary>
        public static string XDATAGetLEGACYAssociatedPipe2Handle(ObjectId objId)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            string giveThis = null;

            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {
                Entity ent = objId.GetObject(OpenMode.ForRead) as Entity;

                using (ResultBuffer rb = ent.GetXDataForApplication(@"Pipe Network Tools"))
                {
                    if (rb == null)
                    {
                        return giveThis;
                    }
                    else
                    {
                        foreach (TypedValue tempVal in rb)
                        {
                            if (tempVal.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                            {
                                if (tempVal.Value.ToString().Contains(@"Pipe2"))
                                {
                                    giveThis = (tempVal.Value.ToString().Split('|')[1]);
                                }
                            }
                        }
                    }
                }
            }
            return giveThis;
        }

        /// <summary>
        /// Uses the same legacy scan for an entry containing "PVIEW" and returns null when there is
        /// no data or no match.
        /// </summary>
        public static string XDATAGetLEGACYAssociatedPVIEWHandle(ObjectId objId)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            string giveThis = null;

            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {
                Entity ent = objId.GetObject(OpenMode.ForRead) as Entity;

                using (ResultBuffer rb = ent.GetXDataForApplication(@"Pipe Network Tools"))
                {
                    if (rb == null)
                    {
                        return giveThis;
                    }
                    else
                    {
                        foreach (TypedValue tempVal in rb)
                        {
                            if (tempVal.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                            {
                                if (tempVal.Value.ToString().Contains(@"PVIEW"))
                                {
                                    giveThis = (tempVal.Value.ToString().Split('|')[1]);
                                }
                            }
                        }
                    }
                }
            }
            return giveThis;
        }

        /// <summary>
        /// Reads the entry containing "COUNT" from the main application name.
        /// </summary>
        public static string XDATAGetAssociatedCounter(ObjectId objId, FlexAppData appData)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            string giveThis = null;

            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {
                // ObjectId.Null returns null before any object is opened; the other getters open
                // objId without this check.
                if (objId != ObjectId.Null)
                {
                    Entity ent = objId.GetObject(OpenMode.ForRead) as Entity;

                    using (ResultBuffer rb = ent.GetXDataForApplication(appData.AppName))
                    {
                        if (rb == null)
                        {
                            return giveThis;
                        }
                        else
                        {
                            foreach (TypedValue tempVal in rb)
                            {
                                if (tempVal.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                                {
                                    if (tempVal.Value.ToString().Contains(@"COUNT"))
                                    {
                                        giveThis = (tempVal.Value.ToString().Split('|')[1]);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    return giveThis;
                }
            }
            return giveThis;
        }

        /// <summary>
        /// Reads the entry containing "SURF" from the main application name. Because the match is a
        /// substring test, any key containing "SURF" qualifies.
        /// </summary>
        public static string XDATAGetAssociatedSurface(ObjectId objId, FlexAppData appData)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            string giveThis = null;

            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {
                Entity ent = objId.GetObject(OpenMode.ForRead) as Entity;

                using (ResultBuffer rb = ent.GetXDataForApplication(appData.AppName))
                {
                    if (rb == null)
                    {
                        return giveThis;
                    }
                    else
                    {
                        foreach (TypedValue tempVal in rb)
                        {
                            if (tempVal.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                            {
                                if (tempVal.Value.ToString().Contains(@"SURF"))
                                {
                                    giveThis = (tempVal.Value.ToString().Split('|')[1]);
                                }
                            }
                        }
                    }
                }
            }
            return giveThis;
        }

        /// <summary>
        /// Reads Pipe1 either from the main name or, when wye is true, from -WyePipe.
        /// </summary>
        public static string XDATAGetAssociatedPipe1Handle(ObjectId objId, bool wye, FlexAppData appData)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            string giveThis = null;

            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {
                Entity ent = objId.GetObject(OpenMode.ForRead) as Entity;
                string checkThis = null;

                // When wye is false, checkThis stays null, and concatenating null leaves
                // appData.AppName unchanged.
                if (wye)
                {
                    checkThis = @"-WyePipe";
                }

                using (ResultBuffer rb = ent.GetXDataForApplication(appData.AppName + checkThis))
                {
                    if (rb == null)
                    {
                        return giveThis;
                    }
                    else
                    {
                        foreach (TypedValue tempVal in rb)
                        {
                            if (tempVal.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                            {
                                if (tempVal.Value.ToString().Contains(@"Pipe1"))
                                {
                                    giveThis = (tempVal.Value.ToString().Split('|')[1]);
                                }
                            }
                        }
                    }
                }
            }
            return giveThis;
        }

        /// <summary>
        /// Reads Pipe2 only from the main name. UpgradeToServiceXData pairs this value with Pipe1
        /// to decide which pipes to migrate.
        /// </summary>
        public static string XDATAGetAssociatedPipe2Handle(ObjectId objId, FlexAppData appData)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            string giveThis = null;

            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {
                Entity ent = objId.GetObject(OpenMode.ForRead) as Entity;

                using (ResultBuffer rb = ent.GetXDataForApplication(appData.AppName))
                {
                    if (rb == null)
                    {
                        return giveThis;
                    }
                    else
                    {
                        foreach (TypedValue tempVal in rb)
                        {
                            if (tempVal.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                            {
                                if (tempVal.Value.ToString().Contains(@"Pipe2"))
                                {
                                    giveThis = (tempVal.Value.ToString().Split('|')[1]);
                                }
                            }
                        }
                    }
                }
            }
            return giveThis;
        }

        /// <summary>
        /// Returns the value that AddServiceXdata stored from its connAdj argument, or null when
        /// the entity has no -WyePipe data.
        /// </summary>
        public static string XDATAGetAssociatedServiceConnAdj(ObjectId objId, FlexAppData appData)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            string giveThis = null;

            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {
                Entity ent = objId.GetObject(OpenMode.ForRead) as Entity;

                using (ResultBuffer rb = ent.GetXDataForApplication(appData.AppName + @"-WyePipe"))
                {
                    if (rb == null)
                    {
                        return giveThis;
                    }
                    else
                    {
                        foreach (TypedValue tempVal in rb)
                        {
                            if (tempVal.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                            {
                                if (tempVal.Value.ToString().Contains(@"ConnAdj"))
                                {
                                    giveThis = (tempVal.Value.ToString().Split('|')[1]);
                                }
                            }
                        }
                    }
                }
            }
            return giveThis;
        }

        /// <summary>
        /// Reads the "PVIEW" entry under the current main name; the legacy getter reads the same
        /// key under "Pipe Network Tools".
        /// </summary>
        public static string XDATAGetAssociatedPVIEWHandle(ObjectId objId, FlexAppData appData)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            string giveThis = null;

            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {
                Entity ent = objId.GetObject(OpenMode.ForRead) as Entity;

                using (ResultBuffer rb = ent.GetXDataForApplication(appData.AppName))
                {                    
                    if (rb == null)
                    {
                        return giveThis;
                    }
                    else
                    {
                        foreach (TypedValue tempVal in rb)
                        {
                            if (tempVal.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                            {
                                if (tempVal.Value.ToString().Contains(@"PVIEW"))
                                {
                                    giveThis = (tempVal.Value.ToString().Split('|')[1]);
                                }
                            }
                        }
                    }
                }
            }
            return giveThis;
        }

        /// <summary>
        /// Returns "n/a" rather than null when the entity has no -PipeSlope data. Every ASCII entry
        /// assigns giveThis, so the last ASCII entry in the buffer decides the result. Example: a
        /// buffer whose only ASCII entry is "PipeSlope|0.02" gives "0.02", while "PipeSlope|" gives
        /// "n/a". A buffer with no ASCII entries returns null.
        /// </summary>
        public static string XDATAGetAssociatedPipeSlope(ObjectId objId, FlexAppData appData)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            ResolveLegacyAppName(objId, appData);
            string giveThis = null;

            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {
                Entity ent = objId.GetObject(OpenMode.ForRead) as Entity;

                using (ResultBuffer rb = ent.GetXDataForApplication(appData.AppName + @"-PipeSlope"))
                {
                    if (rb == null)
                    {
                        giveThis = "n/a";
                        return giveThis;
                    }
                    else
                    {
                        foreach (TypedValue tempVal in rb)
                        {
                            if (tempVal.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                            {
                                if (tempVal.Value.ToString().Contains(@"PipeSlope"))
                                {
                                    string[] splitThis = tempVal.Value.ToString().Split('|');
                                    // When nothing follows the '|', the empty value is reported as
                                    // "n/a".
                                    if (splitThis[1].Length > 0)
                                    {
                                        giveThis = splitThis[1];
                                    }
                                    else
                                    {
                                        giveThis = "n/a";
                                    }
                                }
                                else
                                {
                                    // An ASCII entry without the key resets any earlier match to
                                    // "n/a".
                                    giveThis = "n/a";
                                }
                            }
                        }
                    }
                }
            }
            return giveThis;
        }

        /// <summary>
        /// Reads the entry containing "Method" under AppName+"-Casing". It returns null when that
        /// name has no data or no entry matches.
        /// </summary>
        public static string XDATAGetAssociatedCasingMethod(ObjectId objId, FlexAppData appData)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            string giveThis = null;

            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {
                Entity ent = objId.GetObject(OpenMode.ForRead) as Entity;

                using (ResultBuffer rb = ent.GetXDataForApplication(appData.AppName + @"-Casing"))
                {
                    if (rb == null)
                    {
                        return giveThis;
                    }
                    else
                    {
                        foreach (TypedValue tempVal in rb)
                        {
                            if (tempVal.TypeCode == (int)DxfCode.ExtendedDataAsciiString)
                            {
                                if (tempVal.Value.ToString().Contains(@"Method"))
                                {
                                    giveThis = (tempVal.Value.ToString().Split('|')[1]);
                                }
                            }
                        }
                    }
                }
            }
            return giveThis;
        }
    }
}
