/*
 * Turns service-connection view models into model objects for three kinds of connection (slope,
 * elevation and custom profile), and from those into either a ServiceConnectionGraph or XML stored
 * in the drawing. Building a graph picks the kind from the template's TemplateType, while saving
 * picks it from the view model's runtime type. The elevation and custom save paths also write a
 * copy of the XML into a temp folder. UpdateConflictParams copies conflict-test settings from a
 * model back onto a view model.
 */
using PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Models;
using RenvaLia.ServiceConnections.Linking;
using RenvaLia.ServiceConnections.Models;
using RenvaLia.Utilities;
using ZalteVia.ViewModels.ServiceConnections;
using SCSettings.Extensions;
using System;
using System.IO;

namespace RenvaLia.Extensions.VmServiceConnections {

    public static class VmServiceConnectionExtensions {

        public static ServiceConnectionGraph ToServiceConnectionGraph(this VmServiceConnectionBase vmServConn) {

            // The template type, not the object's class, chooses the overload. None or any
            // unlisted type returns null, so the caller gets no graph.
            switch (vmServConn.Template.TemplateType) {
                case SCSettings.Enums.ServiceConnectionType.Slope:

                    return (vmServConn as VmServiceConnectionSlope).ToServiceConnectionGraph();

                case SCSettings.Enums.ServiceConnectionType.Elevation:

                    return (vmServConn as VmServiceConnectionElevation).ToServiceConnectionGraph();

                case SCSettings.Enums.ServiceConnectionType.CustomProfile:

                    return (vmServConn as VmServiceConnectionCustom).ToServiceConnectionGraph();

                case SCSettings.Enums.ServiceConnectionType.None:
                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Each typed overload builds the model from the view model and passes both to the graph,
        /// so the graph holds the computed model and its source view model.
        /// </summary>
        public static ServiceConnectionGraph ToServiceConnectionGraph(this VmServiceConnectionSlope vmServConn) {
            MServiceConnectionSlope slope = new MServiceConnectionSlope(vmServConn);
            return new ServiceConnectionGraph(slope, vmServConn);
        }

        public static ServiceConnectionGraph ToServiceConnectionGraph(this VmServiceConnectionElevation vmServConn) {
            MServiceConnectionElevation elevation = new MServiceConnectionElevation(vmServConn);
            return new ServiceConnectionGraph(elevation, vmServConn);
        }

        public static ServiceConnectionGraph ToServiceConnectionGraph(this VmServiceConnectionCustom vmServConn) {
            MServiceConnectionCustom profile = new MServiceConnectionCustom(vmServConn);
            return new ServiceConnectionGraph(profile, vmServConn);
        }

        public static void SaveToDatabase(this VmServiceConnectionBase vmServConn) {
            // A view model of any other type falls through every branch, and nothing is saved.
            if (vmServConn is VmServiceConnectionSlope) {
                SaveToDatabase(vmServConn as VmServiceConnectionSlope);
            }
            else if (vmServConn is VmServiceConnectionElevation) {
                SaveToDatabase(vmServConn as VmServiceConnectionElevation);
            }
            else if (vmServConn is VmServiceConnectionCustom) {
                SaveToDatabase(vmServConn as VmServiceConnectionCustom);
            }
        }

        public static void SaveToDatabase(this VmServiceConnectionSlope vmServConnSlope) {
            MServiceConnectionSlope slope = new MServiceConnectionSlope(vmServConnSlope);
            string xmlData = slope.ToXML();
            // The key is a prefix for each kind followed by the model's Id text. Slope, elevation
            // and custom entries with the same Id therefore get different keys, and the same Id
            // always maps to the same key.
            CommandDefault.WriteDrawingLongString("ServiceConnSlopeKey" + slope.Id.ToString(), xmlData);
        }

        public static void SaveToDatabase(this VmServiceConnectionElevation vmServConnElev) {
            MServiceConnectionElevation elevation = new MServiceConnectionElevation(vmServConnElev);
            string xmlData = elevation.ToXML();
            // The debug copy is written before the drawing entry. DebugSaveXML catches its own
            // errors, so a temp-file failure doesn't stop the save.
            DebugSaveXML(xmlData);
            CommandDefault.WriteDrawingLongString("ServiceConnElevKey" + elevation.Id.ToString(), xmlData);
        }

        public static void SaveToDatabase(this VmServiceConnectionCustom vmServConnCustom) {
            MServiceConnectionCustom profile = new MServiceConnectionCustom(vmServConnCustom);
            string xmlData = profile.ToXML();
            DebugSaveXML(xmlData);
            CommandDefault.WriteDrawingLongString("ServiceConnCustomKey" + profile.Id.ToString(), xmlData);
        }

        private static void DebugSaveXML(string xmlData)
        {
            try
            {
                // Get system temp directory
                string tempPath = Path.GetTempPath();

                // Create application-specific temp folder
                string appTempFolder = Path.Combine(tempPath, "ServiceConnection");
                // The folder is created on first use and reused afterwards.
                if (!Directory.Exists(appTempFolder))
                {
                    Directory.CreateDirectory(appTempFolder);
                }

                // Create filename with timestamp
                string fileName = $"DebugXml_{DateTime.Now:yyyyMMdd_HHmmss}.xml";
                string filePath = Path.Combine(appTempFolder, fileName);

                File.WriteAllText(filePath, xmlData);
                Utils.WriteDebugMessage($"XML saved to: {filePath}", "DebugSaveXML");
            }
            catch(Exception ex)
            {
                // Errors are only logged and never rethrown, so callers never see a failure from
                // the debug copy.
                Utils.WriteErrorMessage(ex, "DebugSaveXML");
            }
        }

        public static void UpdateConflictParams(this VmServiceConnectionBase vmServConn, MConflictParameters mConflictParams) {
            // The fields are copied onto the existing ConflictParams object instead of replacing
            // it, so anything holding a reference to that object sees the new values.
            vmServConn.ConflictParams.TestDistance = mConflictParams.TestDistance;
            vmServConn.ConflictParams.UseGravityNetworks = mConflictParams.UseGravityNetworks;
            vmServConn.ConflictParams.UsePressureNetworks = mConflictParams.UsePressureNetworks;
            vmServConn.ConflictParams.UseFeatureLines = mConflictParams.UseFeatureLines;
            vmServConn.ConflictParams.UsePolyline3d = mConflictParams.UsePolyline3d;
        }
    }
}
