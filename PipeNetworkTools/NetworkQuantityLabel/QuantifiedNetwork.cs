/*
 * Holds the parts of one pipe network and groups them for the quantity report. The constructors
 * record the app data first, because LoadDepthRangeSettings reads it to fetch the drawing's depth
 * range settings; it falls back to defaults when none exist or both range lists are empty. Parts
 * are added one at a time. Structures, Pipes, MatchStructures and MatchPipes all filter the same
 * private list by PartType, treating catch basins, chambers and stations as structures.
 * QuantifyParts hands each part the report settings together with the loaded depth ranges.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil;
using Autodesk.Civil.DatabaseServices;
using FlexLicense;
using PipeNetworkTools.UI;
using RaldaTia.Localization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PipeNetworkTools.NetworkQuantityLabel
{
    public class QuantifiedNetwork : IEnumerable<QuantifiedPart>
    {
        #region Variables

        /// <summary>
        /// Every part of the network, both structures and pipes. The filtering members build new
        /// lists from it on each call, so changing those lists does not change the network.
        /// </summary>
        IList<QuantifiedPart> quantifiedParts;
        private DepthRangeSettings _depthRangeSettings;

        private string _networkName;
        private ObjectId _networkId;
        private FlexAppData _appData;

        #endregion


        #region Properties
        public string NetworkName
        {
            get
            {
                return _networkName;
            }
            set
            {
                _networkName = value;
            }
        }

        public ObjectId NetworkId
        {
            get
            {
                return _networkId;
            }
            set
            {
                _networkId = value;
            }
        }

        public List<QuantifiedPart> Structures
        {
            get
            {
                List<QuantifiedPart> structuresOnly = new List<QuantifiedPart>();
                foreach (QuantifiedPart part in quantifiedParts)
                {
                    if (
                        part.PartType == PartType.PartCatchBasin
                        | part.PartType == PartType.PartChamber
                        | part.PartType == PartType.PartStation
                        )
                    {
                        structuresOnly.Add(part);
                    }
                }
                return structuresOnly;
            }
        }

        public List<QuantifiedPart> Pipes
        {
            get
            {
                List<QuantifiedPart> pipesOnly = new List<QuantifiedPart>();
                foreach (QuantifiedPart part in quantifiedParts)
                {
                    if (part.PartType == PartType.PartPipe)
                    {
                        pipesOnly.Add(part);
                    }
                }
                return pipesOnly;
            }
        }
        #endregion

        #region Constructors
        public QuantifiedNetwork(FlexAppData appData)
        {
            _appData = appData;
            LoadDepthRangeSettings();
            quantifiedParts = new List<QuantifiedPart>();
        }

        /// <summary>
        /// The network name is looked up once here from the id and kept as a string.
        /// </summary>
        public QuantifiedNetwork(ObjectId networkId, FlexAppData appData)
        {
            _appData = appData;
            LoadDepthRangeSettings();

            _networkId = networkId;
            NetworkName = GenPipeNetworkFunctions.GetNetworkName(networkId);
            quantifiedParts = new List<QuantifiedPart>();

        }
        #endregion


        public void QuantifyParts(Settings.SettingsNetworkQuantityLbl quantitySettings)
        {
            // An empty network is left untouched.
            if (quantifiedParts.Count > 0)
            {
                foreach (var part in quantifiedParts)
                {
                    part.Quantify(quantitySettings, _depthRangeSettings);
                }
            }
        }

        public void LoadDepthRangeSettings()
        {
            _depthRangeSettings = DepthRangeSettings.GetSettingsFromDrawing(_appData);
            // The null check comes first and || short-circuits, so the counts are read only on
            // loaded settings. One non-empty range list is enough to keep the drawing's settings.
            if (_depthRangeSettings == null || (_depthRangeSettings.StructureRanges.Count == 0 & _depthRangeSettings.PipeRanges.Count == 0))
            {
                _depthRangeSettings = DepthRangeSettings.CreateDefaultSettings();
            }
        }

        #region Enumerable

        /// <summary>
        /// The non-generic enumerator comes from the list itself; the generic one yields the same
        /// parts in the same order.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable)quantifiedParts).GetEnumerator();
        }

        IEnumerator<QuantifiedPart> IEnumerable<QuantifiedPart>.GetEnumerator()
        {
            foreach (var part in quantifiedParts)
            {
                yield return part;
            }
        }

        /// <summary>
        /// Parts are appended without a duplicate check, so adding the same part twice counts it
        /// twice in the report.
        /// </summary>
        public void Add(QuantifiedPart part)
        {
            quantifiedParts.Add(part);
        }

        /// <summary>
        /// List.Remove drops only the first entry equal to the part.
        /// </summary>
        public void Remove(QuantifiedPart part)
        {
            quantifiedParts.Remove(part);
        }

        public void RemoveAt(int index)
        {
            quantifiedParts.RemoveAt(index);
        }
        #endregion

        #region Misc
        /// <summary>
        /// Matches on PartSizeName or Description depending on usePartSizeName, the same key
        /// FormatDataForOutput groups by. The comparison is exact, case-sensitive string equality.
        /// </summary>
        public List<QuantifiedPart> MatchStructures(string matchText, bool usePartSizeName)
        {
            List<QuantifiedPart> structures = new List<QuantifiedPart>();
            foreach (QuantifiedPart part in quantifiedParts)
            {
                if (
                    part.PartType == PartType.PartCatchBasin
                    | part.PartType == PartType.PartChamber
                    | part.PartType == PartType.PartStation
                    )
                {
                    if (usePartSizeName)
                    {
                        if (part.PartSizeName == matchText)
                        {
                            structures.Add(part);
                        }
                    }
                    else
                    {
                        if (part.Description == matchText)
                        {
                            structures.Add(part);
                        }
                    }
                }
            }
            return structures;
        }

        /// <summary>
        /// Same as MatchStructures, but for parts of type PartPipe.
        /// </summary>
        public List<QuantifiedPart> MatchPipes(string matchText, bool usePartSizeName)
        {
            List<QuantifiedPart> pipes = new List<QuantifiedPart>();
            foreach (QuantifiedPart part in quantifiedParts)
            {
                if (part.PartType == PartType.PartPipe)
                {
                    if (usePartSizeName)
                    {
                        if (part.PartSizeName == matchText)
                        {
                            pipes.Add(part);
                        }
                    }
                    else
                    {
                        if (part.Description == matchText)
                        {
                            pipes.Add(part);
                        }
                    }
                }
            }
            return pipes;
        }
        #endregion
    }
}
