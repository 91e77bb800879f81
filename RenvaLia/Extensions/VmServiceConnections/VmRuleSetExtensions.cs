/*
 * Picks the template a rule set applies to a service connection. Conditions are tried in order,
 * and each template's test values are measured on the connection graph against a surface and a set
 * of potential conflicts. The first condition whose expression evaluates successfully wins, and
 * the last condition acts as a fallback.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts.Elements;
using RenvaLia.ServiceConnections.Linking;
using RenvaLia.Utilities;
using ZalteVia;
using ZalteVia.ViewModels.Settings.RuleSets;
using ZalteVia.ViewModels.Settings.Templates;
using SCSettings;
using SCSettings.Enums;

namespace RenvaLia.Extensions.VmServiceConnections
{
    public static class VmRuleSetExtensions
    {
        public static VmTemplateBase GetTemplateToApply(this VmRuleSet vmRuleSet, ServiceConnectionGraph serviceConnectionGraph, ObjectId tinSurfObjid, ObjectId networkId, out TestValues testValues)
        {
            // Caches test values by template id, so conditions that share a template measure the
            // graph once.
            var dictTestValuesByTemplateId = new Dictionary<Guid, TestValues>();

            serviceConnectionGraph.UpdateMainPipe();

            var potentialConflicts = serviceConnectionGraph.GetLongitudePotentialConflicts(networkId);

            for (var i = 0; i < vmRuleSet.Conditions.Count; i++)
            {
                var condition = vmRuleSet.Conditions[i];
                if (condition.Template is null) continue;

                // The last condition returns its template without evaluating its expression. For
                // example, with conditions A, B and C where A and B fail, C is returned along with
                // its test values, even when those are null.
                if (i == vmRuleSet.Conditions.Count - 1)
                {
                    if (!dictTestValuesByTemplateId.TryGetValue(condition.Template.Id, out testValues))
                    {
                        testValues = serviceConnectionGraph.GetTestValues(condition.Template, tinSurfObjid, potentialConflicts);

                        dictTestValuesByTemplateId[condition.Template.Id] = testValues;
                    }

                    return condition.Template;
                }

                if (!dictTestValuesByTemplateId.TryGetValue(condition.Template.Id, out testValues))
                {
                    testValues = serviceConnectionGraph.GetTestValues(condition.Template, tinSurfObjid, potentialConflicts);

                    dictTestValuesByTemplateId[condition.Template.Id] = testValues;
                }

                if (testValues is null)
                    continue;

                var evaluator = new ExpressionEvaluator(testValues);

                var status = evaluator.Evaluate(condition.Expression);

                Utils.WriteDebugMessage($"\tExpressionEvaluator Status: {status}", nameof(Extensions.VmServiceConnections.VmRuleSetExtensions.GetTemplateToApply));

                if (status == EvaluatorStatus.Success)
                {
                    return condition.Template;
                }

            }

            // Reached when there are no conditions, or when nothing matched and the last condition
            // has no template.
            testValues = null;

            return null;
        }
    }
}
