/*
 * Holds process-wide, lazily created instances of the crossing label style and crossing table
 * style collections. Each getter creates its collection on first access and returns the cached one
 * afterwards, while the setters and LoadCollections replace the cached instances.
 */
using LorroRen.Interfaces.Collections;

namespace CysaVia
{
    public static class StylesCollections
    {
        private static CrossingLabelStylesCollection _crossingLabelStylesCollection;
        public static CrossingLabelStylesCollection CrossingLabelStylesCollection
        {
            get 
            {
                if(_crossingLabelStylesCollection == null)
                {
                    _crossingLabelStylesCollection = new CrossingLabelStylesCollection();
                }
                return _crossingLabelStylesCollection;
            }
            set
            {
                _crossingLabelStylesCollection = value;
            }
        }

        private static CrossingTableStylesCollection _crossingTableStylesCollection;
        public static CrossingTableStylesCollection CrossingTableStylesCollection
        {
            get
            {
                if (_crossingTableStylesCollection == null)
                {
                    _crossingTableStylesCollection = new CrossingTableStylesCollection();
                }
                return _crossingTableStylesCollection;
            }
            set
            {
                _crossingTableStylesCollection = value;
            }
        }

        public static void SaveCollections()
        {
        }

        public static void LoadCollections()
        {
            // Both fields are replaced unconditionally, so references taken from the getters
            // before this call keep pointing at the old instances.
            _crossingLabelStylesCollection = new CrossingLabelStylesCollection();
            _crossingTableStylesCollection = new CrossingTableStylesCollection();
        }
    }
}
