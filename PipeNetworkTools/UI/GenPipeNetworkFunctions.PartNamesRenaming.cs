/*
 * Reads and edits Civil 3D pipe network parts (pipes and structures) in the active drawing, and
 * each helper opens its own short transaction on the active document's database. Most readers open
 * one object ForRead and return one property. Several of them return a localized placeholder
 * string, or a fallback value, when a CivilException is thrown. ModifyReferenceObjects sets or
 * clears the reference surface or alignment on a set of parts inside one committed transaction.
 * The counting helpers total parts across every pipe network, and a count like that can be passed
 * to the rename helpers as their retry limit; the rename helpers put a counter into a name
 * template and check the result with CheckNameValidity.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using AC = Autodesk.AutoCAD;
using ACApp = Autodesk.AutoCAD.ApplicationServices;
using ACDb = Autodesk.AutoCAD.DatabaseServices;
using MELMEVEX_AppCoreResources.Core;

namespace PipeNetworkTools.UI
{
    public partial class GenPipeNetworkFunctions
    {
        /// <summary>
        /// A null refObjId means detach and any other id means attach, and selType picks surface or
        /// alignment by comparing it with the keyword strings. Each id in objIdColl must open as an
        /// Entity, because part.GetType() is called with no null check. Only objects whose exact
        /// type is Pipe or Structure are changed, and any other entity in the collection is
        /// skipped.
        /// </summary>
        public static void ModifyReferenceObjects(ACDb.ObjectIdCollection objIdColl, ACDb.ObjectId refObjId, string selType)
        {

            // One transaction covers the whole collection. If any GetObject or property setter
            // throws, the transaction is disposed without Commit, so none of the parts keep a
            // partial change.
            using (var acTrans = ACApp.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                
                // Detach Alignment or Surface
                if (refObjId == AC.DatabaseServices.ObjectId.Null)
                {
                    
                    // For Surface
                    if (selType == RaldaTia.Localization.Keywords.KeywordSurface)
                    {
                        foreach (AC.DatabaseServices.ObjectId _partId in objIdColl)
                        {
                            var part =  _partId.GetObject(AC.DatabaseServices.OpenMode.ForWrite) as AC.DatabaseServices.Entity;

                            // The exact type is compared rather than using "is", so a subclass of
                            // Pipe or Structure would not match and would be left unchanged.
                            if (part.GetType() == typeof(Pipe))
                            {
                                ((Pipe)part).RefSurfaceId = AC.DatabaseServices.ObjectId.Null;
                            }
                            else if (part.GetType() == typeof(Structure))
                            {
                                ((Structure)part).RefSurfaceId = AC.DatabaseServices.ObjectId.Null;
                            }
                            
                        }
                        
                    }
                    
                    // For Alignment
                    if (selType == RaldaTia.Localization.Keywords.KeywordAlignment)
                    {
                        foreach (AC.DatabaseServices.ObjectId _partId in objIdColl)
                        {
                            var part =  _partId.GetObject(AC.DatabaseServices.OpenMode.ForWrite) as AC.DatabaseServices.Entity;

                            if (part.GetType() == typeof(Pipe))
                            {
                                ((Pipe)part).RefAlignmentId = AC.DatabaseServices.ObjectId.Null;
                            }
                            else if (part.GetType() == typeof(Structure))
                            {
                                ((Structure)part).RefAlignmentId = AC.DatabaseServices.ObjectId.Null;
                            }
                        }
                        
                    }

                    
                }

                // Attach Alignment or Surface
                else
                {

                    // The reference object is opened ForRead only so its runtime type can be
                    // checked before its id is written onto the parts.
                    var refObj = refObjId.GetObject(AC.DatabaseServices.OpenMode.ForRead) as AC.DatabaseServices.Entity;
                    
                    // Attach Surface
                    if (selType == RaldaTia.Localization.Keywords.KeywordSurface & refObj.GetType() == typeof(TinSurface)
                        | refObj.GetType() == typeof(GridSurface)
                        | refObj.GetType() == typeof(TinVolumeSurface)
                        | refObj.GetType() == typeof(GridVolumeSurface))
                    {
                        foreach (AC.DatabaseServices.ObjectId _partId in objIdColl)
                        {
                            var part = _partId.GetObject(AC.DatabaseServices.OpenMode.ForWrite) as AC.DatabaseServices.Entity;

                            if (part.GetType() == typeof(Pipe))
                            {
                                ((Pipe)part).RefSurfaceId = refObjId;
                            }
                            else if (part.GetType() == typeof(Structure))
                            {
                                ((Structure)part).RefSurfaceId = refObjId;
                            }
                            
                        }
                        
                    }
                    
                    // Attach Alignment
                    else if (selType == RaldaTia.Localization.Keywords.KeywordAlignment & refObj.GetType() == typeof(Alignment))
                    {
                        foreach (AC.DatabaseServices.ObjectId _partId in objIdColl)
                        {
                            var part = _partId.GetObject(AC.DatabaseServices.OpenMode.ForWrite) as AC.DatabaseServices.Entity;

                            if (part.GetType() == typeof(Pipe))
                            {
                                ((Pipe)part).RefAlignmentId = refObjId;
                            }
                            else if (part.GetType() == typeof(Structure))
                            {
                                ((Structure)part).RefAlignmentId = refObjId;
                            }
                            
                        }
                    }
                }
                // Commit is reached on every path that does not throw, including the paths where
                // nothing was modified.
                acTrans.Commit();
            }
        }

        /// <summary>
        /// partID must open as a Part, because the result of the "as" cast is dereferenced
        /// directly. The transaction is disposed without Commit, which is enough for a read-only
        /// access.
        /// </summary>
        public static string GetPartNetworkName(AC.DatabaseServices.ObjectId partID)
        {
            string pName = null;
            using (ACApp.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                pName = (partID.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Part).NetworkName;
            }

            return pName;
        }

        /// <summary>
        /// Returns null when networkId does not open as a Network, instead of throwing.
        /// </summary>
        public static string GetNetworkName(AC.DatabaseServices.ObjectId networkId)
        {
            string nName = null;
            using (ACApp.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                var network = networkId.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Network;

                if (network != null)
                {
                    nName = network.Name;
                }
            }
            return nName;
        }

        /// <summary>
        /// Same pattern as GetPartNetworkName: it returns the name of the alignment the part
        /// references, and partID must open as a Part.
        /// </summary>
        public static string GetPartRefAlignmentName(AC.DatabaseServices.ObjectId partID)
        {
            string pName = null;
            using (ACApp.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                pName = (partID.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Part).RefAlignmentName;
            }

            return pName;
        }

        /// <summary>
        /// Same pattern, but it returns the name of the referenced surface.
        /// </summary>
        public static string GetPartRefSurfaceName(AC.DatabaseServices.ObjectId partID)
        {
            string pName = null;
            using (ACApp.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                pName = (partID.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Part).RefSurfaceName;
            }

            return pName;
        }

        /// <summary>
        /// Returns an empty string for ObjectId.Null without opening anything. It returns the
        /// NullStructure resource string when Civil raises a CivilException while the part is read.
        /// </summary>
        public static string GetPartSizeName(AC.DatabaseServices.ObjectId partID)
        {
            string pName = "";

            if (partID != AC.DatabaseServices.ObjectId.Null)
            {
                try
                {
                    using (ACApp.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                    {
                        pName = (partID.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Part).PartSizeName;
                    }
                }
                catch (CivilException)
                {
                    pName = RaldaTia.Localization.StringResources.NullStructure;
                }
            }
            return pName;
        }

        /// <summary>
        /// Same guard and fallback as GetPartSizeName, but it returns the part's own Name.
        /// </summary>
        public static string GetPartName(AC.DatabaseServices.ObjectId partID)
        {
            string pName = "";

            if (partID != AC.DatabaseServices.ObjectId.Null)
            {
                try
                {
                    using (ACApp.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                    {
                        pName = (partID.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Part).Name;
                    }
                }
                catch (CivilException)
                {
                    pName = RaldaTia.Localization.StringResources.NullStructure;
                }
            }
            return pName;
        }

        /// <summary>
        /// A null id gives default(PartType). A CivilException gives PartType.StructNull, so
        /// callers can tell "no id" apart from "unreadable part".
        /// </summary>
        public static PartType GetPartType(AC.DatabaseServices.ObjectId partID)
        {
            PartType pType = default(PartType);

            if (partID != AC.DatabaseServices.ObjectId.Null)
            {
                try
                {
                    using (ACApp.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                    {
                        pType = (partID.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Part).PartType;
                    }
                }
                catch (CivilException)
                {
                    pType = PartType.StructNull;
                }
            }
            return pType;
        }
        
        /// <summary>
        /// Finds the size entry in the part's family whose Name equals the part's PartSizeName. The
        /// loop has no break, so if several sizes share that name the last one wins. The method
        /// returns ObjectId.Null when nothing matches, when the family does not open as a
        /// PartFamily, or when a CivilException is swallowed.
        /// </summary>
        public static AC.DatabaseServices.ObjectId GetPartSizeId(AC.DatabaseServices.ObjectId partID)
        {
            AC.DatabaseServices.ObjectId pSizeId = AC.DatabaseServices.ObjectId.Null;

            try
            {
                using (ACApp.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    var part = partID.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Part;
                    var partFamily = part.PartFamilyId.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.PartFamily;

                    if (partFamily != null)
                    {
                        // The family indexer yields size ObjectIds for positions 0 to
                        // PartSizeCount - 1, and each one is opened to compare its name.
                        for (int i = 0; i < partFamily.PartSizeCount; i++)
                        {
                            var psize = partFamily[i].GetObject(AC.DatabaseServices.OpenMode.ForRead) as  Autodesk.Civil.DatabaseServices.Styles.PartSize;

                            if (psize != null)
                            {
                                if (psize.Name == part.PartSizeName)
                                {
                                    pSizeId = psize.Id;
                                }
                            }
                            
                        }
                    }
                }
            }
            catch (CivilException)
            {
                
            }
            return pSizeId;
        }
        
        /// <summary>
        /// Unlike GetPartSizeName, there is no ObjectId.Null guard here. Only a CivilException is
        /// turned into the NullStructure placeholder; other exceptions pass to the caller.
        /// </summary>
        public static string GetPartDescription(AC.DatabaseServices.ObjectId partID)
        {
            string pDesc = null;

            try
            {
                using (ACApp.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    pDesc = (partID.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Part).Description;
                }
            }
            catch (CivilException)
            {
                pDesc = RaldaTia.Localization.StringResources.NullStructure;
            }

            return pDesc;
        }

        /// <summary>
        /// Returns a new collection every time. It stays empty for pipes, for any part that is not
        /// exactly a Structure, and when a CivilException is swallowed.
        /// </summary>
        public static AC.DatabaseServices.ObjectIdCollection GetConnectedPipes(AC.DatabaseServices.ObjectId partID)
        {
            AC.DatabaseServices.ObjectIdCollection pIDs = new AC.DatabaseServices.ObjectIdCollection();

            try
            {
                using (ACApp.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    var part = partID.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Part;
                    if (part.GetType() == typeof(Structure))
                    {
                        var structure = part as Structure;
                        if (structure.ConnectedPipesCount > 0)
                        {
                            // Connected pipes are read by index from 0 to ConnectedPipesCount - 1
                            // through the get_ConnectedPipe accessor.
                            for (int i = 0; i < structure.ConnectedPipesCount; i++)
                            {
                                pIDs.Add(structure.get_ConnectedPipe(i));
                            }
                        }
                        
                    }
                }
            }
            catch (CivilException)
            {
            
            }
            return pIDs;
        }
        
        /// <summary>
        /// Returns null when partID does not open as a Part. It returns the NullStructure
        /// placeholder on a CivilException while the part or its family is read.
        /// </summary>
        public static string GetPartFamilyName(AC.DatabaseServices.ObjectId partID)
        {
            string pName = null;

            try
            {
                using (ACApp.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    var part = partID.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Part;
                    if (part != null)
                    {
                        var partFam = part.PartFamilyId.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.PartFamily;
                        pName = partFam.Name;
                    }
                }
            }
            catch (CivilException)
            {
                pName = RaldaTia.Localization.StringResources.NullStructure;
            }

            return pName;
        }
        
        /// <summary>
        /// Same as GetPartFamilyName, but it starts from a family id directly instead of going
        /// through a part.
        /// </summary>
        public static string GetFamilyNameFromId(AC.DatabaseServices.ObjectId partFamilyId)
        {
            string pName = null;

            try
            {
                using (ACApp.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    var partFam = partFamilyId.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.PartFamily;
                    pName = partFam.Name;
                }
            }
            catch (CivilException)
            {
                pName = RaldaTia.Localization.StringResources.NullStructure;
            }

            return pName;
        }

        /// <summary>
        /// Chooses upstream or downstream by comparing the Z of the pipe's start and end points,
        /// not by any flow setting. For example, with start Z 10 and end Z 8, upstream gives the
        /// start structure and downstream gives the end structure. When both Z values are equal,
        /// both directions fall to their else branch and return the end structure.
        /// </summary>
        public static string GetPipeStructureName(AC.DatabaseServices.ObjectId pipeID, bool upstream)
        {
            string sName = null;
            using (ACApp.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {

                var pipe = pipeID.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Pipe;

                if (upstream)
                {
                    if (pipe.StartPoint.Z > pipe.EndPoint.Z)
                    {
                        try
                        {
                            // Any exception, such as a null reference when the pipe has no
                            // structure at this end, is turned into the GeneralNotConnected text.
                            sName = (pipe.StartStructureId.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Structure).Name;
                        }
                        catch (Exception)
                        {
                            sName = RaldaTia.Localization.StringResources.GeneralNotConnected;
                        }
                    }
                    else
                    {
                        try
                        {
                            sName = (pipe.EndStructureId.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Structure).Name;
                        }
                        catch (Exception)
                        {
                            sName = RaldaTia.Localization.StringResources.GeneralNotConnected;
                        }
                    }
                }
                else
                {
                    if (pipe.StartPoint.Z < pipe.EndPoint.Z)
                    {
                        try
                        {
                            sName = (pipe.StartStructureId.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Structure).Name;
                        }
                        catch (Exception)
                        {
                            sName = RaldaTia.Localization.StringResources.GeneralNotConnected;
                        }
                    }
                    else
                    {
                        try
                        {
                            sName = (pipe.EndStructureId.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Structure).Name;
                        }
                        catch (Exception)
                        {
                            sName = RaldaTia.Localization.StringResources.GeneralNotConnected;
                        }
                    }
                }
            }

            return sName;
        }

        /// <summary>
        /// Returns null when the object is not exactly a Structure. The explicit Abort makes it
        /// clear that the read-only transaction discards any changes.
        /// </summary>
        internal static string GetStructureName(AC.DatabaseServices.ObjectId structureId)
        {
            string structName = null;

            using (var acTrans = ACApp.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                var acSSObj = acTrans.GetObject(structureId, AC.DatabaseServices.OpenMode.ForRead);

                if (acSSObj.GetType() == typeof(Structure))
                {
                    structName = (acSSObj as Structure).Name;
                }

                acTrans.Abort();
            }

            return structName;
        }

        /// <summary>
        /// Adds up GetStructureIds().Count over every pipe network in the active Civil document.
        /// Zero networks give 0.
        /// </summary>
        public static int GetNumberOfStructures()
        {
            int structCnt = 0;

            var db = ACApp.Core.Application.DocumentManager.MdiActiveDocument.Database;
            var civilDoc = CivilApplication.ActiveDocument;

            using (var acTrans = db.TransactionManager.StartTransaction())
            {
                foreach (AC.DatabaseServices.ObjectId networkId in civilDoc.GetPipeNetworkIds())
                {

                    var pipeNetwork = networkId.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Network;
                    structCnt = structCnt + pipeNetwork.GetStructureIds().Count;
                }
            }

            return structCnt;
        }

        /// <summary>
        /// Same pattern as GetNumberOfStructures, but it counts pipes with GetPipeIds().
        /// </summary>
        public static int GetNumberOfPipes()
        {
            int pipeCnt = 0;

            var db = ACApp.Core.Application.DocumentManager.MdiActiveDocument.Database;
            var civilDoc = CivilApplication.ActiveDocument;

            using (var acTrans = db.TransactionManager.StartTransaction())
            {
                foreach (AC.DatabaseServices.ObjectId networkId in civilDoc.GetPipeNetworkIds())
                {

                    var pipeNetwork = networkId.GetObject(AC.DatabaseServices.OpenMode.ForRead) as Network;
                    pipeCnt = pipeCnt + pipeNetwork.GetPipeIds().Count;
                }
            }

            return pipeCnt;
        }

        /// <summary>
        /// Replaces every "&lt;[Next Counter]&gt;" in nm with string.Format(pad, cNum), so pad is a
        /// composite format string. For example, "{0:000}" turns 7 into "007". If setting Name
        /// throws, the counter moves on by incr and the name is tried again. When an invalid or
        /// over-long name is rejected, the loop stops without renaming and returns the counter
        /// unchanged. The return value is the counter that was used, or -100000 once the retries
        /// run out.
        /// </summary>
        public static int AttemptToRenameStructure(int structCnt, AC.DatabaseServices.ObjectId structId, string nm, int curNum, int incr, string pad)
        {
            int cNum = 0;
            int cCnt = 0;

            var db = ACApp.Core.Application.DocumentManager.MdiActiveDocument.Database;

            using (var acTrans = db.TransactionManager.StartTransaction())
            {
                // The structure is opened ForWrite once, outside the loop, so each retry only
                // changes the name that is tried.
                var acSSObj = structId.GetObject(AC.DatabaseServices.OpenMode.ForWrite) as Structure;

                cNum = curNum;

                while (true)
                {
                    try
                    {

                        // Any exception inside this try counts as a failed attempt and moves the
                        // counter on, whether it comes from string.Format or from the Name setter.
                        string newName = nm.Replace("<[Next Counter]>", string.Format(pad, cNum));
                        
                        if (CheckNameValidity(newName))
                        {
                            // Names over 128 characters are rejected with a message, and the loop
                            // still breaks below. No rename happens, and no retry with another
                            // counter is made.
                            if (newName.Length > 128)
                            {
                                UiUtility.ShowMessageBoxError(RaldaTia.Localization.Product.PipeNetworkTools, string.Format(RaldaTia.Localization.ErrorMessages.ErrorNameTooLong, RaldaTia.Localization.Keywords.KeywordStructure));
                            }
                            else
                            {
                                acSSObj.Name = newName;
                            }
                            
                        }
                        else
                        {
                            UiUtility.ShowMessageBoxError(RaldaTia.Localization.Product.PipeNetworkTools, string.Format(RaldaTia.Localization.ErrorMessages.ErrorNameIllegalCharacters, RaldaTia.Localization.Keywords.KeywordStructure));
                        }
                        break;

                    }
                    catch (Exception)
                    {
                        // This allows structCnt + 1 attempts in total. With structCnt 3, curNum 1
                        // and incr 1, the names tried use 1, 2, 3 and 4, and after the fourth
                        // failure the error message is shown.
                        if (cCnt <= (structCnt - 1))
                        {
                            cNum = cNum + incr;
                            cCnt++;
                        }
                        else
                        {
                            UiUtility.ShowMessageBoxError(RaldaTia.Localization.Product.PipeNetworkTools, RaldaTia.Localization.ErrorMessages.ErrorRenameObject);
                            // -100000 is the value returned when every attempt has failed. The
                            // transaction still commits, but the structure keeps its old name.
                            cNum = -100000;
                            break;
                        }
                    }
                }
                acTrans.Commit();
            }
            return cNum;
        }

        /// <summary>
        /// Works the same way as AttemptToRenameStructure, but for a Pipe: a counter is put into
        /// the template, a thrown Name setter leads to a retry with cNum + incr, and the method
        /// gives up with -100000 after pipeCnt + 1 failures.
        /// </summary>
        public static int AttemptToRenamePipe(int pipeCnt, AC.DatabaseServices.ObjectId pipeId, string nm, int curNum, int incr, string pad)
        {
            int cNum = 0;
            int cCnt = 0;

            var db = ACApp.Core.Application.DocumentManager.MdiActiveDocument.Database;

            using (var acTrans = db.TransactionManager.StartTransaction())
            {
                var acSSObj = pipeId.GetObject(AC.DatabaseServices.OpenMode.ForWrite) as Pipe;

                cNum = curNum;

                while (true)
                {
                    try
                    {

                        // The template is formatted again on every pass, so each retry builds its
                        // name from the counter that was just advanced.
                        string newName = nm.Replace("<[Next Counter]>", string.Format(pad, cNum));
                        
                        if (CheckNameValidity(newName))
                        {
                            if (newName.Length > 128)
                            {
                                UiUtility.ShowMessageBoxError(RaldaTia.Localization.Product.PipeNetworkTools, string.Format(RaldaTia.Localization.ErrorMessages.ErrorNameTooLong, RaldaTia.Localization.Keywords.KeywordPipe));
                            }
                            else
                            {
                                acSSObj.Name = newName;
                            }
                            
                        }
                        else
                        {
                            UiUtility.ShowMessageBoxError(RaldaTia.Localization.Product.PipeNetworkTools, string.Format(RaldaTia.Localization.ErrorMessages.ErrorNameIllegalCharacters, RaldaTia.Localization.Keywords.KeywordPipe));
                        }
                        break;

                    }
                    catch (Exception)
                    {
                        // cCnt counts the failures so far. With pipeCnt 2, the retries happen at
                        // cCnt 0 and 1, and the third failure stops the loop.
                        if (cCnt <= (pipeCnt - 1))
                        {
                            cNum = cNum + incr;
                            cCnt++;
                        }
                        else
                        {
                            UiUtility.ShowMessageBoxError(RaldaTia.Localization.Product.PipeNetworkTools, RaldaTia.Localization.ErrorMessages.ErrorRenameObject);
                            cNum = -100000;
                            break;
                        }
                    }
                }
                acTrans.Commit();
            }
            return cNum;
        }

        /// <summary>
        /// Returns false if nm contains any of the listed characters, and true otherwise, including
        /// for an empty string. Every check runs with no early exit. The counter token itself
        /// contains "&lt;" and "&gt;", so this check must run after the token is substituted, as
        /// both rename methods do. For example, "MH-&lt;1&gt;" fails, while "MH-001" passes.
        /// </summary>
        public static bool CheckNameValidity(string nm)
        {
            bool isValid = true;

            if (nm.Contains("<"))
            {
                isValid = false;
            }
            if (nm.Contains(">"))
            {
                isValid = false;
            }
            if (nm.Contains("/"))
            {
                isValid = false;
            }
            if (nm.Contains(@"\"))
            {
                isValid = false;
            }
            if (nm.Contains("\""))
            {
                isValid = false;
            }
            if (nm.Contains(":"))
            {
                isValid = false;
            }
            if (nm.Contains(";"))
            {
                isValid = false;
            }
            if (nm.Contains("="))
            {
                isValid = false;
            }
            if (nm.Contains("|"))
            {
                isValid = false;
            }
            if (nm.Contains(","))
            {
                isValid = false;
            }
            if (nm.Contains("*"))
            {
                isValid = false;
            }
            if (nm.Contains("?"))
            {
                isValid = false;
            }
            if (nm.Contains("'"))
            {
                isValid = false;
            }

            return isValid;
        }
    }
}
