/*
 * Five alignment modes, valued 0 (Top) through 4 (Bottom) by declaration order.
 */
namespace Settings.Enums
{
	public enum AlignMode
	{
		Top,
		Crown,
		Centerline,
		Invert,
		Bottom
	}
}
