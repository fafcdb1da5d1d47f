/*
 * Draws a chart onto a Windows Forms control and turns mouse input on it into hit tests, tooltips,
 * highlighting, context menus, zoom and crosshair tracking. Painting goes through the chart's
 * frame and paint bar, optionally into a cached bitmap that is reused until the scale's pending
 * Invalidate flag is set again. Mouse down, up and move events are offered to chart extensions and
 * then to the chart's own event, and the surface acts itself only when neither handles them. A
 * left single press on an object that accepts tracking makes it the track object, which then gets
 * MouseTracking on each move and EndMouseTrack on release. The surface itself is the track object
 * for zoom rectangles and crosshairs.
 */
namespace DravoTec.WinForms
{
	#region Imports

	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Security;
	using System.Data;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	using System.ComponentModel;

	using DravoTec.WinForms.Internal;
	using DravoTec.WinForms.Internal.UI;
	using DravoTec.WinForms.Internal.Highlight;
	using DravoTec.WinForms.Adornments;
	

	#endregion

	/// <summary>
	/// Internal use.
	/// </summary>
	sealed internal class ChartSurface :
        Control,
	    IHitTest,
	    DravoTec.WinForms.Internal.Highlight.IHighlightSource, IItemProvider, IContentProvider, IUIObject, IUIObjectTrack
	{

		#region Fields

		Chart chart;
		IAmbient ambient;
		ScaleInfoBase scale;
		/// <summary>
		/// Client area minus the inside of the border adornment, recomputed in OnResize and
		/// returned by DisplayRectangle.
		/// </summary>
		Rectangle rcControl;
		/// <summary>
		/// Written as a side effect of every GetObjectAt call, so it reflects the most recent hit
		/// test, not necessarily the one for currentHit.
		/// </summary>
		HitType currentHitType;
		/// <summary>
		/// Object under the last mouse press; cleared at the end of OnMouseUp, and passed to click
		/// and double-click events.
		/// </summary>
		IUIObject currentHit;
		/// <summary>
		/// Non-null only between a tracked press and its release; while set, MouseDown, tooltips,
		/// and MouseLeave highlight handling are suppressed.
		/// </summary>
		IUIObjectTrack trackObject;
		TooltipController tooltip;
		/// <summary>
		/// Set when an extension consumed the last mouse move; GetContent then returns no tip and
		/// hover highlighting is skipped.
		/// </summary>
		bool tooltipActive;
		TrackMode mouseAction;
		/// <summary>
		/// Zoom rectangle in client coordinates, centred on pointFirst and clipped to the chart
		/// rectangle.
		/// </summary>
		Rectangle xyRect;
		Point pointFirst;
		/// <summary>
		/// Empty until the first tracking move, so DrawShape draws no crosshair before the mouse
		/// has moved.
		/// </summary>
		Point pointLast;
		CreditsBanner credits;
		/// <summary>
		/// Splitter under the cursor found on the last mouse move; a press while it is set tracks
		/// the pane instead of the hit object.
		/// </summary>
		ChartPane pane;	
		HighlightEventHandler highlightHandler;
		IHighlightManager highlightManager;
		/// <summary>
		/// Host for context menus: a zero-size child control, or the surface itself when unmanaged
		/// code is not permitted.
		/// </summary>
		Control ctxMenu;
		Cursor zoom;
		/// <summary>
		/// Cached rendering used only when the chart has the CacheImage style.
		/// </summary>
		Bitmap bitmap;
		#endregion
		#region Properties

		#region DisplayRectangle
		/// <summary>
		/// Gives the border-adjusted area from OnResize rather than the whole client area.
		/// </summary>
		public override Rectangle DisplayRectangle
		{
			get { return rcControl; }
		}
		#endregion

		#endregion
		/// <summary>
		/// Default public constructor
		/// </summary>
		public ChartSurface (Chart chart_) 
		{			
			// The second SetStyle call clears OptimizedDoubleBuffer again, so double buffering
			// starts off until ShowCredits turns it on.
			SuspendLayout();

			this.chart = chart_;
			this.ambient = chart_;
			this.scale = ambient.ScaleInfo;
			
			SetStyle(ControlStyles.UserPaint |
				ControlStyles.Opaque |
				ControlStyles.StandardClick |
				ControlStyles.StandardDoubleClick |
				ControlStyles.AllPaintingInWmPaint |
				ControlStyles.OptimizedDoubleBuffer, true);

			SetStyle(ControlStyles.Selectable |
				ControlStyles.OptimizedDoubleBuffer, false);
			this.tooltip = new TooltipController(this, this, 2000, 30000);
			this.highlightManager = chart.Highlight;

			this.HandleHighlight(true);

			this.zoom = new Cursor(typeof(ChartSurface), "Res.ZoomCursor.ico");

			ResumeLayout();
		}

		#region Dispose
		/// <summary>
		/// The tooltip is disposed only on an explicit Dispose, while the cached bitmap and zoom
		/// cursor are released on both paths.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
				tooltip.Dispose();
			if (bitmap != null)
			{
				bitmap.Dispose();
				bitmap = null;
			}

			zoom.Dispose();
			base.Dispose(disposing);
		}
		#endregion
		#region IHighlightSource Members

