/*
 * Represents one data point of a chart series, or the zone around it, as a UI object for hit
 * tests, menu commands, tooltips, highlighting and mouse dragging. The constructor gathers up to
 * three attribute layers, most specific first. GetAttribute reads through these layers before
 * falling back to inherited series attributes, and SetAttribute writes into them. A drag runs
 * SetTrackArea, then MouseTrack, BeginMouseTrack, MouseTracking on each move, and finally
 * EndMouseTrack. BeginMouseTrack records a grab offset that MouseTracking subtracts from each
 * position before writing values into the chart data.
 */
using System;
using System.Drawing;
using System.Globalization;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;


namespace DravoTec.WinForms
{
	internal sealed class PointTrackObject : DravoTec.WinForms.Internal.Highlight.IHighlightObject, DravoTec.WinForms.Internal.IUIObject, DravoTec.WinForms.Internal.IUIObjectTrack
	{
		// Methods
		public PointTrackObject(Chart chart, int seriesIndex, int pointIndex, bool isPoint, bool resolverFlag)
		{
			// ambient and chart are the same object seen through two types: ambient supplies
			// commands, scale info and axes, and chart supplies series, points and repainting.
			this.ambient = chart;
			this.chart = chart;
			SeriesAttributesCollection seriesAttributesCollection = chart.Series;
			PointAttributesCollection pointAttributesCollection = chart.Points;
			this.seriesIndex = seriesIndex;
			this.pointIndex = pointIndex;
			// Point means a hit on the point itself and PointZone a hit in its surrounding zone;
			// IsHighlight passes the zone case on to its resolver.
			this.hitType = (isPoint ? HitType.Point : HitType.PointZone);
			this.resolverFlag = resolverFlag;
			// When both collections are null, pointAttributes stays null and every attribute read
			// goes straight to the inherited series attributes.
			if ((pointAttributesCollection != null) || (seriesAttributesCollection != null))
			{
				int index = 0;
				// The three slots hold the series-and-point layer, the point-for-all-series layer
				// and the series layer. A -1 index skips layers, and unused slots stay null and
				// are skipped. For example, seriesIndex -1 with pointIndex 4 fills only slot 0,
				// with FindAttributes(-1, 4).
				this.pointAttributes = new PointAttributes[3];
				if ((pointAttributesCollection != null) && (pointIndex != -1))
				{
					if (seriesIndex != -1)
					{
						// The most specific layer goes in first, so its value wins in
						// GetAttribute.
						this.pointAttributes[index++] = pointAttributesCollection.FindAttributes(seriesIndex, pointIndex);
					}
					this.pointAttributes[index++] = pointAttributesCollection.FindAttributes(-1, pointIndex);
				}
				if ((seriesAttributesCollection != null) && (seriesIndex != -1))
				{
					this.pointAttributes[index++] = seriesAttributesCollection.GetItemOrNull(seriesIndex);
				}
			}
		}

		private void Invalidate(RepaintFlags flags)
		{
			if (this.chart != null)
			{
				this.chart.ApplyRepaintFlags(flags);
			}
		}

		/// <summary>
		/// Returns the first non-null value found in the layers. If no layer sets the code, it asks
		/// AllSeries for the value inherited at this series and point.
		/// </summary>
		public object GetAttribute(AttributeCode code)
		{
			if (this.pointAttributes != null)
			{
				foreach (PointAttributes attributes in this.pointAttributes)
				{
					if (attributes != null)
					{
						object attribute = attributes.GetAttribute(code, false);
						if (attribute != null)
						{
							return attribute;
						}
					}
				}
			}
			return this.chart.AllSeries.GetInheritedAttribute(code, this.seriesIndex, this.pointIndex, this.chart.AllSeries);
		}

