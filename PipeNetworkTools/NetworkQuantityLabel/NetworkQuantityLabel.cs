/*
 * Builds a plain-text quantity report for Civil 3D pipe networks from a set of selected parts.
 * ProcessSelectionSet creates one QuantifiedNetwork for every pipe network id returned for the
 * drawing and files each selected part under the network whose id matches. FormatDataForOutput
 * then walks those networks and tallies structure counts and pipe lengths per name, per depth
 * range, per network and across all networks; the name is the part size name or the description,
 * as the settings choose. Per-network text is written as it goes, while grand totals build up in
 * parallel lists and are written after the last network, followed by notes.
 * ConvertPipeTypeToString and AddRangeData are helpers for the notes and for summing pipe depth
 * data.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using FlexLicense;
using Settings;
using PipeNetworkTools.UI;
using RaldaTia;
using Localization = RaldaTia.Localization;
using System;
using Exception = System.Exception;
using System.Collections.Generic;
using System.Linq;

namespace PipeNetworkTools.NetworkQuantityLabel
{
    public static class NetworkQuantityLabel
    {
        #region Functions

        /// <summary>
        /// Networks that receive no selected part still appear in the result, so the report's
        /// network count covers every network returned for the drawing. A part whose NetworkId
        /// matches no network is dropped.
        /// </summary>
        public static List<QuantifiedNetwork> ProcessSelectionSet(ObjectIdCollection selectedParts, FlexAppData appData)
        {
            List<QuantifiedNetwork> networks = new List<QuantifiedNetwork>();

            List<ObjectId> allnetworkIds = GenPipeNetworkFunctions.GetPipeNetworkIdsInDwg(false);

            foreach (ObjectId networkId in allnetworkIds)
            {
                networks.Add(new QuantifiedNetwork(networkId, appData));
            }

            foreach (ObjectId partId in selectedParts)
            {
                // Each selected id is wrapped once, and the inner loop compares it against every
                // network, so the cost grows with parts times networks.
                QuantifiedPart part = new QuantifiedPart(appData, partId);

                foreach (QuantifiedNetwork quantifiedNetwork in networks)
                {
                    if (quantifiedNetwork.NetworkId == part.NetworkId)
                    {
                        quantifiedNetwork.Add(part);
                    }
                }

            }

            return networks;
        }

        /// <summary>
        /// If an exception is raised inside the try, the text built up to that point is returned
        /// followed by the exception message, so a failure is visible in the report.
        /// </summary>
        public static string FormatDataForOutput(List<QuantifiedNetwork> networks, SettingsNetworkQuantityLbl settings, FlexAppData appData)
        {
            // Output starts empty so the catch below can append the error message to whatever text
            // has been built by then.
            string output = "";

            try
            {
                List<List<QuantifiedPart>> outNetworkStructure = new List<List<QuantifiedPart>>();
                List<List<QuantifiedPart>> outNetworkPipe = new List<List<QuantifiedPart>>();
                // The outTotal lists are parallel: the name at index i in
                // outTotalStructureCountDesc has its count at the same index in
                // outTotalStructureCount, and likewise for pipe names and summed lengths.
                // outAllStructure and outAllPipe hold one depth summary per name and gain entries
                // in the same first-seen order, so index i in the final loops refers to the same
                // name in all of them.
                List<QuantifiedPart> outAllStructure = new List<QuantifiedPart>();
                List<string> outTotalStructureCountDesc = new List<string>();
                List<int> outTotalStructureCount = new List<int>();
                List<QuantifiedPart> outAllPipe = new List<QuantifiedPart>();
                List<string> outTotalPipeCountDesc = new List<string>();
                List<double> outTotalPipeCount = new List<double>();


                if (networks.Count > 0)
                {
                    output = string.Format(Localization.NetworkQuantityLabel.OutputNumberOfNetworks, networks.Count);

                    foreach (QuantifiedNetwork network in networks)
                    {
                        output += Environment.NewLine + Environment.NewLine + string.Format(Localization.NetworkQuantityLabel.OutputNetworkName, network.NetworkName);
                        output += Environment.NewLine + string.Format(Localization.NetworkQuantityLabel.OutputStructureCount, network.Structures.Count);

                        // These parallel lists cover this network only. A name is added with a
                        // count of 1 the first time it is seen, and later sightings bump its count
                        // through IndexOf; for example, descriptions A, B, A give names [A, B] and
                        // counts [2, 1].
                        List<QuantifiedPart> outStructures = new List<QuantifiedPart>();
                        List<string> structCountPartName = new List<string>();
                        List<int> structCount = new List<int>();

                        foreach (QuantifiedPart structure in network.Structures)
                        {

                            // The grouping key is the part size name when UsePartSizeName is set,
                            // otherwise the description. The same key feeds the drawing-wide
                            // tally, so both tallies agree.
                            if (settings.UsePartSizeName)
                            {
                                if (!structCountPartName.Contains(structure.PartSizeName))
                                {
                                    structCountPartName.Add(structure.PartSizeName);
                                    structCount.Add(1);
                                }
                                else
                                {
                                    int index = structCountPartName.IndexOf(structure.PartSizeName);
                                    int currentStructurePartNameCount = structCount[index];
                                    structCount[index] = currentStructurePartNameCount + 1;
                                }

                                // Drawing-wide tally, keyed the same way and never reset between
                                // networks.
                                if (!outTotalStructureCountDesc.Contains(structure.PartSizeName))
                                {
                                    outTotalStructureCountDesc.Add(structure.PartSizeName);
                                    outTotalStructureCount.Add(1);
                                }
                                else
                                {
                                    int index = outTotalStructureCountDesc.IndexOf(structure.PartSizeName);
                                    int currentStructurePartNameCount = outTotalStructureCount[index];
                                    outTotalStructureCount[index] = currentStructurePartNameCount + 1;
                                }
                            }
                            else
                            {
                                if (!structCountPartName.Contains(structure.Description))
                                {
                                    structCountPartName.Add(structure.Description);
                                    structCount.Add(1);
                                }
                                else
                                {
                                    int index = structCountPartName.IndexOf(structure.Description);
                                    int currentStructurePartNameCount = structCount[index];
                                    structCount[index] = currentStructurePartNameCount + 1;
                                }

                                if (!outTotalStructureCountDesc.Contains(structure.Description))
                                {
                                    outTotalStructureCountDesc.Add(structure.Description);
                                    outTotalStructureCount.Add(1);
                                }
                                else
                                {
                                    int index = outTotalStructureCountDesc.IndexOf(structure.Description);
                                    int currentStructurePartNameCount = outTotalStructureCount[index];
                                    outTotalStructureCount[index] = currentStructurePartNameCount + 1;
                                }
                            }
                        }

                        // For each name, the depth ranges of the first matching structure define
                        // the bins. Every matching structure's DepthData values are summed into
                        // those bins by position, so all parts of one name are taken to share the
                        // same range order. A structure with empty DepthData adds nothing.
                        foreach (string name in structCountPartName)
                        {
                            List<double> depthCount = new List<double>();
                            List<DepthRange> currentStructureDepthRanges = new List<DepthRange>();
                            // MatchStructures filters with the same key choice, so the list holds
                            // at least the structure that introduced this name and FirstOrDefault
                            // returns a part.
                            List<QuantifiedPart> currentStructures = network.MatchStructures(name, settings.UsePartSizeName);

                            foreach (DepthRange depthRange in currentStructures.FirstOrDefault().DepthRanges)
                            {
                                depthCount.Add(0);
                                currentStructureDepthRanges.Add(depthRange);
                            }

                            foreach (QuantifiedPart structure in currentStructures)
                            {
                                for (int i = 0; i < depthCount.Count; i++)
                                {
                                    if (structure.DepthData.Count > 0)
                                    {
                                        depthCount[i]=(depthCount[i] + structure.DepthData[i].Value);
                                    }
                                }                                
                            }

                            // tempStruct is a synthetic summary part. Its Description carries the
                            // grouping key even when that key is a part size name, and its
                            // DepthData pairs each bin with the summed count.
                            QuantifiedPart tempStruct = new QuantifiedPart(appData);
                            tempStruct.Description = name;
                            tempStruct.DepthData = new List<KeyValuePair<DepthRange, double>>();
                            for (int i = 0; i < depthCount.Count; i++)
                            {
                                tempStruct.DepthData.Add(new KeyValuePair<DepthRange, double>(currentStructureDepthRanges[i], depthCount[i]));
                            }
                            outStructures.Add(tempStruct);

                            // If an earlier network already produced a summary for this name, its
                            // bins are added to position by position and the list is replaced,
                            // because KeyValuePair values can't be changed in place. Otherwise
                            // this summary becomes the drawing-wide entry.
                            var foundStructure = outAllStructure.Where(part => part.Description == tempStruct.Description);

                            if (foundStructure.Count() > 0)
                            {
                                QuantifiedPart structureFound = foundStructure.FirstOrDefault();
                                List<KeyValuePair<DepthRange, double>> currentDepths = new List<KeyValuePair<DepthRange,double>>(); ;
                                for (int i = 0; i < structureFound.DepthData.Count; i++)
                                {
                                    KeyValuePair<DepthRange, double> depth = new KeyValuePair<DepthRange,double>(structureFound.DepthData[i].Key, (structureFound.DepthData[i].Value + tempStruct.DepthData[i].Value));
                                    currentDepths.Add(depth);
                                }
                                structureFound.DepthData = currentDepths;
                            }
                            else
                            {
                                outAllStructure.Add(tempStruct);
                            }

                            // The count comes from structCount by the name's index, not from the
                            // depth bins, so it is shown even when depth quantification is off.
                            output += Environment.NewLine + Environment.NewLine + string.Format(Localization.NetworkQuantityLabel.OutputStructureCountForType, tempStruct.Description, structCount[structCountPartName.IndexOf(tempStruct.Description)]);

                            if (settings.QuantifyStructuresByDepth)
                            {
                                for (int i = 0; i < tempStruct.DepthData.Count; i++)
                                {
                                    DepthRange depthRange = tempStruct.DepthData[i].Key;
                                    output += Environment.NewLine + "     " + string.Format(Localization.NetworkQuantityLabel.OutputStructureDepthZoneCount, depthRange.ToString(), tempStruct.DepthData[i].Value);
                                }
                            }
                        }

                        // Pipes follow the same pattern as structures, but the tally holds summed
                        // Length rather than a count; for example, two pipes of one size, 12.5 and
                        // 7.5 long, give a single entry of 20.
                        List<QuantifiedPart> outPipes = new List<QuantifiedPart>();
                        List<string> pipeCountPartName = new List<string>();
                        List<double> pipeCount = new List<double>();

                        foreach (QuantifiedPart pipe in network.Pipes)
                        {
                            if (settings.UsePartSizeName)
                            {
                                if (!pipeCountPartName.Contains(pipe.PartSizeName))
                                {
                                    pipeCountPartName.Add(pipe.PartSizeName);
                                    pipeCount.Add(pipe.Length);
                                }
                                else
                                {
                                    int index = pipeCountPartName.IndexOf(pipe.PartSizeName);
                                    // The name and length lists grow together, so the index found
                                    // is within range.
                                    if (index < pipeCount.Count)
                                    {
                                        double currentPipePartNameLength = pipeCount[index];
                                        pipeCount[index] = currentPipePartNameLength + pipe.Length;
                                    }
                                }
                                if (!outTotalPipeCountDesc.Contains(pipe.PartSizeName))
                                {
                                    outTotalPipeCountDesc.Add(pipe.PartSizeName);
                                    outTotalPipeCount.Add(pipe.Length);
                                }
                                else
                                {
                                    int index = outTotalPipeCountDesc.IndexOf(pipe.PartSizeName);
                                    if (index < outTotalPipeCount.Count)
                                    {
                                        double currentPipePartNameLength = outTotalPipeCount[index];
                                        outTotalPipeCount[index] = currentPipePartNameLength + pipe.Length;
                                    }
                                }
                            }
                            else
                            {
                                if (!pipeCountPartName.Contains(pipe.Description))
                                {
                                    pipeCountPartName.Add(pipe.Description);
                                    pipeCount.Add(pipe.Length);
                                }
                                else
                                {
                                    int index = pipeCountPartName.IndexOf(pipe.Description);
                                    if (index < pipeCount.Count)
                                    {
                                        double currentPipePartNameLength = pipeCount[index];
                                        pipeCount[index] = currentPipePartNameLength + pipe.Length;
                                    }
                                }
                                if (!outTotalPipeCountDesc.Contains(pipe.Description))
                                {
                                    outTotalPipeCountDesc.Add(pipe.Description);
                                    outTotalPipeCount.Add(pipe.Length);
                                }
                                else
                                {
                                    int index = outTotalPipeCountDesc.IndexOf(pipe.Description);
                                    if (index < outTotalPipeCount.Count)
                                    {
                                        double currentPipePartNameLength = outTotalPipeCount[index];
                                        outTotalPipeCount[index] = currentPipePartNameLength + pipe.Length;
                                    }
                                }
                            }
                        }

                        foreach (string name in pipeCountPartName)
                        {
                            List<double> depthCount = new List<double>();
                            List<DepthRange> currentPipeDepthRanges = new List<DepthRange>();
                            List<QuantifiedPart> currentPipes = network.MatchPipes(name, settings.UsePartSizeName);

                            // As with structures, the bins come from the first matching pipe and
                            // values are summed by position.
                            foreach (DepthRange depthRange in currentPipes.FirstOrDefault().DepthRanges)
                            {
                                depthCount.Add(0);
                                currentPipeDepthRanges.Add(depthRange);
                            }

                            foreach (QuantifiedPart pipe in currentPipes)
                            {
                                for (int i = 0; i < depthCount.Count; i++)
                                {
                                    if (pipe.DepthData.Count > 0)
                                    {
                                        depthCount[i] = (depthCount[i] + pipe.DepthData[i].Value);
                                    }
                                }
                            }

                            QuantifiedPart tempPipe = new QuantifiedPart(appData);
                            tempPipe.Description = name;
                            tempPipe.DepthData = new List<KeyValuePair<DepthRange, double>>();
                            for (int i = 0; i < depthCount.Count; i++)
                            {
                                tempPipe.DepthData.Add(new KeyValuePair<DepthRange, double>(currentPipeDepthRanges[i], depthCount[i]));
                            }
                            outPipes.Add(tempPipe);

                            // Drawing-wide pipe summaries are merged with AddRangeData, which sums
                            // a bin only when both pairs carry the same DepthRange key.
                            var foundStructure = outAllPipe.Where(part => part.Description == tempPipe.Description);

                            if (foundStructure.Count() > 0)
                            {
                                QuantifiedPart structureFound = foundStructure.FirstOrDefault();
                                List<KeyValuePair<DepthRange, double>> currentDepths = new List<KeyValuePair<DepthRange, double>>(); ;
                                for (int i = 0; i < structureFound.DepthData.Count; i++)
                                {
                                    KeyValuePair<DepthRange, double> depth = AddRangeData(structureFound.DepthData[i], tempPipe.DepthData[i]);
                                    currentDepths.Add(depth);
                                }
                                structureFound.DepthData = currentDepths;
                            }
                            else
                            {
                                outAllPipe.Add(tempPipe);
                            }

                            // The type length is rounded to Precision decimals and converted to
                            // decimal, so the clamping below and the printed text work on the same
                            // rounded value.
                            decimal tempPipePartNameLength = Convert.ToDecimal(Math.Round(pipeCount[pipeCountPartName.IndexOf(tempPipe.Description)], settings.Precision));

                            // The "F" format plus Precision sets the decimals shown; with
                            // Precision 2, a length of 20 prints as 20.00.
                            output += Environment.NewLine + Environment.NewLine + string.Format(Localization.NetworkQuantityLabel.OutputPipeLengthForType, tempPipe.Description, tempPipePartNameLength.ToString(string.Format("F{0}", settings.Precision)));
                            if (settings.ItemizeLengthBelowSurface)
                            {
                                // Each zone's rounded length is added to a running total. If that
                                // would exceed the rounded type length, the zone is cut back to
                                // the remainder, so the listed zones never add up to more than the
                                // total. For example, with a total of 100.00 and zones 60.00,
                                // 50.00 and 5.00: the running total is 60, then 110 exceeds 100,
                                // so the second zone shows 40.00 and the total is 100; the third
                                // zone then shows 0.00.
                                decimal calculatedLength = new decimal();
                                for (int i = 0; i < tempPipe.DepthData.Count; i++)
                                {
                                    var depthRange = tempPipe.DepthData[i].Key;
                                    var depthValue = Convert.ToDecimal(Math.Round(tempPipe.DepthData[i].Value, settings.Precision));
                                    calculatedLength += depthValue;
                                    if (calculatedLength > tempPipePartNameLength)
                                    {
                                        calculatedLength -= depthValue;
                                        depthValue = Math.Abs(tempPipePartNameLength - calculatedLength);
                                        calculatedLength += depthValue;
                                    }
                                    output += Environment.NewLine + "     " + String.Format(Localization.NetworkQuantityLabel.OutputPipeDepthZoneLengths, depthRange.ToString(), depthValue.ToString(string.Format("F{0}", settings.Precision)));
                                }
                            }

                        }

                        outNetworkStructure.Add(outStructures);
                        outNetworkPipe.Add(outPipes);
                    }
                    // After the last network, the drawing-wide totals follow.
                    output += Environment.NewLine + Environment.NewLine;

                    output += String.Format(Localization.NetworkQuantityLabel.OutputTotalNetworkCount, networks.Count);
                    // The total structure count is the sum of every network's Structures list and
                    // does not depend on the per-name tallies.
                    int totalNumberOfStructures = 0;
                    foreach (var item in networks)
                    {
                        totalNumberOfStructures += item.Structures.Count;
                    }
                    output += Environment.NewLine + string.Format(Localization.NetworkQuantityLabel.OutputTotalStructureCount, totalNumberOfStructures);

                    // outAllStructure[i] is read alongside outTotalStructureCountDesc[i], relying
                    // on the shared first-seen order of both lists.
                    for (int i = 0; i < outTotalStructureCountDesc.Count; i++)
                    {
                        output += Environment.NewLine + Environment.NewLine + string.Format(Localization.NetworkQuantityLabel.OutputTotalStructureCountForType, outTotalStructureCountDesc[i], outTotalStructureCount[i]);
                        if (settings.QuantifyStructuresByDepth)
                        {
                            for (int j = 0; j < outAllStructure[i].DepthData.Count; j++)
                            {
                                DepthRange depthRange = outAllStructure[i].DepthData[j].Key;
                                output += Environment.NewLine + "     " + String.Format(Localization.NetworkQuantityLabel.OutputStructureDepthZoneCount, depthRange.ToString(), outAllStructure[i].DepthData[j].Value);
                            }
                        }
                    }

                    // Grand pipe totals use the same rounding and zone clamping as the per-network
                    // lines, applied to the summed lengths and bins.
                    for (int i = 0; i < outTotalPipeCountDesc.Count; i++)
                    {
                        decimal totalPipePartNameLength = Convert.ToDecimal(Math.Round(outTotalPipeCount[i], settings.Precision));
                        output += Environment.NewLine + Environment.NewLine + string.Format(Localization.NetworkQuantityLabel.OutputTotalPipeLengthForType, outTotalPipeCountDesc[i], totalPipePartNameLength.ToString(string.Format("F{0}", settings.Precision)));

                        if (settings.ItemizeLengthBelowSurface)
                        {
                            decimal calculatedLength = new decimal();
                            for (int j = 0; j < outAllPipe[i].DepthData.Count; j++)
                            {
                                var depthRange = outAllPipe[i].DepthData[j].Key;
                                var depthValue = Convert.ToDecimal(Math.Round(outAllPipe[i].DepthData[j].Value, settings.Precision));
                                calculatedLength += depthValue;
                                if (calculatedLength > totalPipePartNameLength)
                                {
                                    calculatedLength -= depthValue;
                                    depthValue = Math.Abs(totalPipePartNameLength - calculatedLength);
                                    calculatedLength += depthValue;
                                }
                                output += Environment.NewLine + "     " + String.Format(Localization.NetworkQuantityLabel.OutputPipeDepthZoneLengths, depthRange.ToString(), depthValue.ToString(string.Format("F{0}", settings.Precision)));
                            }
                        }
                    }

                    output += Environment.NewLine + Environment.NewLine;
                    output += Localization.NetworkQuantityLabel.OutputNotesTag + Environment.NewLine + Environment.NewLine;

                    // The note names the pipe length type from the settings; an unmapped type
                    // gives an empty phrase.
                    output += String.Format(Localization.NetworkQuantityLabel.OutputNotesLengthRepresents, ConvertPipeTypeToString(settings.PipeLengthType));
                    if (settings.ItemizeLengthBelowSurface)
                    {
                        output += Environment.NewLine + Environment.NewLine;
                        // The surface note is stamped with the current local time from
                        // DateTime.Now.
                        output += String.Format(Localization.NetworkQuantityLabel.OutputNotesSurfaceReference, settings.Surface, DateTime.Now.ToString());
                    }
                }
                else
                {
                    // With no networks at all, the report is only the nothing-selected message.
                    output = Localization.NetworkQuantityLabel.OutputNothingSelected;
                }
            }
            catch(Exception ex)
            {
                output += Environment.NewLine + Environment.NewLine + ex.Message;
            }

            // Upper-casing runs after the try/catch, so an appended error message is capitalised
            // too.
            if (settings.ReportInAllCaps)
            {
                output = output.ToUpper();
            }


            return output;
        }

        /// <summary>
        /// Maps the four length types to their localized phrase; any other value returns an empty
        /// string.
        /// </summary>
        public static string ConvertPipeTypeToString(Settings.Enums.PipeLengthType pipeLengthType)
        {
            string ret = "";

            switch (pipeLengthType)
            {
                case Settings.Enums.PipeLengthType.Center_2D:
                    ret = Localization.NetworkQuantityLabel.OutputPipeLengthTypeCenter2d;
                    break;
                case Settings.Enums.PipeLengthType.Center_3D:
                    ret = Localization.NetworkQuantityLabel.OutputPipeLengthTypeCenter3d;
                    break;
                case Settings.Enums.PipeLengthType.Inside_2D:
                    ret = Localization.NetworkQuantityLabel.OutputPipeLengthTypeInside2d;
                    break;
                case Settings.Enums.PipeLengthType.Inside_3D:
                    ret = Localization.NetworkQuantityLabel.OutputPipeLengthTypeInside3d;
                    break;
                default:
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Sums the values of two depth-range pairs that share a key and keeps that key. If the
        /// keys differ, the result is a pair with a null key and zero, and FormatDataForOutput
        /// stores that pair as the bin.
        /// </summary>
        public static KeyValuePair<DepthRange, double> AddRangeData(KeyValuePair<DepthRange, double> range1, KeyValuePair<DepthRange, double> range2)
        {
            KeyValuePair<DepthRange, double> obj = new KeyValuePair<DepthRange, double>(null, 0);
            if (range1.Key == range2.Key)
            {
                obj = new KeyValuePair<DepthRange, double>(range1.Key, range1.Value + range2.Value);
            }

            return obj;
        }
        #endregion

    }
}
