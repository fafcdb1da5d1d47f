/*
 * Nested in DataGrid, HighlightContext holds the state for one drawing pass that paints grid cell
 * text for series points with highlight or dim styling. The constructor captures the graphics, the
 * grid font as a baseline and margins scaled to physical units. It creates a HighlightOverlay only
 * when the grid's highlight manager mode includes On. RenderItem is called per cell: it looks up
 * the point's highlight state, picks font and color, draws the text inside an inset rectangle, and
 * then restores the baseline font. Cleanup afterwards disposes the overlay and the text drawers.
 */
namespace DravoTec.WinForms
{
    using System.ComponentModel;
    using System.Drawing;
    using DravoTec.WinForms.Internal;
    using DravoTec.WinForms.Internal.Highlight;
    
    [ToolboxItem(false)]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed partial class DataGrid : DockableBar, IRequiresAmbient, IPersistable, IUIObject, IScrollBarContainer, IDockableBarMouse, IHitTest, IHighlightSource, IChartContext
    {
        private struct HighlightContext
        {
            private SeriesMarkPainter m_chart;
            private IGraphicsEx m_gx;
            private Font m_font;
            /// <summary>
            /// Baseline font that RenderItem puts back into m_font after any per-cell font change.
            /// </summary>
            private Font m_dataFont;
            /// <summary>
            /// Color.Empty is the baseline meaning no per-cell color override; RenderItem resets to
            /// it along with the font.
            /// </summary>
            private Color m_dataColor;
            private DataGrid Grid;
            private bool m_isMonochrome;
            private int m_yTextMargin;
            private int m_xTextMargin;
            private SeriesPointInfo m_highlightInfo;
            private DrawText m_dataText;
            private DrawText m_headerText;
            private HighlightType m_highlightPartType;
            private HighlightOverlay m_highlight;

            public HighlightContext(DataGrid grid, SeriesMarkPainter chart, IGraphicsEx gx)
            {
                m_chart = chart;
                m_gx = gx;

                m_font = grid.Font;
                m_dataFont = m_font;
                m_dataColor = Color.Empty;
                Grid = grid;

                m_isMonochrome = chart.IsStyle(ChartStyles.Monochrome);
                // Logical margins of 2 vertically and 1 horizontally are converted through the
                // chart's scale, so insets grow with display scaling.
                m_yTextMargin = chart.m_scaleInfo.LogicalToPhysical(2);
                m_xTextMargin = chart.m_scaleInfo.LogicalToPhysical(1);

                HighlightModes highlightModes = HighlightModes.None;
                // Both null checks leave highlightModes at None, so no overlay is created and
                // RenderItem skips all highlight lookups.
                if (grid.ap != null)
                {
                    if (grid.ap.HighlightManager != null)
                        highlightModes = grid.ap.HighlightManager.Mode;
                }

                m_highlight = null;
                if ((highlightModes & HighlightModes.On) != 0)
                {
                    m_highlight = new HighlightOverlay(grid.ap.HighlightManager);

                    m_highlight.c = m_font;

                    grid.ap.a(m_highlight);            
                }

                // A single SeriesPointInfo is reused; RenderItem overwrites Series and Point
                // before each state query instead of allocating per cell.
                m_highlightInfo = new SeriesPointInfo();
                m_highlightInfo.ForcePoint = true;

                m_headerText = null;
                m_dataText = m_headerText;

                m_highlightPartType = HighlightType.SeriesPoint;
            }

            /// <summary>
            /// Returns the highlight state so the caller can react. r is passed by ref but is
            /// restored to its incoming value before returning.
            /// </summary>
            internal HighlightState RenderItem(
                bool xIsAllotted,
                int series, int dataPoint, 
                int column, int columnEnd, 
                ref Rectangle r, 
                string text,
                ref CellInfo args,
                bool isHeader, bool columnLast)
            {
                bool restoreFont = false;
                bool dimmed = false;
                HighlightState state = HighlightState.Normal;
                if (m_highlight != null)
                {
                    m_highlightInfo.Series = series;
                    m_highlightInfo.Point = dataPoint;

                    // The state is queried as a SeriesPoint part for this series and point index.
                    state = m_highlight.f.GetState(m_highlightPartType, m_highlightInfo);
                    if (state == HighlightState.Highlighted)
                    {
                        restoreFont = true;
                        DataGrid.a(m_gx, r, ref m_font, ref m_dataColor, m_highlight);
                    }
                    else if (state == HighlightState.Dimmed && m_highlight.g)
                    {
                        dimmed = true;
                    }
                }

                // Highlighted cells already got their styling from the overlay, so the grid's own
                // per-column styling is applied only to other states, and its result decides
                // whether the font is reset afterwards.
                if (state != HighlightState.Highlighted)
                    restoreFont = Grid.a(m_gx, column, columnEnd, r, ref m_font, ref m_dataColor);

                if (text != null)
                {
                    Rectangle save = r;
                    // Negative inflation shrinks both sides, e.g. a 100 by 20 rectangle with
                    // margins 1 and 2 becomes 98 by 16.
                    r.Inflate(-m_xTextMargin, -m_yTextMargin);
                    if (xIsAllotted)
                    {
                        // When x space is allotted the text starts args.f - 1 further right and
                        // loses args.f of width, e.g. f = 10 shifts X by 9 and narrows by 10.
                        r.X += args.f - 1;
                        r.Width -= args.f;
                    }

                    if (isHeader)
                    {
                        if (dimmed)
                            m_dataColor = m_chart.DimmedColor(m_headerText.Color);
                        m_headerText.DrawString(m_gx, m_font, text, ref r, m_dataColor);
                    }
                    else
                    {
                        if (dimmed)
                            m_dataColor = m_chart.DimmedColor(m_dataText.Color);
                        m_dataText.DrawString(m_gx, m_font, text, ref r, m_dataColor);
                    }

                    // The unshrunk rectangle is restored before the follow-up grid drawing call
                    // and for the caller.
                    r = save;
                    if (xIsAllotted)
                    {
                        if (args.f != 0)
                            Grid.a(m_chart, r, m_xTextMargin, columnLast);
                        m_chart.m_gx.CurrentObject = null;
                    }
                }

                // Resetting here keeps one cell's highlight font and color from leaking into the
                // next cell.
                if (restoreFont)
                {
                    m_dataColor = Color.Empty;
                    m_font = m_dataFont;
                }

                return state;
            }

            void ReleaseDrawText()
            {
                if (m_dataText != null)
                {
                    m_dataText.Dispose();
                    m_dataText = null;
                }

                if (m_headerText != null)
                {
                    if (m_headerText != m_dataText)
                        m_headerText.Dispose();
                }

                m_headerText = null;
            }

            /// <summary>
            /// Disposes the overlay only if the constructor created one, then releases the text
            /// drawers.
            /// </summary>
            public void Cleanup()
            {
                if (m_highlight != null)
                    m_highlight.Dispose();
                ReleaseDrawText();
            }
        }
    }
}