		/// <summary>
		/// Writes to the first layer that already holds a value for the code, so a point-level
		/// override is changed in place rather than left shadowing a broader setting. Otherwise
		/// Color goes to the point when the series uses multiple colors and to the whole series
		/// when it does not; any other code goes to the series.
		/// </summary>
		private void SetAttribute(AttributeCode code, object value)
		{
			if (this.pointAttributes != null)
			{
				foreach (PointAttributes attributes in this.pointAttributes)
				{
					if (attributes != null)
					{
						object attribute = attributes.GetAttribute(code, false);
						if (attribute != null)
						{
							attributes.SetAttribute(code, value);
							this.Invalidate(RepaintFlags.Attributes | RepaintFlags.Repaint);
							return;
						}
					}
				}
			}
			if (code == AttributeCode.Color)
			{
				if (this.chart.AllSeries.MultipleColors)
				{
					// In MultipleColors mode each point has its own color, so the change is stored
					// on this point only.
					this.chart.Points[this.pointIndex].Color = (Color)value;
				}
				else
				{
					this.chart.Series[this.seriesIndex].Color = (Color)value;
				}
			}
			else
			{
				this.chart.Series[this.seriesIndex].SetAttribute(code, value);
			}
		}

		// Properties
		HitType DravoTec.WinForms.Internal.IHitTestElement.HitType
		{
			get
			{
				return this.hitType;
			}
		}

		object DravoTec.WinForms.Internal.IHitTestElement.ContextData
		{
			get
			{
				// A new pair is built on each call; IsHighlight casts its data argument to this
				// same type.
				return new SeriesPointIndex(this.seriesIndex, this.pointIndex);
			}
		}

		int DravoTec.WinForms.Internal.IUIObject.GetCommandMenu()
		{
			// The menu state is refreshed before the menu is shown: Gallery is enabled only if
			// series gallery changes are allowed, and PointLabels is checked to match the current
			// label visibility.
			this.ambient.GetCommand(CommandId.Gallery).Enabled = this.ambient.ScaleInfo.IsChangeAllowed(AllowChanges.SeriesGallery);
			this.ambient.GetCommand(CommandId.PointLabels).Checked = (bool) this.GetAttribute(AttributeCode.PointLabels_Visible);
			return 33;
		}

		// IUIObject implementation

		void DravoTec.WinForms.Internal.IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled)
		{
			// Each handled command returns at once; any other command falls through and sets
			// bContinue instead.
			switch (((CommandId) e.nID))
			{
				case CommandId.BringSeriesToFront:
				{
					this.chart.Series[this.seriesIndex].BringToFront();
					return;
				}
				case CommandId.Color:
				{
					Color color = (Color) this.GetAttribute(AttributeCode.Color);
					// The palette entry replaces the RGB but keeps the current alpha. For example,
					// a point at alpha 128 stays at alpha 128 in the chosen palette color.
					this.SetAttribute(AttributeCode.Color, Color.FromArgb(color.A, this.ambient.GetPaletteColor(e.nID2)));
					return;
				}
				case CommandId.Line:
				{
					this.chart.SetSeriesGallery(this.seriesIndex, e.nID2 + 0x7329);
					return;
				}
				case CommandId.Font:
				{
					Font pFontOld = (Font) this.GetAttribute(AttributeCode.PointLabels_Font);
					Font pFontNew = AdornmentPainter.ShowFontDialog(pFontOld, ref handled);
					// Compares references, so the font is written only when the dialog returns a
					// different Font object.
					if (pFontOld != pFontNew)
					{
						this.SetAttribute(AttributeCode.PointLabels_Font, pFontNew);
					}
					return;
				}
				case CommandId.Options:
				{
					handled = false;
					this.ambient.ShowPropertiesDialog(this, 1);
					return;
				}
				case CommandId.PointLabels:
				{
					// Toggles label visibility, then requests a full repaint on top of whatever
					// SetAttribute requested.
					this.SetAttribute(AttributeCode.PointLabels_Visible, !((bool) this.GetAttribute(AttributeCode.PointLabels_Visible)));
					this.chart.RequestRepaint(RepaintFlags.FullRepaint);
					return;
				}
				case CommandId.TextColor:
				{
					Color textColor = (Color) this.GetAttribute(AttributeCode.PointLabels_TextColor);
					this.SetAttribute(AttributeCode.PointLabels_TextColor, Color.FromArgb(textColor.A, this.ambient.GetPaletteColor(e.nID2)));
					return;
				}
				case CommandId.SendSeriesToBack:
				{
					this.chart.Series[this.seriesIndex].SendToBack();
					return;
				}
				case CommandId.Gallery:
				{
					// The gallery is changed only when the notify code is Error; any other
					// notification is ignored.
					if (e.nNotify == CommandEventNotify.Error)
					{
						this.chart.SetSeriesGallery(this.seriesIndex, e.nID2);
					}
					return;
				}
			}
			e.bContinue = true;
		}

