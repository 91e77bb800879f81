using ZalteVia.ViewModels.Settings.Templates;
using System.Windows;
using System.Windows.Media;

namespace ZalteVia.Preview
{
	/// <summary>
	/// Straight line between two model points.
	/// </summary>
	public class LineObject : VisualObject
	{
		public Point StartPoint { get; set; }
		public Point EndPoint { get; set; }

		public LineObject(VmPart part, VmPoint2d start, VmPoint2d end, Color color, double lineWidth, DashStyle dashStyle = null)
			: base(part)
		{
			StartPoint = new Point(start.X, start.Y);
			EndPoint = new Point(end.X, end.Y);
			Color = color;
			LineWidth = lineWidth;
			// Keeps the line width fixed on screen whatever the zoom.
			ActualScale = OriginTranslate == null ? 0 : ZoomScale;
			DashStyle = dashStyle;

			RefreshDrawing();
		}

		public override void DrawObject(DrawingContext drawingContext)
		{
			drawingContext.DrawLine(GetPen(Color, GetActualLineWidth(), DashStyle), StartPoint, EndPoint);
		}
	}
}
