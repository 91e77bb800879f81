/*
 * Copies the two test distances given through IServiceConnectionsTolerances into static properties
 * of ServiceConnectionGraph, where every caller shares them.
 */
using RenvaLia.ServiceConnections.Linking;

using ZalteVia.Services;

namespace RenvaLia.Services
{
    public class ServiceConnectionsTolerances : IServiceConnectionsTolerances
    {
        public void SetTestDistanceMains(double testDistanceMains)
        {
            ServiceConnectionGraph.TestDistanceMains = testDistanceMains;
        }
        public void SetTestDistanceNodes(double testDistanceNodes)
        {
            ServiceConnectionGraph.TestDistanceNodes = testDistanceNodes;
        }
    }
}