		object DravoTec.WinForms.Internal.IUIObject.GetValue(UIValue value)
		{
			switch (value)
			{
				case UIValue.SeriesIndex:
				{
					return this.seriesIndex;
				}
				case UIValue.PointIndex:
				{
					return this.pointIndex;
				}
				case UIValue.Color:
				case UIValue.BackColor:
				{
					// Color and BackColor both report the point's Color attribute.
					return (Color) this.GetAttribute(AttributeCode.Color);
				}
				case UIValue.Link:
				{
					return ((Link) this.GetAttribute(AttributeCode.Link)).WithContext(this, this.ambient);
				}
			}
			return null;
		}

		string DravoTec.WinForms.Internal.IUIObject.GetString(UIString kind)
		{
			switch (kind)
			{
				case UIString.ToolTip:
				{
					// Gives a tooltip only for a concrete series and point; a -1 index yields
					// null.
					if ((this.seriesIndex >= 0) && (this.pointIndex >= 0))
					{
						return this.chart.GetInfoString(this.chart.ToolTipFormat, this.hitType, this.seriesIndex, this.pointIndex, GetInfoStringFlag.Title);
					}
					return null;
				}
				case UIString.DataHint:
				{
					// Invariant culture fixes the format regardless of locale. For example, series
					// 2 and point 5 give "P,2,5".
					return String.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", new object[] { 'P', this.seriesIndex, this.pointIndex });
				}
			}
			return null;
		}

		/// <summary>
		/// Must be called before a drag. The area is what MouseTrack tests, and the gallery flags
		/// and marker size shape the invalidation in MouseTracking.
		/// </summary>
		public void SetTrackArea(Rectangle area, GalleryProp galleryProp, int markerSize)
		{
			this.trackArea = area;
			this.galleryProp = galleryProp;
			this.markerSize = markerSize;
		}

		bool DravoTec.WinForms.Internal.IUIObject.MouseTrack(int x, int y)
		{
			ScaleInfoBase scaleInfo = this.ambient.ScaleInfo;
			// Dragging starts only if the raw and working data are the same object, drag changes
			// are allowed, the gallery has an Axis, and the cursor is inside trackArea.
			return ((object.ReferenceEquals(scaleInfo.m_dataRaw, scaleInfo.m_data) && scaleInfo.IsChangeAllowed(AllowChanges.AllowDrag) && ((this.galleryProp & GalleryProp.Axis) != ((GalleryProp) 0))) && this.trackArea.Contains(x, y));
		}

