/*
 * Turns report values into text for block attributes. Null becomes an empty string, numbers are
 * formatted with the active Civil document's ambient distance settings, and anything else uses
 * ToString.
 */
using System;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.Settings;
using PipeNetworkStructureReport.Utilities;

namespace PipeNetworkStructureReport.Extensions
{
    public static class objectExtensions
    {
        public static bool IsNumeric(this object x) => x != null && IsNumeric(x.GetType());

        public static bool IsNumeric(Type type) => IsNumeric(type, Type.GetTypeCode(type));

        /// <summary>
        /// Decimal counts as numeric though it is not primitive. IntPtr and UIntPtr are primitive
        /// but have TypeCode Object, so they are excluded, as are bool and char.
        /// </summary>
        public static bool IsNumeric(Type type, TypeCode typeCode)
        {
            return typeCode == TypeCode.Decimal
                   || (type.IsPrimitive
                       && typeCode != TypeCode.Object
                       && typeCode != TypeCode.Boolean
                       && typeCode != TypeCode.Char);
        }

        public static string ToAttString(this object x)
        {
            if (x == null)
            {
                return "";
            }

            if (x.IsNumeric())
            {
                // Needs an active Civil document. Unit, precision, rounding and sign are read from
                // its drawing-wide distance settings on every call.
                var doc = CivilApplication.ActiveDocument;

                return ReportFormat.FormatDistance(
                    Convert.ToDouble(x),
                    doc.Settings.DrawingSettings.AmbientSettings.Distance.Unit.Value,
                    doc.Settings.DrawingSettings.AmbientSettings.Distance.Precision.Value,
                    doc.Settings.DrawingSettings.AmbientSettings.Distance.Rounding.Value,
                    doc.Settings.DrawingSettings.AmbientSettings.Distance.Sign.Value, false);
            }

            return x.ToString() ?? string.Empty;
        }
    }
}
