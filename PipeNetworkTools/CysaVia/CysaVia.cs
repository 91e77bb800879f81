using PipeNetworkToolsCore.Objects;

namespace CysaVia
{
    /// <summary>
    /// The crossings and crossing tables of the active drawing; LoadCollections builds them anew
    /// for the drawing that has become active.
    /// </summary>
    public static class CysaVia
    {
        private static CrossingsCollection _crossingsCollection;
        public static CrossingsCollection CrossingsCollection
        {
            get { return _crossingsCollection ?? (_crossingsCollection = new CrossingsCollection()); }
            set { _crossingsCollection = value; }
        }

        private static CrossingTablesCollection _crossingTableCollection;
        public static CrossingTablesCollection CrossingTableCollection
        {
            get { return _crossingTableCollection ?? (_crossingTableCollection = new CrossingTablesCollection()); }
            set { _crossingTableCollection = value; }
        }

        public static void LoadCollections()
        {
            _crossingsCollection = new CrossingsCollection();
            _crossingTableCollection = new CrossingTablesCollection();
        }
    }
}
