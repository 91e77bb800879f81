/*
 * Extends Civil 3D pipes and structures for a service-connection workflow. A part-info string kept
 * in the part's application extension dictionary lets callers tell whether the selected size
 * differs from the one last written. GetConflicts queries a per-drawing spatial tree around the
 * part and tests each nearby element against the part's solid edges. The profile-view helpers
 * first gather views into a shared set, then add parts to the views they are missing from.
 * ApplyNameFormat fills a tag template and assigns the name, using a counter or suffixed retries.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using RenvaLia.Extensions.AutoCAD;
using PipeNetworkToolsServiceConnectionsCore.Extensions.AutoCAD.Solid3ds;
using PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts;
using PipeNetworkToolsServiceConnectionsCore.ServiceConnections.Conflicts.Elements;
using PipeNetworkToolsServiceConnectionsCore.Adapters.AutoCAD.DatabaseServices;
using RenvaLia.Utilities;
using RaldaTia.Localization;
using ObroTia.Abstractions.AutoCAD.DatabaseServices;
using ZalteVia.ViewModels;
using ZalteVia.ViewModels.ServiceConnections;
using ZalteVia.ViewModels.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenvaLia.Extensions.Civil3D
{
    public static class PartExtensions
    {
        /// <summary>
        /// HasPartSizeChanged and WritePartInfo must use this key and the same dictionary name to
        /// see each other's value.
        /// </summary>
        private const string PartInfoKey = "PartInfoKey";
        /// <summary>
        /// Returns true if the part size has changed
        /// </summary>
        /// <param name="part"></param>
        /// <param name="vmPartSelect"></param>
        /// <returns></returns>
        public static bool HasPartSizeChanged(this Part part, VmPartSelect vmPartSelect)
        {
            var dbDic = part.GetApplicationExtensionDictionary("MelmevexServiceConnections");
            // An unset key yields string.Empty, so a part that was never written to compares
            // unequal to a non-empty info string and counts as changed.
            string previousPartInfo = dbDic.ReadStringValue(PartInfoKey, string.Empty);
            string partInfo = vmPartSelect.GetPartInfoString();
            return previousPartInfo == null || !previousPartInfo.Equals(partInfo);
        }
        public static void WritePartInfo(this Part part, string partInfoStr)
        {
            var dbDic = part.GetApplicationExtensionDictionary("MelmevexServiceConnections");
            dbDic.WriteStringValue(PartInfoKey, partInfoStr);
        }

        public static List<Conflict> GetConflicts(this Part part, VmConflictParameters conflictParams, Guid partId, ObjectId mainPipeObjId)
        {
            List<Conflict> conflictInformation = new List<Conflict>();

            MutableSTRtree conflictTree = ConflictDWGManager.GetConflictTree(part.Database);
            // The search envelope is the part's 2D extents widened by TestDistance, and the
            // network, part and main pipe ids go to the query with the parameters.
            IList<ElementBase> elements = conflictTree.Query(ElementBase.GetEnvelope2D(part.GeometricExtents, conflictParams.TestDistance), conflictParams, part.NetworkId, part.ObjectId, mainPipeObjId);
            // A Structure always gets an empty list, even when nearby elements are found; only
            // other parts reach the edge test.
            if (elements.Count == 0 || part is Structure)
                return conflictInformation;

            // The edges are computed once and shared by every element's test, and the solid is
            // disposed when the block ends.
            using (Solid3d solid3d = part.Solid3dBody)
            {
                var partEdges = solid3d.GetEdges();
                foreach (ElementBase element in elements)
                {
                    // Each element adds its own conflicts, tagged with partId and the part name.
                    conflictInformation.AddRange(element.GetConflictInformation(partEdges, conflictParams, partId, part.Name));
                }
            }
            return conflictInformation;
        }

        public static void UpdateProfileViewObjIdsHashSet(this Part part, HashSet<IAcadObjectId> profViewObjIds)
        {
            // Merges in the views already showing this part without duplicates, so calling it
            // across several parts builds the set that SetProfileViewObjIds consumes.
            profViewObjIds.UnionWith(part.GetProfileViewsDisplayingMe().OfType<ObjectId>().Select(o => new ObjectIdAdapter(o)));
        }

        /// <summary>
        /// Adds the part to each view in the set that it is not already shown in, so views gathered
        /// from other parts end up showing this part too.
        /// </summary>
        public static void SetProfileViewObjIds(this Part part, HashSet<IAcadObjectId> profViewObjIds)
        {
            //Get all already used profile views
            var existingProfViewObjIds = part.GetProfileViewsDisplayingMe().OfType<ObjectId>().Select(o => new ObjectIdAdapter(o)).ToList();
            //Get list of profile views to add
            foreach (var newProfViewObjId in profViewObjIds.Where(p => !existingProfViewObjIds.Contains(p)))
            {
                //Add profile
                part.AddToProfileView(newProfViewObjId.ToObjectId());
            }
        }




        public static void ApplyNameFormat(this Part part, VmServiceConnectionBase serviceConnectionBase)
        {
            // With no setting there are no name formats, so the part keeps its current name.
            if (serviceConnectionBase == null || serviceConnectionBase.Setting == null)
            {
                Utils.WriteDebugMessage("Unable to rename the structure, this is usually because we are calculating the depths.", "ApplyNameFormat");
                return;
            }
            // Anything that is not a Pipe takes the structure format.
            var nameFormat = part is Pipe ? serviceConnectionBase.Setting.NameFormatPipes : serviceConnectionBase.Setting.NameFormatStructures;
            string formattedName = nameFormat.Format;

            //Tags
            if (formattedName.Contains("<[Start Structure]>") && part is Pipe pipePart)
            {
                
                // A missing or unreadable start structure puts "<Not Set>" into the name.
                string structureName = (pipePart.StartStructureId.TryGetForRead() as Structure)?.Name ?? "<Not Set>";
                formattedName = formattedName.Replace("<[Start Structure]>", structureName);
            }
            if (formattedName.Contains("<[End Structure]>") && part is Pipe pipePart2)
            {
                string structureName = (pipePart2.EndStructureId.TryGetForRead() as Structure)?.Name ?? "<Not Set>";
                formattedName = formattedName.Replace("<[End Structure]>", structureName);
            }

            if (formattedName.Contains("<[Setting]>"))
                formattedName = formattedName.Replace("<[Setting]>", nameFormat.Parent.Name);
            if (formattedName.Contains("<[Rule Set]>"))
                formattedName = formattedName.Replace("<[Rule Set]>", serviceConnectionBase.RuleSet.Name);
            if (formattedName.Contains("<[Template]>"))
                formattedName = formattedName.Replace("<[Template]>", serviceConnectionBase.Template.Name);

            // The value gets two decimals, so 0.0125 becomes "0.01"; when the connection is of
            // another kind, the tag stays in the name as typed.
            if (formattedName.Contains("<[Slope]>") && serviceConnectionBase is VmServiceConnectionSlope vmServiceConnectionSlope)
                formattedName = formattedName.Replace("<[Slope]>", vmServiceConnectionSlope.Slope.ToString("0.00") ?? "");
            if (formattedName.Contains("<[Elevation]>") && serviceConnectionBase is VmServiceConnectionElevation vmServiceConnectionElevation)
                formattedName = formattedName.Replace("<[Elevation]>", vmServiceConnectionElevation.Elevation.ToString("0.00") ?? "");

            if (formattedName.Contains("<[Network Name]>") && part.NetworkId.TryGetForRead() is Network network)
                formattedName = formattedName.Replace("<[Network Name]>", network.Name);
            if (formattedName.Contains("<[Ref Surface Name]>"))
                formattedName = formattedName.Replace("<[Ref Surface Name]>", part.RefSurfaceName);
            if (formattedName.Contains("<[Ref Alignment Name]>"))
                formattedName = formattedName.Replace("<[Ref Alignment Name]>", part.RefAlignmentName);
            if (formattedName.Contains("<[Part Size Name]>"))
                formattedName = formattedName.Replace("<[Part Size Name]>", part.PartSizeName);

            // The true flag asks for the upstream structure name and false asks for the downstream
            // one; the downstream tag is filled only for pipes.
            if (formattedName.Contains("<[Upsteam Structure Name]>"))
                formattedName = formattedName.Replace("<[Upsteam Structure Name]>", PipeNetworkTools.UI.GenPipeNetworkFunctions.GetPipeStructureName(part.ObjectId, true));
            if (formattedName.Contains("<[Downstream Structure Name]>") && part is Pipe)
                formattedName = formattedName.Replace("<[Downstream Structure Name]>", PipeNetworkTools.UI.GenPipeNetworkFunctions.GetPipeStructureName(part.ObjectId, false));

            string padding = nameFormat.GetPadding();


            //Counter
            if (formattedName.Contains("<[Next Counter]>"))
            {
                int counter = part is Pipe ?
                    PipeNetworkTools.UI.GenPipeNetworkFunctions.AttemptToRenamePipe(100, part.ObjectId, formattedName, nameFormat.StartingNumber, nameFormat.Increment, nameFormat.GetPadding())
                    : PipeNetworkTools.UI.GenPipeNetworkFunctions.AttemptToRenameStructure(100, part.ObjectId, formattedName, nameFormat.StartingNumber, nameFormat.Increment, nameFormat.GetPadding());
                // Moves the shared starting number past the counter just used, so counter 7 with
                // Increment 2 gives 9 for the next part that uses this format.
                nameFormat.StartingNumber = counter + nameFormat.Increment;
                // The padding string is used as a string.Format pattern for the counter.
                part.Name = formattedName.Replace("<[Next Counter]>", string.Format(padding, counter));
            } 
            else
            {
                // The plain name is tried first, then "name_" plus the padded value of starting,
                // which grows by Increment after each failed attempt, for up to 100 tries.
                int starting = 0;
                int attempts = 1;
                int maxAttempts = 100;
                while (attempts <= maxAttempts)
                {
                    try
                    {
                        string possibleName = (starting == 0) ? formattedName : $"{formattedName}_{string.Format(padding, starting)}";
                        // An invalid name shows an error and the loop ends at the final break;
                        // only an exception inside the try leads to another attempt.
                        if (PipeNetworkTools.UI.GenPipeNetworkFunctions.CheckNameValidity(possibleName))
                        {
                            // A name longer than 128 characters is refused with an error, and the
                            // part keeps its old name.
                            if (possibleName.Length > 128)
                            {
                                MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxError(Product.PipeNetworkTools, string.Format(ErrorMessages.ErrorNameTooLong, part is Pipe ? Keywords.KeywordPipe : Keywords.KeywordStructure), null, null);
                                break;
                            }
                            part.Name = possibleName;
                            break;
                        } 
                            MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxError(Product.PipeNetworkTools, string.Format(ErrorMessages.ErrorNameIllegalCharacters, part is Pipe ? Keywords.KeywordPipe : Keywords.KeywordStructure), null, null);
                    }
                    catch
                    {
                        // On the 100th failure the retries stop with a rename error.
                        if (attempts <= maxAttempts - 1)
                        {
                            starting += nameFormat.Increment;
                            attempts++;
                        }
                        else
                        {
                            MELMEVEX_AppCoreResources.Core.UiUtility.ShowMessageBoxError(Product.PipeNetworkTools, ErrorMessages.ErrorRenameObject, null, null);
                            break;
                        }
                        // Skips the closing break so that the next suffix is tried.
                        continue;
                    }
                    break;
                }
            }
        }
    }
}