		UITrackDirection DravoTec.WinForms.Internal.IUIObjectTrack.BeginMouseTrack(int x, int y)
		{
			ScaleInfoBase scaleInfo = this.ambient.ScaleInfo;
			if (scaleInfo.m_bHorizontal)
			{
				// On horizontal charts the screen axes are exchanged, so x and y are swapped
				// before pixels become values.
				AdornmentPainter.Swap(ref x, ref y);
			}
			AxisX xaxis;
			AxisY yaxis;
			this.ambient.GetSeriesAxes(this.seriesIndex, out xaxis, out yaxis);
			double xValue = xaxis.PixelToValue(scaleInfo, x);
			double yValue = yaxis.PixelToValue(scaleInfo, y);
			// Keeps the point from jumping to the cursor. For example, grabbing at 52.5 a point
			// stored as 50 gives an offset of 2.5, and a later move to 60 writes 57.5. On log axes
			// the offset is zero.
			this.yOffset = (yaxis.LogBase == 0d) ? (yValue - scaleInfo.m_data.Y[this.seriesIndex, this.pointIndex]) : 0;
			if (scaleInfo.m_bUseXData)
			{
				this.xOffset = (xaxis.LogBase == 0d) ? (xValue - scaleInfo.m_data.X[this.seriesIndex, this.pointIndex]) : 0;
			}
			// Automatic label arranging is paused for the drag; EndMouseTrack restores it.
			this.chart.AllSeries.PointLabelOrganizer.SuspendAutoArrange();
			if (scaleInfo.m_bUseXData)
			{
				return UITrackDirection.BothDirections;
			}
			if (scaleInfo.m_bHorizontal)
			{
				return UITrackDirection.HorizontalOnly;
			}
			return UITrackDirection.VerticalOnly;
		}

		void DravoTec.WinForms.Internal.IUIObjectTrack.MouseTracking(int x, int y)
		{
			ScaleInfoBase scaleInfo = this.ambient.ScaleInfo;
			string toolTipText;
			if (scaleInfo.m_bHorizontal)
			{
				AdornmentPainter.Swap(ref x, ref y);
			}
			AxisX xaxis;
			AxisY yaxis;
			this.ambient.GetSeriesAxes(this.seriesIndex, out xaxis, out yaxis);
			double xValue = xaxis.PixelToValue(scaleInfo, x) - this.xOffset;
			double yValue = yaxis.PixelToValue(scaleInfo, y) - this.yOffset;
			CultureInfo cultureInfo = this.ambient.Culture;
			// The proposed value goes to handlers as a culture-formatted string. If a handler sets
			// Handled, the stored value is kept and read back for the tooltip.
			PointLabelEventArgs e = new PointLabelEventArgs(yValue.ToString(cultureInfo), this.seriesIndex, this.pointIndex, yaxis);
			this.chart.OnDataChangedByUser(e);
			bool changed = false;
			// The Y and X writes are batched between SuspendUpdate and ResumeUpdate.
			scaleInfo.m_data.SuspendUpdate();
			if (e.Handled)
			{
				yValue = scaleInfo.m_data.Y[this.seriesIndex, this.pointIndex];
			}
			else
			{
				scaleInfo.m_data.Y[this.seriesIndex, this.pointIndex] = yValue;
				changed = true;
			}
			if (scaleInfo.m_bUseXData)
			{
				e = new PointLabelEventArgs(xValue.ToString(cultureInfo), this.seriesIndex, this.pointIndex, xaxis);
				this.chart.OnDataChangedByUser(e);
				if (e.Handled)
				{
					xValue = scaleInfo.m_data.X[this.seriesIndex, this.pointIndex];
				}
				else
				{
					scaleInfo.m_data.X[this.seriesIndex, this.pointIndex] = xValue;
					changed = true;
				}
			}
			scaleInfo.m_data.ResumeUpdate();
			// The tooltip and repaint happen only when at least one value was actually written.
			if (changed)
			{
				if (scaleInfo.IsStyle(ChartStyles.ToolTips))
				{
					if (scaleInfo.m_bUseXData)
					{
						toolTipText = string.Format(cultureInfo, "{0},{1}", new object[] { xaxis.GetValueFormat().FormatNumber(xValue), yaxis.GetValueFormat().FormatNumber(yValue) });
					}
					else
					{
						toolTipText = yaxis.GetValueFormat().FormatNumber(yValue);
					}
					this.chart.DrawWindow.ShowToolTip(toolTipText);
				}
				// With X data the chart is recalculated. Otherwise only this point is invalidated,
				// and the marker size is passed only when the gallery draws markers.
				if (scaleInfo.m_bUseXData)
				{
					this.Invalidate(RepaintFlags.Recalculate | RepaintFlags.Repaint);
				}
				else
				{
					((DravoTec.WinForms.Internal.IDataAmbient) this.ambient).InvalidatePoint(this.pointIndex, this.galleryProp, ((this.galleryProp & GalleryProp.Connected) != ((GalleryProp) 0)) && (this.pointIndex != scaleInfo.m_nScrollPos), false, (this.galleryProp & GalleryProp.Marker) != ((GalleryProp) 0) ? this.markerSize : 0);
				}
			}
		}

