using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil;
using FlexLicense;
using PipeNetworkTools.UI;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using FeatureLine = Autodesk.Civil.DatabaseServices.FeatureLine;

namespace PipeNetworkTools
{
    /// <summary>
    /// Feature line work for revising excavation surfaces.
    /// </summary>
    public static class ExcavationSurfaceRevision
    {
        /// <summary>
        /// Joins the feature lines into one when they form a single chain, end meeting end in
        /// plan (the first line's elevation is kept where two meet). The new line takes the first
        /// line's name, layer and style and the joined lines are erased. ObjectId.Null when there is
        /// nothing to join or the lines do not form one chain; they are then left as they are.
        /// </summary>
        public static ObjectId joinFeatureLines(ObjectIdCollection featureLineIds, FlexAppData appData)
        {
            if (featureLineIds.Count < 2)
            {
                return ObjectId.Null;
            }
            Document doc = Application.DocumentManager.MdiActiveDocument;
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                List<FeatureLine> featureLines = featureLineIds.Cast<ObjectId>().Select(id => id.GetObject(OpenMode.ForRead) as FeatureLine).ToList();
                List<List<Point3d>> rest = featureLines.Select(f => f.GetPoints(FeatureLinePointType.PIPoint).Cast<Point3d>().ToList()).ToList();
                List<Point3d> chain = rest[0];
                rest.RemoveAt(0);

                while (rest.Count > 0)
                {
                    int index = rest.FindIndex(l => Meets(l[0], chain[0]) || Meets(l[0], chain.Last()) || Meets(l.Last(), chain[0]) || Meets(l.Last(), chain.Last()));
                    if (index < 0)
                    {
                        return ObjectId.Null;
                    }
                    List<Point3d> line = rest[index];
                    rest.RemoveAt(index);
                    if (Meets(line[0], chain[0]) || Meets(line.Last(), chain.Last()))
                    {
                        line.Reverse();
                    }
                    if (Meets(line.Last(), chain[0]))
                    {
                        chain.InsertRange(0, line.Take(line.Count - 1));
                    }
                    else
                    {
                        chain.AddRange(line.Skip(1));
                    }
                }

                FeatureLine first = featureLines[0];
                string name = first.Name, layer = first.Layer;
                string style = first.StyleId.IsNull ? "" : (first.StyleId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Styles.StyleBase)?.Name ?? "";
                foreach (FeatureLine featureLine in featureLines)
                {
                    featureLine.UpgradeOpen();
                    featureLine.Erase();
                }
                ObjectId joinedId = GenFeatureLines.FeatureLineThrough(new Point3dCollection(chain.ToArray()), name, layer, style);
                tr.Commit();
                return joinedId;
            }
        }

        static bool Meets(Point3d a, Point3d b)
        {
            return new Point2d(a.X, a.Y).GetDistanceTo(new Point2d(b.X, b.Y)) < 1e-6;
        }
    }
}
