using System;
using System.Windows.Media;

namespace ZalteVia.Preview
{
	/// <summary>
	/// Keeps preview colours readable on the canvas background.
	/// </summary>
	public static class ColorContrastHelper
	{
		private const double MinimumContrast = 3;

		/// <summary>
		/// Returns the colour unchanged when its contrast ratio with the background is at least 3;
		/// otherwise mixes it in steps of 10 % towards white or black, whichever stands out more from
		/// the background, until it is.
		/// </summary>
		public static SolidColorBrush UpdateColorBasedOnCanvasBackground(SolidColorBrush color, SolidColorBrush background)
		{
			Color back = background.Color;
			Color target = Contrast(Colors.White, back) > Contrast(Colors.Black, back) ? Colors.White : Colors.Black;
			Color result = color.Color;
			for (int i = 1; i <= 10 && Contrast(result, back) < MinimumContrast; i++)
			{
				double t = i / 10.0;
				result = Color.FromRgb(Mix(color.Color.R, target.R, t), Mix(color.Color.G, target.G, t), Mix(color.Color.B, target.B, t));
			}
			return result == color.Color ? color : new SolidColorBrush(result);
		}

		private static byte Mix(byte from, byte to, double t) => (byte)Math.Round(from + (to - from) * t);

		/// <summary>
		/// Contrast ratio of the relative luminances, from 1 (same) to 21 (black on white).
		/// </summary>
		private static double Contrast(Color a, Color b)
		{
			double la = Luminance(a), lb = Luminance(b);
			return (Math.Max(la, lb) + 0.05) / (Math.Min(la, lb) + 0.05);
		}

		private static double Luminance(Color c) => 0.2126 * Linear(c.R) + 0.7152 * Linear(c.G) + 0.0722 * Linear(c.B);

		private static double Linear(byte channel)
		{
			double s = channel / 255.0;
			return s <= 0.03928 ? s / 12.92 : Math.Pow((s + 0.055) / 1.055, 2.4);
		}
	}
}
