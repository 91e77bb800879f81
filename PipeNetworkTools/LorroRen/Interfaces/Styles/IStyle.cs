/*
 * Base style contract: a read-only numeric ID and a settable name.
 */
namespace LorroRen.Interfaces.Styles
{
	public interface IStyle
	{
		long ID { get; }
		string Name { get; set; }
	}
}
