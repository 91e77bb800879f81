/*
 * Declares the drawing, message, dialog, settings and tolerance access that both
 * service-connection interfaces inherit, so view models reach the host through one abstraction;
 * dialog methods take their owner as a plain DependencyObject.
 */
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using SCSettings;
using System;
using System.Windows;

namespace ZalteVia.Services
{
    /// <summary>
    /// Drawing, message and dialog access shared by the service-connection view models.
    /// </summary>
    public interface IServiceConnectionServiceBase
    {
        IDisposable GetDocLoc();
        void WriteMessage(string message);
        void WriteErrorMessage(Exception ex);
        bool ShowModalWindow(DependencyObject ownerWindow, DependencyObject formToShow);
        void ShowTaskDialog(DependencyObject ownerWindow, string title, string message);
        bool ShowTaskDialogYesNo(DependencyObject ownerWindow, string title, string message, string contentText, bool defaultValue);
        /// <summary>
        /// Try pattern: the result tells whether networkId holds a usable value.
        /// </summary>
        bool TryGetNetworkId(out IAcadObjectId networkId);
        bool IsObjectIdValid(IAcadObjectId objId);
        void WriteSettings(SettingsServiceConnectionSettings mBase);
        SettingsServiceConnectionSettings ReadSettings();
        void AppClearCacheWindow(DependencyObject window);
        /// <summary>
        /// Returns the object whose two setters change the main and node search distances.
        /// </summary>
        IServiceConnectionsTolerances GetTolerancesService();
    }
}
