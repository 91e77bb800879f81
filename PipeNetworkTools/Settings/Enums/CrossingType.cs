/*
 * Ten crossing pairings among pipe, pressure, and 2D or 3D entity kinds.
 */
namespace Settings.Enums
{
	public enum CrossingType
	{
		PipePipe,
		PipePressure,
		PressurePressure,
		PipeEntity2d,
		PipeEntity3d,
		PressureEntity2d,
		PressureEntity3d,
		Entity2dEntity2d,
		Entity3dEntity2d,
		Entity3dEntity3d
	}
}
