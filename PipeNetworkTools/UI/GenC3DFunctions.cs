/*
 * Reads the active Civil 3D drawing to build sorted name lists of profile, feature line, surface,
 * label, label set and rule set styles, to find a style's ObjectId by name, to report drawing unit
 * settings and to read names or handles of entities. Every method is static and reaches the
 * drawing through the active CivilDocument and the MDI active AutoCAD document, so a drawing must
 * be open and current when any of them is called. Methods that open objects through
 * ObjectId.GetObject first start a transaction, because that call works against the database's top
 * transaction; these transactions are only read from and are disposed without Commit. Label style
 * trees are walked depth-first by pairs of methods: a public entry point loops over the top-level
 * collection and hands each style to a recursive internal helper that visits its children. The
 * ByName lookups turn a name back into an ObjectId and return ObjectId.Null when nothing matches.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using civApp = Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Autodesk.Civil.Settings;
using civDb = Autodesk.Civil.DatabaseServices;
using aeccDb = Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace PipeNetworkTools.UI
{
    /// <summary>
    /// Stateless holder of static query helpers with no fields, so each call rereads the current
    /// drawing and its result reflects the drawing at the moment of the call.
    /// </summary>
    public class GenC3DFunctions
    {
        /// <summary>
        /// Returns the layer name that the drawing's object layer settings assign to created
        /// profiles; only settings are read, so no transaction is started.
        /// </summary>
        public static string getStandardProfileLayer()
        {
            return Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument.Settings.DrawingSettings.ObjectLayerSettings.GetObjectLayerSetting(SettingsObjectLayerType.CreatedProfile).LayerName;
        }

        /// <summary>
        /// Counts alignments from the id collection alone, without opening any alignment object.
        /// </summary>
        public static int getNumberOfAlignmentsInFile()
        {
            CivilDocument civDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
            return civDoc.GetAlignmentIds().Count;
        }


        /// <summary>
        /// Reads the ambient elevation precision setting and casts its value to int.
        /// </summary>
        public static int getStandardElevationRoundingPrec()
        {
            return (int)Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument.Settings.DrawingSettings.AmbientSettings.Elevation.Precision.Value;
        }


        /// <summary>
        /// Builds a sorted list of every profile style name. The transaction is never referenced by
        /// name but must exist, since styleId.GetObject opens through the database's top
        /// transaction; disposing it without Commit just ends the read. An empty style collection
        /// yields an empty list.
        /// </summary>
        public static List<string> getProfileStyles()
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDocCur = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            civApp.CivilDocument vCivDoc = civApp.CivilApplication.ActiveDocument;
            List<string> lstStyles = new List<string>();
            // Start a transaction
            using (Transaction acTrans = acDocCur.TransactionManager.StartTransaction())
            {
                foreach (ObjectId styleId in vCivDoc.Styles.ProfileStyles)
                {
                    Autodesk.Civil.DatabaseServices.Styles.ProfileStyle objStyle
                                        = styleId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.ProfileStyle;
                    lstStyles.Add(objStyle.Name);
                }

            }
            // List.Sort with no comparer uses the default culture-aware string comparison, so the
            // order follows the current culture rather than raw character codes.
            lstStyles.Sort();
            return lstStyles;
        }



        /// <summary>
        /// Collects profile names across all alignments by walking each alignment's profile ids.
        /// Names are appended as found with no de-duplication, so profiles that share a name under
        /// different alignments appear more than once; the list is sorted at the end.
        /// </summary>
        public static List<string> GetProfileNames()
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            civApp.CivilDocument vCivDoc = civApp.CivilApplication.ActiveDocument;
            List<string> lstProfiles = new List<string>();
            // Start a transaction
            using (Transaction acTrans = acDoc.TransactionManager.StartTransaction())
            {
                foreach (ObjectId alignmentId in vCivDoc.GetAlignmentIds())
                {
                    Autodesk.Civil.DatabaseServices.Alignment alignment = alignmentId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Alignment;
                    
                    foreach (ObjectId profileId in alignment.GetProfileIds())
                    {
                        Autodesk.Civil.DatabaseServices.Profile prof = profileId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Profile;
                        lstProfiles.Add(prof.Name);
                    }
                }
            }
            lstProfiles.Sort();
            return lstProfiles;
        }

        /// <summary>
        /// Linear scan of profile styles using exact, case-sensitive string equality that stops at
        /// the first match. Returns false when the collection is empty or nothing matches; for
        /// example, "basic" does not match a style named "Basic".
        /// </summary>
        public static bool hasProfileStyle(string name)
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            civApp.CivilDocument vCivDoc = civApp.CivilApplication.ActiveDocument;
            bool hasStyle = false;
            using (Transaction acTrans = acDoc.TransactionManager.StartTransaction())
            {
                foreach (ObjectId styleId in vCivDoc.Styles.ProfileStyles)
                {
                    Autodesk.Civil.DatabaseServices.Styles.ProfileStyle objStyle
                                            = styleId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.ProfileStyle;
                    if (objStyle.Name == name)
                    {
                        hasStyle = true;
                        break;
                    }
                }
            }
            return hasStyle;
        }


        

        

        /// <summary>
        /// Same shape as getProfileStyles but for feature line styles. Here the transaction is
        /// taken from the working database rather than from the active document's transaction
        /// manager.
        /// </summary>
        public static List<string> getFeatureLineStyles()
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDocCur = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            civApp.CivilDocument vCivDoc = civApp.CivilApplication.ActiveDocument;
            List<string> lstStyles = new List<string>();
            using (Transaction acTrans = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                foreach (ObjectId styleId in vCivDoc.Styles.FeatureLineStyles)
                {
                    Autodesk.Civil.DatabaseServices.Styles.FeatureLineStyle objStyle
                                            = styleId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.FeatureLineStyle;
                    lstStyles.Add(objStyle.Name);
                }

            }
            lstStyles.Sort();
            return lstStyles;
        }





        /// <summary>
        /// Recursive helper for getStructureLabelStyles that appends the names of every descendant
        /// of parentstyle passing the prefix/suffix filter. styleList is passed by ref and belongs
        /// to the caller, which sorts it once afterwards. Children are reached by index from 0 to
        /// ChildrenCount - 1, and each child's subtree is finished before the next sibling is
        /// visited. A style with no children ends the recursion. Each call starts its own
        /// transaction from the working database, nested inside the one that is already open.
        /// </summary>
        public static void getStructureLabelChildStyles(LabelStyle parentstyle, ref List<string> styleList, 
            bool filPre, string filPrefix, bool filSuf, string filSuffix)
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDocCur = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            civApp.CivilDocument vCivDoc = civApp.CivilApplication.ActiveDocument;
            using (Transaction acTrans = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                for (int i = 0; i < parentstyle.ChildrenCount; i++)
                {
                    LabelStyle objStyle = parentstyle[i].GetObject(OpenMode.ForRead) as LabelStyle;

                    // If theres a prefix to filter -- do both prefix formatting and postfix
                    if (filPre && filSuf && objStyle.Name.StartsWith(filPrefix) && objStyle.Name.EndsWith(filSuffix))
                    {
                        styleList.Add(objStyle.Name);
                    }
                    // If theres a prefix to filter -- do prefix formatting only
                    if (filPre && !filSuf && objStyle.Name.StartsWith(filPrefix))
                    {
                        styleList.Add(objStyle.Name);
                    }
                    // postfix filter only
                    if (!filPre && filSuf && objStyle.Name.EndsWith(filSuffix))
                    {
                        styleList.Add(objStyle.Name);
                    }
                    // no filtering
                    if (!filPre && !filSuf)
                    {
                        styleList.Add(objStyle.Name);
                    }

                    // The recursion runs whether or not this style passed the filter, so a
                    // matching child is still listed under a parent that was filtered out.
                    getStructureLabelChildStyles(objStyle, ref styleList, 
                        filPre, filPrefix, filSuf, filSuffix);
                }
            }
        }

        /// <summary>
        /// Entry point for structure label style names. It applies the prefix/suffix filter to each
        /// top-level structure label style, descends into that style's children through
        /// getStructureLabelChildStyles using the same list, and sorts the combined list once at
        /// the end, so top-level and child names are mixed alphabetically.
        /// </summary>
        public static List<string> getStructureLabelStyles(bool filPre, string filPrefix, bool filSuf, string filSuffix)
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDocCur = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            civApp.CivilDocument vCivDoc = civApp.CivilApplication.ActiveDocument;
            List<string> styleList = new List<string>();

            using (Transaction acTrans = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                // Only the top-level collection is enumerated here; all deeper levels come from
                // the recursive helper.
                foreach (ObjectId styleId in vCivDoc.Styles.LabelStyles.StructureLabelStyles.LabelStyles)
                {
                    Autodesk.Civil.DatabaseServices.Styles.LabelStyle objStyle
                                            = styleId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.LabelStyle;
                    // If theres a prefix to filter -- do both prefix formatting and postfix
                    if (filPre && filSuf && objStyle.Name.StartsWith(filPrefix) && objStyle.Name.EndsWith(filSuffix))
                    {
                        styleList.Add(objStyle.Name);
                    }
                    // If theres a prefix to filter -- do prefix formatting only
                    if (filPre && !filSuf && objStyle.Name.StartsWith(filPrefix))
                    {
                        styleList.Add(objStyle.Name);
                    }
                    // postfix filter only
                    if (!filPre && filSuf && objStyle.Name.EndsWith(filSuffix))
                    {
                        styleList.Add(objStyle.Name);
                    }
                    // no filtering
                    if (!filPre && !filSuf)
                    {
                        styleList.Add(objStyle.Name);
                    }
                    // The helper writes into this same list through ref while this method's
                    // transaction stays open around it.
                    getStructureLabelChildStyles(objStyle, ref styleList, 
                        filPre, filPrefix, filSuf, filSuffix);
                }
            }
            styleList.Sort();
            return styleList;
        }

        


        /// <summary>
        /// Finds the first structure label style whose name exactly equals name. Each top-level
        /// style is checked, then its descendants depth-first, before moving on to the next
        /// top-level style. If styles in different branches share the name, the one met first in
        /// this order wins. Returns ObjectId.Null when nothing matches.
        /// </summary>
        public static ObjectId getStructureLabelStyleByName(string name)
        {
            ObjectId foundId = ObjectId.Null;
            Autodesk.AutoCAD.ApplicationServices.Document acDocCur = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            civApp.CivilDocument vCivDoc = civApp.CivilApplication.ActiveDocument;

            using (Transaction acTrans = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                foreach (ObjectId styleId in vCivDoc.Styles.LabelStyles.StructureLabelStyles.LabelStyles)
                {
                    Autodesk.Civil.DatabaseServices.Styles.LabelStyle objStyle
                                            = styleId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.LabelStyle;
                    if (objStyle.Name == name)
                    {
                        foundId = objStyle.ObjectId;
                        break;
                    }
                    // check children
                    if (objStyle.ChildrenCount > 0)
                    {
                        // foundId is overwritten on every call to the helper, which returns
                        // ObjectId.Null on a miss, so the outer loop only breaks when a descendant
                        // actually matched.
                        foundId = getStructurelabelStyleChildByName(objStyle, name);
                        if (foundId != ObjectId.Null)
                            break;
                    }
                }
            }
            return foundId;
        }

        /// <summary>
        /// Recursive depth-first search through parentStyle's children. It starts no transaction of
        /// its own and opens children with GetObject, so it depends on a transaction already being
        /// active, such as the one started in getStructureLabelStyleByName. Example: for a parent
        /// with children A (which has child A1) and B, a search for "B" checks A, then A1, then B.
        /// </summary>
        internal static ObjectId getStructurelabelStyleChildByName(LabelStyle parentStyle, string name)
        {
            ObjectId foundId = ObjectId.Null;

            for (int i = 0; i < parentStyle.ChildrenCount; i++)
            {
                LabelStyle objStyle = parentStyle[i].GetObject(OpenMode.ForRead) as LabelStyle;
                if (objStyle.Name == name)
                {
                    foundId = objStyle.ObjectId;
                    break;
                }
                // check children
                if (objStyle.ChildrenCount > 0)
                {
                    // A miss in a subtree returns Null and the loop continues with the next
                    // sibling; a hit breaks out, and the id is passed unchanged up through each
                    // level.
                    foundId = getStructurelabelStyleChildByName(objStyle, name);
                    if (foundId != ObjectId.Null)
                        break;
                }
            }
            return foundId;
        }




        /// <summary>
        /// Same recursive filter walk as getStructureLabelChildStyles, applied to the children of
        /// pipe plan/profile label styles. Results go into the caller's list through ref and are
        /// not sorted here, and each level opens its own nested transaction.
        /// </summary>
        internal static void getPipePlanProfLabelStyleChildren(LabelStyle parentStyle,
            ref List<string> styleList,
                bool filPre, string filPrefix, bool filSuf, string filSuffix)
        {
            civApp.CivilDocument vCivDoc = civApp.CivilApplication.ActiveDocument;
            using (Transaction acTrans = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                for (int i = 0; i < parentStyle.ChildrenCount; i++)
                {
                    LabelStyle objStyle = parentStyle[i].GetObject(OpenMode.ForRead) as LabelStyle;
                    // If theres a prefix to filter -- do both prefix formatting and postfix
                    if (filPre && filSuf && objStyle.Name.StartsWith(filPrefix) && objStyle.Name.EndsWith(filSuffix))
                    {
                        styleList.Add(objStyle.Name);
                    }
                    // If theres a prefix to filter -- do prefix formatting only
                    if (filPre && !filSuf && objStyle.Name.StartsWith(filPrefix))
                    {
                        styleList.Add(objStyle.Name);
                    }
                    // postfix filter only
                    if (!filPre && filSuf && objStyle.Name.EndsWith(filSuffix))
                    {
                        styleList.Add(objStyle.Name);
                    }
                    // no filtering
                    if (!filPre && !filSuf)
                    {
                        styleList.Add(objStyle.Name);
                    }

                    getPipePlanProfLabelStyleChildren(objStyle, ref styleList, filPre, filPrefix, filSuf, filSuffix);
                }
            }
        }

        /// <summary>
        /// Lists pipe plan/profile label style names, including all descendants, filtered by an
        /// optional prefix and suffix; with both flags false, every name is returned. The filter
        /// cases and the recursion into children match getStructureLabelStyles, and the list is
        /// sorted once after the whole tree has been walked.
        /// </summary>
        public static List<string> getPipePlanProfLabelStyles(bool filPre, string filPrefix, bool filSuf, string filSuffix)
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDocCur = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            civApp.CivilDocument vCivDoc = civApp.CivilApplication.ActiveDocument;
            List<string> styleList = new List<string>();

            using (Transaction acTrans = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                foreach (ObjectId styleId in vCivDoc.Styles.LabelStyles.PipeLabelStyles.PlanProfileLabelStyles)
                {
                    Autodesk.Civil.DatabaseServices.Styles.LabelStyle objStyle
                                            = styleId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.LabelStyle;
                    // If theres a prefix to filter -- do both prefix formatting and postfix
                    if (filPre && filSuf && objStyle.Name.StartsWith(filPrefix) && objStyle.Name.EndsWith(filSuffix))
                    {
                        styleList.Add(objStyle.Name);
                    }
                    // If theres a prefix to filter -- do prefix formatting only
                    if (filPre && !filSuf && objStyle.Name.StartsWith(filPrefix))
                    {
                        styleList.Add(objStyle.Name);
                    }
                    // postfix filter only
                    if (!filPre && filSuf && objStyle.Name.EndsWith(filSuffix))
                    {
                        styleList.Add(objStyle.Name);
                    }
                    // no filtering
                    if (!filPre && !filSuf)
                    {
                        styleList.Add(objStyle.Name);
                    }

                    // Children are visited even when the parent failed the filter, so matches
                    // deeper in the tree are never lost.
                    getPipePlanProfLabelStyleChildren(objStyle, ref styleList, filPre, filPrefix, filSuf, filSuffix);
                }
            }
            styleList.Sort();
            return styleList;
        }


        /// <summary>
        /// Name-to-id lookup over pipe plan/profile label styles that mirrors
        /// getStructureLabelStyleByName. It checks each top-level style, then its descendants
        /// depth-first through getPipePlanProfileLabelStyleChildByName, and returns ObjectId.Null
        /// when no exact match exists.
        /// </summary>
        public static ObjectId getPipePlanProfileLabelStyleByName(string name)
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDocCur = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            civApp.CivilDocument vCivDoc = civApp.CivilApplication.ActiveDocument;
            ObjectId foundId = ObjectId.Null;
            using (Transaction acTrans = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                foreach (ObjectId styleId in vCivDoc.Styles.LabelStyles.PipeLabelStyles.PlanProfileLabelStyles)
                {
                    Autodesk.Civil.DatabaseServices.Styles.LabelStyle objStyle
                                            = styleId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.LabelStyle;
                    if (objStyle.Name == name)
                    {
                        foundId = objStyle.ObjectId;
                        break;
                    }
                    // check children
                    if (objStyle.ChildrenCount > 0)
                    {
                        foundId = getPipePlanProfileLabelStyleChildByName(objStyle, name);
                        if (foundId != ObjectId.Null)
                            break;
                    }
                }
            }
            return foundId;
        }

        /// <summary>
        /// Recursive helper that relies on the caller's open transaction for GetObject. It returns
        /// the first descendant whose name matches, or ObjectId.Null after the whole subtree has
        /// been searched.
        /// </summary>
        internal static ObjectId getPipePlanProfileLabelStyleChildByName(LabelStyle parentStyle, string name)
        {
            ObjectId foundId = ObjectId.Null;

            for (int i = 0; i < parentStyle.ChildrenCount; i++)
            {
                LabelStyle objStyle = parentStyle[i].GetObject(OpenMode.ForRead) as LabelStyle;
                if (objStyle.Name == name)
                {
                    foundId = objStyle.ObjectId;
                    break;
                }
                // check children
                if (objStyle.ChildrenCount > 0)
                {
                    foundId = getPipePlanProfileLabelStyleChildByName(objStyle, name);
                    if (foundId != ObjectId.Null)
                        break;
                }
            }
            return foundId;
        }



        /// <summary>
        /// Lists crossing profile label style names from the top level of the collection only.
        /// Unlike the plan/profile and structure lists, children are not visited and no filter is
        /// applied.
        /// </summary>
        public static List<string> getPipeXingLabelStyles()
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDocCur = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            civApp.CivilDocument vCivDoc = civApp.CivilApplication.ActiveDocument;
            List<string> styleList = new List<string>();

            using (Transaction acTrans = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                foreach (ObjectId styleId in vCivDoc.Styles.LabelStyles.PipeLabelStyles.CrossProfileLabelStyles)
                {
                    Autodesk.Civil.DatabaseServices.Styles.LabelStyle objStyle
                                            = styleId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.LabelStyle;
                    styleList.Add(objStyle.Name);
                }
            }
            styleList.Sort();
            return styleList;
        }

        /// <summary>
        /// Returns from inside the loop on the first exact match; leaving the using block this way
        /// still disposes the transaction. Only top-level styles are searched, so the name of a
        /// child style yields ObjectId.Null.
        /// </summary>
        public static ObjectId getPipeXingLabelStyleByName(string name)
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDocCur = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            civApp.CivilDocument vCivDoc = civApp.CivilApplication.ActiveDocument;

            using (Transaction acTrans = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                foreach (ObjectId styleId in vCivDoc.Styles.LabelStyles.PipeLabelStyles.CrossProfileLabelStyles)
                {
                    Autodesk.Civil.DatabaseServices.Styles.LabelStyle objStyle
                                            = styleId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.LabelStyle;
                    if (objStyle.Name == name)
                    {
                        return objStyle.ObjectId;
                    }
                }
            }
            return ObjectId.Null;
        }


        /// <summary>
        /// Exact-name existence test over feature line styles, following the same pattern as
        /// hasProfileStyle and stopping at the first match.
        /// </summary>
        public static bool hasFeatureLineStyle(string name)
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            civApp.CivilDocument vCivDoc = civApp.CivilApplication.ActiveDocument;
            bool hasStyle = false;
            using (Transaction acTrans = acDoc.TransactionManager.StartTransaction())
            {
                foreach (ObjectId styleId in vCivDoc.Styles.FeatureLineStyles)
                {
                    Autodesk.Civil.DatabaseServices.Styles.FeatureLineStyle objStyle
                                            = styleId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.FeatureLineStyle;
                    if (objStyle.Name == name)
                    {
                        hasStyle = true;
                        break;
                    }
                }
            }
            return hasStyle;
        }




        
        /// <summary>
        /// Uses an open-close transaction and opens each style through acTrans.GetObject rather
        /// than ObjectId.GetObject, so objects are opened through this transaction object itself.
        /// The names are sorted after the transaction has been disposed.
        /// </summary>
        public static List<string> getProfileLabelSetStyles()
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDocCur = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            civApp.CivilDocument vCivDoc = civApp.CivilApplication.ActiveDocument;
            List<string> lstLabelStyles = new List<string>();
            // Start a transaction
            using (Transaction acTrans = acDocCur.TransactionManager.StartOpenCloseTransaction())
            {
                foreach (ObjectId styleId in vCivDoc.Styles.LabelSetStyles.ProfileLabelSetStyles)
                {
                    Autodesk.Civil.DatabaseServices.Styles.ProfileLabelSetStyle objStyle
                                        = acTrans.GetObject(styleId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.ProfileLabelSetStyle;
                    lstLabelStyles.Add(objStyle.Name);
                }

            }
            lstLabelStyles.Sort();
            return lstLabelStyles;
        }

        /// <summary>
        /// True when any profile label set style has exactly this name; the scan stops at the first
        /// match and returns false for an empty collection.
        /// </summary>
        public static bool hasProfileLabelSetStyle(string name)
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            civApp.CivilDocument vCivDoc = civApp.CivilApplication.ActiveDocument;
            bool hasStyle = false;
            using (Transaction acTrans = acDoc.TransactionManager.StartTransaction())
            {
                foreach (ObjectId styleId in vCivDoc.Styles.LabelSetStyles.ProfileLabelSetStyles)
                {
                    Autodesk.Civil.DatabaseServices.Styles.ProfileLabelSetStyle objStyle
                                            = styleId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.ProfileLabelSetStyle;
                    if (objStyle.Name == name)
                    {
                        hasStyle = true;
                        break;
                    }
                }
            }
            return hasStyle;
        }
        /// <summary>
        /// Returns the drawing unit enum directly from the unit zone settings, with no mapping.
        /// </summary>
        public static DrawingUnitType getCivil3DUnits()
        {
            return CivilApplication.ActiveDocument.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits;
        }

        /// <summary>
        /// Maps the drawing unit to a short suffix: Meters gives "m" and Feet gives an apostrophe.
        /// Any other unit leaves the result null, and concatenating null into a string adds
        /// nothing, so 12.5 + suffix then gives "12.5".
        /// </summary>
        public static string GetDwgUnitsSuffix()
        {
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            string suffix = null;
            if (civDoc.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits ==
                DrawingUnitType.Meters)
            {
                suffix = "m";
            }
            else if (civDoc.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits ==
                DrawingUnitType.Feet)
            {
                // DIST_FEET
                suffix = "'";
            }
            return suffix;
        }

        /// <summary>
        /// Sorted list of surface style names from the active document, using the same transaction
        /// pattern as getProfileStyles.
        /// </summary>
        public static List<string> getSurfaceStyles()
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDocCur = Application.DocumentManager.MdiActiveDocument;
            Autodesk.Civil.ApplicationServices.CivilDocument vCivDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
            List<string> lstStyles = new List<string>();
            // Start a transaction
            using (Transaction acTrans = acDocCur.TransactionManager.StartTransaction())
            {
                foreach (ObjectId styleId in vCivDoc.Styles.SurfaceStyles)
                {
                    Autodesk.Civil.DatabaseServices.Styles.SurfaceStyle objStyle
                                        = styleId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.SurfaceStyle;
                    lstStyles.Add(objStyle.Name);
                }

            }
            lstStyles.Sort();
            return lstStyles;
        }


        /// <summary>
        /// Starts at true, and only Meters switches it to false; the Feet branch sets true again.
        /// Every unit other than Meters is therefore reported as imperial.
        /// </summary>
        public static bool IsDwgUnitsImperial()
        {
            bool retVal = true;
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            if (civDoc.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits ==
                DrawingUnitType.Meters)
            {
                retVal = false;
            }
            if (civDoc.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits ==
                DrawingUnitType.Feet)
            {
                retVal = true;
            }
            return retVal;
        }

        /// <summary>
        /// Returns the object's handle as text. It returns an empty string when entityId is Null or
        /// when anything in the lookup throws, because the catch swallows every exception. The
        /// object is cast to the Civil Entity type, so a non-Civil object gives a null reference,
        /// whose Handle access throws and also ends in an empty string. The transaction is aborted
        /// because nothing was changed.
        /// </summary>
        public static string GetHandleFromId(ObjectId entityId)
        {
            string handle = "";

            if (entityId != ObjectId.Null)
            {
                try
                {
                    Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
                    Database db = Application.DocumentManager.MdiActiveDocument.Database;
                    using (Transaction tr = doc.TransactionManager.StartTransaction())
                    {
                        civDb.Entity ent = tr.GetObject(entityId, OpenMode.ForRead) as aeccDb.Entity;
                        handle = ent.Handle.ToString();
                        tr.Abort();
                    }
                }
                catch (Exception) { }
            }
            return handle;
        }



        /// <summary>
        /// Sorted list of structure rule set style names. When includeSelect is true, a localized
        /// select-rule-set prompt prefixed with an underscore is added before sorting, so it is
        /// placed by the same sort as the real names rather than appended at the end.
        /// </summary>
        public static List<string> GetStructureRuleSetNames(bool includeSelect = false)
        {
            List<string> ruleSetList = new List<string>();

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            civApp.CivilDocument civDoc = civApp.CivilApplication.ActiveDocument;
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId ruleSetId in civDoc.Styles.StructureRuleSetStyles)
                {
                    Autodesk.Civil.DatabaseServices.Styles.StructureRuleSetStyle ruleset = ruleSetId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.StructureRuleSetStyle;
                    ruleSetList.Add(ruleset.Name);
                }
                if (includeSelect)
                {
                    ruleSetList.Add("_" + RaldaTia.Localization.PromptStrings.PromptSelectRuleSet);
                }
            }
            ruleSetList.Sort();
            return ruleSetList;
        }

        /// <summary>
        /// Pipe rule set counterpart of GetStructureRuleSetNames, with the same optional
        /// underscore-prefixed prompt entry added before the sort.
        /// </summary>
        public static List<string> GetPipeRuleSetNames(bool includeSelect = false)
        {
            List<string> ruleSetList = new List<string>();

            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            civApp.CivilDocument civDoc = civApp.CivilApplication.ActiveDocument;
            using (Transaction acTrans = db.TransactionManager.StartTransaction())

            {
                foreach (ObjectId ruleSetId in civDoc.Styles.PipeRuleSetStyles)
                {
                    Autodesk.Civil.DatabaseServices.Styles.PipeRuleSetStyle ruleset = ruleSetId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.PipeRuleSetStyle;
                    ruleSetList.Add(ruleset.Name);
                }
                if (includeSelect)
                {
                    ruleSetList.Add("_" + RaldaTia.Localization.PromptStrings.PromptSelectRuleSet);
                }
            }
            ruleSetList.Sort();
            return ruleSetList;
        }



        


        /// <summary>
        /// Looks up the style id by name through the collection's Contains and indexer. No object
        /// is opened, so no transaction is started. Checking Contains first means the indexer is
        /// only reached for a name that exists; a miss returns ObjectId.Null.
        /// </summary>
        public static ObjectId GetSurfaceStyleId(string styleName)
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDocCur = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.Civil.ApplicationServices.CivilDocument vCivDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
            ObjectId styleId = ObjectId.Null;
            if (vCivDoc.Styles.SurfaceStyles.Contains(styleName))
            {
                styleId = vCivDoc.Styles.SurfaceStyles[styleName];
            }
            return styleId;
        }

        /// <summary>
        /// Profile style counterpart of GetSurfaceStyleId: checks Contains, then uses the indexer,
        /// and returns ObjectId.Null for an unknown name.
        /// </summary>
        public static ObjectId GetProfileStyleByName(string styleName)
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDocCur = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.Civil.ApplicationServices.CivilDocument vCivDoc = civApp.CivilApplication.ActiveDocument;
            ObjectId styleId = ObjectId.Null;
            if (vCivDoc.Styles.ProfileStyles.Contains(styleName))
            {
                styleId = vCivDoc.Styles.ProfileStyles[styleName];
            }
            return styleId;
        }

        /// <summary>
        /// Same name-to-id pattern for profile label set styles, opening no objects and returning
        /// ObjectId.Null on a miss.
        /// </summary>
        public static ObjectId GetProfileLabelSetStyleByName(string styleName)
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDocCur = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            civApp.CivilDocument vCivDoc = civApp.CivilApplication.ActiveDocument;
            ObjectId styleId = ObjectId.Null;
            if (vCivDoc.Styles.LabelSetStyles.ProfileLabelSetStyles.Contains(styleName))
            {
                styleId = vCivDoc.Styles.LabelSetStyles.ProfileLabelSetStyles[styleName];
            }
            return styleId;
        }

        /// <summary>
        /// Reads the Name of a Civil entity through an open-close transaction. Returns an empty
        /// string when entityId is Null, when the object is not a Civil entity, or when any
        /// exception occurs, since every exception is caught.
        /// </summary>
        public static string GetEntityName(ObjectId entityId)
        {
            string entname = "";

            if (entityId != ObjectId.Null)
            {
                try
                {
                    Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
                    Database db = Application.DocumentManager.MdiActiveDocument.Database;
                    using (Transaction tr = doc.TransactionManager.StartOpenCloseTransaction())
                    {
                        aeccDb.Entity ent = tr.GetObject(entityId, OpenMode.ForRead) as aeccDb.Entity;
                        entname = ent.Name;
                        tr.Abort();
                    }
                }
                catch (Exception) { }
            }
            return entname;
        }


        /// <summary>
        /// Finds the profile view that both contains cursorPoint and shows the pipe profPartId. It
        /// selects every entity in the drawing whose DXF type is AECC_PROFILE_VIEW, keeps only
        /// those whose runtime type is exactly ProfileView, asks each one whether the point maps to
        /// a station and elevation inside it, and then scans that view's pipe overrides for
        /// profPartId. Returns ObjectId.Null when no view qualifies.
        /// </summary>
        public static ObjectId GetProfileViewIdFromSelectedPartAndPoint(ObjectId profPartId, 
            Point2d cursorPoint)
        {
            ObjectId profileViewId = ObjectId.Null;
            // Get the document and database
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor acEd = acDoc.Editor;
            Autodesk.Civil.ApplicationServices.CivilDocument vCivDoc = civApp.CivilApplication.ActiveDocument;
            // Determine the filter class
            TypedValue[] filList = new TypedValue[1];
            filList.SetValue(new TypedValue((int)DxfCode.Start, "AECC_PROFILE_VIEW"), 0);
            // Apply the filter
            SelectionFilter Sf = new SelectionFilter(filList);
            // Select all profile views in the drawing
            PromptSelectionResult selRes = acEd.SelectAll(Sf);
            // SelectAll returns a non-OK status when nothing matches the filter, and the result
            // then stays ObjectId.Null.
            if (selRes.Status == PromptStatus.OK)
            {
                SelectionSet acSelSet = selRes.Value;
                using (Transaction tr = acDoc.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId profViewId in new ObjectIdCollection(acSelSet.GetObjectIds()))
                    {
                        Autodesk.AutoCAD.DatabaseServices.Entity ent = tr.GetObject(profViewId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;
                        // Exact type comparison, so an object whose runtime type is anything other
                        // than ProfileView itself does not pass.
                        if (ent.GetType() == typeof(civDb.ProfileView))
                        {
                            civDb.ProfileView profView = ent as civDb.ProfileView;
                            double resultingStation = 0.0;
                            double resultingElevation = 0.0;
                            // A true result from FindStationAndElevationAtXY serves as the test
                            // that the point lies within the view; the station and elevation it
                            // fills in are not used further.
                            if (profView.FindStationAndElevationAtXY(cursorPoint.X, cursorPoint.Y, ref resultingStation, ref resultingElevation))
                            {
                                // Cycle the pipes and compare 
                                foreach (Autodesk.Civil.DatabaseServices.PipeOverride pipeOverride in profView.PipeOverrides)
                                {
                                    // The match is made by comparing the override's PipeId with
                                    // the given part id.
                                    if (pipeOverride.PipeId == profPartId)
                                    {
                                        profileViewId = profViewId;
                                        // This break leaves only the loop over overrides. The
                                        // outer loop keeps going, so if several views qualify, the
                                        // last one in selection order is returned.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Aborting is enough because every object was opened read-only.
                    tr.Abort();
                }
            }
            return profileViewId;
        }



        /// <summary>
        /// Returns the same unit suffix as GetDwgUnitsSuffix: "m" for Meters, an apostrophe for
        /// Feet and null for any other unit.
        /// </summary>
        public static string GetDwgUnitsLength()
        {
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            string suffix = null;
            if (civDoc.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits ==
                DrawingUnitType.Meters)
            {
                suffix = "m";
            }
            else if (civDoc.Settings.DrawingSettings.UnitZoneSettings.DrawingUnits ==
                DrawingUnitType.Feet)
            {
                // DIST_FEET
                suffix = "'";
            }
            return suffix;
        }



    }
}
