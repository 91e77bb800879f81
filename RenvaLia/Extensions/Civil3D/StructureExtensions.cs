/*
 * Finds the lowest pipe invert at a structure, taken from the elevation each connected pipe has at
 * the end joined to it.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;

namespace RenvaLia.Extensions.Civil3D
{
    public static class StructureExtensions
    {


        /// <summary>
        /// Gets the lowest invert point of the connected pipes. Returns 0.0 if no connected pipe
        /// </summary>
        /// <param name="structure"></param>
        /// <returns></returns>
        public static double GetLowestPipeInvert(this Structure structure)
        {
            if (structure.ConnectedPipesCount == 0)
                return 0.0;
            // Starts above any real elevation, so the first usable invert always replaces it.
            double lowestPtZ = double.MaxValue;
            for (int i = 0; i < structure.ConnectedPipesCount; i++)
            {
                var connectedPipeId = structure.get_ConnectedPipe(i);
                if (!(connectedPipeId.GetObject(OpenMode.ForRead) is Pipe connectedPipe))
                    continue;
                var zValue = connectedPipe.GetInvertAtStructure(structure.ObjectId);
                // NaN means neither the start nor the end structure id of the pipe matches this
                // structure, so that pipe is skipped; if every pipe is skipped, double.MaxValue is
                // returned.
                if (double.IsNaN(zValue) || zValue > lowestPtZ)
                    continue;
                lowestPtZ = zValue;
            }
            return lowestPtZ;
        }
    }
}
