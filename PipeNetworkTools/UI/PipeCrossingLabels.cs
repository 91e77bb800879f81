using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using FlexLicense;
using RaldaTia.Localization;
using System;
using System.Collections.Generic;

namespace PipeNetworkTools.UI
{
    /// <summary>
    /// Collects crossing-label multileaders with their crossing numbers.
    /// </summary>
    public static class PipeCrossingLabels
    {
        /// <summary>
        /// Returns a collection of objectIds and crossing numbers that are legacy and new crossing label mlines
        /// </summary>
        /// <returns></returns>
        public static SortedList<ObjectId, int> GetAllCrossingLabels(FlexAppData appData, bool suppressErrorMessage = false)
        {
            // SelectAll is used, so labels on any space or layer that the selection reaches are
            // collected.
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;

            //Collect all the MLines with a specific XDATA label
            SortedList<ObjectId, int> crossLbls = new SortedList<ObjectId, int>();

            using (var t = acDoc.TransactionManager.StartTransaction())
            {
                // Any status other than OK, including an empty drawing, leads to the "no labels"
                // message.
                Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr = ed.SelectAll();
                if (psr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {
                    foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId objId in psr.Value.GetObjectIds())
                    {
                        Entity ent = objId.GetObject(OpenMode.ForRead) as Entity;
                        // Only exact MLeader types carrying the expected XData are kept.
                        if (ent.GetType() == typeof(MLeader) &&
                            GenPipeNetworkFunctions.CheckForXData(objId, true, false, false, false, false, appData))
                        {
                            KeyValuePair<ObjectId, int> kp = GetCrossingNumber(objId, appData);
                            ObjectId id = kp.Key;
                            // Leaders without a counter give a default pair (ObjectId.Null, 0), and
                            // such pairs are skipped.
                            if (!id.IsNull && !crossLbls.ContainsKey(id))
                            {
                                // ContainsKey already rules out duplicates; the catch also covers
                                // ArgumentException from Add.
                                try
                                {
                                    crossLbls.Add(kp.Key, kp.Value);
                                }
                                catch (ArgumentException)
                                {
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (!suppressErrorMessage)
                    {
                        ed.WriteMessage(Environment.NewLine + MessageStrings.MessageCrossingNoLabelsInDrawing);
                    }
                }
            }

            return crossLbls;
        }

        /// <summary>
        /// Retrieves the crossing number from a leader and provides an XY coordinate if new type of leader (key = true)
        /// </summary>
        /// <param name="mlId"></param>
        /// <returns></returns>
        public static KeyValuePair<ObjectId, int> GetCrossingNumber(ObjectId mlId, FlexAppData appData)
        {
            // The counter is read here and then read a second time below for the conversion.
            string legacyAssocLabel = GenPipeNetworkFunctions.XDATAGetAssociatedCounter(mlId, appData);
            KeyValuePair<ObjectId, int> kp = new KeyValuePair<ObjectId, int>();
            //only one leader will have a legacy assoc label
            if (legacyAssocLabel != null)
            {
                // Convert.ToInt32 throws on text that is not numeric.
                kp = new KeyValuePair<ObjectId, int>(mlId, Convert.ToInt32(GenPipeNetworkFunctions.XDATAGetAssociatedCounter(mlId, appData)));
            }

            // When there is no counter this is default(KeyValuePair): a null id with number 0.
            return kp;
        }

        /// <summary>
        /// Keeps the objects selected before the command (pick-first) in
        /// PipeNetworkToolsGlobals.acSSet, or asks for a selection when there are none; acSSet is
        /// null when nothing was picked.
        /// </summary>
        public static void PickFirst()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult psr = ed.SelectImplied();
            if (psr.Status != PromptStatus.OK)
            {
                psr = ed.GetSelection(new PromptSelectionOptions(), null);
            }
            PipeNetworkToolsCore.PipeNetworkToolsGlobals.acSSet = psr.Status == PromptStatus.OK ? psr.Value : null;
        }
    }
}
