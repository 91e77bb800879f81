/*
 * Keeps session lists of service connections, removed connections and services table ids, and
 * draws a services table from a list of connections. CreateServicesTable takes the insertion point
 * given or asks the user for one. It gathers each enabled column as an index, a header and a value
 * getter, sorts the columns by index and fills a string grid. The grid goes to
 * GenACADFunctions.CreateTable, then ConnectionChangedEventHandler listeners are told that a table
 * was placed.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using FlexLicense;
using PipeNetworkTools.UI;
using RaldaTia.Localization;
using Settings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace PipeNetworkToolsCore.Objects
{
    /// <summary>
    /// The service connections and services tables known in this session.
    /// </summary>
    public static class ServiceConnections
    {
        public static List<ServiceConnection> Connections { get; } = new List<ServiceConnection>();

        public static List<ServiceConnection> DeletedConnections { get; } = new List<ServiceConnection>();

        public static List<ObjectId> ServiceTables { get; } = new List<ObjectId>();

        public static event EventHandler<PipeNetworkEventArgs> ConnectionChangedEventHandler;

        /// <summary>
        /// Adds the connection, replacing one of the same service pipe.
        /// </summary>
        public static void Add(ServiceConnection connection)
        {
            // Matching is on ConnectionId, the service pipe's handle value, so a connection for
            // the same service pipe replaces the old one even when its main pipe differs.
            Connections.RemoveAll(c => c.ConnectionId == connection.ConnectionId);
            Connections.Add(connection);
        }

        /// <summary>
        /// Draws a table of the connections with the columns the settings show, at the position
        /// given or else at a point the user picks; ObjectId.Null when no point is picked.
        /// </summary>
        public static ObjectId CreateServicesTable(List<ServiceConnection> connections, SettingsServicesTable settings, FlexAppData appData, Point3d? position = null)
        {
            if (position == null)
            {
                var picked = AcAp.DocumentManager.MdiActiveDocument.Editor.GetPoint(new PromptPointOptions(Environment.NewLine + PromptStrings.PromptPickTableInsertionPoint + ": "));
                // Escape or any other status than OK returns ObjectId.Null before any table is
                // built or the event is raised.
                if (picked.Status != PromptStatus.OK) return ObjectId.Null;
                position = picked.Value;
            }

            // Fixed-point text in the invariant culture, e.g. 12.3456 at precision 2 gives
            // "12.35".
            Func<double, int, string> number = (value, precision) => value.ToString("F" + precision, CultureInfo.InvariantCulture);
            // A header's {0} is the mode, as the settings' view model shows it.
            Func<string, object, string> header = (template, mode) => string.Format(template, settings.AlignModeUseGlobals ? settings.AlignPipesMode.ToString() : mode.ToString());
            // Item1 is the column index from the settings, Item2 the header text and Item3 the
            // getter that gives one connection's cell text.
            var columns = new List<Tuple<int, string, Func<ServiceConnection, string>>>();
            if (settings.ShowMainPipeName) columns.Add(Tuple.Create(settings.ShowMainPipeNameColumnIndex, settings.ShowMainPipeColumnHeader, (Func<ServiceConnection, string>)(c => GenPipeNetworkFunctions.GetPartName(c.MainPipeId))));
            if (settings.ShowServicePipeName) columns.Add(Tuple.Create(settings.ShowServicePipeNameColumnIndex, settings.ShowServicePipeColumnHeader, (Func<ServiceConnection, string>)(c => GenPipeNetworkFunctions.GetPartName(c.ServicePipeId))));
            if (settings.ShowServiceElevationAtMain) columns.Add(Tuple.Create(settings.ShowServicePipeElevationColumnIndex, header(settings.ShowServicePipeElevationColumnHeader, settings.ServicePipeElevationMode), (Func<ServiceConnection, string>)(c => number(c.ServiceElevationAtMain, settings.ServicePipeElevationPrecision))));
            if (settings.ShowMainElevation) columns.Add(Tuple.Create(settings.ShowMainPipeElevationColumnIndex, header(settings.ShowMainPipeElevationColumnHeader, settings.MainPipeElevationMode), (Func<ServiceConnection, string>)(c => number(c.MainPipeElevation, settings.MainPipeElevationPrecision))));
            // The adjustment uses the service elevation precision, as it has no precision of its
            // own.
            if (settings.ShowConnectionAdjustment) columns.Add(Tuple.Create(settings.ShowElevationAdjustmentColumnIndex, settings.ShowElevationAdjustmentColumnHeader, (Func<ServiceConnection, string>)(c => number(c.ConnectionAdjustment, settings.ServicePipeElevationPrecision))));
            if (settings.ShowServiceActualSlope) columns.Add(Tuple.Create(settings.ShowServiceActualSlopeColumnIndex, header(settings.ShowActualServiceSlopeColumnHeader, settings.SlopeMode), (Func<ServiceConnection, string>)(c => number(c.ActualServiceSlope, settings.SlopePrecision))));
            // The assigned slope cell stays blank when no slope is assigned, rather than showing
            // 0.
            if (settings.ShowServiceAssignedSlope) columns.Add(Tuple.Create(settings.ShowServiceAssignedSlopeColumnIndex, settings.ShowAssignedServiceSlopeColumnHeader, (Func<ServiceConnection, string>)(c => c.IgnoreSlope ? "" : number(c.SetServiceSlope, settings.SlopePrecision))));
            // OrderBy is stable, so columns that share an index keep the order in which they were
            // added above.
            columns = columns.OrderBy(c => c.Item1).ToList();

            // Row 0 holds the heading and row 1 the headers, with data from row 2; e.g. 3
            // connections and 4 columns give a 5 by 4 grid. At least one column is kept so the
            // heading cell exists even when no column is shown.
            var cells = new string[connections.Count + 2, Math.Max(columns.Count, 1)];
            // The heading fills only the first cell; the rest of row 0 stays null.
            cells[0, 0] = settings.AllCaps ? settings.TableHeading?.ToUpperInvariant() : settings.TableHeading;
            for (int col = 0; col < columns.Count; col++)
            {
                cells[1, col] = columns[col].Item2;
                for (int row = 0; row < connections.Count; row++)
                {
                    string text = columns[col].Item3(connections[row]);
                    // A null value stays null, since ToUpperInvariant is only called on text that
                    // is there.
                    cells[row + 2, col] = settings.AllCaps ? text?.ToUpperInvariant() : text;
                }
            }

            ObjectId tableId = GenACADFunctions.CreateTable(position.Value, new List<string[,]> { cells }, GenACADFunctions.GetTableStyleID(settings.TableStyle), settings.TableLayer);
            // The sender is null because the class is static; the event is raised only after
            // CreateTable returns.
            ConnectionChangedEventHandler?.Invoke(null, new PipeNetworkEventArgs(EventMods.TablePlaced));
            return tableId;
        }
    }
}
