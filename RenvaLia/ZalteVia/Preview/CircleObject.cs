using ZalteVia.ViewModels.Settings.Templates;
using System.Windows;
using System.Windows.Media;

namespace ZalteVia.Preview
{
	/// <summary>
	/// Circle outline around a model point.
	/// </summary>
	public class CircleObject : VisualObject
	{
		public Point CenterPoint { get; set; }
		public double Radius { get; set; }

		public CircleObject(VmPart part, VmPoint2d center, double radius, Color color, double lineWidth = 1)
			: base(part)
		{
			CenterPoint = new Point(center.X, center.Y);
			Radius = radius;
			Color = color;
			LineWidth = lineWidth;
			// Keeps the line width fixed on screen whatever the zoom.
			ActualScale = OriginTranslate == null ? 0 : ZoomScale;

			RefreshDrawing();
		}

		public override void DrawObject(DrawingContext drawingContext)
		{
			drawingContext.DrawEllipse(null, GetPen(Color, GetActualLineWidth(), DashStyle), CenterPoint, Radius, Radius);
		}
	}
}
