/*
 * Base for drawable preview items: subclasses supply DrawObject, and RefreshDrawing reopens the
 * visual's content and calls it after applying the static OriginTranslate shared by every item.
 * That transform reflects whatever was last assigned to it, and ZoomScale reads its horizontal
 * scale.
 */
using TorraTra;
using ZalteVia.ViewModels.Settings.Templates;
using System;
using System.Windows;
using System.Windows.Media;

namespace ZalteVia.Preview
{
	public abstract class VisualObject : DrawingVisual
	{
		public abstract void DrawObject(DrawingContext drawingContext);

		public static MatrixTransform OriginTranslate { get; set; }
		public VmPart Part { get; set; }
		public int ObjectId { get; set; }
		public bool IsSelected { get; set; }
		public Guid PartId { get; set; }
		public double ActualScale { get; set; }
		public Rect BoundingBox
		{
			get { return this.ContentBounds; }
		}
		public double LineWidth { get; set; }
		public Color Color { get; set; }
		public DashStyle DashStyle { get; set; }

		public double ZoomScale
		{
			get
			{
				// M11 holds the horizontal scale of the shared transform; Abs keeps the result
				// positive.
				return Math.Abs(VisualObject.OriginTranslate.Value.M11);
			}
		}

		public VisualObject(VmPart part)
		{
			Part = part;
			ObjectId = this.GetHashCode();
			IsSelected = false;

			// Without a part, PartId stays Guid.Empty.
			if (part == null) { return; }

			PartId = part.Id;
		}

		private void Draw(DrawingContext drawingContext)
		{
			if (drawingContext == null)
			{
				throw new ArgumentNullException("drawingContext");
			}

			// When OriginTranslate is null the visual keeps its previous Transform.
			if (VisualObject.OriginTranslate != null) { this.Transform = OriginTranslate; }

			DrawObject(drawingContext);
		}

		public void RefreshDrawing()
		{
			using (var dc = this.RenderOpen())
			{
				Draw(dc);
			}
		}

		public static Pen GetPen(Color color, double lineWidth, DashStyle dashStyle = null)
		{
			if (dashStyle == null)
			{
				return new Pen(new System.Windows.Media.SolidColorBrush(color), lineWidth);
			}
			else
			{
				return new Pen(new System.Windows.Media.SolidColorBrush(color), lineWidth) { DashStyle = dashStyle };
			}
		}

		public double GetActualLineWidth()
		{
			// LineWidth 2 at ActualScale 4 gives 0.5, so the stroke thins as scale grows; a zero
			// or negative scale uses LineWidth unchanged.
			return ActualScale > 0 ? LineWidth / ActualScale : LineWidth;
		}
	}
}
