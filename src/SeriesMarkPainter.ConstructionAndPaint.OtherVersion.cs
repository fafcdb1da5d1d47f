/*
 * Builds a painter that turns a chart's scale, attribute and 3D settings into one paint pass over
 * its series marks. The main constructor copies scale, 3D and highlight state from the chart and
 * clones its global attributes. It then brings the horizontal, 3D, cluster and stacked flags into
 * line with the gallery properties read by ApplyGalleryProp, and can also fit the 3D viewport.
 * PaintChart checks for error conditions and paints the background. Unless the pre-paint handler
 * takes over, it draws the axes and grid layers before the markers and the after-layers behind
 * them, then raises post-paint and draws the license line and watermark. Detection mode turns off
 * highlighting, shadows and per-point colors.
 */
using System;
using System.Drawing;

using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms 
{
	internal sealed partial class SeriesMarkPainter : PaintMarkBase
	{
		#region Constructors
		/// <summary>
		/// This constructor sets only the graphics target and the default pen and highlight state;
		/// it leaves the chart, scale and attribute fields unassigned.
		/// </summary>
		public SeriesMarkPainter (IGraphicsEx gx) : base() 
		{
			graphics = gx;
			m_wPaintBar = PaintBar.UseDiffPens;
			m_highlightState = HighlightState.Normal;
		}

		/// <summary>
		/// Chains to the main constructor with detection off and the viewport applied, so graphics
		/// is assigned only after Apply3DViewport has already run.
		/// </summary>
		public SeriesMarkPainter (Chart chart, IGraphicsEx gx) : this (chart, false, true) 
		{ 
			graphics = gx;
		}

		/// <summary>
		/// Main constructor; it never assigns graphics itself, so callers that paint must set it,
		/// as the two-argument overload does.
		/// </summary>
		public SeriesMarkPainter (Chart chart, bool bDetecting, bool bOnPaint) 
		{ 
			m_chart = chart;
			m_chartCore = chart;
			m_culture = m_chartCore.Culture;
			m_scaleInfo = m_chartCore.ScaleInfo;
			m_engine3D = m_scaleInfo.m_engine3D;
			m_wPaintBar = PaintBar.UseDiffPens;
			m_bDetecting = bDetecting;
	
			if (m_scaleInfo.m_bUseXData)
			{
				m_flags |= PaintMarkFlags.UseXData;
			}
			
			m_nDepth = m_scaleInfo.m_nDepth;
			m_nSideBySide = m_scaleInfo.m_nSideBySide;

			m_highlightManager = chart.Highlight;
			m_highlightState = HighlightState.Normal;
			
			// Get the highlight mode.
			if (bDetecting)
			{
				// Detection passes never highlight, so the resolver is not consulted.
				m_modeHighlight = HighlightModes.None;
			} 
			else 
			{
				m_modeHighlight = m_highlightManager.Mode;
				// The manager's mode is kept only while its On bit is set; otherwise highlighting
				// is treated as None.
				if ((m_modeHighlight & HighlightModes.On) == 0)
				{
					m_modeHighlight = HighlightModes.None;
				}
				else
				{
					// Prepare for highlight resolution.
					IHighlightResolver resolver = m_highlightManager.Resolver;
					// One SeriesPointInfo is shared by all three CanHighlight queries, and the
					// highlighted series is read from it right after the Series query.
					m_highlightInfo = new SeriesPointInfo ();
					if (resolver.CanHighlight (HighlightType.Series, m_highlightInfo) != Highlightable.No)
					{
						m_flags |= PaintMarkFlags.HighlightSeries;
						m_highlightedSeries = m_highlightInfo.Series;
					}
					if (resolver.CanHighlight (HighlightType.Point, m_highlightInfo) != Highlightable.No)
					{
						m_flags |= PaintMarkFlags.HighlightPoint;
					}
					if (resolver.CanHighlight (HighlightType.SeriesPoint, m_highlightInfo) != Highlightable.No)
					{
						m_flags |= PaintMarkFlags.HighlightMarker;
					}
				}
			}

			// Validate the chart.
			if (++m_nValidated > 1) 
				return;

			// Everything below runs only while the counter incremented above equals 1.
			m_attributes = m_chartCore.GlobalAttributes.Clone ();
			// All three attribute fields refer to the same clone, so changes made through
			// m_attributesThis or m_attributes are seen through each of them.
			m_attributesBase = m_attributesThis = m_attributes;
			m_attributesThis.markerSize = (short) m_scaleInfo.LogicalToPhysical (m_attributesThis.markerSize);
			// Use the ambient color for calculating visible color.
			m_attributesThis.pointLabels.textColor = ResolveColor (ElementColor.White, m_attributes.pointLabels.textColor);

			m_nDepthVal = m_chart.View3D.Depth;
			m_rotatedView = m_chart.View3D.Rotated;
			m_dwTypeExVal = m_chart.ExtraStyle;
			m_dwMultiMaskVal = m_chartCore.GlobalAttributes.multiMask;
			// m_dwMultiMaskVal keeps the chart's mask, while m_dwMultiMask is the working copy
			// that detection mode strips colors from.
			m_dwMultiMask = m_dwMultiMaskVal;

			// Acquire fundamental gallery properties.
			ApplyGalleryProp (m_attributes.typeProp);

			// Panes are used only when the chart serializes them and the gallery has axes;
			// m_paneSlots gets one slot per pane.
			if (m_chart.ShouldSerializePanes () && (m_dwTypeProp & GalleryProp.Axis) != 0) 
			{
				m_panes = m_chart.Panes;
			} 
			else 
			{
				m_panes = null;
			}
			if (m_panes != null)
			{
				m_paneSlots = new PaneSlot [m_panes.Count];
			}

			// Clears the horizontal and 3D flags when the gallery properties do not allow them.
			if ((m_dwTypeProp & GalleryProp.Horz) == 0)
			{
				m_attributes.flags &= ~AttributesFlags.Horizontal;
			}

			if ((m_dwTypeProp & GalleryProp.No3D) != 0)
			{
				m_attributes.flags &= ~AttributesFlags.Show3D;
			}

			Attributes3D attributes3D = m_chart.View3D;

			// A gallery that cannot show a rotated view gets a fresh, enabled, non-rotated engine
			// built from default 3D attributes.
			if ((m_dwTypeProp & GalleryProp.No3DView) != 0 && m_rotatedView)
			{
				attributes3D = new Attributes3D (null);
				attributes3D.Enabled = true;
				m_engine3D = new Engine3D (attributes3D);
				m_rotatedView = false;
			}

			bool multiGallery = IsMulti (MultiFlag.Gallery);

			// Clustering is cleared for flat charts with axes or galleries that forbid it. It is
			// forced on only when the gallery requires it, nothing is stacked or multi-stacked,
			// and the chart is either a single gallery or has no axes.
			if ((!IsFlag (AttributesFlags.Show3D) && (m_dwTypeProp & GalleryProp.Axis) != 0) || 
				(m_dwTypeProp & GalleryProp.NoCluster) != 0)
			{
				m_attributes.flags &= ~AttributesFlags.Cluster;
			}
			else if ((m_dwTypeProp & GalleryProp.MustCluster) != 0 &&
				(!multiGallery || (m_dwTypeProp & GalleryProp.Axis) == 0) &&
				m_attributes.stacked == Stacked.No && !m_scaleInfo.m_multiStacked)
			{
				m_attributes.flags |= AttributesFlags.Cluster;
			}

			if (!multiGallery)
			{
				if ((m_dwTypeProp & GalleryProp.Stacked) == 0)
				{
					m_attributes.stacked = Stacked.No;
				}

				if ((m_dwTypeProp & GalleryProp.AlwaysHorz) != 0)
					m_attributes.flags |= AttributesFlags.Horizontal;

				// Contour is shown as a top-down orthogonal 3D view: AngleX 90, no perspective,
				// rotated. With a 640x80 control the depth becomes min(100, 640, 80) = 80; a
				// zero-height control keeps the view depth.
				if (m_attributes.gallery == Gallery.Contour)
				{
					attributes3D = new Attributes3D (null);
					attributes3D.Enabled = true;
					attributes3D.AngleX = 90;
					attributes3D.AngleY = 0;
					attributes3D.Perspective = 0;
					attributes3D.Rotated = m_rotatedView = true;
					m_engine3D = new Engine3D (attributes3D);
					m_attributes.flags |= AttributesFlags.Show3D | AttributesFlags.Cluster;
					if (m_scaleInfo.m_rcControl.Height != 0)
						m_nDepthVal = Math.Min (100, Math.Min (m_scaleInfo.m_rcControl.Width, m_scaleInfo.m_rcControl.Height));
					m_bOrthogonal = true;
				}
			}

			// Without 3D the dummy engine replaces whatever engine was chosen above and rotation
			// is dropped.
			if ((m_attributes.flags & AttributesFlags.Show3D) == 0)
			{
				m_rotatedView = false;
				m_engine3D = Engine3D.Dummy;
			}

			if (bDetecting)
			{
				// Detection rebuilds the engine from a copy of the current 3D attributes with the
				// shadow removed.
				if (m_engine3D.Shadow != Shadow.None)
				{
					Attributes3D othAttributes3D = attributes3D.Copy ();
					othAttributes3D.Shadow = Shadow.None;
					othAttributes3D.Enabled = attributes3D.Enabled;
					m_engine3D = new Engine3D (othAttributes3D);
				}
				// Detection also removes per-point colors and forces the monochrome style.
				m_dwMultiMask &= ~MultiFlag.Colors;
				m_dwTypeExVal |= ChartStyles.Monochrome;
			}

			if (bOnPaint)
			{
				Apply3DViewport ();
			}

			m_axesStyle = chart.AxesStyle;
			m_axisX = m_attributes.axisX;
			m_axisY = m_attributes.axisY;
			// Caches whether the X axis is linear and whether it takes point attributes.
			m_bLinearAxisX = (m_axisX.Flags & AxisFlags.NonLinear) == 0;
			m_bPointAttrAxisX = (m_axisX.Flags & AxisFlags.PointAttr) != 0;
		}
		#endregion

		#region Error checking
		/// <summary>
		/// Checks in order: license error, then serializing or no series or points, then an invalid
		/// gallery. It returns false at the first one that fails. A message is looked up in the
		/// string table only when bAccumulate is set, and a license argument is formatted into it
		/// with the chart culture.
		/// </summary>
		private bool TryGetError (bool bAccumulate, out string error)
		{
			error = null;

			if (m_chart.HasLicenseError)
			{
				if (bAccumulate)
				{
					string argument;
					string key = m_chart.GetLicenseErrorKey (out argument);
					error = m_chartCore.GetStringFromTable (key);
					if (argument != null)
					{
						error = string.Format (m_culture, error, new object[] { argument });
					}
				}
				return false;
			}

			if (m_chart.IsSerializing || m_scaleInfo.m_seriesCount == 0 || m_scaleInfo.m_pointCount == 0)
			{
				if (bAccumulate)
					error = m_chartCore.GetStringFromTable ("NoData");
				return false;
			}

			if ((m_scaleInfo.m_flags & ScaleFlags.InvalidGallery) != 0)
			{
				if (bAccumulate)
					error = m_chartCore.GetStringFromTable ("GalleryInconsistency");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns the same verdict as TryGetError without building a message; true means the chart
		/// can be painted.
		/// </summary>
		private bool CheckLicenseError () 
		{
			string dummy;
			
			return TryGetError (false, out dummy);
		}
		#endregion

		#region Painting
		internal void PaintChart (IFrame xframe, out int yReturnedMarks)
		{
			yReturnedMarks = 0;
			string string_;
			// The background is still painted when canPaint is false, and the flag is passed on to
			// the adornment.
			bool canPaint = TryGetError (true, out string_);

			if ((m_wPaintBar & PaintBar.Background) != 0)
			{
				PaintBarAdornment (m_wPaintBar, xframe.Background, canPaint, xframe.Origin);
			}

			if (IsStyle (ChartStyles.PaintNoChart))
			{
				return;
			}
			
			// An empty or inverted chart rectangle stops painting before graphics are prepared or
			// any paint event is raised.
			if (m_scaleInfo.m_rcChart.bottom <= m_scaleInfo.m_rcChart.top || 
			    m_scaleInfo.m_rcChart.right <= m_scaleInfo.m_rcChart.left)
			{
				return;
			}

			m_chartCore.PrepareGraphics (graphics);

			AxisPaint wPaintAxisY = AxisPaint.None;
			bool axesOK = (m_scaleInfo.m_dwTypeProp & GalleryProp.Axis) != 0;
			bool bShow3D = IsFlag (AttributesFlags.Show3D);
			bool paintedChart = false;
			// PrepareScale runs only when painting is possible; its result decides whether
			// DisposeResources is called below.
			bool mustDispose = canPaint && PrepareScale (axesOK);

			string desc = m_chart.License.GetDisplayString ();
			CustomPaintEventArgs cargs = new CustomPaintEventArgs (graphics.Graphics, m_scaleInfo.m_rcControl.Width, m_scaleInfo.m_rcControl.Height);
			m_chart.OnPrePaint (cargs);

			// If the pre-paint handler sets Handled, markers, axes and the error text are skipped,
			// but post-paint, the license line and the watermark still run.
			if (!cargs.Handled)
			{
				if (canPaint)
				{
					wPaintAxisY = GetAxisPaintFlags (bShow3D, axesOK);
					paintedChart = true;
					if (axesOK)
					{
						PaintMarkers ();
						// Reports the sum of the scale's mark count and scroll position, e.g. 10
						// marks at scroll 25 gives 35.
						yReturnedMarks = m_scaleInfo.m_nNumMark + m_scaleInfo.m_nScrollPos;
					}
					else
					{
						PaintSeriesNames ();
					}
				}
				else if (m_chart.ShouldPaintError (graphics) && !m_chart.License.IsValid ())
				{
					// The error text replaces the chart, and clearing desc keeps the license line
					// from being drawn over it.
					DrawCenteredText (m_chart.Font, string_);
					desc = null;
				}
			}

			if (paintedChart)
			{
				PaintAxes (bShow3D, axesOK, wPaintAxisY);
			}

			if (mustDispose)
			{
				DisposeResources ();
			}

			m_chart.OnPostPaint (cargs);

			// Draws the license text centered in a band one font height tall at the control's
			// bottom, e.g. bottom 300 and font height 15 give Y 285, height 15.
			if (desc != null && !m_chart.License.IsValid (true))
			{
				// Draw license info
				// Painting at the bottom of the control
				System.Drawing.Font AmbientFont = ((IAmbientDisplay) m_chartCore).AmbientFont;
				System.Drawing.SolidBrush brushText = new System.Drawing.SolidBrush (((IAmbientDisplay) m_chartCore).GetElementColor (ElementColor.Black));
				Rectangle rc = (Rectangle) m_scaleInfo.m_rcControl;
				int height = AmbientFont.Height;

				rc.Y = rc.Bottom - height;
				rc.Height = height;

				System.Drawing.StringFormat format = new System.Drawing.StringFormat ();
				format.Alignment = System.Drawing.StringAlignment.Center;

				// The graphics' current object is cleared while the text is drawn and then
				// restored.
				object currentObject = graphics.CurrentObject;
				graphics.CurrentObject = null;
				graphics.DrawString (desc, AmbientFont, brushText, (RectangleF) rc, format);
				graphics.CurrentObject = currentObject;

				brushText.Dispose ();
			}

			if ((m_chart.License.GetFlags () & LicenseFlags.Watermark) != 0)
			{
				DrawWatermark (graphics, m_chart, 0.0f);
			}
		}

		/// <summary>
		/// Paints the layers under the markers: pane backgrounds, X-axis preparation, then pane and
		/// X axes with Before set. The returned flags tell PaintAxes what still has to be drawn
		/// afterwards. In orthogonal (contour) mode the panes get Before only.
		/// </summary>
		private AxisPaint GetAxisPaintFlags (bool bs, bool axesOK) 
		{
			AxisPaint wPaintAxisY = AxisPaint.None;
			Rectangle[] margins = m_scaleInfo.GetMarginsArray ();

			if (axesOK && !IsStyle (ChartStyles.OnlyChart))
			{
				m_chart.Panes.PaintBackground (this, m_chart.PlotAreaBackground, !m_bOrthogonal);
				m_chart.AxesX.Prepare (this);

				AxisPaint panesPaint = m_bOrthogonal ? AxisPaint.Before :
					AxisPaint.Axis | AxisPaint.Grid | AxisPaint.Labels | AxisPaint.Title | AxisPaint.CustomGrid | AxisPaint.Before;
				wPaintAxisY = m_chart.Panes.PaintAxes (this, margins, panesPaint);
				wPaintAxisY |= m_chart.AxesX.Paint (this, margins, AxisPaint.Axis | AxisPaint.Grid | AxisPaint.Labels | AxisPaint.Title | AxisPaint.CustomGrid | AxisPaint.Before);

				if (bs && IsFlag (AttributesFlags.Cluster))
				{
					DrawZAxisLabels ();
				}

				DrawGrid (bs, true);
			}

			// Titles.
			if (m_chart.ShouldSerializeTitles ())
			{
				m_chart.Titles.Paint (this, margins);
			}

			if (m_chart.ShouldSerializeExtensions ())
			{
				ExtensionCollection extc = m_chart.Extensions;
				extc.Invoke (ExtensionTarget.Paint, IPaintXMethod.PaintBefore, new object[] { graphics, (Rectangle) m_scaleInfo.m_rcControl, m_scaleInfo.IsPrinting, m_scaleInfo.m_nLogX, m_scaleInfo.m_nLogY });
			}

			return wPaintAxisY;
		}
 
		/// <summary>
		/// Paints the layers over the markers; A_24 is the flag set returned by GetAxisPaintFlags,
		/// and only its After bit triggers the second pass over the X axes and panes.
		/// </summary>
		private void PaintAxes (bool bs, bool axesOK, AxisPaint A_24) 
		{
			Rectangle[] margins;

			if (axesOK)
			{
				DrawGrid (bs, false);

				if ((A_24 & AxisPaint.After) != 0)
				{
					margins = m_scaleInfo.GetMarginsArray ();
					m_chart.AxesX.Paint (this, margins, A_24);
					m_chart.Panes.PaintAxes (this, margins, m_bOrthogonal ? AxisPaint.None : A_24);
				}

				DrawRealTimeMarkers ();
			}

			if (m_chart.ShouldSerializeExtensions ())
			{
				ExtensionCollection extc = m_chart.Extensions;
				extc.Invoke (ExtensionTarget.Paint, IPaintXMethod.PaintAfter, new object[] { graphics, (Rectangle) m_scaleInfo.m_rcControl, m_scaleInfo.IsPrinting, m_scaleInfo.m_nLogX, m_scaleInfo.m_nLogY });
			}
		}

		/// <summary>
		/// An empty color falls back to the ambient color for the given element; any set color is
		/// returned unchanged.
		/// </summary>
		internal Color ResolveColor (ElementColor A_14, Color A_5) 
		{
			if (A_5.IsEmpty)
			{
				return ((IAmbientDisplay) m_chartCore).GetElementColor (A_14);
			}

			return A_5;
		}
		
		/*
		*	Prepares the logical bounding rectangle and the current Engine3D 
		*	to paint with the full width of the control.
		*/
		public void Apply3DViewport () 
		{
			// Resize the bounding rectangle to account for
			// a removed wall.
			
			if (!IsFlag (AttributesFlags.Show3D))
			{
				return;
			}
				
			// The wall width is converted to physical units. The control rectangle is resized with
			// the z range widened by one wall on each end, e.g. wall 4 and zMax 50 give -4 to 54.
			int wallWidthPhys = m_scaleInfo.LogicalToPhysical (m_scaleInfo.m_wallWidth);

			m_engine3D.Resize (ref m_scaleInfo.m_rcControl, -wallWidthPhys, m_scaleInfo.m_zMax + wallWidthPhys, 1);
			
			// The chart rectangle grows by one wall at the bottom when there is a floor, and on
			// the left or right side by the sign of m_x3DSig.
			RECT r = m_scaleInfo.m_rcChart;

			if (m_scaleInfo.HasFloor) 
			{
				r.bottom += wallWidthPhys;
			}
			if (m_scaleInfo.m_x3DSig < 0) 
			{
				r.left -= wallWidthPhys;
			} 
			else 
			{
				r.right += wallWidthPhys;
			}
				
			m_engine3D.SelectView (ref m_scaleInfo.m_rcControl, ref r, -wallWidthPhys, m_scaleInfo.m_zMax + wallWidthPhys);	
		}
		#endregion
	}
}
