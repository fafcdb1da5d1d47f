/*
 * Draws high-low, high-low-close, open-high-low-close and candlestick charts by treating a run of
 * three or four adjacent series as one cluster per point. The DynamicSeries query in GetAttr
 * starts a new cluster after a reset, records its start, end and lowest series, and sets bUpper
 * from the current point's data. Paint reads that shared state to turn each series into one
 * segment: it clips the value, draws a stick, body or tick from the previous segment's pixel, then
 * sends the painter back to the cluster's start for the next point. SampleGalleryDesign supplies
 * random sample values for design-time previews.
 */
using System;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms.Galleries {
	/// <summary>
	/// Implements the High-Low Gallery
	/// </summary>
	public sealed class HighLow : IGalleryType, IPersistable, IRequiresAmbient {
		#region Private Members
		/// <summary>
		/// True when the next DynamicSeries query must start a new cluster; set on construction, on
		/// Reset, when the cluster's end series finishes, and when a cluster is rejected as
		/// incomplete.
		/// </summary>
		private bool bFirst;
		/// <summary>
		/// Series where the current cluster began; Paint draws nothing for it and only records its
		/// pixel.
		/// </summary>
		private int nMyCluster;
		/// <summary>
		/// Series at the other end of the cluster, cluster size minus one away, below nMyCluster
		/// when series run backward.
		/// </summary>
		private int nOtherCluster;

		/// <summary>
		/// Holds whether the previous segment was clipped; when set, it suppresses the open tick on
		/// the next segment.
		/// </summary>
		private bool bPrevUpper;
		/// <summary>
		/// Pixel Y of the previous segment, used as the other end of the next bar.
		/// </summary>
		private int iPrevYPix;
		/// <summary>
		/// Lowest series index in the cluster; the other series are addressed as offsets +1 to +3
		/// from it.
		/// </summary>
		private int iLeftSeries;
		private bool bUpper;

		/// <summary>
		/// True when the cluster cannot be completed; Paint then draws nothing for the series.
		/// </summary>
		private bool bOther;

		private bool bHighLowClose4;

		private string strOverride;

		IAmbient ambient;
		#endregion

		/// <summary>
		/// Constructs a High-Low Gallery type.
		/// </summary>
		public HighLow () {
			bFirst = true;
		}

		#region IPersistable Interface
		/// <summary>
		/// Only the four-series flag is persisted, with false as its default.
		/// </summary>
		void IPersistable.Serialize (bool saving, IPersistBase ob) {
			ob.Serialize("HiLowClose4Series", ref bHighLowClose4, false);
		}
		#endregion

		#region IRequiresAmbient Interface
		void IRequiresAmbient.SetAmbient (IAmbient iAmbient) {
			ambient = iAmbient;
		}
		#endregion

		#region IGallery Interface
		void IGalleryType.Reset () {
			bFirst = true;
		}

		int IGalleryType.GetNumSeries (int nSeries) {
			return GetNumSeries (nSeries);
		}

		GalleryProp IGalleryType.GetProperties (int nSeries) {
			return
				GalleryProp.Horz |
				GalleryProp.SideBySide |
				GalleryProp.Cylinder |
				GalleryProp.Axis |
				GalleryProp.InfoString;
		}

		object IGalleryType.GetAttr (int nSeries, GalleryAttribute attr, object obVal, PaintMarkBase pmb) {
			bool bVert;
			int nOurCluster;

			switch (attr) {
			case GalleryAttribute.Highlight:
				return Chart.GetPointAttributes (Gallery.Bar, obVal);
			case GalleryAttribute.DynamicSeries:
				// Series are visited from high index to low.
				bVert = pmb.m_firstSeries > pmb.m_lastSeries;
				nOurCluster = GetNumSeries ((int)pmb.m_attributesThis.gallery);
				// Example with cluster size 4: forward from series 4 gives nOtherCluster 7,
				// backward from series 7 gives 4, so iLeftSeries is 4 either way.
				if (bFirst || pmb.m_bFirst) {
					nMyCluster = pmb.m_currentSeries;
					nOtherCluster = nMyCluster + (nOurCluster - 1) * (bVert ? -1 : +1);
					bFirst = false;

					iLeftSeries = Math.Min(nMyCluster, nOtherCluster);

					bUpper = true;

					bOther = false;
				} else if (pmb.m_currentSeries == nOtherCluster &&
					(pmb.m_currentPoint == pmb.m_lastPoint || !pmb.IsFlag (AttributesFlags.Cluster)))
					bFirst = true;

				int nResult = iLeftSeries;
				if (nSeries != (int)Gallery.HighLowClose) {
					IData dataThis = pmb.m_scaleInfo.m_data;
					IDataArray yData = dataThis.Y;

					// In a single gallery the cluster must also start at a multiple of its size,
					// so size 4 starting at series 5 is rejected; with mixed galleries only the
					// range check applies.
					if (pmb.IsMulti (MultiFlag.Gallery))
						bOther = iLeftSeries + nOurCluster > pmb.m_scaleInfo.m_seriesCount;
					else
						bOther = iLeftSeries + nOurCluster > pmb.m_scaleInfo.m_seriesCount || iLeftSeries % nOurCluster != 0;

					if (bOther)
						bFirst = true;
					else
						bUpper = yData[iLeftSeries + 2, pmb.m_currentPoint] >= yData[iLeftSeries + 1, pmb.m_currentPoint];

					// Only the cluster's second visited series returns a series other than
					// iLeftSeries, picked by bUpper; the result is capped at the last series.
					if (pmb.m_currentSeries == iLeftSeries + (bVert ? 1 : 2))
						nResult = bUpper ? iLeftSeries + 1 : iLeftSeries + 2;
				}
				return Math.Min (nResult, pmb.m_scaleInfo.m_seriesCount - 1);
			case GalleryAttribute.InfoString:
				string strMask;
				if (nSeries == (int)Gallery.OpenHighLowClose || nSeries == (int)Gallery.Candlestick)
					strMask = "Mask.OHLC";
				else if (nSeries == (int)Gallery.HighLowClose)
					strMask = bHighLowClose4 ? "Mask.HLC_O" : "Mask.HLC";
				else
					strMask = "Mask.Default";
				// Requires SetAmbient to have been called first.
				return ambient.GetStringFromTable (strMask);
			case GalleryAttribute.DesignString:
				// A non-string value clears the override and restores the default ToString text.
				strOverride = obVal as string;
				return null;
			case GalleryAttribute.DesignObject:
				return new SampleGalleryDesign (nSeries, bHighLowClose4);
			case GalleryAttribute.GalleryStrings:
			case GalleryAttribute.NumSeriesPaint:
			default:
				return null;
			}
		}

		void IGalleryType.Paint (int nSeries, PaintMarkBase pmb, out int nSamples, out int nPasses) {
			// Returns one sample with no passes and leaves the point position untouched.
			if (bOther) {
				pmb.m_nThisCluster = 1;
				nSamples = 1;
				nPasses = 0;
				return;
			}

			int zOffset = 0;
			int zDepth = pmb.m_zWidth;
			int xPos;

			if (pmb.m_hidden)
				xPos = pmb.m_xyIndex;
			else {
				IData dataThis = pmb.m_scaleInfo.m_data;
				IDataArray yData = dataThis.Y;

				int nNumSeries = GetNumSeries ((int)pmb.m_attributesThis.gallery);
				bool bVert = pmb.m_firstSeries > pmb.m_lastSeries;
				int nIndex = pmb.m_currentSeries - iLeftSeries;

				// Decide whether the cluster has to be walked in the opposite order
				bool bReverse = pmb.m_bDetecting ? !bVert : bVert;
				int nAngle = pmb.m_scaleInfo.m_bHorizontal ? pmb.m_engine3D.AngleY : pmb.m_engine3D.AngleX;
				bool bBack = pmb.m_engine3D.Rotated && nAngle > 180;
				// When drawing direction matches the back-facing rotation, the index is mirrored,
				// e.g. index 0 of 4 becomes 3.
				if (bReverse == bBack) {
					nIndex = nNumSeries - 1 - nIndex;
					bVert = !bVert;
				}

				int nFirst = iLeftSeries;
				int nSecond = 1 + iLeftSeries;
				int nThird = 2 + iLeftSeries;
				int nFourth;
				// Three-series high-low-close maps the missing fourth slot onto the third series
				// and shifts index 2 to 3, so the last step uses that case of the switch below.
				if (pmb.m_attributesThis.gallery == Gallery.HighLowClose && !bHighLowClose4) {
					nFourth = nThird;
					nThird = nSecond;
					if (nIndex == 2)
						nIndex = 3;
				} else
					nFourth = 3 + iLeftSeries;

				bool bStick;
				// Chooses which segments are thin sticks rather than full-width bodies.
				if (pmb.m_attributesThis.gallery == Gallery.HighLowClose)
					bStick = bVert ? nIndex != 1 : nIndex != 3;
				else if (bVert)
					bStick = (nIndex & 1) == 0;
				else
					bStick = nIndex % 2 != 0;

				// Example: xyDist 30, xyWidth 24, two sides gives nWidth 12; side 1 is centred at
				// (30-24+12+1)/2+12 = 21 pixels from the index.
				int nWidth = pmb.m_xyWidth / pmb.m_nSideBySide;
				if (pmb.IsFlag (AttributesFlags.Cluster))
					xPos = pmb.m_xyIndex + pmb.m_scaleInfo.m_xSign * ((pmb.m_scaleInfo.m_xyDist + 1) / 2);
				else
					xPos = pmb.m_xyIndex + pmb.m_scaleInfo.m_xSign * (
						(pmb.m_scaleInfo.m_xyDist - pmb.m_xyWidth + nWidth + 1) / 2 + nWidth * pmb.m_nSide);

				// Sticks and non-candlestick segments use a third of the width and depth and are
				// pushed back one third in z, centring them within the slot.
				if (bStick || pmb.m_attributesThis.gallery != Gallery.Candlestick) {
					nWidth /= 3;
					zDepth /= 3;
					zOffset += zDepth;
				}

				bool bHighLowClose4Gallery = pmb.m_attributesThis.gallery == Gallery.HighLowClose && bHighLowClose4;
				// In four-series high-low-close, index 2 paints nothing, and the remaining indexes
				// read the third series in place of the second.
				if (!bHighLowClose4Gallery || nIndex != 2) {
					if (bHighLowClose4Gallery)
						nSecond = nThird;

					switch ((OpenHighLowClose)nIndex) {
					case OpenHighLowClose.Low:
						// Each case reduces a pair of series to one value with Max or Min; the bar
						// runs from the previous segment's pixel to this value.
						pmb.m_dValue = Math.Max(yData[nFourth, pmb.m_currentPoint], yData[nFirst, pmb.m_currentPoint]);
						break;
					case OpenHighLowClose.Open:
						pmb.m_dValue = Math.Max(yData[nSecond, pmb.m_currentPoint], yData[nThird, pmb.m_currentPoint]);
						break;
					case OpenHighLowClose.Close:
						pmb.m_dValue = Math.Min(yData[nThird, pmb.m_currentPoint], yData[nSecond, pmb.m_currentPoint]);
						break;
					case OpenHighLowClose.High:
						pmb.m_dValue = Math.Min(yData[nFourth, pmb.m_currentPoint], yData[nFirst, pmb.m_currentPoint]);
						break;
					// An index matching no case paints nothing and skips the point positioning
					// below.
					default:
						nSamples = 1;
						nPasses = 0;
						return;
					}

					bool bClipped;
					// Values outside the axis are clamped; a clipped value suppresses the close
					// tick here and the open tick on the next segment.
					if (pmb.m_dValue > pmb.m_maxY) {
						pmb.m_dValue = pmb.m_maxY;
						bClipped = true;
					} else if (pmb.m_dValue < pmb.m_minY) {
						pmb.m_dValue = pmb.m_minY;
						bClipped = true;
					}
					else
						bClipped = false;

					int yPix = pmb.m_axisY.ValueToPixel(pmb.m_scaleInfo, pmb.m_dValue);

					// The cluster's first series only records its pixel as the start for the next
					// segment.
					if (pmb.m_bPaint && pmb.m_currentSeries != nMyCluster) {
						int xLeft = xPos - pmb.m_scaleInfo.m_xSign * nWidth / 2;
						int nTickWidth = Math.Max(nWidth, (int)pmb.m_attributesThis.markerSize);

						// The open tick is a flat bar on the side opposite the close tick.
						if (!bPrevUpper && !bStick && pmb.m_attributesThis.gallery == Gallery.OpenHighLowClose) {
							int yTick = bVert ? iPrevYPix : yPix;
							Bar.DrawBar(pmb,
								bUpper ? xLeft - nTickWidth : xLeft + nWidth,
								yTick,
								nTickWidth,
								yTick,
								pmb.m_p3DMarker.z + zOffset,
								zDepth,
								Face.Top | Face.Bottom
							);
						}

						// A zero-length stick is skipped unless drawn in 3D.
						if (!bStick || iPrevYPix != yPix || pmb.IsFlag (AttributesFlags.Show3D))
							Bar.DrawBar(pmb,
								xLeft,
								yPix,
								nWidth,
								iPrevYPix,
								pmb.m_p3DMarker.z + zOffset,
								zDepth,
								Face.All
							);

						if (!bClipped && !bStick && pmb.m_attributesThis.gallery != Gallery.Candlestick) {
							// Without borders the tick is extended by one pixel.
							int yBottom = bVert ? (pmb.m_bBorders ? yPix : yPix + 1) : iPrevYPix;
							int yTop = bVert ? yPix : (pmb.m_bBorders ? iPrevYPix : iPrevYPix - 1);
							Bar.DrawBar(pmb,
								bUpper ? xLeft + nWidth : xLeft - nTickWidth,
								yTop,
								nTickWidth,
								yBottom,
								pmb.m_p3DMarker.z + zOffset,
								zDepth,
								Face.Top | Face.Bottom
							);
						}
					}

					iPrevYPix = yPix;
					bPrevUpper = bClipped;
				}
			}

			int nThisCluster = pmb.m_currentSeries;
			// At the end series in cluster mode, the painter is moved back to the start series for
			// the next point; on the last point it is left alone.
			if (pmb.IsFlag (AttributesFlags.Cluster) && nThisCluster == nOtherCluster) {
				if (pmb.m_currentPoint != pmb.m_lastPoint) {
					pmb.m_currentSeries = nMyCluster;
					pmb.m_nThisCluster = pmb.GetReqSeries(nThisCluster);
				}
				nSamples = 0;
				nPasses = 1;
				return;
			}

			// Other series place the point at the computed x and shift its marker forward in z.
			pmb.m_xyIndex = xPos;
			pmb.GetPointPos();
			pmb.m_p3DMarker.z = pmb.m_p3DMarker.z + zOffset;
			nSamples = 1;
			nPasses = 0;
		}
		#endregion

		#region Private Methods
		int GetNumSeries (int nClust) {
			// Three series for high-low-close unless the four-series flag is set, otherwise four.
			return nClust == (int)Gallery.HighLowClose && !bHighLowClose4 ? 3 : 4;
		}
		#endregion

		#region Overriden Functions
		public override string ToString () {
			return strOverride != null ? strOverride : "HighLow";
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets whether the High-Low-Close gallery uses four series.
		/// Default value is False.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DefaultValue(false)]
		public bool HighLowClose4Series {
			get { return bHighLowClose4; }
			set { bHighLowClose4 = value; }
		}
		#endregion
	}

	/// <summary>
	/// Generates sample data for this gallery.
	/// </summary>
	internal sealed class SampleGalleryDesign : IGalleryDesign {
		//
		// Data
		Gallery Series;
		double max, min;
		bool bOHLC;
		

		/// <summary>
		/// Initializes a new instance of the 'SampleGalleryDesign' class.
		/// </summary>
		public SampleGalleryDesign (int nSeries, bool bOHLC) {
			Series = (Gallery)nSeries;
			this.bOHLC = bOHLC;
		}

		int IGalleryDesign.DesiredSeries { get { return -1; }}
		int IGalleryDesign.DesiredPoints { get { return -1; }}

		String IGalleryDesign.GetLabel(int nType) { return null; }

		void IGalleryDesign.SetRange (double min, double max) {
			this.max = max;
			this.min = min;
		}

		/// <summary>
		/// Writes one point's cluster values into actualData; other galleries leave it untouched.
		/// </summary>
		void IGalleryDesign.GetRandomData (double[] actualData, Random random, int seriesCount, int point, int xPoint, int xWidth) {
			int p3, p1, p2, pAlt;
			double vMin, vMax, v, vBuf;

			switch (Series) {
			case Gallery.HighLowClose:
				if (bOHLC)
					goto case Gallery.OpenHighLowClose;
				p1 = 0;
				p2 = 2;
				pAlt = 1;
				p3 = -1;
				break;

			case Gallery.OpenHighLowClose:
			case Gallery.Candlestick:
				p1 = 0;
				p2 = 3;
				pAlt = 2;
				p3 = 1;
				break;

			default:
				return;
			}

			// vMin falls in the lowest quarter of the range and vMax in the highest, e.g. range 0
			// to 100 with draws 0.4 and 0.4 gives 10 and 85.
			vMin = min + (max - min) * random.NextDouble () / 4;
			vMax = min + (max - min) * (0.75 + random.NextDouble () / 4);

			// v lies in the lower half between vMin and vMax and vBuf in the upper half; the coin
			// flip below swaps them half the time.
			v = vMin + random.NextDouble () * (vMax - vMin) / 2;
			vBuf = vMax - random.NextDouble () * (vMax - vMin) / 2;

			if (random.NextDouble () < .5)
				ChartHelpers.Swap (ref v, ref vBuf);

			actualData [p1] = vMin;
			actualData [p2] = vMax;
			actualData [pAlt] = vBuf;
			// The extra value is written only for four-value galleries.
			if (p3 != -1)
				actualData [p3] = v;
		}
	}
	
}
