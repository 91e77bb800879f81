/*
 * Erases each label of every crossing in the given collection, first storing it in the current
 * drawing's user data under its object ID, then dropping it from its crossing's label list.
 */
using Autodesk.AutoCAD.DatabaseServices;
using PipeNetworkToolsCore.Objects;
using PipeNetworkToolsCore.Objects.Labels;
using CysaVia;
using RaldaTia.Modules;
using LorroRen.Interfaces.Labels;

namespace PipeNetworkTools

{
    public partial class PipeNetworkToolsCommands : Autodesk.AutoCAD.Runtime.IExtensionApplication
    {
        #region Methods

        /// <summary>
        /// Remove all of the crossing labels by crossing from the drawing.
        /// </summary>
        /// <param name="crossings">CrossingsCollection which CrossingLabels will be removed.</param>
        /// <param name="tr">Current <see cref="Transaction"/>.</param>
        private void removeCrossingLabels(CrossingsCollection crossings, Transaction tr)
        {
            int cnt = 0;

            foreach (PipeCrossing crossing in crossings)
            {
                // Walks indexes from the end down to zero, so removing the current label never
                // shifts one not yet visited; with three labels it reads indexes 2, 1, then 0.
                for (int i = crossing.CrossingLabels.Count; i > 0; i--)
                {
                    Drawing currentDrawing = Globals.Drawing as Drawing;
                    IPipeCrossingLabel label = crossing.CrossingLabels[i - 1];

                    currentDrawing.UserData
                        .RemovedCrossingLabels
                            .Add(((CrossingLabel)label).ObjectId, label);

                    // The label is recorded before it is erased, then removed from its crossing's
                    // list.
                    label.Erase();

                    crossing.CrossingLabels.Remove(label);
                    cnt++;
                }
            }
        }

        #endregion Methods
    }
}
