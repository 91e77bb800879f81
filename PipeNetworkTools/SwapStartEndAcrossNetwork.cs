using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using PipeNetworkTools.UI;

namespace PipeNetworkTools
{
    /// <summary>
    /// Sets the flow direction of the pipes of a selection by walking out from one pipe.
    /// </summary>
    public static class SwapStartEndAcrossNetwork
    {
        /// <summary>
        /// Walks from the pipe away from the given structure (one of its ends) through the
        /// selected parts and swaps the start and end of every pipe whose end away from the walk's
        /// origin is not farPosition; so with End the whole selection flows away from the
        /// structure, with Start towards it. A null structure means the pipe's own start side.
        /// Returns the number of pipes swapped.
        /// </summary>
        public static int SwapPartEnds(ObjectIdCollection partIds, ObjectId pipeId, ObjectId structureId, ConnectorPositionType farPosition)
        {
            HashSet<ObjectId> selected = new HashSet<ObjectId>(partIds.Cast<ObjectId>()) { pipeId };
            HashSet<ObjectId> visited = new HashSet<ObjectId> { pipeId, structureId };
            Queue<Tuple<ObjectId, ObjectId>> queue = new Queue<Tuple<ObjectId, ObjectId>>();
            queue.Enqueue(Tuple.Create(pipeId, structureId));
            int swapped = 0;

            while (queue.Count > 0)
            {
                var item = queue.Dequeue();
                Pipe pipe = item.Item1.GetObject(OpenMode.ForRead) as Pipe;
                bool nearIsStart = pipe.StartStructureId == item.Item2;
                ObjectId farId = nearIsStart ? pipe.EndStructureId : pipe.StartStructureId;
                if (nearIsStart != (farPosition == ConnectorPositionType.End))
                {
                    SwapEnds(pipe);
                    swapped++;
                }

                if (!farId.IsNull && visited.Add(farId))
                {
                    foreach (ObjectId nextId in GenPipeNetworkFunctions.GetConnectedPipes(farId))
                    {
                        if (selected.Contains(nextId) && visited.Add(nextId))
                        {
                            queue.Enqueue(Tuple.Create(nextId, farId));
                        }
                    }
                }
            }
            return swapped;
        }

        /// <summary>
        /// Exchanges the pipe's start and end points and the structures they connect to.
        /// </summary>
        static void SwapEnds(Pipe pipe)
        {
            pipe.UpgradeOpen();
            ObjectId startStructureId = pipe.StartStructureId, endStructureId = pipe.EndStructureId;
            Point3d startPoint = pipe.StartPoint, endPoint = pipe.EndPoint;
            if (!startStructureId.IsNull) pipe.Disconnect(ConnectorPositionType.Start);
            if (!endStructureId.IsNull) pipe.Disconnect(ConnectorPositionType.End);
            pipe.StartPoint = endPoint;
            pipe.EndPoint = startPoint;
            if (!endStructureId.IsNull) pipe.ConnectToStructure(ConnectorPositionType.Start, endStructureId);
            if (!startStructureId.IsNull) pipe.ConnectToStructure(ConnectorPositionType.End, startStructureId);
        }
    }
}