		bool DravoTec.WinForms.Internal.Highlight.IHighlightSource.IsHighlight(Chart chart, Point cursorPos,
			DravoTec.WinForms.Internal.Highlight.HighlightEventArgs args)
		{
			// Hit tests at the cursor; only hits that are highlight objects decide, passing their
			// ContextData, and anything else yields false.
			IUIObject currentHit = this.GetObjectAt(cursorPos.X, cursorPos.Y);
			DravoTec.WinForms.Internal.Highlight.IHighlightObject currentHighlightTag = 
				currentHit as DravoTec.WinForms.Internal.Highlight.IHighlightObject;
			
			if (currentHighlightTag != null)
				return currentHighlightTag.IsHighlight(this.chart, ((IHitTestElement)currentHit).ContextData, args);
			return false;
			
		}

		void DravoTec.WinForms.Internal.Highlight.IHighlightSource.ResetMouse()
		{
			Reset();
		}

		#endregion

		#region Highlight
		/// <summary>
		/// With doAssign true the handler is subscribed, and its delegate is created once and kept;
		/// with false it is unsubscribed and dropped, so a later subscribe builds a new one.
		/// </summary>
		void HandleHighlight(bool doAssign)
		{
			if (doAssign) 
			{
				if (highlightHandler == null)
					highlightHandler = new HighlightEventHandler(HandleHighlightChanged);
			
				highlightManager.Highlighted += highlightHandler;
			}
			else
			{
				highlightManager.Highlighted -= highlightHandler;
				highlightHandler = null;
			}
		}
		void HandleHighlightChanged(object sender, DravoTec.WinForms.Internal.Highlight.HighlightEventArgs args)
		{
			HighlightModes mode = args.Mode;
			// Transition notifications are ignored, and any other highlight change marks the whole
			// chart for repaint.
			if ((mode & HighlightModes.Transition) != 0)
				return;
			InvalidateChart();
		}
		#endregion Highlight

		#region IContentProvider

		string IContentProvider.GetContent(Point position) 
		{
			// No tip while an extension owns mouse moves; otherwise the hit object's own text is
			// passed through the chart's GetTip event, which may replace it.
			if (this.tooltipActive)
				return null;
			IUIObject hit = this.GetObjectAt(position.X,position.Y);
			string text = hit.GetString(UIString.ToolTipText);
			GetTipEventArgs args = new GetTipEventArgs(hit, text );
			chart.OnGetTip(args);
			return args.Text;
		}
		bool IContentProvider.HasContent()
		{
			// Tips are offered only when the chart enables them and no drag is being tracked.
			return chart.ToolTips && trackObject == null;
		}
		#endregion
		#region ShowToolTip
		internal void ShowToolTip(string text)
		{
			try 
			{
				// A SecurityException from the tooltip is swallowed so showing a tip never
				// interrupts mouse handling; the same holds for hide and update below.
				tooltip.ShowTooltip(text);
			}
			catch (SecurityException)
			{
			}
		}
		#endregion
		#region HideToolTip
		internal void HideToolTip()
		{
			try 
			{
				tooltip.HideTooltip();
			}
			catch (SecurityException)
			{
			}
		}
		#endregion
		#region UpdateToolTip
		internal void UpdateToolTip(string text)
		{		
			try 
			{
				tooltip.SetTooltipText(text);
			}
			catch (SecurityException)
			{
			}
		}
		#endregion

