/*
 * A mutable 2-D point in model units; ToString prints both coordinates with five decimals under
 * the current culture, such as "1.50000,2.00000".
 */
namespace ZalteVia.Preview
{
	public class VmPoint2d
	{
		public double X { get; set; }
		public double Y { get; set; }
		public VmPoint2d() { }
		public VmPoint2d(double x, double y)
		{
			X = x; Y = y;
		}

		public override string ToString()
		{
			string format = "0.00000";
			return $"{X.ToString(format)},{Y.ToString(format)}";
		}
	}
}
