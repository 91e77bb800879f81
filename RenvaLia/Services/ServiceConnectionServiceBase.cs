/*
 * Gives the service-connection UI access to host features through IServiceConnectionServiceBase:
 * document locks, messages, dialogs, network picking, id checks, stored settings, cached windows,
 * units and tolerances. Settings are stored as one XML string in the drawing under a fixed key.
 * ReadSettings and WriteSettings both run under the lock from GetDocLoc. Both first copy the
 * active Civil document's metric flag into the static
 * SettingsServiceConnectionTolerances.IsMetric.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using RenvaLia.Alias;
using RenvaLia.Extensions.Civil3D;
using RenvaLia.Utilities;
using RaldaTia.Localization;
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using ObroTia.Alias;
using SCSettings;
using SCSettings.Extensions;
using ZalteVia.Services;
using ZalteVia.Views;
using System;
using System.Collections.Generic;
using System.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace RenvaLia.Services
{
    public class ServiceConnectionServiceBase : IServiceConnectionServiceBase
    {
        public IDisposable GetDocLoc()
        {
            // The caller owns the returned lock and must dispose it, as WriteSettings and
            // ReadSettings do with using.
            return Application.DocumentManager.MdiActiveDocument.LockDocument();
        }
        public void WriteMessage(string message)
        {
            Utils.WriteMessage(message);
        }
        public void WriteErrorMessage(Exception ex)
        {
            Utils.WriteErrorMessage(ex, nameof(WriteErrorMessage));
        }
        /// <summary>
        ///     Shows a modal window.
        /// </summary>
        /// <param name="ownerWindow">The owner window.</param>
        /// <param name="formToShow">The form to show.</param>
        /// <returns></returns>
        public bool ShowModalWindow(DependencyObject ownerWindow, DependencyObject formToShow)
        {
            // The explicit casts throw InvalidCastException if either argument is a non-null
            // object that is not a Window.
            return Utils.ShowModalWindow((Window)ownerWindow, (Window)formToShow);
        }
        public void ShowTaskDialog(DependencyObject ownerWindow, string title, string message)
        {
            Utils.ShowTaskDialog(ownerWindow, title, message);
        }

        public bool ShowTaskDialogYesNo(DependencyObject ownerWindow, string title, string message, string contentText, bool defaultValue)
        {
            return Utils.ShowTaskDialogYesNo(ownerWindow, title, message, contentText, defaultValue);
        }

        public bool TryGetNetworkId(out IAcadObjectId networkId)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            using (doc.TransactionManager.StartTransaction())
            {
                // Prompts the user to select a network. The prompt appends the enter-for-dialog
                // hint in angle brackets. networkId is assigned whatever the user picks, and the
                // method returns true only if it is valid. The transaction is never committed.
                networkId = new ObjectIdAdapter(GenSelectionPromptsAlias.PromptNetwork("", PromptStringsAlias.PromptSelectMainNetwork + " <" + PromptStrings.PromptEnterForDialog + ">: ", new List<string>()));
                return networkId.IsValid;
            }
        }

        public bool IsObjectIdValid(IAcadObjectId objId)
        {
            // Null counts as invalid, so no member is read from it.
            if (objId == null) return false;
            return objId.IsValid;
        }

        public void WriteSettings(SettingsServiceConnectionSettings mBase)
        {
            using (GetDocLoc())
            {
                // The flag is refreshed from the active drawing on every write, before the
                // settings are serialized.
                SettingsServiceConnectionTolerances.IsMetric = IsMetric();
                var xmlString = mBase.ToXML();
                CommandDefault.WriteDrawingLongString("SettingsServiceConnectionSettingsKey", xmlString);
            }
        }

        public SettingsServiceConnectionSettings ReadSettings()
        {
            using (GetDocLoc())
            {
                SettingsServiceConnectionTolerances.IsMetric = IsMetric();
                // A missing entry reads as the empty default. In that case the settings come from
                // the defaults held in resources. If those are empty too, null is returned.
                var readText = CommandDefault.ReadDrawingLongString("SettingsServiceConnectionSettingsKey", "");
                // Gets values from assembly
                if (string.IsNullOrEmpty(readText))
                {
                    readText = ResourcesAlias.GetDefaultSettings();
                    if (string.IsNullOrEmpty(readText))
                    {
                        return null;
                    }
                }
                try
                {
                    // XML that fails to parse is reported as a message and yields null, so callers
                    // must handle null from every failure path.
                    return readText.FromXML<SettingsServiceConnectionSettings>();
                }
                catch (Exception ex)
                {
                    WriteMessage(@"Error: " + ex.Message);
                    return null;
                }
            }
        }

        public void AppClearCacheWindow(DependencyObject window)
        {
            // A null window is ignored. Each of the two known window types clears its matching
            // static reference on SelleNorApp, and any other window is left alone.
            if (window == null) return;
            if (window is ServiceConnectionsWindow)
            {
                SelleNorApp.ServiceConnectionsWindow = null;
            }
            else if (window is ServiceConnectionsManagerWindow)
            {
                SelleNorApp.ServiceConnectionsManagerWindow = null;
            }
        }

        /// <summary>
        ///     Determines whether the civil document is metric.
        /// </summary>
        /// <returns><c>true</c> if metric <c>false</c> if imperial/USNIT</returns>
        public bool IsMetric()
        {
            // Reads the active Civil document on every call instead of caching the result.
            return Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument.IsMetric();
        }

        public IServiceConnectionsTolerances GetTolerancesService()
        {
            // Returns a new tolerances object on every call.
            return new ServiceConnectionsTolerances();
        }
    }
}
