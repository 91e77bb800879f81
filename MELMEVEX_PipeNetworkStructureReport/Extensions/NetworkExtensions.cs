/*
 * Reads a public property of a pipe network by name through reflection and returns its boxed
 * value. A missing property gives null silently; a getter that throws is logged through
 * ReportWriter and also gives null.
 */
using System;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkStructureReport.Utilities;

namespace PipeNetworkStructureReport.Extensions
{
    public static class NetworkExtensions
    {
        public static object GetProperty(this Network network, string propertyName)
        {
            try
            {
                var type = network.GetType();
                var propInfo = type.GetProperty(propertyName);

                if (propInfo == null)
                    return null;

                return propInfo.GetValue(network, null);
            }
            catch (Exception)
            {
                ReportWriter.WriteMessage("Unable to get property: " + propertyName);
            }

            return null;
        }
    }
}
