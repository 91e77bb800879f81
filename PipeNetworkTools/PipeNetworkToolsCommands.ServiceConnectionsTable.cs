/*
 * Scans the drawing for service pipes, builds and rebuilds services tables from them, and converts
 * between pipe elevations and depths. GetAllServiceConnections rebuilds the shared
 * ServiceConnections.Connections list from every Civil 3D pipe that passes an XData check, and
 * returns a copy with duplicate connection ids removed. The create command picks connections from
 * that shared list, either all of them or those matching selected pipes. It places a table, writes
 * the chosen services into the table's XData and records the table in
 * ServiceConnections.ServiceTables. The update path reads those services back from tables gathered
 * into the shared PipeNetworkToolsGlobals.acSSet, draws a replacement at the old position and
 * erases the old table. Neither command fills Connections itself, so tables only pick up
 * connections collected before the command runs.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;

using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;

using System.Windows.Forms;


using PipeNetworkToolsApplication = PipeNetworkTools.PipeNetworkToolsApp;


using RaldaTia;
using RaldaTia.Modules;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Table = Autodesk.AutoCAD.DatabaseServices.Table;

using PipeNetworkToolsCore;
using PipeNetworkToolsCore.Objects;
using PNTPaletteSet = PipeNetworkToolsCore.PaletteSets.PaletteSetPipeNetworkTools;

using PipeNetworkTools.Objects;
using PipeNetworkTools.UI;
using System.Runtime.CompilerServices;
using Autodesk.Windows;
using MELMEVEX_AppCoreResources;
using FenviLia;

#endregion

namespace PipeNetworkTools
{
    public partial class PipeNetworkToolsCommands : IExtensionApplication
    {
        // Command-related methods
        internal List<ServiceConnection> GetAllServiceConnections()
        {
            // The static appDataObject is created on first use. Every method here reads appData or
            // settings through it, so each entry point repeats this check.
            if (appDataObject is null)
                appDataObject = new PipeNetworkToolsApplication();
            Settings.SettingsCollection settings = appDataObject.ReadSettings(false);
            var serviceConnectionSetting = (Settings.SettingsServiceConnections)settings.GetSettingsByType(typeof(Settings.SettingsServiceConnections));
            // The shared list is emptied before the scan, so a rescan replaces its contents
            // instead of appending. Anything else holding Connections, such as the palette or the
            // table commands, sees the rebuilt list.
            ServiceConnections.Connections.Clear();

            {
                Document sourceDoc = Application.DocumentManager.CurrentDocument;
                // The transaction is disposed without a Commit, which aborts it. Nothing opened
                // through it during the scan is kept.
                using (sourceDoc.Database.TransactionManager.StartTransaction())
                {
                    Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr;
                    // Matching the DXF entity name AECC_PIPE limits SelectAll to Civil 3D pipe
                    // entities anywhere in the drawing, without prompting the user.
                    TypedValue[] pipeSelectionFilterArray = new TypedValue[1] { new TypedValue(Convert.ToInt32(DxfCode.Start), "AECC_PIPE") };
                    SelectionFilter selectionFilter = new SelectionFilter(pipeSelectionFilterArray);

                    psr = sourceDoc.Editor.SelectAll(selectionFilter);

                    // If the drawing has no pipes, or the selection fails, Connections stays empty
                    // and the method returns an empty list.
                    if (psr.Status == PromptStatus.OK)
                    {
                        foreach (ObjectId objectId in psr.Value.GetObjectIds())
                        {
                            // Only pipes that pass this XData check become connections. All other
                            // pipes are ignored.
                            if (objectId != ObjectId.Null && GenPipeNetworkFunctions.CheckForXData(objectId, false, true, false, false, false, appDataObject.appData))
                            {
                                // The service pipe's XData holds the handle of the associated
                                // pipe, which is resolved to an ObjectId in the scanned drawing and used as the
                                // connection's property id.
                                ObjectId propertyId = GenACADFunctions.GetObjectIdFromHandle(GenPipeNetworkFunctions.XDATAGetAssociatedPipe1Handle(objectId, true, appDataObject.appData), sourceDoc.Database);
                                ObjectId svcId = objectId;
                                ServiceConnection serviceConnection = new ServiceConnection(propertyId, svcId, settings, appDataObject.appData);
                                ServiceConnections.Connections.Add(serviceConnection);
                            }
                        }
                        // Sorting uses ServiceConnection's own comparison, so the list and the
                        // returned copy follow that order.
                        ServiceConnections.Connections.Sort();
                    }
                }
            }
            // The result keeps the first connection for each ConnectionId and preserves the sorted
            // order, while the shared Connections list still holds every entry. For example, ids
            // A, B, A in Connections produce A, B here.
            List<ServiceConnection> serviceConnectionList = new List<ServiceConnection>();
            foreach (ServiceConnection serviceConnection in ServiceConnections.Connections)
            {
                bool foundMatch = false;
                foreach (ServiceConnection matchServiceConnection in serviceConnectionList)
                {
                    if (matchServiceConnection.ConnectionId == serviceConnection.ConnectionId)
                        foundMatch = true;
                }
                if (!foundMatch)
                    serviceConnectionList.Add(serviceConnection);
            }
            return serviceConnectionList;
        }

        // Events
        public void ConnectionModified(object sender, PipeNetworkEventArgs e)
        {
            // Both table events refresh the service connections palette. Any exception from the
            // refresh is swallowed, so it never reaches the code that raised the event. Every
            // other change kind is ignored.
            switch (e.Change)
            {
                case EventMods.TablePlaced:
                    {
                        try { UpdateServiceConnectionsPalette(); }
                        catch (System.Exception) { }
                        break;
                    }

                case EventMods.TableUpdated:
                    {
                        try { UpdateServiceConnectionsPalette(); }
                        catch (System.Exception) { }
                        break;
                    }
            }
        }

        // Command-related methods
        [CommandMethod("MELMEVEX_ServiceManager", CommandFlags.NoUndoMarker)]
        public static void ServiceManagerCommand()
        {
            if (appDataObject is null)
                appDataObject = new PipeNetworkToolsApplication();

            // GetLicense takes appData by ref, so later code uses whatever appData holds after the
            // license check.
            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData) == true)
            {
                Settings.SettingsCollection settingsCollection = appDataObject.ReadSettings(false);
                PNTPaletteSet.ShowPNTPalette(appDataObject.SlopeCatalogPath);
                // The connection manager is shown with whatever Connections holds right now. This
                // command does not rescan the drawing.
                PNTPaletteSet.ChangeConnectionManagerVisibility(true, ServiceConnections.Connections);
            }
        }

        [CommandMethod("MELMEVEX_ServicesTable", CommandFlags.UsePickSet)]
        public void CreateServicesTableCommand()
        {
            // The document, editor and database all come from the active MDI document. The
            // transaction opened below therefore works on the same drawing the prompts run in.
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor acEd = Application.DocumentManager.MdiActiveDocument.Editor;
            Database acCurDb = Application.DocumentManager.MdiActiveDocument.Database;

            if (appDataObject is null)
                appDataObject = new PipeNetworkToolsApplication();

            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData) == true)
            {
                Settings.SettingsCollection settingsCollection = appDataObject.ReadSettings(false);
                var serviceConnectionSetting = (Settings.SettingsServiceConnections)settingsCollection.GetSettingsByType(typeof(Settings.SettingsServiceConnections));
                var serviceTableSetting = (Settings.SettingsServicesTable)settingsCollection.GetSettingsByType(typeof(Settings.SettingsServicesTable));
                // Missing settings sections are created with defaults and placed into the
                // collection, so the save at the end of the command writes them out.
                if (serviceTableSetting is null)
                {
                    serviceTableSetting = new Settings.SettingsServicesTable();
                    settingsCollection.ReplaceSettings(serviceTableSetting);
                }
                if (serviceConnectionSetting is null)
                {
                    serviceConnectionSetting = new Settings.SettingsServiceConnections();
                    settingsCollection.ReplaceSettings(serviceConnectionSetting);
                }
                // The top-level prompt offers Create, Update and Exit, and Create is the default.
                PromptKeywordOptions optionsPromptConnections = new PromptKeywordOptions("")
                {
                    Keywords =
                    {
                        RaldaTia.Localization.Keywords.KeywordCreate, 
                        RaldaTia.Localization.Keywords.KeywordUpdate, 
                        RaldaTia.Localization.Keywords.KeywordExit
                    },
                    AllowNone = false
                };
                optionsPromptConnections.Keywords.Default = RaldaTia.Localization.Keywords.KeywordCreate;
                var promptConnectionsResult = acDoc.Editor.GetKeywords(optionsPromptConnections);
                if (promptConnectionsResult.Status == PromptStatus.OK)
                {
                    // An empty answer only prints the cancel message. None of the branches below
                    // match it, and the method falls through to the settings save.
                    if (promptConnectionsResult.StringResult == "")
                        acEd.WriteMessage(Environment.NewLine + RaldaTia.Localization.StringResources.CommandCancelled);
                    if (promptConnectionsResult.StringResult == RaldaTia.Localization.Keywords.KeywordCreate)
                    {
                        // Entities opened through this open-close transaction are used for reading
                        // pipe types while the selection is built.
                        using (Transaction acTrans = acCurDb.TransactionManager.StartOpenCloseTransaction())
                        {
                            bool processSelectedServices = false;
                            bool getServicesSelection = false;
                            // The loop repeats until All or Multiple is chosen. Settings opens the
                            // dialog and asks again, and any other typed text also asks again. An
                            // empty answer breaks out with both flags still false, so no
                            // connections are selected and the "no services selected" message is
                            // printed.
                            while (!(processSelectedServices | getServicesSelection))
                            {
                                PromptKeywordOptions optionsPrompt = new PromptKeywordOptions("");
                                optionsPrompt.AllowArbitraryInput = true;
                                optionsPrompt.Message = Environment.NewLine + RaldaTia.Localization.PromptStrings.PromptChooseSelectionMode + ": ";
                                optionsPrompt.Keywords.Add(RaldaTia.Localization.Keywords.KeywordAll);
                                optionsPrompt.Keywords.Add(RaldaTia.Localization.Keywords.KeywordMultiple);
                                optionsPrompt.Keywords.Add(RaldaTia.Localization.Keywords.KeywordSettings);
                                // The last stored keyword becomes the default if it is still in
                                // the list. Otherwise the first keyword, All, is the default.
                                if (GenSelectionPrompts.CheckKeyWordListForValue(optionsPrompt.Keywords, serviceTableSetting.Keyword) == true)
                                    optionsPrompt.Keywords.Default = serviceTableSetting.Keyword;
                                else
                                    optionsPrompt.Keywords.Default = optionsPrompt.Keywords[0].DisplayName;
                                optionsPrompt.AllowNone = false;
                                var promptResult = acDoc.Editor.GetKeywords(optionsPrompt);
                                if (promptResult.StringResult == "")
                                {
                                    acEd.WriteMessage(Environment.NewLine + RaldaTia.Localization.StringResources.NoSelectionCancel);
                                    break;
                                }
                                else if (promptResult.StringResult == RaldaTia.Localization.Keywords.KeywordAll)
                                {
                                    // The chosen keyword is stored on the settings and saved at
                                    // the end, so it becomes next run's default.
                                    serviceTableSetting.Keyword = promptResult.StringResult;
                                    processSelectedServices = true;
                                    getServicesSelection = false;
                                }
                                else if (promptResult.StringResult == RaldaTia.Localization.Keywords.KeywordMultiple)
                                {
                                    serviceTableSetting.Keyword = promptResult.StringResult;
                                    processSelectedServices = false;
                                    getServicesSelection = true;
                                }
                                else if (promptResult.StringResult == RaldaTia.Localization.Keywords.KeywordSettings)
                                    DialogHelper.ShowSettings(settingsCollection, serviceTableSetting.GetType());
                            }

                            List<ServiceConnection> selectedConnections = new List<ServiceConnection>();

                            ObjectIdCollection svcSelection = new ObjectIdCollection();
                            if (processSelectedServices == true)
                                selectedConnections = ServiceConnections.Connections;
                            if (getServicesSelection == true)
                            {
                                Editor acSSPrompt = Application.DocumentManager.MdiActiveDocument.Editor;
                                PromptSelectionResult selectionResult = null;
                                // Get Selection
                                selectionResult = acSSPrompt.SelectImplied();
                                if (selectionResult.Status == PromptStatus.OK)
                                {
                                    acSSPrompt.WriteMessage(Environment.NewLine + string.Format((selectionResult.Value.Count == 1) ? RaldaTia.Localization.MessageStrings.MessageObjectSelectedCountSingle : RaldaTia.Localization.MessageStrings.MessageObjectSelectedCountMultiple, selectionResult.Value.Count));

                                    // Step through the returned ObjectIds
                                    foreach (ObjectId entId in selectionResult.Value.GetObjectIds())
                                    {
                                        // The test compares exact runtime types, so only objects
                                        // whose type is exactly Pipe are considered.
                                        if ((acTrans.GetObject(entId, OpenMode.ForRead) as Entity).GetType() == typeof(Autodesk.Civil.DatabaseServices.Pipe))
                                        {
                                            if (GenPipeNetworkFunctions.CheckForXData(entId, false, true, false, false, false, appDataObject.appData))
                                                svcSelection.Add(entId);
                                        }
                                    }
                                }
                                else
                                {
                                    ObjectId[] emptySet = null;
                                    // The pickfirst set is cleared before prompting. The filter
                                    // then accepts only pipes carrying XData registered under
                                    // AppName followed by "-PipeSlope".
                                    acSSPrompt.SetImpliedSelection(emptySet);
                                    PromptSelectionOptions selectionOptions = new PromptSelectionOptions();
                                    selectionOptions.MessageForAdding = Environment.NewLine + RaldaTia.Localization.PromptStrings.PromptSelectServicePipes + ": ";
                                    TypedValue[] pipeSelectionFilterArray = new TypedValue[2] { new TypedValue(Convert.ToInt32(DxfCode.Start), "AECC_PIPE"), new TypedValue(Convert.ToInt32(DxfCode.ExtendedDataRegAppName), appDataObject.appData.AppName + "-PipeSlope") };
                                    SelectionFilter selectionFilter = new SelectionFilter(pipeSelectionFilterArray);
                                    PromptSelectionResult promptSelectionResult = acSSPrompt.GetSelection(selectionOptions, selectionFilter);

                                    if (promptSelectionResult.Status == PromptStatus.OK)
                                    {
                                        acSSPrompt.WriteMessage(Environment.NewLine + string.Format((promptSelectionResult.Value.Count == 1) ? RaldaTia.Localization.MessageStrings.MessageObjectSelectedCountSingle : RaldaTia.Localization.MessageStrings.MessageObjectSelectedCountMultiple, promptSelectionResult.Value.Count));
                                        // An empty selection aborts the transaction and returns at
                                        // once. This also skips the settings save at the end of
                                        // the method, so the keyword chosen in this run is not
                                        // saved.
                                        if (promptSelectionResult.Value.Count == 0)
                                        {
                                            acEd.WriteMessage(Environment.NewLine + RaldaTia.Localization.MessageStrings.MessageServiceTableNoServicesSelectedExiting);
                                            acTrans.Abort();
                                            return;
                                        }
                                        foreach (ObjectId entId in promptSelectionResult.Value.GetObjectIds())
                                            svcSelection.Add(entId);
                                    }
                                }
                                // Each selected pipe is matched to the first connection whose
                                // ServicePipeId equals it. Pipes absent from the shared list, for
                                // example when no scan has run, are silently dropped.
                                foreach (ObjectId oId in svcSelection)
                                {
                                    if (ServiceConnections.Connections.Where(x => x.ServicePipeId == oId).Count() > 0)
                                        selectedConnections.Add(ServiceConnections.Connections.Where(x => x.ServicePipeId == oId).First());
                                }
                            }
                            if (selectedConnections.Count > 0)
                            {
                                // A null id from CreateServicesTable leaves nothing to tag or
                                // track. In that case the method continues straight to the commit.
                                ObjectId tableId = ServiceConnections.CreateServicesTable(selectedConnections, serviceTableSetting, appDataObject.appData);
                                if (!(tableId.IsNull))
                                {
                                    // The services stored in the table's XData are what
                                    // UpdateServicesTableCommand later reads back to rebuild this
                                    // table.
                                    GenACADFunctions.XDATAAddServicesToTable(tableId, selectedConnections, appDataObject.appData);
                                    ServiceConnections.ServiceTables.Add(tableId);
                                }
                            }
                            else
                                acEd.WriteMessage(Environment.NewLine + RaldaTia.Localization.MessageStrings.MessageServiceTableNoServicesSelectedExiting);
                            acTrans.Commit();
                        }
                    }
                    // Update runs the prompting variant, which opens its own transaction and saves
                    // settings itself. This method then saves its own collection afterwards.
                    if (promptConnectionsResult.StringResult == RaldaTia.Localization.Keywords.KeywordUpdate)
                        UpdateServicesTableCommand(false);
                    if (promptConnectionsResult.StringResult == RaldaTia.Localization.Keywords.KeywordExit)
                        acEd.WriteMessage(Environment.NewLine + RaldaTia.Localization.StringResources.CommandCancelled);
                }

                serviceTableSetting.Keyword = serviceTableSetting.Keyword;
                // The settings are saved whatever the keyword prompt returned, including a
                // cancelled prompt. The only exception is the early return on an empty selection.
                settingsCollection.ReplaceSettings(serviceTableSetting);
                Settings.GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
            }
            else
                acEd.WriteMessage(Environment.NewLine + RaldaTia.Localization.StringResources.NoLicense);
        }

        /// <summary>
        /// This method rebuilds services tables from the service handles stored in their XData.
        /// When updateAll is true it skips the prompt and processes every tagged table in the
        /// drawing. Otherwise the user chooses All or Multiple. The tables to process always come
        /// from the shared PipeNetworkToolsGlobals.acSSet.
        /// </summary>
        public static void UpdateServicesTableCommand(bool updateAll = false)
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor acEd = Application.DocumentManager.MdiActiveDocument.Editor;
            Database acCurDb = Application.DocumentManager.MdiActiveDocument.Database;


            if (appDataObject is null)
                appDataObject = new PipeNetworkToolsApplication();

            if (Globals.FlexAppProgram.GetLicense(ref appDataObject.appData) == true)
            {
                Settings.SettingsCollection settingsCollection = appDataObject.ReadSettings(false);
                var serviceTableSetting = (Settings.SettingsServicesTable)settingsCollection.GetSettingsByType(typeof(Settings.SettingsServicesTable));
                if (serviceTableSetting is null)
                    serviceTableSetting = new Settings.SettingsServicesTable();

                // Tables are processed only when this flag is set by a successful table gathering.
                // A stale acSSet from an earlier command is then ignored.
                bool validTableCount = false;
                using (Transaction acTrans = acDoc.TransactionManager.StartTransaction())
                {
                    List<Handle> serviceHandles = new List<Handle>();

                    if (!updateAll)
                    {
                        PromptKeywordOptions optionsPrompt = new PromptKeywordOptions("");
                        optionsPrompt.Message = Environment.NewLine + RaldaTia.Localization.PromptStrings.PromptChooseSelectionMode + ": ";
                        optionsPrompt.Keywords.Add(RaldaTia.Localization.Keywords.KeywordAll);
                        optionsPrompt.Keywords.Add(RaldaTia.Localization.Keywords.KeywordMultiple);
                        if (GenSelectionPrompts.CheckKeyWordListForValue(optionsPrompt.Keywords, serviceTableSetting.Keyword) == true)
                            optionsPrompt.Keywords.Default = serviceTableSetting.Keyword;
                        else
                            optionsPrompt.Keywords.Default = optionsPrompt.Keywords[0].DisplayName;
                        optionsPrompt.AllowNone = false;
                        var promptResult = acDoc.Editor.GetKeywords(optionsPrompt);
                        if (promptResult.StringResult == RaldaTia.Localization.Keywords.KeywordAll)
                        {
                            serviceTableSetting.Keyword = promptResult.StringResult;
                            // GetAllServiceTables stores the found tables in the shared acSSet and
                            // reports whether it found any.
                            validTableCount = GetAllServiceTables();
                            serviceTableSetting.Keyword = promptResult.StringResult;
                        }
                        if (promptResult.StringResult == RaldaTia.Localization.Keywords.KeywordMultiple)
                        {
                            serviceTableSetting.Keyword = promptResult.StringResult;
                            // The decision rests only on acSSet after PickFirst returns. A null or
                            // empty set leaves validTableCount false.
                            PipeCrossingLabels.PickFirst();
                            if (!(PipeNetworkToolsCore.PipeNetworkToolsGlobals.acSSet is null))
                            {
                                if (PipeNetworkToolsCore.PipeNetworkToolsGlobals.acSSet.Count > 0)
                                    validTableCount = true;
                            }
                            serviceTableSetting.Keyword = promptResult.StringResult;
                        }
                    }
                    else
                        validTableCount = GetAllServiceTables();

                    // Any answer other than All or Multiple leaves validTableCount false. If
                    // acSSet still holds an earlier set, the loop is skipped and the "0 tables
                    // updated" message is still printed.
                    if (!(PipeNetworkToolsCore.PipeNetworkToolsGlobals.acSSet is null))
                    {
                        int updatedTables = 0;
                        // The non-short-circuit & evaluates both sides. This is harmless here,
                        // because acSSet was checked for null just above.
                        if (validTableCount & PipeNetworkToolsCore.PipeNetworkToolsGlobals.acSSet.Count > 0)
                        {
                            foreach (ObjectId svcTableId in PipeNetworkToolsCore.PipeNetworkToolsGlobals.acSSet.GetObjectIds())
                            {
                                // GetObject without an explicit transaction uses the top
                                // transaction started above. Only objects whose exact type is
                                // Table are processed.
                                if (svcTableId != ObjectId.Null && (svcTableId.GetObject(OpenMode.ForRead) as Entity).GetType() == typeof(Table))
                                {
                                    // The handles identify service pipes. They are matched against
                                    // ServicePipeId.Handle in the shared Connections list, which
                                    // must be filled for anything to match.
                                    serviceHandles = GenACADFunctions.XDATAGetServicesFromTable(svcTableId, appDataObject.appData);
                                    if (serviceHandles.Count > 0)
                                    {
                                        List<ServiceConnection> selectedConnections = new List<ServiceConnection>();
                                        foreach (Handle handle in serviceHandles)
                                        {
                                            // A handle stored on the table that matches no
                                            // service pipe in ServiceConnections.Connections is
                                            // skipped, for example after the pipe was deleted or
                                            // the connections were not collected.
                                            if (ServiceConnections.Connections.Where(x => x.ServicePipeId.Handle == handle).Count() > 0)
                                                selectedConnections.Add(ServiceConnections.Connections.Where(x => x.ServicePipeId.Handle == handle).First());
                                        }
                                        Table svcTable = acTrans.GetObject(svcTableId, OpenMode.ForRead) as Table;
                                        if (svcTable != null && selectedConnections.Count > 0)
                                        {
                                            // The new table is created at the old table's position
                                            // before the old one is touched. If creation returns a
                                            // null id, the old table stays as it was.
                                            ObjectId tableId = ServiceConnections.CreateServicesTable(selectedConnections, serviceTableSetting, appDataObject.appData, svcTable.Position);
                                            if (tableId != ObjectId.Null)
                                            {
                                                GenACADFunctions.XDATAAddServicesToTable(tableId, selectedConnections, appDataObject.appData);
                                                // ServiceTables swaps the old id for the new one, so
                                                // it keeps tracking one entry per rebuilt table.
                                                ServiceConnections.ServiceTables.Add(tableId);
                                                ServiceConnections.ServiceTables.Remove(svcTable.ObjectId);
                                                // The table was opened ForRead, so it must be
                                                // upgraded to write before Erase can be called.
                                                svcTable.UpgradeOpen();
                                                svcTable.Erase();
                                                updatedTables++;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The singular message is used only when the count is exactly 1. Zero, for
                        // example, uses the plural form.
                        acEd.WriteMessage(Environment.NewLine + string.Format((updatedTables == 1) ? RaldaTia.Localization.MessageStrings.MessageServiceTableUpdatedSingle : RaldaTia.Localization.MessageStrings.MessageServiceTableUpdatedMultiple, updatedTables));
                    }

                    // The transaction is committed before settings are saved, so a failing save
                    // cannot roll back the rebuilt tables.
                    acTrans.Commit();
                    serviceTableSetting.Keyword = serviceTableSetting.Keyword;
                    settingsCollection.ReplaceSettings(serviceTableSetting);
                    Settings.GenSettingsFunctions.SaveSettings(appDataObject.appData, settingsCollection);
                }
            }
            else
                acEd.WriteMessage(Environment.NewLine + RaldaTia.Localization.StringResources.NoLicense);
        }

        /// <summary>
        /// Selects every ACAD_TABLE in the drawing that carries XData registered under exactly
        /// AppName, which is the tag used on services tables. On success the shared acSSet is
        /// replaced and true is returned. On failure acSSet keeps its earlier value and false is
        /// returned. The method relies on appDataObject already being set, which its only caller
        /// here does first.
        /// </summary>
        private static bool GetAllServiceTables()
        {
            Editor acEd = Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] svcTableSelectionFilterArray = new TypedValue[2] { new TypedValue(Convert.ToInt32(DxfCode.Start), "ACAD_TABLE"), new TypedValue(Convert.ToInt32(DxfCode.ExtendedDataRegAppName), appDataObject.appData.AppName) };
            SelectionFilter selectionFilter = new SelectionFilter(svcTableSelectionFilterArray);
            PromptSelectionResult psr = acEd.SelectAll(selectionFilter);
            if (psr.Status == PromptStatus.OK)
            {
                PipeNetworkToolsCore.PipeNetworkToolsGlobals.acSSet = psr.Value;
                return true;
            }
            return false;
        }

        #region Event Methods

        /// <summary>
        /// A handler is added on each call, so calling this twice without a stop delivers every
        /// event twice.
        /// </summary>
        static void StartPointMonitor(Editor ed)
        {
            ed.PointMonitor += new PointMonitorEventHandler(ed_PointMonitor);
        }

        static void StopPointMonitor(Editor ed)
        {
            // Removal works with a fresh delegate because delegates to the same static method
            // compare equal. Each call removes one subscription.
            ed.PointMonitor -= new PointMonitorEventHandler(ed_PointMonitor);
        }

        static void ed_PointMonitor(object sender, PointMonitorEventArgs e)
        {
            // The computed cursor point is stored in the shared m_cursorPos field on every pointer
            // move while monitoring is active.
            m_cursorPos = e.Context.ComputedPoint;
        }
        #endregion

        /// <summary>
        /// Returns a depth below rimElev, measured to the pipe point selected by alignMode.
        /// Circular pipes use InnerDiameterOrWidth and all other shapes use InnerHeight. A NaN rim
        /// becomes -10000, and any mode other than Nominal, Inward or InwardUp returns 0. For
        /// example, with rim 100, pipeElev 95 and inner diameter 0.6, Nominal gives 5, Inward gives
        /// 100-95-0.3=4.7 and InwardUp gives 5.3.
        /// </summary>
        public static double ComputePipeElevation(Autodesk.Civil.DatabaseServices.Pipe pipe, double rimElev, double pipeElev, Settings.Enums.AlignMode alignMode)
        {
            if (double.IsNaN(rimElev))
                rimElev = -10000;
            double depth = 0d;
            if (pipe.CrossSectionalShape == Autodesk.Civil.DatabaseServices.SweptShapeType.Circular)
            {
                // pipe structure location nominal, going down
                if (alignMode == Settings.Enums.AlignMode.Nominal)
                    depth = rimElev - pipeElev;
                // pipe structure location inward, going down
                if (alignMode == Settings.Enums.AlignMode.Inward)
                    depth = rimElev - pipeElev - (pipe.InnerDiameterOrWidth / 2);
                // pipe structure location inward, going up
                if (alignMode == Settings.Enums.AlignMode.InwardUp)
                    depth = rimElev - pipeElev + pipe.InnerDiameterOrWidth / 2;
            }
            else
            {
                // pipe structure location nominal, going down
                if (alignMode == Settings.Enums.AlignMode.Nominal)
                    depth = rimElev - pipeElev;
                // pipe structure location (invert) inward, going down
                if (alignMode == Settings.Enums.AlignMode.Inward)
                    depth = rimElev - pipeElev - (pipe.InnerHeight / 2);
                // pipe structure location (invert) inward, going up
                if (alignMode == Settings.Enums.AlignMode.InwardUp)
                    depth = rimElev - pipeElev + pipe.InnerHeight / 2;
            }
            return depth;
        }
        /// <summary>
        /// Reverses ComputePipeElevation, turning a depth below rimElev back into an elevation. It
        /// also handles Outward and OutwardUp, which add WallThickness. There is no NaN handling
        /// for rimElev, and an unhandled mode returns 0. For example, with rim 100, depth 4.7,
        /// inner diameter 0.6 and wall 0.05, Inward gives 100-(4.7+0.3)=95 and Outward gives 94.95.
        /// </summary>
        public static double ComputeNewPipeElevation(Autodesk.Civil.DatabaseServices.Pipe pipe, double rimElev, double depth, Settings.Enums.AlignMode alignMode)
        {
            double pipeElev = 0d;
            if (pipe.CrossSectionalShape == Autodesk.Civil.DatabaseServices.SweptShapeType.Circular)
            {
                // pipe structure location nominal, going down
                if (alignMode == Settings.Enums.AlignMode.Nominal)
                    pipeElev = rimElev - depth;
                // pipe structure location outward, going down
                if (alignMode == Settings.Enums.AlignMode.Outward)
                    pipeElev = rimElev - (depth + pipe.InnerDiameterOrWidth / 2 + pipe.WallThickness);
                // pipe structure location inward, going down
                if (alignMode == Settings.Enums.AlignMode.Inward)
                    pipeElev = rimElev - (depth + pipe.InnerDiameterOrWidth / 2);
                // pipe structure location outward, going up
                if (alignMode == Settings.Enums.AlignMode.OutwardUp)
                    pipeElev = rimElev - depth + pipe.InnerDiameterOrWidth / 2 + pipe.WallThickness;
                // pipe structure location inward, going up
                if (alignMode == Settings.Enums.AlignMode.InwardUp)
                    pipeElev = rimElev - depth + pipe.InnerDiameterOrWidth / 2;
            }
            else
            {
                // pipe structure location nominal, going down
                if (alignMode == Settings.Enums.AlignMode.Nominal)
                    pipeElev = rimElev - depth;
                // pipe structure location outward, going down
                if (alignMode == Settings.Enums.AlignMode.Outward)
                    pipeElev = rimElev - (depth + pipe.InnerHeight / 2 + pipe.WallThickness);
                // pipe structure location inward, going down
                if (alignMode == Settings.Enums.AlignMode.Inward)
                    pipeElev = rimElev - (depth + pipe.InnerHeight / 2);
                // pipe structure location outward, going up
                if (alignMode == Settings.Enums.AlignMode.OutwardUp)
                    pipeElev = rimElev - depth + pipe.InnerHeight / 2 + pipe.WallThickness;
                // pipe structure location inward, going up
                if (alignMode == Settings.Enums.AlignMode.InwardUp)
                    pipeElev = rimElev - depth + pipe.InnerHeight / 2;
            }
            return pipeElev;
        }
    }
}
