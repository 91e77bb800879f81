/*
 * Four pipe-length kinds: center or end basis, each 2D or 3D.
 */
namespace Settings.Enums
{
	public enum PipeLengthType
	{
		CenterToCenter2D,
		CenterToCenter3D,
		EndToEnd2D,
		EndToEnd3D
	}
}
