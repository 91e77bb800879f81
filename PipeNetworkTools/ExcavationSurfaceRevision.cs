using System;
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
        /// Joins the feature lines into one chain, each next line the one whose end is nearest an
        /// end of the chain in plan: lines trimmed inside a structure are joined across it (the first
        /// line's elevation is kept where two meet). The new line takes the first line's name, layer
        /// and style and the joined lines are erased. ObjectId.Null when there is nothing to join.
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
                    List<Point3d> line = rest.OrderBy(l => new[] { Gap(l[0], chain[0]), Gap(l[0], chain.Last()), Gap(l.Last(), chain[0]), Gap(l.Last(), chain.Last()) }.Min()).First();
                    rest.Remove(line);
                    if (Math.Min(Gap(line[0], chain[0]), Gap(line.Last(), chain[0])) < Math.Min(Gap(line[0], chain.Last()), Gap(line.Last(), chain.Last())))
                    {
                        if (Gap(line[0], chain[0]) < Gap(line.Last(), chain[0]))
                        {
                            line.Reverse();
                        }
                        chain.InsertRange(0, Gap(line.Last(), chain[0]) < 1e-6 ? line.Take(line.Count - 1) : line);
                    }
                    else
                    {
                        if (Gap(line.Last(), chain.Last()) < Gap(line[0], chain.Last()))
                        {
                            line.Reverse();
                        }
                        chain.AddRange(Gap(line[0], chain.Last()) < 1e-6 ? line.Skip(1) : line);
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

        static double Gap(Point3d a, Point3d b)
        {
            return new Point2d(a.X, a.Y).GetDistanceTo(new Point2d(b.X, b.Y));
        }
    }
}
