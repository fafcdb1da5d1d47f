/*
 * Paints the chart's series values one at a time. PaintSeries sets a clip region from the chart
 * rectangle, then repeats BeginLoop, CreateGDIObjects, PaintMarkers and EndLoop until m_nValues,
 * which EndLoop decrements once per pass, reaches zero. PaintMarkers flags values outside the axis
 * ranges and clips the connecting segment. It hands each piece to the gallery type's Paint,
 * between pre-paint and paint marker events. EndLoop moves the series and point indices by their
 * sign fields, and ComputeClusterLayout resets stacking accumulators and steps the cluster or
 * side-by-side slot when a series group ends.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	internal sealed partial class SeriesMarkPainter : PaintMarkBase
	{
		/// <summary>
		/// Advances to the next value. A nonzero A_0 steps series first, wrapping to m_firstSeries
		/// and then to the next point. A nonzero A_1 steps points first, moving to the next series
		/// after m_lastPoint. Both blocks can run in one call.
		/// </summary>
		public override void EndLoop (int A_0, int A_1)
		{
			m_previousSeries = m_currentSeries;
			m_previousPoint = m_currentPoint;

			if (A_0 != 0)
			{
				// Set once the point index has moved in this call, so the last check below does
				// not reset the point to m_firstPoint.
				bool wrapped = false;
				// With mixed galleries, stepping stops only when the cluster slot is back where
				// this call began.
				int startCluster = this.m_nCluster;
				bool done;
				do
				{
					int seriesIndex = m_currentSeries;
					bool advanced = false;
					if (m_currentSeries != m_lastSeries)
					{
						advanced = true;
						m_currentSeries += m_seriesSign;
					}
					else
					{
						// The last series was reached: if points remain, the finished series
						// closes its group and the cluster and side slots restart at the end
						// matching the direction, e.g. sign -1 with m_nDepth 3 gives cluster 2.
						m_currentSeries = m_firstSeries;
						if (m_currentPoint != m_lastPoint)
						{
							wrapped = true;
							this.ComputeClusterLayout(seriesIndex);
							this.m_nCluster = this.m_seriesSign > 0 ? 0 : this.m_nDepth - 1;
							this.m_nSide = this.m_seriesSign > 0 ? 0 : this.m_nSideBySide - 1;
							m_currentPoint += m_pointSign;
							m_nThisCluster = GetReqSeries(m_currentSeries);
						}
					}

					SeriesAttributes seriesAttributes = LabelInfoProvider.e(m_currentSeries);
					// Hidden series are stepped over when the Visible multi flag is set or yp is
					// non-null.
					if (!seriesAttributes.Visible && (IsMulti(MultiFlag.Visible) || yp != null))
					{
						done = false;
						continue;
					}

					// The wrap case already updated the layout, so only a plain series step does
					// it here.
					if (advanced)
						this.ComputeClusterLayout(seriesIndex);

					// Without mixed galleries one step is enough. Otherwise stepping continues
					// until a series with the current gallery lands on the starting cluster.
					if (!IsMulti(MultiFlag.Gallery))
						done = true;
					else if (m_attributesThis.gallery != seriesAttributes.Gallery)
						done = false;
					else
						done = startCluster == m_nCluster;

					// Without this, a search on the last point that never matches would cycle
					// through the series forever.
					if (!done && !wrapped && m_currentPoint == m_lastPoint)
					{
						m_currentPoint = m_firstPoint;
						done = true;
					}
				} while (!done);
			}

			if (A_1 != 0)
			{
				if (m_currentPoint != m_lastPoint)
				{
					m_currentPoint += m_pointSign;
				}
				else if (m_currentSeries != m_lastSeries)
				{
					m_currentPoint = m_firstPoint;
					int seriesIndex = m_currentSeries;
					bool visible;
					// Skips hidden series but stops at m_lastSeries even if that one is hidden.
					do
					{
						m_currentSeries += m_seriesSign;
						visible = SeriesVisibility.IsSeriesVisible(m_currentSeries);
					} while (m_currentSeries != m_lastSeries && (IsMulti(MultiFlag.Visible) || yp != null) && !visible);
					this.ComputeClusterLayout(seriesIndex);
				}
			}

			// One value consumed. PaintSeries stops when this reaches zero.
			m_nValues--;
			// Restores markerShape so a change made while painting this value does not carry into
			// the next.
			m_attributesThis.markerShape = m_nOriginalMarkerShape;
			this.m_gx.CurrentObject = null;
		}

		/// <summary>
		/// m_nThisCluster counts series left in the current group, and only at zero does the rest
		/// run. With RequiredSeries 2, every second call does the work.
		/// </summary>
		private void ComputeClusterLayout (int A_0)
		{
			if (--this.m_nThisCluster != 0)
				return;

			SeriesAttributes seriesAttributes = LabelInfoProvider.e(A_0);
			Gallery gallery = seriesAttributes.Gallery;
			GalleryProp typeProp = seriesAttributes.TypeProp;

			SeriesAttributes seriesAttributesCurrent = LabelInfoProvider.e(this.m_currentSeries);
			Gallery galleryCurrent = seriesAttributesCurrent.Gallery;
			GalleryProp typePropCurrent = seriesAttributesCurrent.TypeProp;

			bool newGroup;
			// In multi-stacked charts a group continues only if both series are stacked, have the
			// Stacked type prop and share a gallery. The sign of m_seriesSign picks which series'
			// Stacked attribute is tested.
			if (m_scaleInfo.m_multiStacked)
			{
				bool isTypePropCurrent = LabelInfoProvider.e(this.m_currentSeries).Stacked && (typePropCurrent & GalleryProp.Stacked) != 0;
				if (m_seriesSign < 0)
				{
					bool isTypeProp = LabelInfoProvider.e(A_0).Stacked && (typeProp & GalleryProp.Stacked) != 0;
					newGroup = !isTypeProp || (typePropCurrent & GalleryProp.Stacked) == 0 || gallery != galleryCurrent;
				}
				else
					newGroup = !isTypePropCurrent || (typeProp & GalleryProp.Stacked) == 0 || gallery != galleryCurrent;
			}
			else
				newGroup = m_attributesThis.stacked == Stacked.No;

			if (newGroup)
			{
				// A new group starts its stacking accumulation from zero.
				this.m_dAcumMin = (0.0);
				this.m_dAcumMax = (0.0);
			}

			// Reloaded from the new current series even when the group continues.
			m_nThisCluster = seriesAttributesCurrent.RequiredSeries;

			if (!newGroup)
				return;

			if (IsFlag(AttributesFlags.Cluster))
			{
				// Steps the depth slot with wraparound: sign +1 with m_nDepth 3 moves 2 to 3,
				// which wraps to 0.
				this.m_nCluster += this.m_seriesSign;
				bool clusterOverflow = this.m_seriesSign > 0
					? this.m_nCluster >= this.m_nDepth
					: this.m_seriesSign < 0 && this.m_nCluster < 0;
				if (clusterOverflow)
					this.m_nCluster = this.m_seriesSign > 0 ? 0 : this.m_nDepth - 1;
				return;
			}

			// A series whose gallery is not side-by-side keeps the side slot in mixed-gallery
			// charts.
			if (IsMulti(MultiFlag.Gallery) && (typeProp & GalleryProp.SideBySide) == 0)
				return;

			// Same wraparound for the side slot: sign -1 moves 0 to -1, which wraps to
			// m_nSideBySide - 1.
			this.m_nSide += this.m_seriesSign;
			bool sideOverflow = this.m_seriesSign > 0
				? this.m_nSide >= this.m_nSideBySide
				: this.m_seriesSign < 0 && this.m_nSide < 0;
			if (sideOverflow)
				this.m_nSide = this.m_seriesSign > 0 ? 0 : this.m_nSideBySide - 1;
		}

		private void SetClipRegion (Rectangle A_0)
		{
			// Grows the rectangle by the depth offset on the right and top: Y 50, Height 200,
			// m_zDesp 10 gives Y 40, Height 210, bottom unchanged at 250.
			A_0.Width += this.m_scaleInfo.m_zDesp;
			A_0.Height += this.m_scaleInfo.m_zDesp;
			A_0.Y -= this.m_scaleInfo.m_zDesp;

			// The previous region is disposed before being replaced.
			if (this.m_regionClip != null)
			{
				this.m_regionClip.Dispose();
			}
			this.m_regionClip = new Region ( A_0 );
		}

		public void PaintSeries ()
		{
			int A_0, A_1;
			this.m_bDetecting = false;
			// The caller's clip is kept so it can be put back after painting.
			this.m_regionFull = this.m_gx.Clip;
			this.SetClipRegion(new Rectangle(m_rcChart.X, m_rcChart.Y, m_rcChart.Width, m_rcChart.Height));
			bool isShadow = m_modeHighlight == DravoTec.WinForms.Internal.Highlight.HighlightModes.None;

			while (this.m_nValues != 0)
			{
				this.BeginLoop();
				this.CreateGDIObjects(isShadow);

				this.PaintMarkers ( out A_0, out A_1 );
				this.EndLoop ( A_0, A_1 );
			}

			// Labels are drawn after every value, so they are drawn after all series.
			if (this.LabelRenderer != null)
				this.LabelRenderer.a(this.m_gx,this.m_bConnected);

			// The original clip goes back before both regions are disposed. m_regionClip is
			// non-null because SetClipRegion created it.
			this.m_gx.Clip = this.m_regionFull;
			if (this.m_regionFull != null)
				this.m_regionFull.Dispose ();
			this.m_regionClip.Dispose();
			this.m_regionClip = null;
			this.m_regionFull = null;
			this.m_gx.CurrentObject = null;
		}

		public void PaintMarkers ( out int A_0, out int A_1 )
		{
			DravoTec.WinForms.Internal.Outside flags = DravoTec.WinForms.Internal.Outside.None;
			int num5 = 0;
			Point[] pxz = new Point[3];
			int partialA_0, partialA_1;

			if (!this.m_hidden)
			{
				// With ReplacePercentage, a value may fall up to 0.0001 outside either Y limit
				// without being flagged.
				double delta = (this.m_nAccumulate & ACCUMFLAG.ReplacePercentage) != 0 ? 0.0001 : 0.0;
				if (this.m_dValue + delta < this.m_minY)
					flags |= this.m_axisY.PixelsPerUnit < 0.0 ? Outside.Top : Outside.Bottom;

				if ( this.m_dValue > this.m_maxY + delta )
					flags |= this.m_axisY.PixelsPerUnit < 0.0 ? Outside.Bottom : Outside.Top;

				if (m_scaleInfo.m_bUseXData)
				{
					double num4 = this.m_scaleInfo.m_data.X[this.m_currentSeries, this.m_currentPoint];
					if (num4 < this.m_minX)
						flags |= this.m_axisX.PixelsPerUnit < 0.0 ? Outside.Right : Outside.Left;

					if (num4 > this.m_maxX)
						flags |= this.m_axisX.PixelsPerUnit < 0.0 ? Outside.Left : Outside.Right;
				}

				// With NoClip, num5 stays 0 and no split pieces are painted.
				if ((this.m_dwTypeProp & GalleryProp.NoClip) == (GalleryProp)0)
				{
					DravoTec.WinForms.Internal.RECT rc = new DravoTec.WinForms.Internal.RECT(this.m_minXPix, this.m_minYPix, this.m_maxXPix, this.m_maxYPix);
					DravoTec.WinForms.Internal.RECT rc1 = new DravoTec.WinForms.Internal.RECT(this.m_xyLastIndex, this.m_xyLastValue, this.m_xyIndex, this.m_xyValue);

					bool p = this.m_bConnected && m_currentPoint != m_firstPoint && m_attributesThis.stacked == Stacked.No && !m_scaleInfo.m_multiStacked && (m_dwTypeProp & GalleryProp.ClipStraight) == (GalleryProp) 0 && !this.m_hiddenLast;
					// Fills pxz with up to three clipped points and sets num5 to their count.
					this.ClipLineToRect(ref rc, ref rc1, (int) this.m_scaleInfo.m_xSign, (int) this.m_scaleInfo.m_ySign, p, this.m_scaleInfo.m_bUseXData, flags, this.m_clippedFlags, ref pxz, ref num5);
				}
			}

			this.m_xyLastValue = this.m_xyValue;
			this.m_xyLastIndex = this.m_xyIndex;
			this.m_clippedFlagsLast = this.m_clippedFlags;
			int firstPoint = this.m_firstPoint;

			// With several clipped points, the leading pieces are painted first with temporary
			// m_dValue, m_lastPoint, m_bPaint and m_firstPoint values. m_firstPoint is restored
			// later from firstPoint.
			if (num5 > 1)
			{
				double dValue = this.m_dValue;
				this.m_dValue = double.MaxValue;
				int lastPoint = this.m_lastPoint;
				this.m_lastPoint += (this.m_lastPoint > this.m_firstPoint ? 1 : -1);
				bool bPaint = this.m_bPaint;
				// The first piece is not painted if the previous point was clipped horizontally.
				this.m_bPaint = this.m_bPaint && ((this.m_clippedFlags & Outside.Horizontal) == (Outside) 0);
				this.m_xyIndex = pxz[0].X;
				this.m_xyValue = pxz[0].Y;
				this.GetPointPos();
				this.PaintGallery(out partialA_0, out partialA_1);
				this.m_firstPoint += ((this.m_lastPoint > this.m_firstPoint) ? -1 : 1);
				this.m_bPaint = bPaint;
				this.m_clippedFlagsLast = Outside.Up ;
				this.m_hiddenLast = this.m_hidden;
				if (num5 > 2)
				{
					this.m_clippedFlags = Outside.None;
					this.m_xyIndex = pxz[1].X;
					this.m_xyValue = pxz[1].Y;
					this.GetPointPos();
					this.PaintGallery(out partialA_0, out partialA_1);
				}
				this.m_dValue = dValue;
				this.m_lastPoint = lastPoint;
			}

			// The last clipped point becomes the position for this value. An unclipped value
			// outside the axes is not painted.
			if (num5 != 0 )
			{
				this.m_xyIndex = pxz[num5 - 1].X;
				this.m_xyValue = pxz[num5 - 1].Y;
			}
			// if position is clipped we should not paint
			else if (flags != Outside.None && (this.m_dwTypeProp & GalleryProp.NoClip) == (GalleryProp) 0)
				this.m_bPaint = false;

			this.m_clippedFlags = flags;

			// Marker events are raised only for the PaintMarker style, outside detection, for
			// non-hidden values.
			bool p2 = IsStyle ( ChartStyles.PaintMarker ) && !this.m_bDetecting && !this.m_hidden;
			this.GetPointPos();
			if (p2)
			{
				Point markerPoint = this.m_engine3D.Project ( ref this.m_p3DMarker );
				PaintMarkerEventArgs e = new PaintMarkerEventArgs(m_gx.Graphics, this.m_currentSeries, this.m_currentPoint, markerPoint);
				LabelInfoProvider.OnPrePaintMarker(e);
				// A handler marking the event handled suppresses the gallery paint for this value.
				if (e.Handled)
					this.m_bPaint = false;
			}

			this.PaintGallery ( out A_0, out A_1 );
			this.m_firstPoint = firstPoint;
			this.m_hiddenLast = this.m_hidden;

			// Puts back the coordinates saved before clipping replaced them.
			this.m_xyIndex = this.m_xyLastIndex;
			this.m_xyValue = this.m_xyLastValue;
			Point point = this.m_engine3D.Project ( ref this.m_p3DMarker );
			if (!this.m_bConnected && !this.m_hidden && this.m_bPaint)
			{
				this.PaintCurrentPointLabel ( point, false );
			}
			if (p2)
			{
				LabelInfoProvider.OnPaintMarker(new PaintMarkerEventArgs(m_gx.Graphics, this.m_currentSeries, this.m_currentPoint, point));
			}
		}

		/// <summary>
		/// m_bFirst is cleared after every gallery paint, including the split pieces.
		/// </summary>
		private void PaintGallery (out int A_0, out int A_1)
		{
			this.m_attributesThis.galleryType.Paint ( this.m_attributesThis.galleryIndex, this, out A_0, out A_1 );
			this.m_bFirst = false;
		}

		/// <summary>
		/// Swaps Near and Far. Center is returned unchanged.
		/// </summary>
		private StringAlignment MirrorAlignment ( StringAlignment A_0 )
		{
			if ( A_0 == StringAlignment.Near )
				A_0 = StringAlignment.Far;
			else if ( A_0 == StringAlignment.Far )
				A_0 = StringAlignment.Near;
			return A_0;
		}
	}
}
