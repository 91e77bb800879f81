/*
 * Gathers ObjectIds for later commands in two ways. GetPolylineObjIdsOnLayer,
 * GetBlockReferencesByName and GetAllStructures build a DXF type filter and run Editor.SelectAll
 * over the whole drawing, with no user input. The other four methods fill a
 * PipeNetworkTools.PromptHelperData with the active document, a prompt line, a settings flag and
 * the DXF class names to accept. They pass it to
 * PipeNetworkTools.GenSelectionPrompts.PromptForObjectsByType, which runs the interactive prompt.
 * All seven methods turn a failed or null result into an empty list, so callers can loop over the
 * result without null checks.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.DatabaseServices;
using RenvaLia.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenvaLia.Extensions.AutoCAD
{
    /// <summary>
    /// Editor selection helpers. Each returns an empty list when nothing is selected or the prompt
    /// is cancelled.
    /// </summary>
    public static class EditorExtensions
    {
        /// <summary>
        /// Selects every lightweight polyline on the given layer in the whole drawing, without
        /// prompting the user.
        /// </summary>
        public static List<ObjectId> GetPolylineObjIdsOnLayer(this Editor ed, string layerName)
        {
            // The LayerName and BlockName filters accept wildcard patterns, so names containing
            // characters such as * or # match more than one name.
            TypedValue[] filterlist = new TypedValue[2] { new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), new TypedValue((int)DxfCode.LayerName, layerName) };
            // The filter entries are combined with AND, so an entity must be a lightweight
            // polyline and also sit on a matching layer.
            SelectionFilter filter = new SelectionFilter(filterlist);
            PromptSelectionResult selRes = ed.SelectAll(filter);
            // Any status other than OK, including a drawing with no matching entity, falls into
            // this branch instead of reaching selRes.Value.
            if (selRes.Status != PromptStatus.OK)
            {
                return new List<ObjectId>();
            }
            return selRes.Value.GetObjectIds().ToList();
        }

        public static List<ObjectId> GetPolylines(this Editor ed)
        {
            // settings is false here, so no SettingsType is given, unlike the pipe prompts below.
            // The type name comes from the runtime class of Polyline rather than a literal string.
            var promptData = new PipeNetworkTools.PromptHelperData
            {
                doc = Application.DocumentManager.MdiActiveDocument,
                prmptStrg = $"{Environment.NewLine}{ObroTia.Alias.PromptStringsAlias.PromptSelectPolylines}: ",
                settings = false,
                ObjectTypes = new string[] { Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Polyline)).DxfName },
                PromptRemoveString = $"{Environment.NewLine}{ObroTia.Alias.PromptStringsAlias.PromptRemovePolylines}: "
            };
            // promptData is passed by ref, so the helper can write values back into it during the
            // prompt.
            var objIds = PipeNetworkTools.GenSelectionPrompts.PromptForObjectsByType(ref promptData);  
            if (objIds == null)
            {
                return new List<ObjectId>();
            }
            else
            {
                // OfType<ObjectId> keeps only ObjectId items from the returned collection and
                // quietly skips any others.
                return objIds.OfType<ObjectId>().ToList();
            }
        }

        public static List<ObjectId> GetPipes(this Editor ed)
        {
            // The select prompt text comes from RaldaTia.Localization, while the remove prompt
            // comes from ObroTia.Alias. settings is true and names
            // SettingsAdjustConnectedPipesElev as the settings type.
            var promptData = new PipeNetworkTools.PromptHelperData
            {
                doc = Application.DocumentManager.MdiActiveDocument,
                prmptStrg = $"{Environment.NewLine}{RaldaTia.Localization.PromptStrings.PromptSelectPipes}: ",
                settings = true,
                SettingsType = typeof(Settings.SettingsAdjustConnectedPipesElev),
                ObjectTypes = new string[] { Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Pipe)).DxfName },
                PromptRemoveString = $"{Environment.NewLine}{ObroTia.Alias.PromptStringsAlias.PromptRemovePipes}: "
            };
            var objIds = PipeNetworkTools.GenSelectionPrompts.PromptForObjectsByType(ref promptData);
            if (objIds == null)
            {
                return new List<ObjectId>();
            }
            else
            {
                return objIds.OfType<ObjectId>().ToList();
            }
        }

        public static List<ObjectId> GetPipesOrStructures(this Editor ed, string prompt)
        {
            // The caller's prompt text gets a leading newline and a trailing ": " added. Both Pipe
            // and Structure DXF names are accepted, and the remove prompt reuses the polyline
            // text.
            var promptData = new PipeNetworkTools.PromptHelperData
            {
                doc = Application.DocumentManager.MdiActiveDocument,
                prmptStrg = $"{Environment.NewLine}{prompt}: ",
                settings = true,
                SettingsType = typeof(Settings.SettingsAdjustConnectedPipesElev),
                ObjectTypes = new string[] { Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Pipe)).DxfName, Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Structure)).DxfName },
                PromptRemoveString = $"{Environment.NewLine}{ObroTia.Alias.PromptStringsAlias.PromptRemovePolylines}: "
            };
            var objIds = PipeNetworkTools.GenSelectionPrompts.PromptForObjectsByType(ref promptData);
            // A null result from the prompt yields an empty list.
            if (objIds == null)
            {
                return new List<ObjectId>();
            }
            return objIds.OfType<ObjectId>().ToList();
        }

        public static List<ObjectId> GetPipesOrPolylines(this Editor ed, string prompt)
        {
            // Same setup as GetPipesOrStructures, but it accepts pipes and lightweight polylines
            // instead of structures.
            var promptData = new PipeNetworkTools.PromptHelperData
            {
                doc = Application.DocumentManager.MdiActiveDocument,
                prmptStrg = $"{Environment.NewLine}{prompt}: ",
                settings = true,
                SettingsType = typeof(Settings.SettingsAdjustConnectedPipesElev),
                ObjectTypes = new string[] { Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Pipe)).DxfName, Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Polyline)).DxfName },
                PromptRemoveString = $"{Environment.NewLine}{ObroTia.Alias.PromptStringsAlias.PromptRemovePolylines}: "
            };
            var objIds = PipeNetworkTools.GenSelectionPrompts.PromptForObjectsByType(ref promptData);
            if (objIds == null)
            {
                return new List<ObjectId>();
            }
            return objIds.OfType<ObjectId>().ToList();
        }

        /// <summary>
        /// Selects all inserts of the named block without prompting. Anonymous dynamic-block
        /// inserts do not match by their definition name.
        /// </summary>
        public static List<ObjectId> GetBlockReferencesByName(this Editor ed, string blockName)
        {
            // Like the layer filter, both entries must match: the entity must be an INSERT, and
            // its block name must match blockName.
            TypedValue[] filterlist = new TypedValue[2] { new TypedValue((int)DxfCode.Start, "INSERT"), new TypedValue((int)DxfCode.BlockName, blockName) };
            SelectionFilter filter = new SelectionFilter(filterlist);
            PromptSelectionResult selRes = ed.SelectAll(filter);
            if (selRes.Status != PromptStatus.OK)
            {
                return new List<ObjectId>();
            }
            return selRes.Value.GetObjectIds().ToList();
        }

        /// <summary>
        /// Selects every structure in the drawing, across all pipe networks.
        /// </summary>
        public static List<ObjectId> GetAllStructures(this Editor ed)
        {
            // This filter has a single entry and checks only the entity type, so no layer or
            // network condition narrows the selection.
            TypedValue[] filterlist = new TypedValue[1] { new TypedValue((int)DxfCode.Start, Autodesk.AutoCAD.Runtime.RXObject.GetClass(typeof(Structure)).DxfName) };
            SelectionFilter filter = new SelectionFilter(filterlist);
            PromptSelectionResult selRes = ed.SelectAll(filter);
            if (selRes.Status != PromptStatus.OK)
            {
                return new List<ObjectId>();
            }
            return selRes.Value.GetObjectIds().ToList();
        }
    }
}
