using System.Windows;
using System.Windows.Media;

namespace ZalteVia.Preview
{
	/// <summary>
	/// Text drawn in model coordinates under the shared flipped transform.
	/// </summary>
	public class TextObject : VisualObject
	{
		public Point LocationPoint { get; set; }
		public string Text { get; set; }
		public double Height { get; set; }

		public TextObject(ViewModels.Settings.Templates.VmPart part, VmPoint2d location, Color color, string text, double height)
			: base(part)
		{
			Color = color;
			Text = text;
			LocationPoint = new Point(location.X, location.Y);
			Height = height;

			RefreshDrawing();
		}

		public override void DrawObject(DrawingContext drawingContext)
		{
			var dpiScale = VisualTreeHelper.GetDpi(this);
			// Font size 1 is in model units, so text scales with the zoom.
			var text = new FormattedText(this.Text, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 1, new SolidColorBrush(Color), dpiScale.PixelsPerDip);

			// Centres the text on LocationPoint.
			Point origin = new Point(LocationPoint.X - text.Width / 2, LocationPoint.Y - text.Height / 2);


			// The transform mirrors the Y-axis and it changes the origin to the bottom-left, but the text is shown to the bottom-right corner. To fix this... Defining a RotationTransform with angle 180deg
			RotateTransform rotateTransform = new RotateTransform();
			rotateTransform.Angle = 180;
			drawingContext.PushTransform(rotateTransform);

			// Mirror text horizontally
			ScaleTransform mirrorTransform = new ScaleTransform(-1, 1);
			drawingContext.PushTransform(mirrorTransform);


			// After the rotate and mirror, Y is negated to place the text in the turned frame; the
			// 1 shifts it down one unit.
			drawingContext.DrawText(text, new Point { X = origin.X, Y = -(origin.Y - 1) });

			// Only one Pop for two pushes; the context is closed when RefreshDrawing disposes it.
			drawingContext.Pop(); // Transform
		}
	}

	/// <summary>
	/// Framework element counterpart of TextObject, drawn with the same flip and mirror, redrawn
	/// when its DataContext changes.
	/// </summary>
	public class TextObjectLegend : FrameworkElement
	{
		private readonly VisualCollection _visuals;

		public TextObjectLegend()
		{
			_visuals = new VisualCollection(this);
			DataContextChanged += (s, e) => InvalidateVisual();
		}

		protected override int VisualChildrenCount => _visuals.Count;
		protected override Visual GetVisualChild(int index) => _visuals[index];

		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);

			var dpiScale = VisualTreeHelper.GetDpi(this);
			// A null Text becomes empty so FormattedText gets a string.
			var text = new FormattedText(this.Text ?? "", System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 1, new SolidColorBrush(Color), dpiScale.PixelsPerDip);

			Point origin = new Point(LocationPoint.X - text.Width / 2, LocationPoint.Y - text.Height / 2);

			// The transform mirrors the Y-axis and it changes the origin to the bottom-left, but the text is shown to the bottom-right corner. To fix this... Defining a RotationTransform with angle 180deg
			RotateTransform rotateTransform = new RotateTransform(180);
			drawingContext.PushTransform(rotateTransform);

			// Mirror text horizontally
			ScaleTransform mirrorTransform = new ScaleTransform(-1, 1);
			drawingContext.PushTransform(mirrorTransform);

			drawingContext.DrawText(text, new Point { X = origin.X, Y = -(origin.Y - 1) });

			drawingContext.Pop(); // ScaleTransform
			drawingContext.Pop(); // RotateTransform
		}

		#region Dependency Properties

		/// <summary>
		/// Owner type is this class.
		/// </summary>
		public static readonly DependencyProperty LocationPointProperty =
			DependencyProperty.Register(nameof(LocationPoint), typeof(Point), typeof(TextObjectLegend),
				new FrameworkPropertyMetadata(default(Point), FrameworkPropertyMetadataOptions.AffectsRender));

		public Point LocationPoint
		{
			get => (Point)GetValue(LocationPointProperty);
			set => SetValue(LocationPointProperty, value);
		}

		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register(nameof(Text), typeof(string), typeof(TextObjectLegend),
				new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.AffectsRender));

		public string Text
		{
			get => (string)GetValue(TextProperty);
			set => SetValue(TextProperty, value);
		}

		public static readonly DependencyProperty ColorProperty =
			DependencyProperty.Register(nameof(Color), typeof(Color), typeof(TextObjectLegend),
				new FrameworkPropertyMetadata(Colors.Gray, FrameworkPropertyMetadataOptions.AffectsRender));

		public Color Color
		{
			get => (Color)GetValue(ColorProperty);
			set => SetValue(ColorProperty, value);
		}

		#endregion
	}
}
