using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;

using Civil = Autodesk.Civil.ApplicationServices;
using CivilDb = Autodesk.Civil.DatabaseServices;

namespace PipeNetworkTools.UI
{
    /// <summary>
    /// Static helpers that read the active Civil 3D document's drawing settings for feature lines
    /// and build feature lines along pipes.
    /// </summary>
    public class GenFeatureLines
    {
        /// <summary>
        /// Gets the Layer Property for Drawing Autodesk Civil 3D Drawings FeatureLines.
        /// </summary>
        /// <returns>Returns the Layer Property set for Drawing Autodesk Civil 3D Drawings FeatureLines</returns>
        public static string GetDrawingFeatureLineLayer()
        {
            // Reads the layer from the drawing-level object layer settings for the FeatureLine
            // object type, so the value follows whatever the active drawing defines.
            return Civil.CivilApplication.ActiveDocument.Settings.DrawingSettings.ObjectLayerSettings.GetObjectLayerSetting(Autodesk.Civil.Settings.SettingsObjectLayerType.FeatureLine).LayerName;
        }

        /// <summary>
        /// Gets the Style Property for Drawing Autodesk Civil 3D Drawings FeatureLines.
        /// </summary>
        /// <returns>Returns the Style Property set for Drawing Autodesk Civil 3D Drawings FeatureLines</returns>
        public static string GetDrawingFeatureLineStyle()
        {
            // The create-feature-lines command settings are read through the SettingsGrading type,
            // because the feature line style is taken from its Styles group.
            Autodesk.Civil.Settings.SettingsGrading settingGrading = (Autodesk.Civil.Settings.SettingsGrading)Civil.CivilApplication.ActiveDocument.Settings.GetSettings<Autodesk.Civil.Settings.SettingsCmdCreateFeatureLines>();
            
            return settingGrading.Styles.FeatureLineStyle.Value;
        }

        /// <summary>
        /// One feature line along each pipe of the parts (structures are passed over), at the pipe's
        /// elevation in the settings' align mode, on the settings' layer and style or on the
        /// drawing's. With trimInsideStructures a line stops at the inside walls of the pipe's
        /// structures. A curved pipe is left out with a message.
        /// </summary>
        public static ObjectIdCollection CreateFeatureLinesOfParts(ObjectIdCollection partIds, Settings.SettingsFeatureLineFromPipes settings, bool trimInsideStructures)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            ObjectIdCollection featureLineIds = new ObjectIdCollection();
            string layer = settings.UseCivilSettings ? GetDrawingFeatureLineLayer() : settings.ObjectLayer;
            string style = settings.UseCivilSettings ? GetDrawingFeatureLineStyle() : settings.ObjectStyle;
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in partIds)
                {
                    if (!(id.GetObject(OpenMode.ForRead) is CivilDb.Pipe pipe))
                    {
                        continue;
                    }
                    if (pipe.SubEntityType == CivilDb.PipeSubEntityType.Curved)
                    {
                        doc.Editor.WriteMessage(System.Environment.NewLine + RaldaTia.Localization.ErrorMessages.ErrorCantConvertArcToFeatureLine + " " + pipe.Name);
                        continue;
                    }
                    Point3d start = new Point3d(pipe.StartPoint.X, pipe.StartPoint.Y, GenPipeNetworkFunctions.ConvertPipeElevationByMode(pipe, pipe.StartPoint.Z, settings.ElevationMode));
                    Point3d end = new Point3d(pipe.EndPoint.X, pipe.EndPoint.Y, GenPipeNetworkFunctions.ConvertPipeElevationByMode(pipe, pipe.EndPoint.Z, settings.ElevationMode));
                    double planLength = new Point2d(start.X, start.Y).GetDistanceTo(new Point2d(end.X, end.Y));
                    if (trimInsideStructures && planLength > 0)
                    {
                        double startCut = GenPipeNetworkFunctions.GetPipeStartStructureWidth(doc, id) / planLength;
                        double endCut = GenPipeNetworkFunctions.GetPipeEndStructureWidth(doc, id) / planLength;
                        if (startCut + endCut < 1)
                        {
                            Vector3d along = end - start;
                            start += along * startCut;
                            end -= along * endCut;
                        }
                    }

                    ObjectId featureLineId = FeatureLineThrough(new Point3dCollection { start, end }, pipe.Name, layer, style);
                    featureLineIds.Add(featureLineId);
                }
                tr.Commit();
            }
            return featureLineIds;
        }

        /// <summary>
        /// A 3D polyline through the points of the feature line, on the given layer; the feature
        /// line is erased when eraseFeatureLine is set.
        /// </summary>
        public static ObjectId Create3DPolyFromFeatureLine(ObjectId featureLineId, string layer, bool eraseFeatureLine)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                CivilDb.FeatureLine featureLine = featureLineId.GetObject(OpenMode.ForRead) as CivilDb.FeatureLine;
                Polyline3d poly = new Polyline3d(Poly3dType.SimplePoly, featureLine.GetPoints(Autodesk.Civil.FeatureLinePointType.PIPoint), false);
                ObjectId polyId = GenACADFunctions.AppendToModelSpace(poly, layer);
                if (eraseFeatureLine)
                {
                    featureLine.UpgradeOpen();
                    featureLine.Erase();
                }
                tr.Commit();
                return polyId;
            }
        }

        /// <summary>
        /// A feature line made from a 3D polyline through the points (the polyline is erased again),
        /// with the name, layer and, when the drawing has it, the style given.
        /// </summary>
        internal static ObjectId FeatureLineThrough(Point3dCollection points, string name, string layer, string style)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                ObjectId polyId = GenACADFunctions.AppendToModelSpace(new Polyline3d(Poly3dType.SimplePoly, points, false), null);
                ObjectId featureLineId = CivilDb.FeatureLine.Create(name, polyId);
                polyId.GetObject(OpenMode.ForWrite).Erase();
                CivilDb.FeatureLine featureLine = featureLineId.GetObject(OpenMode.ForWrite) as CivilDb.FeatureLine;
                featureLine.Layer = layer;
                if (Civil.CivilApplication.ActiveDocument.Styles.FeatureLineStyles.Contains(style))
                {
                    featureLine.StyleId = Civil.CivilApplication.ActiveDocument.Styles.FeatureLineStyles[style];
                }
                tr.Commit();
                return featureLineId;
            }
        }
    }
}
