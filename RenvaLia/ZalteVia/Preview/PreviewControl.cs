/*
 * Draws a template preview on a DrawingCanvas and handles zoom and pan. The Template setter and
 * ZoomToExtents measure the main pipe, surface anchors and parts through AdjustDeviation, and
 * ZoomToExtents then fits that box into the control by setting ZoomScale and the origin. Wheel,
 * resize, drag and pan set IsMousedWheeled or IsMousedownDrag and queue Idle at Render priority;
 * Idle calls Regen only while a flag is set and then clears both, so a burst of events yields few
 * redraws. Regen rebuilds the static VisualObject.OriginTranslate from zoom and offsets before
 * creating visuals.
 */
using ZalteVia.Extensions;
using ZalteVia.ViewModels.Settings.Templates;
using ObroTia.Alias;
using TorraTra;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace ZalteVia.Preview
{
	public class PreviewControl : DrawingCanvas
	{
		private VmTemplateCustom _template;

		/// <summary>
		/// Stays true after ZoomToExtents until the next Template assignment clears it.
		/// </summary>
		public bool ReAdjust { get; set; }

		public VmTemplateCustom Template
		{
			get
			{
				return _template;
			}
			set
			{
				_template = value;
				ReAdjust = false;
				// Setting a template refreshes the bounds but keeps the current Adjustment,
				// because ReAdjust is cleared first; only ZoomToExtents recomputes it. A null
				// value skips the bounds refresh.
				AdjustDeviation(value?.Parts);
			}
		}

		/// <summary>
		/// Scale factor handed to each part's GetVisuals; it starts at 1 and changes only when
		/// AdjustDeviation runs with ReAdjust set.
		/// </summary>
		public double Adjustment { get; set; }
		/// <summary>
		/// Either flag makes the next queued Idle run Regen; Idle clears both afterwards.
		/// </summary>
		public bool IsMousedWheeled { get; set; }
		public bool IsMousedownDrag { get; set; }
		/// <summary>
		/// Share of the control's width or height the drawing fills after ZoomToExtents; 0.9 leaves
		/// a 5% margin on each side of the limiting axis.
		/// </summary>
		public double GlobalScale_ForGeometry { get; set; }

		/// <summary>
		/// True from a pan-starting button press until FinishPanning; _panStartPoint then holds the
		/// last mouse position in control coordinates, so each move applies only the change since
		/// the previous one.
		/// </summary>
		private bool _isPanning = false;
		private Point _panStartPoint;

		public PreviewControl()
		{
			Adjustment = 1;
			GlobalScale_ForGeometry = .9;

			this.MouseDown += PreviewControl_MouseDown;
			this.MouseUp += PreviewControl_MouseUp;
			this.MouseMove += PreviewControl_MouseMove;
			this.MouseLeave += PreviewControl_MouseLeave;
		}

		public void Regen()
		{
			// Nothing is drawn until a template with a canvas is assigned; Template.Parent.Parent
			// must also be set, since the display settings are read from it.
			if (Template?.VmCanvas == null) return;

			this.Background = Template.Parent.Parent.CanvasDisplaySettings.CanvasBackground.Color;

			Clear();
			GraphicItems.Clear();

			// Y is negated so model Y grows upwards; with ZoomScale 2, origin (200,150) and no
			// pan, model point (10,5) maps to screen (220,140). VisualObject.Draw copies this
			// static transform into each visual, so it has to be set before DrawParts creates
			// them.
			VisualObject.OriginTranslate = new MatrixTransform(1 * ZoomScale, 0, 0, -1 * ZoomScale, OriginOffsetX + OffsetX, OriginOffsetY + OffsetY);

			DrawParts(Template.Parent.Parent.CanvasDisplaySettings);

			Template.VmCanvas.UpdateDebugProps();
		}

		protected void DrawParts(ZalteVia.ViewModels.Settings.Templates.VmCanvasDisplaySettings settings)
		{
			// With no parts, not even the main pipe or surface is drawn.
			if (!Template.Parts.Any())
			{
				return;
			}

			//Draw main pipe
			GraphicItems.Add(new ZalteVia.Preview.CircleObject(null, Template.VmCanvas.MainPipeLocation, Template.VmCanvas.MainDiameter / 2, System.Windows.Media.Colors.Blue));
			if (Template.VmCanvas.ShowLabels)
			{
				// The label sits half a diameter below the pipe centre, at the bottom of the
				// circle.
				GraphicItems.Add(new ZalteVia.Preview.TextObject(null, new VmPoint2d(Template.VmCanvas.MainPipeLocation.X, Template.VmCanvas.MainPipeLocation.Y - Template.VmCanvas.MainDiameter / 2), settings.LabelUnselected.Color.Color, UIStringsAlias.PreviewMainPipe, settings.LabelHeightUnselected));
			}

			//Draw surface
			var surfacePoint1 = new VmPoint2d(Template.VmCanvas.MainPipeLocation.X - 10, Template.VmCanvas.SurfaceElevation);
			// The surface runs from 10 units left of the main pipe to 10 units past the rightmost
			// structure, or past the main pipe when Parts holds no VmStructure.
			var surfacePoint2 = new VmPoint2d(Template.Parts.Where(x => x is ZalteVia.ViewModels.Settings.Templates.VmStructure).Select(x => (x as ZalteVia.ViewModels.Settings.Templates.VmStructure).Location.X).DefaultIfEmpty(Template.VmCanvas.MainPipeLocation.X).Max() + 10, Template.VmCanvas.SurfaceElevation);

			GraphicItems.Add(new ZalteVia.Preview.LineObject(null, surfacePoint1, surfacePoint2, System.Windows.Media.Colors.Gray, 0.15));

			if (Template.VmCanvas.ShowLabels)
			{
				// The surface label is placed 5 units right of the pipe and 1 unit above the
				// surface.
				GraphicItems.Add(new ZalteVia.Preview.TextObject(null, new VmPoint2d(Template.VmCanvas.MainPipeLocation.X + 5, Template.VmCanvas.SurfaceElevation + 1), settings.LabelUnselected.Color.Color, UIStringsAlias.PreviewSurface, settings.LabelHeightUnselected));
			}

			foreach (var part in Template.Parts)
			{
				// Each part gets the current Adjustment and whether it is Template.Part, and
				// returns its own visuals.
				foreach (var item in part.GetVisuals(Template.Parent.Parent.CanvasDisplaySettings, Adjustment, part == Template.Part, Template.VmCanvas.ShowLabels))
				{
					GraphicItems.Add(item);
				}
			}
		}

		/// <summary>
		/// Measures the template's extents with the base class's GetBoundingBox, which grows Left,
		/// Right, Top and Bottom after Clear. Two anchor points always take part: one unit above
		/// the surface at the pipe's X, and one diameter left of the pipe centre.
		/// </summary>
		private void AdjustDeviation(System.Collections.ObjectModel.ObservableCollection<VmPart> parts)
		{
			// This also covers the Template setter passing null parts, since parts come from the
			// same template.
			if (Template?.VmCanvas == null) return;
			Clear();
			GetBoundingBox(new VmPoint2d(Template.VmCanvas.MainPipeLocation.X, Template.VmCanvas.SurfaceElevation + 1));
			GetBoundingBox(new VmPoint2d(Template.VmCanvas.MainPipeLocation.X - Template.VmCanvas.MainDiameter, Template.VmCanvas.MainPipeLocation.Y));

			foreach (var part in parts)
			{
				//Get the borders of the current canvas
				GetBoundingBox(part);
			}

			double width = Right - Left;
			double height = Top - Bottom;

			// A negative-infinity extent or a zero-size box leaves Adjustment unchanged and keeps
			// the first-pass bounds.
			if ((double.IsNegativeInfinity(width) || double.IsNegativeInfinity(height))
				|| (width == 0 && height == 0))
			{
				return;
			}

			if (ReAdjust)
			{
				double distance = Math.Max(width, height);
				// Extents up to ZoomScaleMax keep 1 and larger ones shrink to fit it; with a
				// ZoomScaleMax of 50, a 200-unit template gets 1/(200/50) = 0.25, while a 0.5-unit
				// template gets 1/0.5 = 2.
				Adjustment = (distance >= 1 ? (distance <= ZoomScaleMax ? 1 : 1 / (distance / ZoomScaleMax)) : 1 / distance);
			}

			//After setting the Adjustment value, now all the parts are in scale for the canvas. Get the real bounding box
			Clear();
			for (int i = 0; i < parts.Count; i++)
			{
				var part = parts[i];
				GetBoundingBox(part);
			}
			GetBoundingBox(new VmPoint2d(Template.VmCanvas.MainPipeLocation.X, Template.VmCanvas.SurfaceElevation + 1));
			GetBoundingBox(new VmPoint2d(Template.VmCanvas.MainPipeLocation.X - Template.VmCanvas.MainDiameter, Template.VmCanvas.MainPipeLocation.Y));
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);
		}

		protected override void OnMouseWheel(MouseWheelEventArgs e)
		{
			IsMousedWheeled = true;
			// Wheel zoom is ignored while the mouse is captured for panning, or once ZoomScale has
			// reached the limit in the wheel's direction; IsMousedWheeled stays set and is picked
			// up by the next queued Idle.
			if (this.IsMouseCaptured
				|| e.Delta > 0 && ZoomScale >= ZoomScaleMax
				|| e.Delta < 0 && ZoomScale <= ZoomScaleMin)
			{
				return;
			}

			base.OnMouseWheel(e);
			System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(Idle));
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			Point p1 = e.GetPosition(this);

			// While captured for panning, base move handling is skipped and only a redraw is
			// queued; PreviewControl_MouseMove applies the offset.
			if (this.IsMouseCaptured)
			{
				//Pan per Left click + drag!
				IsMousedownDrag = true;
				System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(Idle));
				return;
			}

			base.OnMouseMove(e);

			// Capture can begin inside the base handler, so it is checked again afterwards.
			if (this.IsMouseCaptured)
			{
				//Pan per Left click + drag!
				IsMousedownDrag = true;
				System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(Idle));
			}
			else
			{
				IsMousedownDrag = false;
			}
		}

		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
			base.OnRenderSizeChanged(sizeInfo);

			// Resizing redraws at the current zoom; it does not refit the extents.
			IsMousedWheeled = true;
			System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(Idle));
		}

		private void Idle()
		{
			// Idle calls queued behind one that already redrew find both flags cleared and return
			// without drawing.
			if (!IsMousedWheeled && !IsMousedownDrag) return;

			Regen();
			IsMousedWheeled = false;
			IsMousedownDrag = false;
		}

		/// <summary>
		/// Does nothing until OriginTranslate exists, which Regen or RecoverOriginalScale provide.
		/// </summary>
		public override void ZoomToExtents(bool bFirstTime = false)
		{
			if (VisualObject.OriginTranslate == null) return;

			ReAdjust = true;
			AdjustDeviation(Template.Parts);//Clear() and GetBoundinginformation from all objects

			double width = Right - Left;
			double height = Top - Bottom;
			// With no measurable extents the view resets to unit zoom centred in the control and
			// is redrawn at once.
			if ((double.IsNegativeInfinity(width) || double.IsNegativeInfinity(height))
				|| (width == 0 && height == 0))
			{
				RecoverOriginalScale();
				Regen();
				return;
			}

			// The centre is mapped through OriginTranslate below, so the view is first reset to
			// unit zoom unless it already is; bFirstTime forces the reset.
			if (ZoomScale != 1 | bFirstTime)
			{
				RecoverOriginalScale();
			}

			// CenterPoint is in model units here; the next lines turn it into screen coordinates
			// under the current transform.
			CenterPoint = new Point(Left + width / 2, Bottom + height / 2);

			Point origin = new Point(OriginOffsetX, OriginOffsetY);
			CenterPoint = VisualObject.OriginTranslate.Transform(CenterPoint);

			var adjustVector = CenterPoint - origin;
			//Do the zoom
			if (width / height < this.ActualWidth / this.ActualHeight)
			{
				ZoomScale = ActualHeight * GlobalScale_ForGeometry / height;//Update zoom scale to fit the final drawing
			}
			else
			{
				ZoomScale = ActualWidth * GlobalScale_ForGeometry / width;
			}

			//Update origin with new calculation
			var vector2 = adjustVector * ZoomScale;
			var finalOrigin = origin - vector2;

			OriginOffsetX = finalOrigin.X;
			OriginOffsetY = finalOrigin.Y;

			IsMousedWheeled = true;
			System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(Idle));
		}

		/// <summary>
		/// Puts the model origin at the control centre with unit zoom and no pan, and rebuilds the
		/// shared transform to match.
		/// </summary>
		private void RecoverOriginalScale()
		{
			ZoomScale = 1;
			OriginOffsetX = ActualWidth / 2;
			OriginOffsetY = ActualHeight / 2;
			OffsetX = 0;
			OffsetY = 0;
			VisualObject.OriginTranslate = new MatrixTransform(1, 0, 0, -1, OriginOffsetX, OriginOffsetY);
		}

		private void PreviewControl_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Begin pan if middle or right button is held
			if (e.ChangedButton == MouseButton.Middle ||
				e.ChangedButton == MouseButton.Right ||
				(e.ChangedButton == MouseButton.Left && Keyboard.IsKeyDown(Key.Space)))
			{
				// A second qualifying press while already panning is ignored, so the start point
				// stays put.
				if (_isPanning) return;

				_isPanning = true;
				_panStartPoint = e.GetPosition(this);
				this.CaptureMouse();
				this.Cursor = Cursors.SizeAll;
				e.Handled = true;
			}
		}

		private void PreviewControl_MouseMove(object sender, MouseEventArgs e)
		{
			if (!_isPanning) return;

			Point currentPoint = e.GetPosition(this);
			// The delta is in screen pixels and is added straight to OffsetX/OffsetY, which Regen
			// adds to the origin translation, so a 5-pixel drag moves the drawing 5 pixels at any
			// zoom.
			double deltaX = currentPoint.X - _panStartPoint.X;
			double deltaY = currentPoint.Y - _panStartPoint.Y;

			// Use the existing Offsets defined in DrawingCanvas
			OffsetX += deltaX;
			OffsetY += deltaY;

			// Resetting the start point keeps the next move from applying the same distance twice.
			_panStartPoint = currentPoint;

			TriggerRegen();
			e.Handled = true;
		}

		private void PreviewControl_MouseUp(object sender, MouseButtonEventArgs e)
		{
			// Releasing any of the three buttons ends a pan, whichever button started it.
			if (_isPanning &&
				(e.ChangedButton == MouseButton.Middle ||
				 e.ChangedButton == MouseButton.Right ||
				 e.ChangedButton == MouseButton.Left))
			{
				FinishPanning();
				e.Handled = true;
			}
		}

		private void PreviewControl_MouseLeave(object sender, MouseEventArgs e)
		{
			FinishPanning();
		}

		private void FinishPanning()
		{
			if (_isPanning)
			{
				_isPanning = false;
				// The capture taken in PreviewControl_MouseDown is released here.
				if (this.IsMouseCaptured) this.ReleaseMouseCapture();
				this.Cursor = Cursors.Arrow;
			}
		}

		private void TriggerRegen()
		{
			// Setting the flag makes the queued Idle actually run Regen.
			IsMousedownDrag = true;
			// Throttling using dispatcher priority to avoid blocking UI thread during heavy rendering
			this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(Idle));
		}
	}
}
