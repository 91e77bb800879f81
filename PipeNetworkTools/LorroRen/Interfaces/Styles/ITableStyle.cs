/*
 * Describes a table style: description, target table style and layer names, text wrapping, sort
 * column, columns, header, and property and expression lists. ICloneable makes copies available.
 */
using LorroRen.Interfaces.Labels;
using System;
using System.Collections.Generic;

namespace LorroRen.Interfaces.Styles
{
	public interface ITableStyle : IStyle, ICloneable
	{
		string Description { get; set; }
		string AcadTableStyleName { get; set; }
		string AcadTableLayerName { get; set; }
		bool WrapTextInColumns { get; set; }
		int SortDataByColumnNumber { get; set; }
		IList<ITableStyleColumn> Columns { get; set; }
		string TableHeader { get; set; }
		IList<IProperty> Properties { get; set; }
		IList<IExpression> Expressions { get; set; }
	}
}
