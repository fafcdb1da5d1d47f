/*
 * Builds the per-paint drawing state for a chart and then draws one frame of it. The
 * three-argument constructor copies scale data, works out highlight flags and clones the global
 * attributes. It then applies the gallery properties, which force or clear the horizontal, 3D,
 * cluster and stacked settings and can replace the 3D renderer. PaintMarks uses that state: it
 * checks the configuration, paints the axes before and after the series, raises the pre- and
 * post-paint events and adds the bottom text line and watermark. FitView3D is run from the
 * constructor when a full plot is requested and enlarges the chart rectangle by the wall width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DravoTec.WinForms.Adornments;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
    internal sealed partial class SeriesMarkPainter : PaintMarkBase
    {
        // minimal mark reference
        public SeriesMarkPainter(IGraphicsEx gx)
        {
            // This lighter constructor stores only the graphics target and the default paint bar
            // and highlight state; it leaves chart, scale and attribute fields unset.
            m_gx = gx;
            m_wPaintBar = PaintBar.Markers;
            m_highlightState = HighlightState.Normal;
        }


        // complete mark reference
        public SeriesMarkPainter(Chart ch, IGraphicsEx gx)
            : this(ch, false, true)
        {
            // The chained constructor runs first, including FitView3D, so the graphics target is
            // stored only after the full setup; that setup does not touch m_gx.
            m_gx = gx;
        }


        // complete data reference
        public SeriesMarkPainter(Chart ch, bool bDetecting, bool bFullPlot)
        {
            m_ch = ch;
            m_ctl = ch;
            m_culture = m_ctl.Culture;
            m_scaleInfo = m_ctl.ScaleInfo;
            m_engine3D = m_scaleInfo.m_engine3D;
            m_wPaintBar = PaintBar.Markers;
            m_bDetecting = bDetecting;
            
            // The UseXData flag is carried over from the scale information.
            if (m_scaleInfo.m_bUseXData)
                m_flags |= PaintMarkFlags.UseXData;

            m_nDepth = m_scaleInfo.m_nDepth;
            m_nSideBySide = m_scaleInfo.m_nSideBySide;
            m_highlightManager = ch.Highlight;
            m_highlightState = HighlightState.Normal;
            // When detecting, highlighting is always off; otherwise each highlight kind is enabled
            // only when the resolver reports it as anything other than Highlightable.No.
            if (!bDetecting)
            {
                m_modeHighlight = m_highlightManager.Mode;
                if ((m_modeHighlight & HighlightModes.On) != 0)
                {
                    IHighlightResolver resolver = m_highlightManager.Resolver;
                    // One SeriesPointInfo is shared by all three resolver queries, and the series
                    // it holds after the Series query is stored as the highlighted series.
                    m_highlightPointInfo = new SeriesPointInfo();
                    if (resolver.CanHighlight(HighlightType.Series, m_highlightPointInfo) != Highlightable.No)
                    {
                        m_flags |= PaintMarkFlags.HighlightSeries;
                        m_highlightedSeries = m_highlightPointInfo.Series;
                    }
                    if (resolver.CanHighlight(HighlightType.Point, m_highlightPointInfo) != Highlightable.No)
                        m_flags |= PaintMarkFlags.HighlightPoint;
                    if (resolver.CanHighlight(HighlightType.SeriesPoint, m_highlightPointInfo) != Highlightable.No)
                        m_flags |= PaintMarkFlags.HighlightMarker;
                }
                else
                    m_modeHighlight = HighlightModes.None;
            }
            else
                m_modeHighlight = HighlightModes.None;

            // Everything below runs only while the counter is at most one.
            m_nValidated++;
            if (m_nValidated > 1)
                return;

            m_attributes = m_ctl.GlobalAttributes.Clone();
            m_paintAttributes = m_attributesThis = m_attributes;
            // The marker size is stored in logical units and converted here to physical units for
            // drawing.
            m_attributesThis.markerSize = (short)m_scaleInfo.LogicalToPhysical((int)m_attributesThis.markerSize);
            // An empty label colour falls back to the ambient DataLabels colour through
            // ResolveColor.
            m_attributesThis.pointLabels.textColor = ResolveColor(ElementColor.DataLabels, m_attributes.pointLabels.textColor);
            m_nDepthVal = ch.View3D.Depth;
            m_rotatedView = ch.View3D.Rotated;
            m_dwTypeExVal = ch.ExtraStyle;
            m_savedMultiMask = m_ctl.GlobalAttributes.multiMask;
            m_dwMultiMask = m_savedMultiMask;

            ApplyGalleryProp(m_attributes.typeProp);

            // Pane slots are created only when panes would be serialized and the gallery has axes;
            // otherwise m_panesCollection stays null.
            PaneCollection panesCollection = ch.ShouldSerializePanes() && (m_dwTypeProp & GalleryProp.Axis) != 0 ? ch.Panes : null;
            this.m_panesCollection = panesCollection;

            if (m_panesCollection != null)
                m_paneSlots = new PaneSlot[m_panesCollection.Count];

            // set forced attributes
            if ((m_dwTypeProp & GalleryProp.Horz) == 0)
                m_attributes.flags &= ~AttributesFlags.Horizontal;
            // Galleries that cannot show 3D have Show3D cleared, and galleries without the Horz
            // property lose the horizontal flag.
            if ((m_dwTypeProp & GalleryProp.No3D) != 0)
                m_attributes.flags &= ~AttributesFlags.Show3D;

            Attributes3D attr = ch.View3D;
            // A gallery that forbids a rotated 3D view gets a fresh enabled, unrotated renderer
            // instead of the chart's View3D.
            if ((m_dwTypeProp & GalleryProp.No3DView) != 0 && m_rotatedView)
            {
                attr = new Attributes3D(null);
                attr.Enabled = true;
                m_engine3D = new Renderer3D(attr);
                m_rotatedView = false;
            }

            // Cluster is cleared for flat axis galleries and for NoCluster galleries; MustCluster
            // forces it only when nothing is stacked and the chart is not a multi-gallery axis
            // chart.
            bool bIsMulti = IsMulti(MultiFlag.Gallery);
            if ((!IsFlag(AttributesFlags.Show3D) && (m_dwTypeProp & GalleryProp.Axis) != 0)
                || (m_dwTypeProp & GalleryProp.NoCluster) != 0)
                m_attributes.flags &= ~AttributesFlags.Cluster;
            else if ((m_dwTypeProp & GalleryProp.MustCluster) != 0
                && (!bIsMulti || (m_dwTypeProp & GalleryProp.Axis) == 0)
                && m_attributes.stacked == Stacked.No
                && !m_scaleInfo.m_multiStacked)
                m_attributes.flags |= AttributesFlags.Cluster;

            // The stacked, always-horizontal and contour rules below apply only to single-gallery
            // charts.
            if (!bIsMulti)
            {
                if ((m_dwTypeProp & GalleryProp.Stacked) == 0)
                    m_attributes.stacked = Stacked.No;
                if ((m_dwTypeProp & GalleryProp.AlwaysHorz) != 0)
                    m_attributes.flags |= AttributesFlags.Horizontal;
                if (m_attributes.gallery == Gallery.Contour)
                {
                    // A contour is drawn as a top view, with AngleX 90, AngleY 0, no perspective
                    // and rotation on, and it is forced into 3D clustered mode.
                    attr = new Attributes3D(null);
                    attr.Enabled = true;
                    attr.AngleX = 90;
                    attr.AngleY = 0;
                    attr.Perspective = 0;
                    attr.Rotated = m_rotatedView = true;
                    m_engine3D = new Renderer3D(attr);
                    m_attributes.flags |= AttributesFlags.Show3D | AttributesFlags.Cluster;
                    // A zero control height skips the aspect-ratio depth so no division by zero
                    // occurs; the chart's View3D depth is kept instead.
                    if (m_scaleInfo.m_rcControl.Height != 0)
                        m_nDepthVal = AdornmentPainter.MulDiv(100, m_scaleInfo.m_rcControl.Width, m_scaleInfo.m_rcControl.Height);
                    // the top view is as deep as its value, and its series stand one behind the other
                    m_scaleInfo.m_zMax = AdornmentPainter.MulDiv(m_scaleInfo.m_rcChart.Width, m_nDepthVal, 100);
                    // With no visible series the depth is still 1, so at least one slot is
                    // available.
                    m_nDepth = Math.Max(m_scaleInfo.m_visibleSeriesCount, 1);
                    m_bFixedDepthValue = true;
                }
            }

            // Without Show3D any earlier renderer choice, contour included, is replaced by the
            // default renderer and rotation is switched off.
            if ((m_attributes.flags & AttributesFlags.Show3D) == 0)
            {
                m_rotatedView = false;
                m_engine3D = Renderer3D.CreateDefault();
            }

            // For detection the renderer is rebuilt without a shadow from a detached clone, bit
            // 0x10 of the multi mask is cleared and the Monochrome style is forced.
            if (bDetecting)
            {
                if (m_engine3D.Shadow != Shadow.None)
                {
                    Attributes3D newAttr = attr.CloneDetached();
                    newAttr.Shadow = Shadow.None;
                    newAttr.Enabled = attr.Enabled;
                    m_engine3D = new Renderer3D(newAttr);
                }
                m_dwMultiMask &= ~(MultiFlag)0x10;
                m_dwTypeExVal |= ChartStyles.Monochrome;
            }

            if (bFullPlot)
                FitView3D();

            m_axesStyle = ch.AxesStyle;
            m_axisX = m_attributes.axisX;
            m_axisY = m_attributes.axisY;
            // The X axis counts as linear unless it has the NonLinear flag.
            m_isXAxisLinear = (m_axisX.Flags & AxisFlags.NonLinear) == 0;
            m_hasDataLabels = (m_axisX.Flags & AxisFlags.PointAttr) != 0;
        }


        /// <summary>
        /// Checks run in a fixed order: the license error first, then serializing or missing series
        /// or points, then an invalid gallery. It returns false at the first failure and true when
        /// all pass. The message text is looked up only when checkData is true.
        /// </summary>
        bool TryGetConfigurationError(bool checkData, out string msg)
        {
            msg = null;
            if (m_ch.HasLicenseError)
            {
                if (checkData)
                {
                    string arg;
                    // CheckLicense returns a string-table key and an optional argument, and the
                    // argument is formatted into the looked-up text using the control's culture.
                    string key = m_ch.CheckLicense(out arg);
                    msg = m_ctl.GetStringFromTable(key);

                    if (arg != null)
                        msg = string.Format(m_culture, msg, arg);
                }
                return false;
            }

            if (m_ch.IsSerializing || m_scaleInfo.m_seriesCount == 0 || m_scaleInfo.m_pointCount == 0)
            {
                if (checkData)
                    msg = m_ctl.GetStringFromTable("NoData");
                return false;
            }

            if ((m_scaleInfo.m_flags & ScaleFlags.InvalidGallery) != 0)
            {
                if (checkData)
                    msg = m_ctl.GetStringFromTable("GalleryInconsistency");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns the same result as TryGetConfigurationError, true when every check passes,
        /// without building any message.
        /// </summary>
        bool HasConfigurationError()
        {
            string msg;
            return TryGetConfigurationError(false, out msg);
        }

        internal void PaintMarks(
            IFrame ifrSelection,
            PaintBar wPaintBar,
            out int nNumMark
            )
        {
            // init
            nNumMark = 0;

            string msg;
            // An invalid configuration does not stop painting; it selects the message branch below
            // and keeps paint ranges uninitialised.
            bool bValid = TryGetConfigurationError(true, out msg);

            // A request with neither bit 0x10000 nor bit 0x20000 set is replaced by 0x30000, which
            // sets both; for example, a plain 0x800 becomes 0x30000.
            if (((int)wPaintBar & 0x30000) == 0)
                wPaintBar = (PaintBar)0x30000;

            if (((int)m_wPaintBar & 0x80) != 0)
                DrawBarAdornment(m_wPaintBar, ifrSelection.Background, bValid, ifrSelection.Origin);

            if (IsStyle(ChartStyles.PaintNoChart))
                return;

            // A chart rectangle with no width or no height, such as right equal to left, ends
            // painting before graphics are prepared.
            if (m_scaleInfo.m_rcChart.right <= m_scaleInfo.m_rcChart.left ||
                m_scaleInfo.m_rcChart.bottom <= m_scaleInfo.m_rcChart.top)
                return;

            m_ctl.PrepareGraphics(m_gx);
            if (((int)wPaintBar & 0x800) != 0)
                m_gx.Smooth = SmoothFlags.Graphics | SmoothFlags.LowQuality | SmoothFlags.Text;

            AxisPaint apxPaint = AxisPaint.None;
            bool bAxis = (m_scaleInfo.m_dwTypeProp & GalleryProp.Axis) != 0;
            bool show3D = IsFlag(AttributesFlags.Show3D);
            bool bAxesPainted = false;
            // Resources are released later only when InitializePaintRange ran and succeeded, so
            // the two steps stay paired.
            bool bRangeInitialized = bValid && InitializePaintRange(bAxis);

            string licenseText = m_ch.License.o();
            CustomPaintEventArgs cpea = new CustomPaintEventArgs(m_gx.Graphics, m_scaleInfo.m_rcControl.Width, m_scaleInfo.m_rcControl.Height);
            m_ch.OnPrePaint(cpea);
            // A pre-paint handler that sets Handled skips axes, series and the message, but
            // OnPostPaint is still raised with the same arguments.
            if (!cpea.Handled)
            {
                if (bValid)
                {
                    apxPaint = PaintAxesBefore(show3D, bAxis, wPaintBar);
                    bAxesPainted = true;
                    if (bAxis)
                    {
                        if (((int)wPaintBar & 0x10000) != 0)
                            PaintSeries();
                        // The reported mark count is the scale's mark count plus the scroll
                        // position.
                        nNumMark = m_scaleInfo.m_nNumMark + m_scaleInfo.m_nScrollPos;
                    }
                    else
                        DrawSeriesLabels();
                }
                else if (m_ch.CanRenderTo(m_gx) && !m_ch.License.b())
                {
                    DrawCenteredText(m_ch.Font, msg);
                    // Once the centred message is drawn, the bottom text line is skipped.
                    licenseText = null;
                }
            }

            if (bAxesPainted)
                PaintAxesAfter(show3D, bAxis, apxPaint);

            if (bRangeInitialized)
                ReleaseResources();

            m_ch.OnPostPaint(cpea);

            if (licenseText != null && !m_ch.License.b(true))
            {
                Font font = ((IAmbientDisplay)m_ctl).AmbientFont;
                SolidBrush brush = new SolidBrush(((IAmbientDisplay)m_ctl).GetElementColor(ElementColor.ImageText));

                // The text occupies a strip one font height tall along the bottom of the control
                // and is centred horizontally.
                Rectangle rc = (Rectangle)m_scaleInfo.m_rcControl;
                int nHeight = font.Height;
                rc.Y = rc.Bottom - nHeight;
                rc.Height = nHeight;

                StringFormat sf = new StringFormat();

                sf.Alignment = StringAlignment.Center;

                object o = m_gx.CurrentObject;
                // CurrentObject is cleared while the string is drawn and restored afterwards, so
                // the text is not attached to the object being drawn.
                m_gx.CurrentObject = null;
                m_gx.DrawString(licenseText, font, brush, (RectangleF)rc, sf);
                m_gx.CurrentObject = o;

                brush.Dispose();
            }

            if ((m_ch.License.f() & ResourceKind.Leaf) != 0)
                DrawWatermark(m_gx, m_ch, 0f);
        }


        /// <summary>
        /// Axis work runs only for axis galleries without the OnlyChart style; titles and
        /// PaintBefore extensions run in every case. The combined pane and X-axis paint result is
        /// returned for PaintAxesAfter.
        /// </summary>
        AxisPaint PaintAxesBefore(bool show3D, bool bAxis, PaintBar mainPaintBar)
        {
            Rectangle[] rcMargins = m_scaleInfo.GetMarginsArray();
            AxisPaint xType = AxisPaint.None;

            if (bAxis && !IsStyle(ChartStyles.OnlyChart))
            {
                m_ch.Panes.PaintBackgrounds(this, m_ch.PlotAreaBackground, !m_bFixedDepthValue);
                m_ch.AxesX.InitializeAxes(this);

                // Contour top views paint only 0x8000 for panes. Otherwise 0x801F becomes 0x801B
                // without bit 0x20000, and 0x8018 without bit 0x10000.
                AxisPaint apxPaint = m_bFixedDepthValue ? (AxisPaint)0x8000 : (AxisPaint)0x801F;
                AxisPaint flags = AxisPaint.Axis | AxisPaint.Grid | AxisPaint.Labels | AxisPaint.Title | AxisPaint.CustomGrid | AxisPaint.Before;

                if (((int)mainPaintBar & 0x20000) == 0)
                {
                    apxPaint &= ~(AxisPaint)0x4;
                    flags |= AxisPaint.FullPaint;
                }
                if (((int)mainPaintBar & 0x10000) == 0)
                {
                    apxPaint &= ~(AxisPaint)0x3;
                    apxPaint |= AxisPaint.NoBorder;
                    flags &= ~(AxisPaint)0x3;
                    flags |= AxisPaint.NoBorder;
                    flags &= ~(AxisPaint)0x4;
                }

                // Pane and X-axis results are ORed together, so an After bit from either triggers
                // the second axis pass.
                xType = m_ch.Panes.ResolveAxisPaint(this, rcMargins, apxPaint);
                xType |= m_ch.AxesX.GetAxisPaint(this, rcMargins, flags);

                // In clustered 3D, axis labels are drawn at this point, before the axis
                // background.
                if (show3D && IsFlag(AttributesFlags.Cluster))
                    DrawAxisLabels();

                PaintAxesBackground(show3D, true);
            }

            if (m_ch.ShouldSerializeTitles())
                m_ch.Titles.PaintInMargins(this, rcMargins);

            if (m_ch.ShouldSerializeExtensions())
            {
                ExtensionCollection exts = m_ch.Extensions;
                exts.Call(ExtensionHook.XMethod, IPaintXMethod.PaintBefore, m_gx, (Rectangle)m_scaleInfo.m_rcControl, m_scaleInfo.IsPrinting, m_scaleInfo.m_nLogX, m_scaleInfo.m_nLogY);
            }

            return xType;
        }


        /// <summary>
        /// Second half of the axis paint: it draws the background after the series and repeats the
        /// axis and pane pass only when the After bit was returned. It then draws scroll markers
        /// and calls the PaintAfter extensions.
        /// </summary>
        void PaintAxesAfter(bool show3D, bool bAxis, AxisPaint apxPaint)
        {
            if (bAxis)
            {
                PaintAxesBackground(show3D, false);

                if ((apxPaint & AxisPaint.After) != 0)
                {
                    Rectangle[] rcMargins = m_scaleInfo.GetMarginsArray();
                    m_ch.AxesX.GetAxisPaint(this, rcMargins, apxPaint);
                    // Contour top views pass AxisPaint.None to the panes, as in the first pass.
                    m_ch.Panes.ResolveAxisPaint(this, rcMargins, m_bFixedDepthValue ? AxisPaint.None : apxPaint);
                }

                DrawScrollMarkers();
            }

            if (m_ch.ShouldSerializeExtensions())
            {
                ExtensionCollection exts = m_ch.Extensions;
                exts.Call(ExtensionHook.XMethod, IPaintXMethod.PaintAfter, m_gx, (Rectangle)m_scaleInfo.m_rcControl,
                    m_scaleInfo.IsPrinting, m_scaleInfo.m_nLogX, m_scaleInfo.m_nLogY);
            }
        }
       
        /// <summary>
        /// An empty colour is replaced by the ambient colour for the given element; any other
        /// colour is returned unchanged.
        /// </summary>
        internal Color ResolveColor(ElementColor ec, Color color)
        {
            if (color.IsEmpty)
            {
                return ((IAmbientDisplay)m_ctl).GetElementColor(ec);
            }
            return color;
        }


        /// <summary>
        /// Has no effect unless Show3D is set. The depth range is widened by one wall width on each
        /// side; with a wall of 8 and a zMax of 100 the renderer gets -8 to 108.
        /// </summary>
        public void FitView3D()
        {
            if (!IsFlag(AttributesFlags.Show3D))
                return;

            // The wall width is converted from logical to physical units before it is used in the
            // renderer's coordinates.
            int wall = m_scaleInfo.LogicalToPhysical(m_scaleInfo.m_wallWidth);
            m_engine3D.Resize(ref m_scaleInfo.m_rcControl, -wall, m_scaleInfo.m_zMax + wall, 1);

            RECT rcChart = m_scaleInfo.m_rcChart;
            if (m_scaleInfo.HasFloor)
                rcChart.bottom += wall;

            // The sign of m_x3DSig decides which side gets the wall: zero or positive widens the
            // right edge, and a negative value widens the left.
            if (m_scaleInfo.m_x3DSig >= 0)
                rcChart.right += wall;
            else
                rcChart.left -= wall;

            m_engine3D.SelectView(ref m_scaleInfo.m_rcControl, ref rcChart, -wall, m_scaleInfo.m_zMax + wall);
        }
    }
}
