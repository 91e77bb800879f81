/*
 * Adds a parent and a child-style list to IStyle, so styles form trees.
 */
using System.Collections.Generic;

namespace LorroRen.Interfaces.Styles
{
	public interface INestableStyle : IStyle
	{
		IStyle Parent { get; }
		List<IStyle> Children { get; }
	}
}
