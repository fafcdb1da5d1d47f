/*
 * Handles a chart axis's embedded scroll bar, date-label measurement, view-range snapping, context
 * menu, hit-testing and highlighting. UpdateScrollBar creates and sizes the embedded scroll bar,
 * PaintEmbeddedScrollBar draws it beside the axis line, and the bar calls UpdateScrollPosition
 * back to move the axis and notify the chart. The tracking methods forward mouse input to that
 * bar, so they rely on UpdateScrollBar having created it. scrollBarHit and contextValue are shared
 * state that decide the hit type, the menu name and whether a highlight happens.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Represents a chart axis
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObject, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable {

		internal const int DefaultSize = 40;
		internal const int DefaultMargin = 6;
		private const int MinGridStep = 1;
		private const int MaxLabelCount = 100;
		private const int LabelPadding = 4;
		private const double DefaultScaleFactor = 1.5;

		/// <summary>
		/// Command id of the compact-date entry that GetCommandMenu adds to or removes from the
		/// axis context menu.
		/// </summary>
		private const int CompactMenuId = 29558;

		private bool isVertical;

		private int index;
		private AmbientFont ambientFont;
		private Line axisLine;
		private AxisPosition position;
		private int separation;
		private bool calculateFromMinMax;

		private DravoTec.WinForms.Internal.RepaintFlags repaintFlags;
		private AxisStyles axisStyles;

		private double minValue;
		private double maxValue;
		private double scaleMin;
		private double scaleMax;
		private double minViewValue;
		private double maxViewValue;
		private double pixelsPerUnit;
		private double scrollPixelsPerUnit;
		private double logBase;
		private AxisLabelFormatter scaleData;
		private double majorStep;
		private double minorStep;
		private double minStep;
		private double[] customStepValues;
		private int scrollSize;
		private int scrollPosition;
		private EmbeddedScrollBar embeddedScrollBar;
		private bool isZoomed;
		private double pixelsPerUnitBeforeZoom;

		private ValueFormat valueFormat;
		private ValueFormat altValueFormat;

		private double labelValue;
		private double scaleUnit;
		private int firstLabel;
		private short labelAngle;
		private double lineSpacing;
		private int maxSizePercentage;
		private StringTrimming labelTrimming;

		private Title title;
		private ILabelCollection keyLabelCollection;
		private ILabelCollection labelCollection;
		private AxisSectionCollection sections;
		private CustomGridLineCollection customGridLines;
		private int marginBefore;
		private int marginAfter;
		private Rectangle axisRect;
		private bool scrollBarHit;
		private double contextValue;

		#region Internal Members

		/// <summary>
		/// For gallery scales, caps the step at the value range that fits in availableSpace at the
		/// scroll density. For example, 300 pixels at 10 physical pixels per unit fits 30 units, so
		/// a step of 50 becomes 30 and a step of 20 stays. For other scales the step is returned
		/// unchanged.
		/// </summary>
		private double ComputeTickStep(ScaleInfoBase scale, double step, int availableSpace)
		{

			double visibleRange, physicalPixelsPerUnit;
			if (UsesGalleryScale(scale))
			{
				physicalPixelsPerUnit = scale.LogicalToPhysical(scrollPixelsPerUnit);
				visibleRange = (availableSpace / physicalPixelsPerUnit);
				if (visibleRange < step)
					return visibleRange;
			}
			return step;

		}
		/// <summary>
		/// Returns 0 for non-gallery scales or a zero step. Otherwise it takes the full range in
		/// log-scale units, subtracts the span shown in physicalLength, divides by step, rounds up
		/// and clamps at 0. For example, a range of 100 with 200 pixels at 4 pixels per unit shows
		/// 50 units, and (100 - 50) / 10 gives 5.
		/// </summary>
		private int CountVisibleLabels(ScaleInfoBase scale, int physicalLength, double step)
		{
			int count = 0;

			if (UsesGalleryScale(scale))
			{
				double range, physicalPixelsPerUnit;
				range = Math.Abs(ToLogScale(scaleMax) - ToLogScale(scaleMin));
				if (step != 0)
				{
					physicalPixelsPerUnit = scale.LogicalToPhysical(scrollPixelsPerUnit);
					count = (int)GeometryHelper.CeilingWithTolerance((range - physicalLength / physicalPixelsPerUnit) / step);
					count = Math.Max(count, 0);
				}
			}

			return count;
		}

		/// <summary>
		/// A zero scrollSize means no scroll bar even when the ScrollBars style is set, and printed
		/// output never gets one.
		/// </summary>
		private bool HasScrollBar(ScaleInfoBase scaleInfo) {
			return (!scaleInfo.IsPrinting) && scaleInfo.IsStyle(ChartStyles.ScrollBars) &&
				(scrollSize != 0);
		}
		#endregion
		#region Internal Members - Scroll

		/// <summary>
		/// Creates the embedded bar on first use. DrawBox is always set, and Horz is added for
		/// horizontal axes.
		/// </summary>
		private void UpdateScrollBar(ScaleInfoBase scaleInfo, int barWidth) {
			EmbeddedScrollBar.Flags flags;

			if (embeddedScrollBar == null)
				embeddedScrollBar = new EmbeddedScrollBar(this);
			flags = EmbeddedScrollBar.Flags.DrawBox;
			if (IsHorizontal(scaleInfo))
				flags |= EmbeddedScrollBar.Flags.Horz;
			embeddedScrollBar.Position = scrollPosition;
			// The thumb fraction is the visible range over the full scale; a view of 20..40 on a
			// 0..100 scale gives 0.2.
			embeddedScrollBar.Initialize(barWidth, (maxViewValue - minViewValue) / (scaleMax - scaleMin), this.scrollSize, flags);
		}

		/// <summary>
		/// Narrows bounds by the axis margins along the axis direction, then places an 8-pixel bar
		/// with a 1-pixel gap beside the axis line. On the near side it sits above a horizontal
		/// line or right of a vertical one; on the far side it sits opposite.
		/// </summary>
		private void PaintEmbeddedScrollBar(SeriesMarkPainter painter, Rectangle bounds, ref AxisPaintInfo pi) {
			ScaleInfoBase scaleInfo;
			int xy;
			bool farSide;
			Rectangle barRect;

			scaleInfo = painter.m_scaleInfo;
			if (scaleInfo.m_bHorizontal) {
				bounds.X += this.marginBefore;
				bounds.Width -= this.marginBefore + this.marginAfter;
			} else {
				// Vertical axes shift the top by marginAfter, while the height loses both margins.
				bounds.Y += this.marginAfter;
				bounds.Height -= (this.marginBefore + this.marginAfter);
			}
			xy = pi.xyAxis;
			if (pi.bEmbeddedScroll)
				xy += pi.bHorz ? pi.nWall : -pi.nWall;
			farSide = IsFarSide(scaleInfo);
			// On the far side the bar follows the m_zDesp depth offset: right and up for the
			// bounds, and along the axis coordinate.
			if (farSide) {
				bounds.Offset(scaleInfo.m_zDesp, -scaleInfo.m_zDesp);
				if (pi.bHorz)
					xy -= scaleInfo.m_zDesp;
				else
					xy += scaleInfo.m_zDesp;
			}
			if (pi.bHorz)
				barRect = farSide ? new Rectangle(bounds.X, xy + 1, bounds.Width, 8) : new Rectangle(bounds.X, xy - 8 - 1, bounds.Width, 8);
			else
				barRect = farSide ? new Rectangle(xy - 8 - 1, bounds.Y, 8, bounds.Height) : new Rectangle(xy + 1, bounds.Y, 8, bounds.Height);

			Color backColor = ((IAmbientDisplay)this.Ambient).GetElementColor(ElementColor.ActiveBorder);
			// A fully transparent ActiveBorder color falls back to the Background color.
			if (backColor.A == 0)
				backColor = ((IAmbientDisplay)this.Ambient).GetElementColor(ElementColor.Background);
			Color frameColor = (this.axisLine != null ? this.axisLine.Color : ((IAmbientDisplay)this.Ambient).GetElementColor(ElementColor.Dark));
			this.embeddedScrollBar.Paint(painter.m_gx, backColor, frameColor, ref barRect);
		}

		/// <summary>
		/// Callback from the embedded bar. The position is stored through the ScrollPosition
		/// property before the chart raises its user-scroll event for this axis.
		/// </summary>
		void IScrollBarContainer.UpdateScrollPosition(DravoTec.WinForms.Internal.EmbeddedScrollBar scroll) {
			ScrollPosition = scroll.Position;
			((Chart)Ambient).OnUserScroll(new AxisEventArgs(this));
		}
		#endregion

		/// <summary>
		/// Returns the largest width and the largest height, taken separately, among sample dates
		/// formatted with vf. Only strictly wider samples replace the remembered widest weekday or
		/// month.
		/// </summary>
		private Size MeasureLabels(DravoTec.WinForms.Internal.IGraphicsEx gx, Font f, ValueFormat vf) {
			Size size, sizeItem;
			DateTime dt1, dtDay, dtMonth;
			string sFormat;
			bool bMonth;
			int i;

			dt1 = new DateTime(1970, 12, 21);
			dtDay = dt1;
			bMonth = false;

			size = this.MeasureValue(gx, f, AdornmentPainter.MakeDateTime(dt1), 0, vf);

			// A fixed culture makes the character checks below independent of the current culture.
			CultureInfo ci = new CultureInfo("en-US");
			sFormat = vf.FormatDateTime(dt1, ci);

			// If the formatted sample contains 'M', the six following days are also measured, so
			// seven consecutive dates cover every weekday.
			if (sFormat.IndexOf('M') != -1) {
				bMonth = true;

				// find max size for any day of week
				for (i = 0; i < 6; i++) {
					dt1 = dt1.AddDays(1);
					sizeItem = this.MeasureValue(gx, f, AdornmentPainter.MakeDateTime(dt1), 0, vf);
					if (sizeItem.Width > size.Width)
						dtDay = dt1;
					size = new Size(Math.Max(sizeItem.Width, size.Width),
						Math.Max(sizeItem.Height, size.Height));
				}
			}

			if (sFormat.IndexOf('D') != -1) {
				dtMonth = dtDay;

				// each month
				for (i = 1; i <= 12; i++) {
					// The day here is the start day plus at most six days, which stays at most 27,
					// so the date is valid in every month, including February.
					dt1 = new DateTime(dtDay.Year, i, dtDay.Day);
					sizeItem = this.MeasureValue(gx, f, AdornmentPainter.MakeDateTime(dt1), 0, vf);
					if (sizeItem.Width > size.Width)
						dtMonth = dt1;
					size = new Size(Math.Max(sizeItem.Width, size.Width),
						Math.Max(sizeItem.Height, size.Height));
				}

				// When both checks matched, a date in the widest month that falls on the widest
				// weekday is measured too. It is found by stepping from the 12th for at most seven
				// days.
				if (bMonth) {
					// widest month combined with the widest day of week
					dt1 = new DateTime(1970, dtMonth.Month, 12);
					for (i = 0; i < 7 && dt1.DayOfWeek != dtDay.DayOfWeek; i++)
						dt1 = dt1.AddDays(1);
					sizeItem = this.MeasureValue(gx, f, AdornmentPainter.MakeDateTime(dt1), 0, vf);
					size = new Size(Math.Max(sizeItem.Width, size.Width),
						Math.Max(sizeItem.Height, size.Height));
				}
			}
			return size;
		}

		#region Labels

		private LabelCollection CreateLabels() {
			LabelCollection lc = new LabelCollection(this.Ambient);
			// UseData is set so the collection takes its labels from the chart data.
			lc.UseData = true;
			return (lc);
		}
		#endregion Labels

		#region Scale

		/// <summary>
		/// Snaps the view range outward to multiples of minorStep counted from scaleMin. For
		/// example, with scaleMin 0 and a step of 5, a view of 7..18 becomes 5..20. Log scales are
		/// instead clamped to whole exponents within the scale bounds.
		/// </summary>
		private void AdjustScaleRange() {
			double d;

			d = Math.Abs(minorStep);
			// A zero step would divide by zero below, so the view range is left untouched.
			if (d == 0)
				return;
			if (logBase != 0) {
				minViewValue = Math.Max(ToLogScale(scaleMin), Math.Floor(minViewValue));
				maxViewValue = Math.Min(ToLogScale(scaleMax), Math.Ceiling(maxViewValue));
				return;
			}
			if (scaleMin < scaleMax) {
				minViewValue = scaleMin + GeometryHelper.FloorWithTolerance((minViewValue - scaleMin) / d) * d;
				maxViewValue = scaleMin + GeometryHelper.CeilingWithTolerance((maxViewValue - scaleMin) / d) * d;
			}
			else {
				minViewValue = scaleMin + GeometryHelper.CeilingWithTolerance((minViewValue - scaleMin) / d) * d;
				maxViewValue = scaleMin + GeometryHelper.FloorWithTolerance((maxViewValue - scaleMin) / d) * d;
			}
		}
		#endregion Scale

		#region UI

		void IUIObjPaint.GetPaintLocation(out object window, out Rectangle rect) {
			window = ((IContainerX)Ambient).Window;
			rect = this.axisRect;
		}

		HitType IHitTestElement.HitType {
			// Reports ScrollBar while the last hit landed on the embedded bar.
			get { return this.scrollBarHit ? HitType.ScrollBar : HitType.Axis; }
		}

		object IHitTestElement.ContextData {
			get { return this.contextValue; }
		}

		/// <summary>
		/// Syncs the check marks with the current grid, staggering and label-angle settings before
		/// the menu shows.
		/// </summary>
		int IUIObject.GetCommandMenu() {
			ICommand editTitle, menu;
			int compactIndex;
			bool isDate, ignoreDirty;

			Ambient.GetCommand(CommandId.AxisGrid).Checked = this.Grids.Major.Visible;
			Ambient.GetCommand(CommandId.Axis2Levels).Checked = HasStyle(AxisStyles.Show2Levels);
			Ambient.GetCommand(CommandId.AxisVertical).Checked = this.labelAngle == 90;
			Ambient.GetCommand(CommandId.AxisInterlaced).Checked = this.Grids.Interlaced;

			editTitle = Ambient.GetCommand(CommandId.EditTitle);
			// EditTitle is enabled when there is no title or the title is plain text.
			editTitle.Enabled = (this.title != null) ? !this.title.RichText : true;

			menu = Ambient.GetCommand(CommandId.ContextMenuAxis);
			compactIndex = menu.SubCommands.IndexOf(CompactMenuId);
			// The compact entry applies only to scrollable axes whose value format is a date.
			isDate = IsScrollEnabled() ? valueFormat.IsDate : false;

			ignoreDirty = menu.Commands.IgnoreDirty;
			// Dirty tracking is suspended while the submenu is edited and then restored to its
			// previous value.
			menu.Commands.IgnoreDirty = true;
			if (compactIndex >= 0) {
				if (!isDate)
					menu.SubCommands.RemoveAt(compactIndex);
			} else if (isDate)
				menu.SubCommands.Insert(menu.SubCommands.Count - 2, CompactMenuId);
			menu.Commands.IgnoreDirty = ignoreDirty;
			return 35;
		}

		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled) {
			CommandId cmd = (CommandId)e.nID;

			switch (cmd) {
				case CommandId.AxisInterlaced:
					this.Grids.Interlaced = !this.Grids.Interlaced;
					return;
				case CommandId.AxisVisible:
					Visible = !Visible;
					return;
				case CommandId.AxisShowLabels:
					if ((Style & AxisStyles.HideText) != 0)
						Style &= ~AxisStyles.HideText;
					else
						Style |= AxisStyles.HideText;
					return;
				case CommandId.AxisVertical:
					// Any non-zero angle resets to 0, and 0 becomes 90.
					LabelAngle = (short)((LabelAngle == 0) ? 90 : 0);
					return;
				case CommandId.Axis2Levels:
					Staggered = !Staggered;
					return;
				case CommandId.CompactDay:
				case CommandId.CompactMonth:
				case CommandId.CompactQuarter:
				case CommandId.CompactYear:
					// Compact commands continue to other handlers only on scrollable date axes.
					if (IsScrollEnabled() && valueFormat.IsDate)
						e.bContinue = true;
					return;
				case CommandId.Options:
					handled = false;
					Ambient.ShowPropertiesDialog(this, 2);
					return;
				case CommandId.EditTitle:
					handled = false;
					this.Title.BeginEdit();
					return;
				case CommandId.Font:
					Font = AdornmentPainter.ShowFontDialog(Font, ref handled);
					return;
			}
			// Commands not handled above fall through to the base handler.
			base.HandleCommand(sender, e);
		}

		string IUIObject.GetString(UIString kind) {
			switch (kind) {
				case UIString.Name:
					// A NaN contextValue means no value was hit. Otherwise the nearest label is
					// chosen: with scaleMin 0 and labelValue 2, a value of 4.8 gives 2.4 + 0.5,
					// which floors to label 2.
					if (!double.IsNaN(this.contextValue) && HasLegends) {
						double v = (this.contextValue - scaleMin) / labelValue;
						int labelIndex = (int)GeometryHelper.FloorWithTolerance(v + 0.5);
						return this.labelCollection[labelIndex];
					}
					if (this.title != null)
						return this.title.Text;
					return Ambient.GetStringFromTable(isVertical ? "YAxis" : "XAxis");
				case UIString.Id:
					// Ids are "X,index" for X axes and "Y,paneIndex,index" for Y axes.
					AxisY axisY = this as AxisY;
					if (axisY == null)
						return string.Format(CultureInfo.InvariantCulture, "{0},{1}", 'X', index);
					return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", 'Y', axisY.Pane.Index, index);
			}
			return null;
		}

		/// <summary>
		/// Mouse tracking starts only while the pointer is over the scroll bar.
		/// </summary>
		bool IUIObject.MouseTrack(int x, int y) {
			return this.scrollBarHit;
		}
		#endregion UI

		#region Tracking

		UITrackDirection IUIObjectTrack.BeginMouseTrack(int x, int y) {
			return this.embeddedScrollBar.BeginTrack(x, y);
		}

		void IUIObjectTrack.MouseTracking(int x, int y) {
			this.embeddedScrollBar.Track(x, y);
		}

		void IUIObjectTrack.EndMouseTrack(int x, int y) {
			this.embeddedScrollBar.EndTrack();
			// Clearing the flag makes HitType report Axis again until the flag is set again.
			scrollBarHit = false;
		}
		bool IHighlightObject.IsHighlight(Chart chart, object hitDataObject, HighlightEventArgs eventArgs) {
			double value;
			IGalleryType galleryType;
			double min, max;
			int count, point;

			// Hits on the scroll bar never highlight.
			if (scrollBarHit)
				return false;
			// With a mouse button down, the whole axis is highlighted. Otherwise the hit value
			// decides what is highlighted.
			if (eventArgs.MouseButton != System.Windows.Forms.MouseButtons.None) {
				eventArgs.Resolver = new AxisResolver(this);
			} else {
				if (hitDataObject == null)
					return false;
				value = (double)hitDataObject;
				if (!ShouldScrollLabels(this.Ambient.ScaleInfo.m_bUseXData)) {
					// HighlightValues matches equal values; otherwise values between labels are
					// matched.
					eventArgs.Resolver = new AxisValueResolver(chart, this, value,
						((axisStyles & AxisStyles.HighlightValues) != 0) ? HighlightCondition.Equal : HighlightCondition.Between, true);
				} else {
					galleryType = chart.GalleryAttributes as IGalleryType;
					GetOrderedRange(out min, out max, true);
					count = (int)max;
					// Connected galleries shift the value back by half a unit and drop one point.
					// A value of 3.2 maps to point 3, but with the shift it maps to 2.
					if ((galleryType.GetProperties(0) & GalleryProp.Connected) != 0) {
						value -= 0.5;
						count--;
					}
					point = (int)GeometryHelper.CeilingWithTolerance(value) - 1;
					// Values outside the points 0 to count-1 produce no highlight.
					if (point < 0 || point >= count)
						return false;
					eventArgs.Resolver = new SeriesPointResolver(chart, -1, point, null, true, true);
				}
			}
			// Highlights are requested with Immediate mode added.
			eventArgs.Mode |= HighlightModes.Immediate;
			return true;
		}
		#endregion
	}
}
