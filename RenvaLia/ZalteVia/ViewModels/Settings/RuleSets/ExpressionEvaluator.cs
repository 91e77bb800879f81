/*
 * Checks a text condition against one set of named numbers. The constructors fill a name-to-value
 * map, and Evaluate replaces each name in the text with its value, wraps the text in IIF and has
 * DataTable.Compute run it. The outcome, or the type of exception thrown, becomes an
 * EvaluatorStatus. UpdateVariable changes the map between calls, so later evaluations see the new
 * value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using SCSettings.Enums;
using SCSettings.Extensions;
using System.Text.RegularExpressions;

namespace ZalteVia.ViewModels.Settings.RuleSets
{
    public class ExpressionEvaluator
    {
        /// <summary>
        /// Keys are the names a condition may use, and each one present in the text is replaced
        /// before Compute runs.
        /// </summary>
        private Dictionary<string, double> variables;

        public ExpressionEvaluator(TestValues testValues)
        {
            variables = new Dictionary<string, double>
            {
                {"D", testValues.Depth.ToSafeDecimal() },
                {"L", testValues.Length.ToSafeDecimal() },
                {"MinCover", testValues.MinimumCover.ToSafeDecimal()},
                {"MaxCover", testValues.MaximumCover.ToSafeDecimal()},
                {"SurfElev", testValues.SurfaceElevation.ToSafeDecimal()},
                {"MainElev", testValues.MainPipeCenterElevation.ToSafeDecimal()},
                {"CAbove", testValues.ConflictAbove.ToSafeDecimal()},
                {"CBelow", testValues.ConflictBelow.ToSafeDecimal()}
            };
        }

        public ExpressionEvaluator(double D, double L, double minC, double maxC, double surfElev, double mainElev, double conflictAbove, double conflictBelow)
        {
            variables = new Dictionary<string, double>
            {
                {"D", D },
                {"L", L },
                {"MinCover", minC.ToSafeDecimal()},
                {"MaxCover", maxC.ToSafeDecimal()},
                {"SurfElev", surfElev.ToSafeDecimal()},
                {"MainElev", mainElev.ToSafeDecimal()},
                {"CAbove", conflictAbove.ToSafeDecimal()},
                {"CBelow", conflictBelow.ToSafeDecimal()}
            };
        }

        public EvaluatorStatus Evaluate(string expression)
        {
            try
            {
                string parsedExpression = expression.Replace("AND", "AND").Replace("OR", "OR");

                foreach (var variable in variables)
                {                    
                    // Word boundaries stop a key such as D from matching inside another word. The
                    // value is written with the invariant culture, so the decimal separator is
                    // always a point.
                    parsedExpression = Regex.Replace(parsedExpression, @"\b" + variable.Key + @"\b", variable.Value.ToString(CultureInfo.InvariantCulture));
                }               
                
                // Evaluate the expression using DataTable.Compute
                string expressionToEvaluate = "IIF(" + parsedExpression + ", 1, 0)";
                // IIF turns the condition into 1 or 0. For example, with D = 3 and L = 5, "D > 2
                // AND L < 10" becomes IIF(3 > 2 AND 5 < 10, 1, 0), which gives 1 and so Success.
                DataTable table = new DataTable();
                object result = table.Compute(expressionToEvaluate, null);
                // IIF yields only 1 or 0 here, so a 0 maps to Failed.
                return (Convert.ToInt32(result) == 1) ? EvaluatorStatus.Success : EvaluatorStatus.Failed;
            }
            catch (SyntaxErrorException)
            {                
                // SyntaxErrorException derives from InvalidExpressionException, so this catch must
                // stay before the next one or malformed text would be reported as
                // InvalidExpression.
                return EvaluatorStatus.SyntaxError;
            }
            catch (InvalidExpressionException)
            {                
                // This also covers EvaluateException, such as a name left in the text because it
                // is not a map key, which Compute reads as an unknown column.
                return EvaluatorStatus.InvalidExpression;
            }
            catch (Exception)
            {                
                // Anything else gives GenericError, including a null expression failing at the
                // first Replace.
                return EvaluatorStatus.GenericError;
            }
        }

        /// <summary>
        /// The indexer overwrites an existing key or adds a new one, and Evaluate then substitutes
        /// a new key like the others.
        /// </summary>
        public void UpdateVariable(string variable, double value)
        {
            variables[variable] = value;
        }    
    }
}
