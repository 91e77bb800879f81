/*
 * Narrows Parent and Children to contour label styles; the new members hide INestableStyle's, so
 * implementers supply both.
 */
using LorroRen.Interfaces.Styles;
using System.Collections.Generic;

namespace LorroRen.Interfaces.Styles
{
	public interface ISurfaceContourLabelStyle : INestableStyle
	{
		new ISurfaceContourLabelStyle Parent { get; }
		new List<ISurfaceContourLabelStyle> Children { get; }
	}
}
