/*
 * Derives strings from enum values: GetEnumDescription prefers the text of a DescriptionAttribute
 * and falls back to the member name.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace ZalteVia.Extensions
{
	public static class EnumExtensions
	{
		public static string GetEnumDescription(Enum value)
		{
			FieldInfo fi = value.GetType().GetField(value.ToString());
			DescriptionAttribute attribute = fi.GetCustomAttribute<DescriptionAttribute>();

			return attribute == null ? value.ToString() : attribute.Description;
		}

		public static string ToIconKey<T>(this T value) where T : Enum
		{
			var enumType = typeof(T).Name;
			var selection = value.ToString();
			// A value Red of an enum named Color yields "Color_Red".
			return $"{enumType}_{selection}";
		}
	}
}
