/*
 * Collects the names of all sites in the active Civil 3D drawing into a sorted list, opening each
 * site for read within one transaction; a localized none entry can be added first.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using UIStrings = RaldaTia.Localization.UIStrings;
using System;
using System.Collections.Generic;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;

namespace PipeNetworkTools.UI
{
    public class GenSiteFunctions
    {
        public static List<string> getSites(bool includeNone = true)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            CivilDocument cDoc = CivilDocument.GetCivilDocument(doc.Database);
            List<string> ssNames = new List<string>();

            // GetObject below reads through this transaction, which is never committed, so
            // disposing it leaves the drawing unchanged.
            using (var transaction = doc.TransactionManager.StartTransaction())
            {
                if (includeNone)
                {
                    ssNames.Add(UIStrings.FilterListItemNone);
                }

                // Loop through each site in the drawing and add to the list of sites
                ObjectIdCollection idsSites = cDoc.GetSiteIds();
                foreach (ObjectId idSite in idsSites)
                {
                    Site site = (idSite.GetObject(OpenMode.ForRead) as Site);
                    ssNames.Add(site.Name);
                }
            }

            // Sorting runs after the none entry is added, so that entry lands among the site names
            // by sort order, not necessarily first.
            ssNames.Sort();
            return ssNames;
        }
    }
}
