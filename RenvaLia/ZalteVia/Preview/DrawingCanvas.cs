using ZalteVia.ViewModels.Settings.Templates;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ZalteVia.Preview
{
	/// <summary>
	/// Canvas that shows its GraphicItems as visual children, keeps the model bounds collected by
	/// GetBoundingBox and zooms about the mouse on the wheel. Screen = model * ZoomScale (Y
	/// negated) + OriginOffset + Offset.
	/// </summary>
	public abstract class DrawingCanvas : Canvas
	{
		public VisualCollection GraphicItems { get; }
		public double ZoomScale { get; set; } = 1;
		public double ZoomScaleMax { get; set; } = 50;
		public double ZoomScaleMin { get; set; } = 0.02;
		public double OriginOffsetX { get; set; }
		public double OriginOffsetY { get; set; }
		public double OffsetX { get; set; }
		public double OffsetY { get; set; }
		public Point CenterPoint { get; set; }
		public double Left { get; private set; }
		public double Right { get; private set; }
		public double Bottom { get; private set; }
		public double Top { get; private set; }

		protected DrawingCanvas()
		{
			GraphicItems = new VisualCollection(this);
			Clear();
		}

		protected override int VisualChildrenCount => GraphicItems.Count;
		protected override Visual GetVisualChild(int index) => GraphicItems[index];

		/// <summary>
		/// Empties the collected bounds, so Right - Left and Top - Bottom are negative infinity.
		/// </summary>
		public void Clear()
		{
			Left = Bottom = double.PositiveInfinity;
			Right = Top = double.NegativeInfinity;
		}

		public void GetBoundingBox(VmPoint2d point)
		{
			Left = Math.Min(Left, point.X);
			Right = Math.Max(Right, point.X);
			Bottom = Math.Min(Bottom, point.Y);
			Top = Math.Max(Top, point.Y);
		}

		public void GetBoundingBox(VmPart part)
		{
			if (part is VmStructure structure && structure.Location != null) GetBoundingBox(structure.Location);
		}

		public abstract void ZoomToExtents(bool bFirstTime = false);

		protected override void OnMouseWheel(MouseWheelEventArgs e)
		{
			base.OnMouseWheel(e);
			double scale = Math.Max(ZoomScaleMin, Math.Min(ZoomScaleMax, ZoomScale * (e.Delta > 0 ? 1.2 : 1 / 1.2)));
			// The model point under the mouse stays where it is.
			Point p = e.GetPosition(this);
			OriginOffsetX = p.X - OffsetX - (p.X - OriginOffsetX - OffsetX) * scale / ZoomScale;
			OriginOffsetY = p.Y - OffsetY - (p.Y - OriginOffsetY - OffsetY) * scale / ZoomScale;
			ZoomScale = scale;
		}
	}
}
