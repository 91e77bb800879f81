// Stand-in for the CAD host's civil extension (Autodesk.Civil): setting values and the civil exceptions.
namespace Autodesk.Civil
{
    public class PropertyEnum<T> where T : struct
    {
        internal PropertyEnum(T value) { Value = value; }
        public T Value { get; set; }
    }

    public class PropertyDouble
    {
        internal PropertyDouble(double value) { Value = value; }
        public double Value { get; set; }
    }

    public class PropertyInt
    {
        internal PropertyInt(int value) { Value = value; }
        public int Value { get; set; }
    }

    public class PropertyString
    {
        internal PropertyString(string value) { Value = value; }
        public string Value { get; set; }
    }

    public class CivilException : System.Exception
    {
        public CivilException(string message) : base(message) { }
    }

    public class PointNotOnEntityException : CivilException
    {
        public PointNotOnEntityException(string message) : base(message) { }
    }
}