		void DravoTec.WinForms.Internal.IUIObjectTrack.EndMouseTrack(int x, int y)
		{
			ScaleInfoBase scaleInfo = this.ambient.ScaleInfo;
			// After this, MouseTrack rejects every position until SetTrackArea is called again.
			this.trackArea = Rectangle.Empty;
			if (scaleInfo.IsStyle(ChartStyles.ToolTips))
			{
				this.chart.DrawWindow.HideToolTip();
			}
			this.chart.AllSeries.PointLabelOrganizer.RestoreAutoArrange();
		}

		/// <summary>
		/// Point attributes set on the hit point take priority and supply their own resolver.
		/// Otherwise the code highlights either the same point across series (series set to -1) or
		/// the whole series (point set to -1).
		/// </summary>
		bool DravoTec.WinForms.Internal.Highlight.IHighlightObject.IsHighlight(Chart target, object data, DravoTec.WinForms.Internal.Highlight.HighlightEventArgs e)
		{
			int series = ((SeriesPointIndex) data).series;
			int point = ((SeriesPointIndex) data).point;
			if (this.chart.ShouldSerializePoint() && (!this.chart.Highlight.IgnorePointAttributes))
			{
				PointAttributes pointAttributes = this.chart.Points.FindAttributes(series, point);
				if (pointAttributes != null)
				{
					e.Resolver = new DravoTec.WinForms.Internal.Highlight.PointAttributesResolver(this.chart, pointAttributes);
				}
			}
			if (e.Resolver != null)
			{
				return true;
			}
			Pane pane = null;
			ScaleInfoBase scaleInfo = this.ambient.ScaleInfo;
			// Single-series galleries, too few series, or a hit with no series all highlight
			// immediately across every series.
			if (((scaleInfo.m_dwTypeProp & GalleryProp.OneSeries) != ((GalleryProp) 0)) || (scaleInfo.m_seriesCount <= this.chart.AllSeries.RequiredSeries) || (series < 0))
			{
				e.Mode = HighlightModes.Immediate;
				series = -1;
			}
			else if (scaleInfo.m_paneInfo != null)
			{
				pane = this.chart.Series[series].Pane;
				// Within panes, a pane holding one series, or an EachBar style, highlights by
				// point; any other case highlights by series.
				if (scaleInfo.m_paneInfo[pane.Index].seriesCount == 1)
				{
					series = -1;
				}
				else if (scaleInfo.IsFlag(AttributesFlags.EachBar))
				{
					series = -1;
				}
				else
				{
					point = -1;
				}
			}
			else if (scaleInfo.IsFlag(AttributesFlags.EachBar))
			{
				series = -1;
			}
			else
			{
				point = -1;
			}
			// The original point index is passed separately because point may have been cleared to
			// -1 above.
			e.Resolver = new DravoTec.WinForms.Internal.Highlight.SeriesPointResolver(this.chart, series, point, pane, this.hitType == HitType.PointZone, this.resolverFlag, ((SeriesPointIndex) data).point);
			return true;
		}

		public int SeriesIndex()
		{
			return this.seriesIndex;
		}

		public int PointIndex()
		{
			return this.pointIndex;
		}

		// Fields
		private Chart chart;
		private IAmbient ambient;
		private PointAttributes[] pointAttributes;
		private int seriesIndex;
		private int pointIndex;
		private HitType hitType;
		private bool resolverFlag;
		private GalleryProp galleryProp;
		private int markerSize;
		private Rectangle trackArea;
		/// <summary>
		/// Value-space offsets from BeginMouseTrack. xOffset is updated only when X data is used.
		/// </summary>
		private double yOffset;
		private double xOffset;
	}


}
