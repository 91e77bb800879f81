/*
 * Wraps three editor interactions: a filtered selection returned as a list of object ids, a Yes/No
 * keyword prompt, and a view change. Zoom either fits the view to a window or recentres it on a
 * non-origin point, then rescales it when given a non-zero factor. When both window corners are
 * the origin, it uses the drawing extents instead. It reads the active document's database and the
 * editor's current view, and writes the adjusted view back through the same editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core;

namespace PipeNetworkStructureReport.Extensions
{
    static class EditorExtensions
    {
        /// <summary>
        /// Returns the ids of the objects the user picks that pass the filter built from
        /// typedValues. An empty list comes back in three cases: any prompt status other than OK,
        /// such as a cancel; any exception; and a null typedValues list, which throws and is
        /// caught.
        /// </summary>
        public static List<ObjectId> GetEntities(this Editor ed, List<Autodesk.AutoCAD.DatabaseServices.TypedValue> typedValues, string sPrompt)
        {
            var oids = new List<ObjectId>();
            try
            {
                var selFilter = new SelectionFilter(typedValues.ToArray());
                var opts = new PromptSelectionOptions
                {
                    MessageForAdding = sPrompt,
                    AllowDuplicates = true
                };

                var selRes = ed.GetSelection(opts, selFilter);

                if (selRes.Status != PromptStatus.OK)
                    return oids;

                var ss = selRes.Value;
                oids = ss.GetObjectIds().ToList();
            }
            catch { }

            return oids;
        }

        /// <summary>
        /// Get Yes or No from command line.
        /// </summary>
        /// <param name="ed"></param>
        /// <param name="prompt"></param>
        /// <param name="defVal"></param>
        /// <returns></returns>
        public static PromptResult GetYesNo(this Editor ed, string prompt, bool defVal)
        {
            var pkOpt = new PromptKeywordOptions(prompt);
            pkOpt.Keywords.Add("Yes");
            pkOpt.Keywords.Add("No");
            // With a default keyword set, that word is offered as the default choice. Callers
            // check Status and then read the chosen word from StringResult.
            pkOpt.Keywords.Default = defVal ? "Yes" : "No";

            return ed.GetKeywords(pkOpt);
        }

        public static void Zoom(this Editor ed, Point3d minPt, Point3d maxPt, Point3d centerPt, double factor)
        {
            Document doc = AcadApp.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            // CVPORT 1 means a layout's paper-space viewport is active, so an unspecified window
            // falls back to paper-space extents. Model space, and a model viewport inside a
            // layout, both use model-space extents.
            var vport = Convert.ToInt32(AcadApp.Application.GetSystemVariable("CVPORT"));
            if (db.TileMode)
            {
                if ((minPt.Equals(new Point3d())) && (maxPt.Equals(new Point3d())))
                {
                    minPt = db.Extmin;
                    maxPt = db.Extmax;
                }
            }
            else if (vport == 1)
            {
                if ((minPt.Equals(new Point3d())) && (maxPt.Equals(new Point3d())))
                {
                    minPt = db.Pextmin;
                    maxPt = db.Pextmax;
                }
            }
            else
            {
                if ((minPt.Equals(new Point3d())) && (maxPt.Equals(new Point3d())))
                {
                    minPt = db.Extmin;
                    maxPt = db.Extmax;
                }
            }

            using (var tr = db.TransactionManager.StartTransaction())
            {
                using (var view = ed.GetCurrentView())
                {
                    Extents3d ext;

                    // These three steps build the transform from the view's display coordinates to
                    // world. They orient the plane to the view direction, shift it to the target,
                    // then undo the view twist. It is inverted below so that world points can be
                    // measured in display units.
                    var matWcs2Dcs = Matrix3d.PlaneToWorld(view.ViewDirection);
                    matWcs2Dcs = Matrix3d.Displacement(view.Target - Point3d.Origin) * matWcs2Dcs;
                    matWcs2Dcs = Matrix3d.Rotation(-view.ViewTwist, view.ViewDirection, view.Target) * matWcs2Dcs;

                    if (centerPt.DistanceTo(Point3d.Origin) != 0)
                    {
                        // A non-origin center replaces the window with one the size of the current
                        // view around that point, so the zoom recentres without changing size.
                        minPt = new Point3d(centerPt.X - (view.Width / 2), centerPt.Y - (view.Height / 2), 0);
                        maxPt = new Point3d((view.Width / 2) + centerPt.X, (view.Height / 2) + centerPt.Y, 0);
                    }
                    using (var ln = new Line(minPt, maxPt))
                    {
                        ext = new Extents3d(ln.GeometricExtents.MinPoint, ln.GeometricExtents.MaxPoint);
                    }

                    var dViewRatio = view.Width / view.Height;
                    matWcs2Dcs = matWcs2Dcs.Inverse();

                    ext.TransformBy(matWcs2Dcs);

                    double width;
                    double height;
                    Point2d newCenter;
                    if (centerPt.DistanceTo(Point3d.Origin) != 0)
                    {
                        width = view.Width;
                        height = view.Height;
                        if (factor == 0.0)
                            centerPt = centerPt.TransformBy(matWcs2Dcs);
                        newCenter = new Point2d(centerPt.X, centerPt.Y);
                    }
                    else
                    {
                        width = (ext.MaxPoint.X - ext.MinPoint.X);
                        height = (ext.MaxPoint.Y - ext.MinPoint.Y);

                        newCenter = new Point2d(((ext.MaxPoint.X + ext.MinPoint.X)*0.5),
                                                ((ext.MaxPoint.Y + ext.MinPoint.Y)*0.5));
                    }

                    // Grows the height so the window's width fits the view's aspect ratio. For
                    // example, a 200x100 view (ratio 2) and a 300x100 window give a height of 150.
                    if (width > (height*dViewRatio)) height = width/dViewRatio;

                    // A factor of zero keeps the current view size and only moves the center.
                    // Otherwise the size is scaled; for example, factor 1.1 turns 300x150 into
                    // 330x165.
                    if (factor != 0.0)
                    {
                        view.Height = height*factor;
                        view.Width = width*factor;
                    }

                    //Set the center of the view
                    view.CenterPoint = newCenter;

                    // Set the current view
                    ed.SetCurrentView(view);

                    tr.Commit();
                }
            }
        }
    }
}
