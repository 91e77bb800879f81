/*
 * Combines style identity, entity and comparability with display-style lookup by a numeric type
 * and a view.
 */
using LorroRen.Enums;
using System;

namespace LorroRen.Interfaces.Styles
{
	public interface ISurfaceStyle : IStyle, IEntity, IComparable
	{
		object GetDisplayStyle (int displayStyleType, ObjectDisplayView objectDisplayView);
		ISurfaceDisplayStyle DisplayStyle { get; }

		bool ContourStyleUseColorScheme { get; set; }
	}
}
