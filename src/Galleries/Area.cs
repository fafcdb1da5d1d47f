using System;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Galleries
{
	/// <summary>
	/// Represents the Area chart.
	/// </summary>
	public sealed class Area : IGalleryType
    {
        #region Private Fields

        private const Face FrontAndBack = (Face)0x30000;
        private const Face SegmentAboveZero = (Face)0x100000;
        private const Face SegmentBelowZero = (Face)0x200000;

        private AreaPointState[] m_magic;

        #endregion

		#region Other TypeGalleryMethods. Not to be called by outside world.

		void IGalleryType.Reset()
		{
		}

		int IGalleryType.GetNumSeries(int paintMode)
		{
			return 1;
		}

		GalleryProp IGalleryType.GetProperties(int paintMode)
		{
			return GalleryProp.Connected |
				GalleryProp.MustCluster |
				GalleryProp.Stacked |
				GalleryProp.XY |
				GalleryProp.Centered |
				GalleryProp.Axis |
                GalleryProp.UseIniValues;
		}

		object IGalleryType.GetAttr(int paintMode, GalleryAttribute galAttr, object value, PaintMarkBase pbm)
		{
			switch (galAttr)
			{
				case GalleryAttribute.Highlight: return Chart.GetPointAttributes(Gallery.Lines, value);
				default: return null;
			}
		}

		private void AllocatePoints(int count)
		{
			this.m_magic = new AreaPointState[count];
			{for (int i = 0; i < count; i++)
			{
				this.m_magic[i] = new AreaPointState();
			}}
		}

		void IGalleryType.Paint(int paintMode, PaintMarkBase pbm, out int mxY, out int mnY)
		{
			AreaPointState m;
			int x;
			int y;
			int xyZero;
			Face face;
			Face mnYhelp;
			Face mxYhelp;
			bool b;
			Stacked stacked = pbm.m_attributesThis.stacked;

			if ((0 == stacked) && (!pbm.m_scaleInfo.m_multiStacked))
			{
				if ((this.m_magic == null) || (this.m_magic.Length != 1))
				{
					this.AllocatePoints(1);
				}
				m = this.m_magic[0];
			}
			else
			{
				if ((this.m_magic == null) || (this.m_magic.Length != pbm.m_scaleInfo.m_seriesCount))
				{
					this.AllocatePoints(pbm.m_scaleInfo.m_seriesCount);
				}
				m = this.m_magic[pbm.m_currentSeries];
			}

			x = pbm.m_p3DMarker.x;
			y = pbm.m_p3DMarker.y;
			xyZero = pbm.m_xyZero;
			if (pbm.m_pointSign > 0)
			{
				mnYhelp = Face.Left | Face.LeftBorder;
				mxYhelp = Face.Right | Face.RightBorder;
			}
			else
			{
				mnYhelp = Face.Right | Face.RightBorder;
				mxYhelp = Face.Left | Face.LeftBorder;
			}

			if (pbm.m_currentPoint == pbm.m_firstPoint)
			{
				pbm.m_bPaint = false;
				m.hasValue = false;
				m.isMarked = false;
				m.isHidden = false;
				m.wasHidden = false;
			}

			b = pbm.m_scaleInfo.m_data.InterpolateHidden;
			if (m.isHidden && !b)
			{
				pbm.m_bPaint = false;
			}

			if (m.hasValue && (m.isMarked || (pbm.m_hidden && (pbm.m_currentPoint == pbm.m_lastPoint))))
			{
				if ((!pbm.m_hidden && !b) || (pbm.m_currentPoint == pbm.m_lastPoint))
				{
					PaintArea(pbm, m.pointX, m.pointY, m.pointX, m.pointY, m.pointZ, m.pointZ, mxYhelp | (Face)pbm.m_attributesThis.borderEffect);
				}
			}

			if (m.hasValue && pbm.m_bPaint && ((x != m.pointX) || (y != m.pointY) || pbm.IsFlag(AttributesFlags.Show3D)))
			{
				if (pbm.m_currentPoint == pbm.m_firstPoint)
				{
					if (pbm.m_firstPoint == pbm.m_lastPoint)
					{
						PaintArea(pbm, x, y, x + 1, y, xyZero, xyZero, Face.All);
					}
				}
				else
				{
					face = FrontAndBack | (Face)pbm.m_attributesThis.borderEffect;
					if (pbm.IsFlag(AttributesFlags.InternalBorder))
					{
						if (pbm.m_dValue == double.MaxValue)
						{
							face |= Face.NoSideBorders | Face.LeftBorder;
						}
						else if (m.lastValue == double.MaxValue)
						{
							face |= Face.NoSideBorders;
							mnYhelp &= ~(Face.LeftBorder | Face.RightBorder);
						}
					}
					else
					{
						face |= Face.NoSideBorders;
					}

					if ((pbm.m_currentPoint == pbm.m_firstPoint + pbm.m_pointSign) || (m.wasHidden && !b))
					{
						face |= mnYhelp;
					}
					if (pbm.m_currentPoint == pbm.m_lastPoint)
					{
						face |= mxYhelp;
					}

					if (0 == stacked)
					{
						face |= Face.Top | Face.Bottom;
					}
					else if (!pbm.m_bDetecting || (pbm.m_currentSeries == pbm.m_lastSeries))
					{
						if (pbm.m_currentSeries == pbm.m_firstSeries)
						{
							face |= Face.Top | Face.Bottom;
						}
						else if (pbm.m_dValue * pbm.m_axisY.PixelsPerUnit >= 0d)
						{
							face |= SegmentAboveZero;
						}
						else
						{
							face |= SegmentBelowZero;
						}
					}
					PaintArea(pbm, m.pointX, m.pointY, x, y, m.pointZ, xyZero, face);
				}
			}

			if (pbm.m_hidden)
			{
				m.isMarked = true;
			}
			else
			{
				m.pointX = x;
				m.pointY = y;
				m.pointZ = xyZero;
				m.lastValue = pbm.m_dValue;
				m.hasValue = true;
				m.isMarked = false;
			}
			m.wasHidden = m.isHidden;
			m.isHidden = pbm.m_hidden;

			if ((0 != stacked) || (pbm.m_scaleInfo.m_multiStacked))
			{
				pbm.m_clippedFlags = Outside.None;
				mxY = 1;
				mnY = 0;
			}
			else
			{
				mxY = 0;
				mnY = 1;
			}
		}

		private static void PaintArea(PaintMarkBase pbm, int x1, int y1, int x2, int y2, int xyZero1, int xyZero2, Face face)
		{
			Point3D pt1 = new Point3D();
			Point3D pt2 = new Point3D();
			int zOffset;
			System.Drawing.Brush brushClipped = null;

			if (x1 > x2)
			{
				ChartHelpers.Swap(ref x1, ref x2);
				ChartHelpers.Swap(ref y1, ref y2);
				ChartHelpers.Swap(ref xyZero1, ref xyZero2);
			}

			pt1.z = pbm.m_p3DMarker.z;
			pt2.z = pbm.m_p3DMarker.z + pbm.m_zWidth;

			if (0 != pbm.m_clippedFlags)
			{
				brushClipped = pbm.m_brushClipped;
			}
			System.Drawing.Brush brushFill = brushClipped;
            zOffset = pbm.m_axisY.ValueToPixel(pbm.m_scaleInfo, pbm.m_fZero);

			if ((pbm.m_axisY.Style & AxisStyles.BreakZero) != 0 &&
                pbm.m_minY <= 0d && pbm.m_maxY >= 0d &&
				x1 != x2 && !pbm.m_scaleInfo.m_data.YFrom.HasData &&
				((y1 > zOffset && y2 < zOffset) || (y1 < zOffset && y2 > zOffset)))
			{
				double slope, offset;

                int xZero = -1;

				// special handling for +- values
				if ((xyZero1 > zOffset && xyZero2 < zOffset) || (xyZero1 < zOffset && xyZero2 > zOffset))
				{
					slope = (double)(xyZero2 - xyZero1) / (double)(x2 - x1);
					offset = xyZero1 - (slope * x1);
				}
				else
				{
					slope = (double)(y2 - y1) / (double)(x2 - x1);
                    offset = (double)y1 - ((double)slope * (double)x1);
				}
                xZero = (int)(((double)zOffset - offset) / (double)slope);

                // Two separate segments, to break at zero
				pt1.x = x1;
				pt1.y = y1;
				pt2.x = xZero;
				pt2.y = zOffset;
                if (y1 < zOffset)
                {
					pbm.m_engine3D.Trapezoid(pbm.m_gx, pt1, pt2, pbm.m_brushFill, pbm.m_penBorder, brushFill, face, Flag3D.None, xyZero1 - zOffset, zOffset - y1);
                }
                else
                {
					pbm.m_engine3D.Trapezoid(pbm.m_gx, pt1, pt2, pbm.m_brushFill, pbm.m_penBorder, brushFill, face, Flag3D.None, xyZero1 > zOffset ? xyZero1 - zOffset : 0, zOffset - y1);
                }

                pt1.x = xZero;
                pt1.y = zOffset;
                pt2.x = x2;
                pt2.y = y2;

                if (y2 <= zOffset)
                {
					pbm.m_engine3D.Trapezoid(pbm.m_gx, pt1, pt2, pbm.m_brushFill, pbm.m_penBorder, brushFill, face, Flag3D.None, zOffset - y2, xyZero2 - zOffset);
				}
				else
				{
					pbm.m_engine3D.Trapezoid(pbm.m_gx, pt1, pt2, pbm.m_brushFill, pbm.m_penBorder, brushFill, face, Flag3D.None, zOffset - y2, xyZero2 > zOffset ? xyZero2 - zOffset : 0);
				}
            }
            else
            {
				pt1.x = x1;
				pt1.y = y1;
				pt2.x = x2;
				pt2.y = xyZero2;
				pbm.m_engine3D.Trapezoid(pbm.m_gx, pt1, pt2, pbm.m_brushFill, pbm.m_penBorder, brushFill, face, Flag3D.CubeExactBorder, xyZero1 - xyZero2, y2 - y1);
            }

			Line.PaintMarkerLabel(pbm, x1, y1, x2, y2, false);
		}


        #endregion

        #region Object overrides

        public override string ToString()
        {
            return "Area";
        }

        #endregion

        #region Private classes

        private class AreaPointState
        {
            public int pointX, pointY, pointZ;
            public bool isHidden, wasHidden;
            public double lastValue;
            public bool hasValue, isMarked;
        }

        #endregion
    }
}