		#region OnPaint
		protected override void OnPaint(PaintEventArgs e)
		{
			// Nothing is drawn while the chart is serializing or the client area has zero width or
			// height.
			if (chart.IsSerializing)
				return;
			Rectangle rc = ClientRectangle;
			if (rc.Width == 0 || rc.Height == 0)
				return;
			bool cacheImage = chart.HasChartStyle(ChartStyles.CacheImage);
			IGraphicsEx gx;
			if (cacheImage)
			{
				if (bitmap != null)
				{
					// The cached image is reused as long as no Invalidate flag is pending;
					// otherwise it is discarded and the chart rendered again into a new bitmap.
					if ((scale.m_pendingUpdates & RepaintFlags.Invalidate) == RepaintFlags.None)
					{
						e.Graphics.DrawImage(bitmap, rc.Location);
						this.PaintOverlay(e.Graphics);
						return;
					}
					bitmap.Dispose();
				}
				bitmap = new Bitmap(rc.Width, rc.Height);
				Graphics g = Graphics.FromImage(bitmap);
				gx = new GraphicsEx(g);
			}
			else
				gx = new GraphicsEx(e.Graphics, false);
			// The frame paints first and shrinks rc to the area left for the plot, which then
			// sizes the scale before the paint bar renders.
			PaintBar paintBar = chart.Frame.PaintInClient(gx, ref rc, PaintBar.Painting);
			ambient.UpdateScaleInfo(gx, false, rc);
			paintBar |= PaintBar.FriendlyPainting;
			paintBar |= PaintBar.Render;
			this.chart.BeginPaintBar(paintBar, gx);
			if (cacheImage)
				e.Graphics.DrawImage(bitmap, rc.Location);
			// Clearing the flag after rendering lets the next paint reuse the cached bitmap until
			// InvalidateChart or InvalidateSeriesMarkers sets it again.
			this.scale.m_pendingUpdates &= ~RepaintFlags.Invalidate;
			// The overlay goes onto the screen graphics after the image, so the credits banner is
			// never baked into the cached bitmap.
			this.PaintOverlay(e.Graphics);
			((IDisposable)gx).Dispose();
		}
		#endregion OnPaint
		#region OnResize
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			this.rcControl = base.ClientRectangle;
			IFrame frame = this.chart.Frame;
			// Without a full border, the border adornment computes how much of the client area it
			// takes, shrinking rcControl to its inside.
			if (!frame.FullBorder)
			{
				IAdornment border = frame.Border;
				if (border != null)
				{
					Rectangle inner = this.rcControl;
					border.RecalcLayout(AdornmentItem.InsideBorder, ref this.rcControl, ref inner, 0);
				}
			}
			// Size is flagged with Invalidate so layout is recomputed before the next paint.
			this.chart.ApplyRepaintFlags((RepaintFlags.Invalidate | RepaintFlags.Size));
		}
		#endregion OnResize
		private void InvalidateChart()
		{
			this.chart.ApplyRepaintFlags(RepaintFlags.Invalidate);
		}
		#region Control overrides
		#region GetObjectAt
		public IUIObject GetObjectAt(int x,int y) 
		{
			// Layout is brought up to date first so hit testing uses current positions.
			chart.UpdateSizeNow();
			SeriesMarkPainter painter = new SeriesMarkPainter(this.chart,true,true);
			IUIObject ret = painter.HitTest(x, y, out currentHitType);
			if (ret == null)
				ret = this; // default value
			return ret;
		}
		#endregion
		#region IHitTest HitTest
		IHitTestElement IHitTest.HitTest(int x, int y) 
		{
			return GetObjectAt(x,y);
		}
		#endregion
		#region PaintOverlay
		private void PaintOverlay(Graphics g)
		{

			// Watermark and banner are drawn only while the credits banner is shown.
			if (credits != null)
			{
				IGraphicsEx gx = new GraphicsEx(g);
				SeriesMarkPainter.DrawWatermark(gx, chart, 0.4f);
				credits.Draw(g);
			}
		}
	#endregion

		#region ShowCredits/HideCredits
		/// <summary>
		/// Returns whether the press should continue: a visible banner is hidden and processing
		/// goes on, a press for which LayoutHelper.a returns true shows the banner and stops, and
		/// any other press goes on.
		/// </summary>
		bool HandleCreditsClick(MouseEventArgs e)
        {
			if (credits != null)
			{
				HideCredits();
				return true;
			}
			if (LayoutHelper.a(e))
			{
				ShowCredits();
				return false;
			}
			return true;
		}
		void ShowCredits() 
		{
			// Double buffering is forced on while the banner shows and restored from the chart's
			// DoubleBuffer style when it hides.
			SetStyle(ControlStyles.OptimizedDoubleBuffer,true);
			credits = new CreditsBanner(this,this.ambient,2,30000); 
			Invalidate();
		}
		void HideCredits() 
		{
			credits.Dispose();
			SetStyle(ControlStyles.OptimizedDoubleBuffer,(chart.ExtraStyle&ChartStyles.DoubleBuffer)!=0);
			credits = null;
			// Refresh repaints at once so the banner disappears before further input.
			Refresh();
		}
		#endregion

		#region Reset
		/// <summary>
		/// Abandons any drag without calling EndMouseTrack; used when the highlight source resets
		/// the mouse.
		/// </summary>
		internal void Reset()
		{
			RestoreCursor();
			tooltipActive = false;	
			mouseAction = TrackMode.None;
			trackObject = null;
		}
		#endregion
		#region GetActiveObject
		internal IUIObject GetActiveObject()
		{
			if (currentHit != null)
				return currentHit;
			return this;
		}
		#endregion

		#region Mouse and mouse gesture handling
		#region OnMouseDown
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// When chart.License.b() returns true, an upgrade prompt is shown and the press goes
			// no further.
			if (chart.License.b())
			{
				LogoAdornment.ShowUpgradePrompt(chart);
				return ;
			}
			// A press during an active track is ignored, so only its release ends it.
			if (trackObject != null)
				return ;
			chart.Focus();
			if (!HandleCreditsClick(e))
				return ;
			if (chart.ShouldSerializeExtensions() &&
				chart.Extensions.Call(ExtensionHook.Mouse, IMouseXMethod.MouseDown, new object[] { e }))
				return ;
			IUIObject hit = GetObjectAt(e.X,e.Y);
			HitTestEventArgs hitArgs = new HitTestEventArgs(e,this,hit);
			int clicks = LayoutHelper.ClickCount(e);
			chart.OnMouseDown(hitArgs);
			if (hitArgs.Handled)
			    return;
			chart.ReleaseHighlight(false);
			// A splitter found on the last move takes over the press so the pane can be resized.
			if (pane != null)
				hit = pane;
			currentHit = hit;
			trackObject = null;
			if (e.Button != MouseButtons.Left)
				return ;
			// Only a left single click starts tracking; other buttons and double clicks just
			// record currentHit for the up event.
			if (clicks != 1)
				return ;
			if (chart.Zoom || chart.Crosshairs)
			{
				// With zoom or crosshairs on, a press on an object that does not track falls back
				// to the surface itself, which handles zoom and crosshairs.
				if (!hit.MouseTrack(e.X,e.Y))
				{
					highlightManager.ClearHighlight(null);
					currentHit = this;
				}
			}
			if (currentHit.MouseTrack(e.X,e.Y))
			{				
				// Any object that returns true from MouseTrack must also implement IUIObjectTrack,
				// or this cast fails.
				trackObject = (IUIObjectTrack) currentHit;
				Track(trackObject.BeginMouseTrack(e.X,e.Y));
			}	
		}
		#endregion
		#region OnMouseUp
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			// While tracking, only the left button's release counts, so a right release cannot end
			// a drag or open a menu mid-drag.
			if (trackObject != null && e.Button != MouseButtons.Left)
				return ;
			if (chart.ShouldSerializeExtensions() &&
				chart.Extensions.Call(ExtensionHook.Mouse, IMouseXMethod.MouseUp, new object[] { e }))
				return ;
			tooltipActive = false;
			HitTestEventArgs hitArgs = new HitTestEventArgs(e,this,currentHit);
			chart.OnMouseUp(hitArgs);
			if (hitArgs.Handled)
			    return;
			if (currentHit == null)
				return ;
			// Right release opens the context menu; otherwise a finished track is ended, or with
			// links present a click on an object with link data is handed to the chart's URL
			// processing.
			if (e.Button == MouseButtons.Right)
				ShowContextMenu(new Point(e.X,e.Y),currentHit,false);
			else if (trackObject != null)
			{
				trackObject.EndMouseTrack(e.X,e.Y);
				RestoreCursor();
				trackObject = null;
			}
			else if (((ILinkHost)ambient).HasUrls)
            {
				Object value = currentHit.GetValue(UIValue.LinkData);
				if (value != null)
					chart.OnProcessUrl(currentHit);
            }
			// A left release clears the highlight and tells the manager to ignore this surface.
			if (e.Button == MouseButtons.Left && highlightManager != null)
			{
				highlightManager.ClearHighlight(null);
				highlightManager.Ignore(this);
			}
			currentHit = null;
		}
		#endregion
		#region OnMouseMove
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (chart.ShouldSerializeExtensions() &&
				chart.Extensions.Call(ExtensionHook.Mouse, IMouseXMethod.MouseMove, new object[] { e }))
			{
				// An extension that consumed the move also suppresses tooltips until the next
				// unconsumed move.
				tooltipActive = true;
				return ;
			}

			tooltipActive = false;
			HitTestEventArgs hitArgs = new HitTestEventArgs(e,this,trackObject as IHitTestElement);
			chart.OnMouseMove(hitArgs);
			if (hitArgs.Handled)
				return;
			if (trackObject != null)
			{
				trackObject.MouseTracking(e.X,e.Y);
				return ;
			}
			// A pending tooltip that was just cleared ends this move without highlight or cursor
			// updates.
			if (tooltip.ClearPendingTooltip())
				return ;
			if (highlightManager != null)
				highlightManager.OnMouseMove(e.X,e.Y, this);
			if (chart.IsChangeAllowed(AllowChanges.ResizePanes))
			{
				// The previous splitter cursor is reset before looking for a splitter at the new
				// position; finding one keeps the split cursor and skips link handling.
				if (pane != null)
					RestoreCursor();
				pane = chart.Panes.SplitterAt(e.X, e.Y);
				if (pane != null)
				{
					UpdateSplitCursor();
					return ;
				}
			}
			if (!((ILinkHost)ambient).HasUrls)
				return ;
			IUIObject newHit = this.GetObjectAt(e.X,e.Y);
			ILink link = null;
			if (newHit != this)
			{
				link = newHit.GetValue(UIValue.LinkData) as ILink;
				// A link without a final URL counts as no link, so only followable links get the
				// hand cursor.
				if (link != null && link.FinalUrl == null)
					link = null;
			}
			if (link != null)
				UpdatePointerCursor();
			else
				RestoreCursor();
		}
		#endregion

		#region OnMouseClick
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			chart.OnMouseClick(new HitTestEventArgs(e,this,currentHit));
		}
		#endregion
		#region OnMouseDoubleClick
		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			chart.OnMouseDoubleClick(new HitTestEventArgs(e,this,currentHit));
		}
		#endregion
		#endregion

		#region IHitTestElement Members

		HitType IHitTestElement.HitType
		{
			get 
			{
				// During a zoom or crosshair drag the track mode wins over the last hit type.
				switch (mouseAction)
				{
					case TrackMode.Splitter:
						return HitType.Splitter;
					case TrackMode.Zoom:
						return HitType.Zoom;
				}
				return currentHitType;
			}
		}

		object IHitTestElement.ContextData
		{
			get
			{
				return null;
			}
		}
		#endregion

		#region IUIObject Members

		int IUIObject.GetCommandMenu()
		{
			ICommand command = ambient.GetCommand(CommandId.EditTitle); 
			// Title editing is enabled only when title changes are allowed and there is no first
			// title or it is not rich text.
			command.Enabled = chart.IsChangeAllowed(AllowChanges.Titles) && (chart.Titles.Count == 0 || !chart.Titles[0].RichText);
			// The surface always reports the same menu id; -1 would suppress the menu in
			// ShowContextMenu.
			return 0x22;
		}

		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs args, ref bool handled)
		{
		}
			
		string IUIObject.GetString(UIString what)
		{
			return string.Empty;
		}

		object IUIObject.GetValue(UIValue what)
		{
			switch (what)
			{
				case UIValue.LinkColor:
					return Color.Black;
				case UIValue.BackColor:
					return chart.BackColor;
			}
			return null;
		}

		
		bool IUIObject.MouseTrack(int x,int y)
		{
			// Zoom tracks only presses inside the chart rectangle; with crosshairs on, any press
			// tracks.
			if (chart.Zoom && ambient.ScaleInfo.m_rcChart.Contains(x,y))
				return true;
			return chart.Crosshairs;
		}

		UITrackDirection IUIObjectTrack.BeginMouseTrack(int x,int y)
		{
			pointFirst = new Point(x,y);
			xyRect = new Rectangle(x,y,0,0); 
			// Without zoom the drag runs in Splitter mode, which draws crosshair lines rather than
			// a rectangle.
			if (chart.Zoom)
				mouseAction = TrackMode.Zoom;
			else
				mouseAction = TrackMode.Splitter;
			pointLast = Point.Empty;
			if (mouseAction == TrackMode.Zoom)
				StartZoomCursor();
			// None leaves the cursor untouched in Track; the zoom cursor was already set above.
			return UITrackDirection.None;
		}
		
		void IUIObjectTrack.MouseTracking(int x,int y)
		{
			HideToolTip();
			// The shapes are reversible, so drawing the old shape again erases it before the new
			// one is computed and drawn.
			ToggleTrackShape();
			// The rectangle is symmetric about the press point: pressing at (100,50) and moving to
			// (130,60) gives (70,40,60,20); with Shift both deltas take the smaller, 10, giving
			// (90,40,20,20).
			int deltax = Math.Abs(pointFirst.X-x), deltay = Math.Abs(pointFirst.Y-y);
			if ((ModifierKeys & Keys.Shift) != Keys.None)
			{
				if (deltax < deltay)
					deltay = deltax;
				else
					deltax = deltay;
			}
			xyRect = new Rectangle(pointFirst.X-deltax,pointFirst.Y-deltay,deltax*2,deltay*2);
			xyRect.Intersect((Rectangle) scale.m_rcChart);
			pointLast = new Point(x,y);
			ToggleTrackShape();
			if (mouseAction == TrackMode.Splitter && chart.ToolTips)
			{
				// On a horizontal chart the axes are swapped, so x and y are exchanged before
				// converting pixels to axis values.
				if (scale.m_bHorizontal)
					LayoutHelper.SwapInts(ref x, ref y);
				string text = string.Format(chart.Culture, "{0}, {1}",
					chart.AxisX.GetValueFormat().FormatNumber(chart.AxisX.PixelToValue(x)),
					chart.AxisY.GetValueFormat().FormatNumber(chart.AxisY.PixelToValue(y)));
				// With the GetTipDrag style the chart's GetTip event may rewrite the coordinate
				// text.
				if (chart.HasChartStyle(ChartStyles.GetTipDrag))
				{
					GetTipEventArgs args = new GetTipEventArgs( this, text );
					chart.OnGetTip(args);
					text = args.Text;
				}
				Rectangle rc = ClientRectangle;
				if (rc.Contains(x, y))
					ShowToolTip(text);
			}
		}
		
		void IUIObjectTrack.EndMouseTrack(int x,int y)
		{
			switch (mouseAction)
			{
				// Crosshair lines are erased by one last toggle; a zoom applies the rectangle's
				// corners and repaints immediately with Update.
				case TrackMode.Splitter:
					if (chart.ToolTips)
						HideToolTip();
					ToggleTrackShape();
					break;
				case TrackMode.Zoom:
					chart.ApplyUserZoom(xyRect.X, xyRect.Y, xyRect.Right, xyRect.Bottom);
					Update();
					break;
			}
			mouseAction = TrackMode.None;
		}
		#endregion
		#region ToggleTrackShape
		void ToggleTrackShape() 
		{
			try 
			{
				DrawShape();
			}
			catch (SecurityException)
			{
			}
		}
		#endregion
		#region DrawShape
		void DrawShape() 
		{
			// Crosshair mode draws full-width and full-height lines through pointLast, each only
			// if the point lies within the control's plot bounds in screen coordinates; zoom mode
			// draws a dashed frame.
			if (mouseAction != TrackMode.Zoom)
			{
				Rectangle rc = RectangleToScreen((Rectangle) scale.m_rcControl);
				if (pointLast.IsEmpty)
					return ;
				Point pt = PointToScreen(pointLast);
				if (pt.Y >= rc.Y && pt.Y <= rc.Bottom)
					ControlPaint.DrawReversibleLine(new Point(rc.Left, pt.Y),new Point(rc.Right, pt.Y), Color.Transparent);
				if (pt.X >= rc.X && pt.X <= rc.Right)
					ControlPaint.DrawReversibleLine(new Point(pt.X, rc.Top),new Point(pt.X, rc.Bottom), Color.Transparent);
			}
			else
			{
				if (xyRect.IsEmpty)
					return ;
				Rectangle rect = RectangleToScreen(xyRect);
				ControlPaint.DrawReversibleFrame(rect,Color.Transparent,FrameStyle.Dashed);
			}
		}
		#endregion DrawShape
		#region InvalidateAxisRegion
		internal void InvalidateAxisRegion(int scrollUnits, bool withLabels, bool useMinorStep)
		{
			// Zero units means nothing scrolled, so nothing is invalidated.
			if (scrollUnits == 0)
				return ;
			Axis axis = chart.AxisX;
			if (chart.ShouldSerializeLegendBox() && ((ILegendItemCollection)axis).ShowInLegend)
				chart.LegendBox.Repaint();
			if (chart.ShouldSerializeDataGrid())
				chart.DataGrid.Repaint();
			// In 3D, with uneven spacing or X data, pixels cannot simply be shifted, so the whole
			// chart is repainted instead.
			if (scale.IsFlag(AttributesFlags.Show3D) || !scale.EvenSpacing || scale.m_bUseXData)
			{
				InvalidateChart();
				return ;
			}
			try 
			{
				// The reversible track shape is erased before scrolling pixels and drawn again
				// afterwards, so it is not scrolled along with them.
				if (mouseAction != TrackMode.None)
					ToggleTrackShape();
				Rectangle rc = (Rectangle) scale.m_rcChart;
				double step = useMinorStep ? Math.Abs(axis.MinorStep) : 1d;
				bool centered = (scale.m_dwTypeProp & GalleryProp.Centered) != 0 && !scale.m_bUseXData;
				int margin = centered ? scale.m_xyDist / 2 : 0;
				// Scroll distance in pixels: 2 units with step 1 at 15 pixels per unit gives -30.
				int scroll = (int) (-(scrollUnits * step * axis.PixelsPerUnit));
				// Length covers the marks: with 20-pixel spacing and 10 marks, 180 when centered
				// (gaps between marks) and 200 otherwise.
				int length = centered ? scale.m_xyDist * (scale.m_nNumMark - 1) : scale.m_xyDist * scale.m_nNumMark;
				int labelSize;
				if (withLabels)
				{
					GraphicsEx gx = new GraphicsEx(CreateGraphics());
					labelSize = axis.MeasureSize(scale, gx);
					gx.Dispose();
				}
				else
					labelSize = 6;
				if (scale.m_bHorizontal)
				{
					rc.X -= labelSize;
					rc.Width += labelSize;
					rc.Height -= margin;
					rc.Y = rc.Bottom - length + 1;
					LayoutHelper.ScrollArea(this, 0, -scroll, rc, RedrawMode.Invalidate | RedrawMode.Erase);
				}
				else
				{
					rc.Height += labelSize;
					rc.X += margin + 1;
					rc.Width = length - 1;
					LayoutHelper.ScrollArea(this, scroll, 0, rc, RedrawMode.Invalidate | RedrawMode.Erase);
					Rectangle rect = rc;
					int markerSize;
					if ((scale.m_dwTypeProp & GalleryProp.Marker) != 0)
						markerSize = chart.AllSeries.Attributes.markerSize;
					else
						markerSize = 0;
					// Centered layouts also repaint narrow strips at both ends and a band along
					// the top, sized by the marker, where markers can overlap the scrolled area.
					if (centered)
					{
						rect.X = rc.X - markerSize - 1;
						rect.Width = markerSize + 2;
						Invalidate(rect);
						rect.X = rc.Right - 1;
						rect.Width = markerSize + 2;
						Invalidate(rect);
						rect = new Rectangle(rc.X - markerSize - 1, rc.Y - markerSize - 1, rc.Width + (markerSize + 1) * 2, (markerSize + 1) * 2);
						Invalidate(rect);
						if (!withLabels)
						{
							rect.Y = rc.Bottom;
							Invalidate(rect);
						}
					}
					if (withLabels)
					{
						// Label areas next to the left and right plot edges, one step wide, are
						// repainted because scrolled labels cross them.
						rect.Y = scale.m_rcChart.bottom + 1;
						rect.Height = scale.m_rcControl.bottom - rect.Y;
						int stepWidth = (int)Math.Abs(axis.CurrentStep * axis.PixelsPerUnit);
						rect.X = scale.m_rcControl.left;
						rect.Width = scale.m_rcChart.left + stepWidth - rect.X;
						Invalidate(rect);
						rect.X = scale.m_rcChart.right - stepWidth;
						rect.Width = scale.m_rcControl.right - rect.X;
						Invalidate(rect);
					}
				}
				if (mouseAction != TrackMode.None)
					ToggleTrackShape();
			} 
			catch  (System.Security.SecurityException)
			{
				InvalidateChart();
				return ;
			}
		}
		#endregion
		#region SetControlStyle
		internal void SetControlStyle(ControlStyles styles, bool value)
		{
			SetStyle(styles, value);
		}
		#endregion
		#region UpdateCursor
		void UpdateSplitCursor()
        {			
			if (scale.m_bHorizontal)
				Cursor = Cursors.VSplit;
			else
				Cursor = Cursors.HSplit;
		}
		void RestoreCursor()
		{
			ResetCursor();
		}
		void UpdatePointerCursor()
		{
			Cursor = Cursors.Hand;
		}
		void StartZoomCursor()
		{
			Cursor = zoom;
		}
		#endregion

		#region Track
		/// <summary>
		/// Sets the resize cursor that matches the direction returned by BeginMouseTrack; None
		/// keeps the current cursor.
		/// </summary>
		void Track(UITrackDirection trackdir)
		{
			switch (trackdir)
			{
				case UITrackDirection.Horizontal:
					Cursor = Cursors.SizeWE;
					break;
				case UITrackDirection.Vertical:
					Cursor = Cursors.SizeNS;
					break;
				case UITrackDirection.Both:
					Cursor = Cursors.SizeAll;
					break;
				case UITrackDirection.Splitter:
					UpdateSplitCursor();
					break;
				default:
					break;
			}
		}
		#endregion

		#region OnMouseEnter
		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			tooltip.Attach(this, this);
			if (highlightManager != null)
				highlightManager.OnMouseEnter(this);

			chart.OnMouseEnter(e);
		}
		#endregion
		#region OnMouseLeave
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			// While a drag is tracked, leaving the control keeps the tooltip and highlight state.
			if (trackObject == null)
            {
				tooltip.RestartDelay();
				if (highlightManager != null)
					highlightManager.OnMouseLeave(this);
			}

			chart.OnMouseLeave(e);
		}
		#endregion
		#region OnMouseHover
		protected override void OnMouseHover(EventArgs e)
		{
			base.OnMouseHover(e);
			// Hover highlighting happens only when idle: no track object, no track mode, and no
			// extension owning moves.
			if (trackObject == null && mouseAction == TrackMode.None && !tooltipActive)
				highlightManager.OnMouseHover(this, this);
		}
		#endregion

		#region OnHandleCreated
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// In design mode the surface is disabled so it takes no mouse input.
			if (chart.IsDesignMode)
				Enabled = false;				
		}
		#endregion
		#region OnHandleDestroyed
		protected override void OnHandleDestroyed(EventArgs e)
		{
			tooltip.DisposeTimer();
			if (credits != null)
			{
				credits.Dispose();
				credits = null;
			}
			base.OnHandleDestroyed(e);
		}
		#endregion

		#region ForceChartRefresh
		internal void ForceChartRefresh()
		{
			chart.ReleaseHighlight(true);
		}
		#endregion
		#endregion

		#region ShowContextMenu
		internal void ShowContextMenu(Point p, IUIObject obj, bool show)
		{
			if (obj == null)
				obj = this;
			// With show true, p is in screen coordinates and is converted to client coordinates.
			if (show)
				p = PointToClient(p);
			if (!chart.ContextMenus)
				return ;
			int menu = obj.GetCommandMenu();
			if (menu == -1)
				return ;
			// The menu host is created once; without unmanaged code permission the surface itself
			// hosts the menu and no highlight is applied.
			if (ctxMenu == null)
			{
				if (chart.TryDemandUnmanagedCode())
					CreateContextMenuHost();
				else
					ctxMenu = this;
			}
			if (ctxMenu != this)
				chart.HighlightObject(currentHit);
			((ICommandCollection)chart.Commands).ShowCommandMenu(null,menu,ctxMenu,p,null,CommandMenuFlags.ExternalHandler,obj);
			// UI objects are repainted afterwards, so any highlight applied for the menu is
			// redrawn.
			chart.RequestRepaint(RepaintFlags.UIObjects);
		}
		void CreateContextMenuHost()
		{
			ctxMenu = new SizeMoveWatcher(this);
			ctxMenu.Size = new Size (0,0);
			Controls.Add(ctxMenu);
			ctxMenu.Visible = true;
		}
		#endregion ShowContextMenu 

		#region IItemProvider Members

		/// <summary>
		/// Returns the settings dialog's three pages in a fixed order: general, series, axis, each
		/// loaded with its own resource set.
		/// </summary>
		ChartTabPageBase[] IItemProvider.GetItems(SettingsDialog dialog)
		{
			ChartTabPageBase[] tabPages = new ChartTabPageBase[3];
			chart.EnsureResourceSet();
			tabPages[0] = new ChartSettingsPanel(chart.GetResourceSetFor("UI.GeneralPage",typeof(ResourceSetOptimized)));
			tabPages[1] = new SeriesEditorPage(chart.GetResourceSetFor("UI.SeriesPage",typeof(ResourceSetOptimized)));
			tabPages[2] = new AxisEditorPage(chart.GetResourceSetFor("UI.AxisPage",typeof(ResourceSetOptimized)));
			return tabPages;
		}
		#endregion

		#region InvalidateSeriesMarkers
		internal
		void InvalidateSeriesMarkers(int point, GalleryProp galleryProp, bool extendToNeighbor, bool exact, int inflate)
		{
			SeriesMarkPainter painter = new SeriesMarkPainter(chart, false, false);
			Rectangle r;
			painter.m_currentPoint = point;
			painter.m_dwTypeProp = galleryProp;
			painter.DetectMarker(0,0,true,out r,exact);
			// extendToNeighbor widens the area toward the previous point so connecting segments
			// are repainted; for the first visible point the last visible one is repainted
			// instead, e.g. index 14 for scroll position 5 and 10 marks.
			bool first = point == scale.m_nScrollPos;
			if (!first && extendToNeighbor)
			{
				if (scale.m_bHorizontal)
					r.Height += scale.m_xyDist;
				else
				{
					r.X -= scale.m_xyDist;
					r.Width += scale.m_xyDist;
				}
			}
			if (inflate != 0)
			{
				r.Inflate(inflate,inflate);
			}
			// Setting the flag forces OnPaint to render again rather than reuse the cached bitmap.
			scale.m_pendingUpdates |= RepaintFlags.Invalidate;
			Invalidate(r);
			if (first && extendToNeighbor)
			{
				painter.m_currentPoint = scale.m_nNumMark + scale.m_nScrollPos-1;
				painter.DetectMarker(0,0,true,out r,exact);
				if (inflate != 0)
				{
					r.Inflate(inflate,inflate);
				}
				Invalidate(r);
			}
		}
		#endregion

		#region TrackMode
		/// <summary>
		/// Drag mode of the surface itself: None when idle, Splitter for crosshair tracking, Zoom
		/// for the zoom rectangle.
		/// </summary>
		private enum TrackMode
		{
			None,
			Splitter,
			Zoom
		}
		#endregion
	}

}
