/*
 * Each command opens with the same gate: it encrypts the expected API name, passes the result to a
 * worker method, and the worker decrypts it and continues only if it matches. The two window
 * commands and the test command then check that the drawing has pipe networks and build a view
 * model from the Civil 3D parts lists. The window commands show a modeless window, the update
 * command re-runs the service connections on the selected pipes or structures, and the toggle
 * command flips the erase prompt flag. The update, window and delete paths do their work inside a
 * database transaction while holding the EraseOverrule lock.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;
using MELMEVEX_AppCoreResources.Api;
using static MELMEVEX_Core.Modules.ExternalApiCodes;
using RaldaTia.Localization;
using RenvaLia.Extensions.AutoCAD;
using RenvaLia.Extensions.Civil3D;
using RenvaLia.ServiceConnections;
using RenvaLia.ServiceConnections.Models;
using RenvaLia.Services;
using RenvaLia.Utilities;
using ObroTia.Alias;
using ZalteVia.ViewModels;
using ZalteVia.Views;
using SCSettings.Enums;
using PipeNetworkTools;
using System;
using System.Collections.Generic;
using System.Linq;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace RenvaLia.Command
{
    public static class ServiceConnections
    {
        //This command just runs the RunCommand method below, but passes in the required ApiLicense for you during debugging
        [CommandMethod("ServiceConnections")]
        public static void RunCommandDebug()
        {
            // Builds the same encrypted token that RunCommand decrypts, so the comparison there
            // succeeds when the command is started from AutoCAD.
            var apiLicense = (ExternalApiName).Encrypt(true, ExteralApiEncryption);
            RunCommand(apiLicense);
        }

        //This command runs the Service Connections command for Pipe Network Tools
        public static void RunCommand(string apiLicense)
        {
            // Decrypting with the same flag and key used to encrypt gives back the plain name,
            // which is then compared as an exact, case-sensitive string.
            var apiLicenseDecrypted = apiLicense.Decrypt(true, ExteralApiEncryption);

            // A token that does not match ends the command silently, with no message and before
            // any drawing access.
            if (apiLicenseDecrypted != ExternalApiName)
            {
                return;
            }

            // Without pipe networks there is nothing to link, so the user gets a message and no
            // window opens.
            if (PipeNetworkTools.UI.GenPipeNetworkFunctions.CheckForPipeNetworks() == false)
            {
                Utils.WriteMessage(StringResources.NoPipeNetworksInDrawing);
                return;
            }

            // The shared app data object is created on first use only; later runs reuse the
            // existing instance.
            if (PipeNetworkToolsCommands.appDataObject == null)
                PipeNetworkToolsCommands.appDataObject = new PipeNetworkToolsApp();

            var activeDoc = Application.DocumentManager.MdiActiveDocument;
            var db = activeDoc.Database;

            try
            {
                // If an exception escapes this block, the transaction is disposed without Commit,
                // so its changes are discarded.
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    // The lock is disposed before the transaction because the using blocks nest,
                    // so it covers all of the UI setup and the commit.
                    using (EraseOverrule.GetLock())
                    {
                        //Get some required variables for the ui
                        var doc = CivilApplication.ActiveDocument;
                        // The parts lists are read once here and handed to the view model, so the
                        // window works from the lists present when the command starts.
                        var partsLists = doc.GetPartsLists();

                        // The view model receives new service instances and does not share them
                        // with other commands.
                        var vm =
                            new VmServiceConnections(
                                new ServiceConnectionService(),
                                new ServiceConnectionsLinkingService(),
                                partsLists
                            );

                        var wnd =
                            new ServiceConnectionsWindow
                            (
                                vm
                            );

                        // Storing the window in a static property keeps it reachable after this
                        // method returns.
                        SelleNorApp.ServiceConnectionsWindow = wnd;

                        // The window is modeless and owned by the AutoCAD main window, so this
                        // call returns while the window stays open.
                        Utils.ShowModelessWindow(Application.MainWindow.Handle, wnd);

                        // The commit happens right after the window is shown, so the transaction
                        // covers only the setup and not later edits made through the window.
                        tr.Commit();
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Failures are reported twice: the full exception goes to the debug output, and
                // only the message goes to the user, tagged with the method name.
                Utils.WriteDebugMessage(ex, "", "RunCommand");
                Utils.WriteErrorMessage(ex.Message, "RunCommand");
            }
        }

        //This command just runs the RunManagerCommand method below, but passes in the required ApiLicense for you during debugging
        [CommandMethod("ServiceConnectionsManager")]
        public static void RunManagerCommandDebug()
        {
            var apiLicense = (ExternalApiName).Encrypt(true, ExteralApiEncryption);
            RunManagerCommand(apiLicense);
        }

        //This command runs the Service Connections Manager command for Pipe Network Tools
        public static void RunManagerCommand(string apiLicense)
        {
            // Same token check as RunCommand; a mismatch returns without any message.
            var apiLicenseDecrypted = apiLicense.Decrypt(true, ExteralApiEncryption);

            if (apiLicenseDecrypted != ExternalApiName)
            {
                return;
            }

            if (PipeNetworkTools.UI.GenPipeNetworkFunctions.CheckForPipeNetworks() == false)
            {
                Utils.WriteMessage(StringResources.NoPipeNetworksInDrawing);
                return;
            }

            if (PipeNetworkToolsCommands.appDataObject == null)
                PipeNetworkToolsCommands.appDataObject = new PipeNetworkToolsApp();

            var activeDoc = Application.DocumentManager.MdiActiveDocument;
            var db = activeDoc.Database;

            try
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    using (EraseOverrule.GetLock())
                    {
                        //Get some required variables for the ui
                        var doc = CivilApplication.ActiveDocument;
                        var partsLists = doc.GetPartsLists();

                        // The manager view model takes the same three inputs as the
                        // single-connection view model, but it drives the manager window.
                        var vm =
                            new VmServiceConnectionsManager(
                                new ServiceConnectionService(),
                                new ServiceConnectionsLinkingService(),
                                partsLists
                            );

                        var wnd =
                            new ServiceConnectionsManagerWindow
                            (
                                vm
                            );

                        // Kept in its own static property, separate from the main window, so both
                        // windows can be open and tracked at once.
                        SelleNorApp.ServiceConnectionsManagerWindow = wnd;

                        Utils.ShowModelessWindow(Application.MainWindow.Handle, wnd);

                        tr.Commit();
                    }
                }
            }
            catch (System.Exception ex)
            {
                Utils.WriteDebugMessage(ex, "", "RunManagerCommand");
                Utils.WriteErrorMessage(ex.Message, "RunManagerCommand");
            }
        }

        //This command just runs the RunUpdateCommand method below, but passes in the required ApiLicense for you during debugging
        [CommandMethod("ServiceConnectionsUpdate")]
        public static void RunUpdateCommandDebug()
        {
            var apiLicense = (ExternalApiName).Encrypt(true, ExteralApiEncryption);
            RunUpdateCommand(apiLicense);
        }

        //This command updates the service connections of the selected pipes or structures
        public static void RunUpdateCommand(string apiLicense)
        {
            // This command skips the pipe network check; a selection that contains no pipes or
            // structures is handled later by the empty-selection return.
            var apiLicenseDecrypted = apiLicense.Decrypt(true, ExteralApiEncryption);

            if (apiLicenseDecrypted != ExternalApiName)
            {
                return;
            }

            if (PipeNetworkToolsCommands.appDataObject == null)
                PipeNetworkToolsCommands.appDataObject = new PipeNetworkToolsApp();

            var activeDoc = Application.DocumentManager.MdiActiveDocument;
            var db = activeDoc.Database;
            // The editor is needed here because this command prompts for a selection instead of
            // opening a window.
            var ed = activeDoc.Editor;

            try
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    using (EraseOverrule.GetLock())
                    {
                        //Get some required variables for the ui
                        var doc = CivilApplication.ActiveDocument;
                        var partsLists = doc.GetPartsLists();

                        // The view model is built only for its Settings, which are passed to each
                        // service connection rebuilt below.
                        var vm =
                            new VmServiceConnections(
                                new ServiceConnectionService(),
                                new ServiceConnectionsLinkingService(),
                                partsLists
                            );

                        // Prompts the user to select pipes or structures and returns their object
                        // ids.
                        var objIds =
                            ed.GetPipesOrStructures(UIStringsAlias.ServiceConnectionsUpdatePrompt);

                        // Returning here disposes the lock and the transaction without a commit,
                        // and the final done message is not written.
                        if (objIds.Count == 0)
                        {
                            return;
                        }

                        // Each call fills an out list with the ids stored under one of the three
                        // custom, slope or elevation keys.
                        ServiceConnectionsLinkingService.GetServiceConnectionsIdsFromDrawing("ServiceConnCustomKey",
                            out var customServConnIds);

                        ServiceConnectionsLinkingService.GetServiceConnectionsIdsFromDrawing("ServiceConnSlopeKey",
                            out var atSlopeServConnIds);

                        ServiceConnectionsLinkingService.GetServiceConnectionsIdsFromDrawing("ServiceConnElevKey",
                            out var atElevationServConnIds);

                        // Selected objects that cannot be read, or that carry no service
                        // connection id, are already filtered out.
                        var servConnIds =
                            GetServiceConnectionIds(objIds);

                        // Grouping by id makes each service connection update once. For example,
                        // picking a pipe and a structure from the same connection gives one group
                        // of two and one update.
                        foreach (var grouping in
                            servConnIds.GroupBy(x => x.servConnId))
                        {
                            // Only the first entry's type is used, on the assumption that every
                            // entry in a group shares it.
                            var servConnType =
                                grouping.FirstOrDefault().servConnType;

                            // Rebuilds a service connection view model from its id and type, using
                            // the current settings.
                            var vmServCon =
                                MServiceConnectionBase.GetVmServiceConnection(grouping.Key, servConnType, vm.Settings);

                            // An id that cannot be resolved is reported and skipped, so one bad
                            // connection does not stop the others.
                            if (vmServCon == null)
                            {
                                Utils.WriteMessage(UIStringsAlias.WriteMessageUnableToFindServiceConnection, grouping.Key.ToString());
                                continue;
                            }

                            // The false argument is passed through for every group; its meaning
                            // lies in UpdateServiceConnection.
                            vmServCon.UpdateServiceConnection(false);
                        }

                        tr.Commit();
                    }
                }
            }
            catch (System.Exception ex)
            {
                Utils.WriteDebugMessage(ex, "", "RunUpdateCommand");
                Utils.WriteErrorMessage(ex.Message, "RunUpdateCommand");
            }

            // This runs after the try block, so the done message also appears when an exception
            // was caught.
            Utils.WriteMessage(UIStringsAlias.DoneUpdating);
        }

        //This command just runs the RunToggleDeletePromptCommand method below, but passes in the required ApiLicense for you during debugging
        [CommandMethod("ServiceConnectionsToggleDeletePrompt")]
        public static void RunToggleDeletePromptCommandDebug()
        {
            var apiLicense = (ExternalApiName).Encrypt(true, ExteralApiEncryption);
            RunToggleDeletePromptCommand(apiLicense);
        }

        //This command toggles whether the user is asked before service connections are erased
        public static void RunToggleDeletePromptCommand(string apiLicense)
        {
            var apiLicenseDecrypted = apiLicense.Decrypt(true, ExteralApiEncryption);

            if (apiLicenseDecrypted != ExternalApiName)
            {
                return;
            }

            // The flag is static on EraseOverrule, so the new value applies to every later erase
            // check in the session. For example, old false becomes new true.
            Utils.WriteMessage(UIStringsAlias.WriteMessageOldValue, EraseOverrule.AskForErase.ToString());

            EraseOverrule.AskForErase = !EraseOverrule.AskForErase;

            Utils.WriteMessage(UIStringsAlias.WriteMessageNewValue, EraseOverrule.AskForErase.ToString());
        }

        //This command just runs the RunCommandTest method below, but passes in the required ApiLicense for you during debugging
        [CommandMethod("TestServiceConnections")]
        public static void RunCommandTestDebug()
        {
            var apiLicense = (ExternalApiName).Encrypt(true, ExteralApiEncryption);
            RunCommandTest(apiLicense);
        }

        //This command runs a test of the Service Connections linking for Pipe Network Tools
        public static void RunCommandTest(string apiLicense)
        {
            // Same token check as the other commands.
            var apiLicenseDecrypted = apiLicense.Decrypt(true, ExteralApiEncryption);

            if (apiLicenseDecrypted != ExternalApiName)
            {
                return;
            }

            if (PipeNetworkTools.UI.GenPipeNetworkFunctions.CheckForPipeNetworks() == false)
            {
                Utils.WriteMessage(StringResources.NoPipeNetworksInDrawing);
                return;
            }

            if (PipeNetworkToolsCommands.appDataObject == null)
                PipeNetworkToolsCommands.appDataObject = new PipeNetworkToolsApp();

            var activeDoc = Application.DocumentManager.MdiActiveDocument;
            var db = activeDoc.Database;
            var ed = activeDoc.Editor;

            try
            {
                // This test path opens a transaction but does not take the EraseOverrule lock.
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    //Get some required variables for the ui
                    var doc = CivilApplication.ActiveDocument;
                    var partsLists = doc.GetPartsLists();

                    var vm =
                        new VmServiceConnections(
                            new ServiceConnectionService(),
                            new ServiceConnectionsLinkingService(),
                            partsLists
                        );

                    // FirstOrDefault takes the first network whose display text contains the
                    // substring, or null when none does.
                    vm.Linking.ServiceConnectionNetwork = vm.Linking.Networks
                        .Where(x => x.Text.Contains("lat")).FirstOrDefault();

                    vm.Linking.MainlineNetwork = vm.Linking.Networks
                        .Where(x => x.Text.Contains("ain")).FirstOrDefault();

                    // The first pass runs with Deep selection and the second with Shallow, so both
                    // selection modes are tested in one run.
                    vm.Linking.SelectionType = ServiceConnectionSelectionType.Deep;

                    // Picks the layer whose text is exactly "1", or null when there is no such
                    // layer.
                    vm.Linking.Layer = vm.Linking.Layers.Where(x => x.Text == "1").FirstOrDefault();

                    vm.Linking.ServiceConnectionSurface = vm.Linking.Surfaces.FirstOrDefault();

                    // One list is passed by ref to both linking calls, so results and errors from
                    // both passes build up together.
                    var servConnIdsAndErrors = new List<string>();

                    vm.Linking.ServiceConnectionsLinkingService.GetServiceConnections(vm.Linking, ref servConnIdsAndErrors);

                    vm.Linking.SelectionType = ServiceConnectionSelectionType.Shallow;

                    // The second pass picks its network from NetworkNoDataReferences instead of
                    // Networks.
                    vm.Linking.ServiceConnectionNetwork = vm.Linking.NetworkNoDataReferences
                        .Where(x => x.Text.Contains("ater")).FirstOrDefault();

                    // The first surface is set again before the second pass.
                    vm.Linking.ServiceConnectionSurface = vm.Linking.Surfaces.FirstOrDefault();

                    vm.Linking.ServiceConnectionsLinkingService.GetServiceConnections(vm.Linking, ref servConnIdsAndErrors);

                    tr.Commit();
                }
            }
            catch (System.Exception ex)
            {
                Utils.WriteDebugMessage(ex, "", "RunCommandTest");
                Utils.WriteErrorMessage(ex.Message, "RunCommandTest");
            }
        }

        /// <summary>
        /// Returns one tuple per selected object that carries a service connection id. Duplicates
        /// are kept so the caller can group them.
        /// </summary>
        private static List<(Guid servConnId, bool wasOveruled, ServiceConnectionType servConnType)>
            GetServiceConnectionIds(List<ObjectId> objectIds)
        {
            return objectIds
                .Select(x =>
                {
                    // Objects that cannot be opened for read, or that are not entities, become an
                    // empty Guid and are dropped by the Where below.
                    if (x.TryGetForRead() is not Entity entity)
                    {
                        return (Guid.Empty, false, default);
                    }

                    // The return value is ignored; an entity with no service connection leaves the
                    // id empty and is filtered out the same way.
                    entity.TryGetServiceConnectionId(out var servConnId, out var wasOveruled, out var servConnType);

                    return (servConnId, wasOveruled, servConnType);
                })
                .Where(x => x.Item1 != Guid.Empty)
                .ToList();
        }

        /// <summary>
        /// Removes the given service connection ids in one transaction under the EraseOverrule
        /// lock. Failures are logged and the transaction is not committed.
        /// </summary>
        public static void DeleteServiceConnections(IEnumerable<(Guid servConnId, ServiceConnectionType servConnType)> servConnIds)
        {
            var activeDoc = Application.DocumentManager.MdiActiveDocument;
            var db = activeDoc.Database;

            try
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    using (EraseOverrule.GetLock())
                    {
                        var servLinkService = new ServiceConnectionsLinkingService();
                        // ToList reads the enumerable once, before RemoveServiceConnectionIds
                        // works on it.
                        servLinkService.RemoveServiceConnectionIds(servConnIds.ToList());

                        // The commit only happens if the removal does not throw.
                        tr.Commit();
                    }
                }
            }
            catch (System.Exception ex)
            {
                Utils.WriteDebugMessage(ex, "", "DeleteServiceConnections");
                Utils.WriteErrorMessage(ex.Message, "DeleteServiceConnections");
            }
        }
    }
}
