namespace ZalteVia.Services
{
    /// <summary>
    /// Sets the search distances the service-connection graphs use.
    /// </summary>
    public interface IServiceConnectionsTolerances
    {
        void SetTestDistanceMains(double testDistanceMains);
        void SetTestDistanceNodes(double testDistanceNodes);
    }
}
