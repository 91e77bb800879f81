/*
 * A validation rule that rejects a profile name already returned by
 * GenC3DFunctions.GetProfileNames and turns any exception during the check into a failed result.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;

using Autodesk.Civil.DatabaseServices.Styles;

namespace PipeNetworkTools.UI.ViewModels.ValidationRules
{
    public class ValidProfileName : ValidationRule
    {
        public string Name { get; set; }
        public ValidProfileName()
        { }
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                // An empty string passes without a lookup. A null value throws on Length and a
                // non-string value throws on the cast, and both land in the catch below.
                if (((string)value).Length > 0)
                {
                   var pl = GenC3DFunctions.GetProfileNames();
                    if (pl.Contains((string)value))
                    {
                        return new ValidationResult(false, "Name is already in use.");
                    }
                }
            }
            catch (System.Exception ex)
            {
                return new ValidationResult(false, "Illegal characters or " + ex.Message);
            }

            return ValidationResult.ValidResult;
        }
    }
}
