/*
 * Draws grid cell text with chart highlight styling. The constructor takes the grid's font and
 * scaled margins. It creates a highlight handler only when the grid's highlight mode is on, and
 * registers it with the grid. DrawHighlight is called for each cell: it picks the highlight or
 * cell style, draws the text inside inset bounds, hands back the caller's rectangle unchanged, and
 * resets font and color. Cleanup releases the handler and the text drawers. As a struct, the
 * per-cell font and color state lives in the instance the calls run on.
 */
#region Imports

using System.ComponentModel;
using System.Drawing;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

#endregion

namespace DravoTec.WinForms
{
    #region Class DataGrid
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [ToolboxItem(false)]
    public sealed partial class DataGrid : DockableBar, IRequiresAmbient, IPersistable, IUIObject, IScrollBarContainer, IDockableBarMouse, IHitTest, IHighlightSource, IGridPlotHost
    {
        private struct HighlightRenderer
        {
            SeriesMarkPainter painter;
            IGraphicsEx graphics;
            Font font;
            Font baseFont;
            Color textColor;
            DataGrid grid;
            bool monochrome;
            int verticalMargin;
            int horizontalMargin;
            HighlightHandler highlightHandler;
            SeriesPointInfo pointInfo;
            DrawText normalText;
            DrawText hotSpotText;
            HighlightType highlightType;

            public HighlightRenderer(DataGrid grid, SeriesMarkPainter painter, IGraphicsEx graphics)
            {
                this.painter = painter;
                this.graphics = graphics;
                this.font = grid.Font;
                // The starting font is kept so DrawHighlight can restore it after a highlight or
                // cell style has replaced it.
                this.baseFont = this.font;
                this.textColor = Color.Empty;
                this.grid = grid;
                this.monochrome = painter.IsStyle(ChartStyles.Monochrome);
                // Margins are converted from logical units (2 vertical, 1 horizontal) to physical
                // units so the text inset follows the painter's scale.
                this.verticalMargin = painter.m_scaleInfo.LogicalToPhysical(2);
                this.horizontalMargin = painter.m_scaleInfo.LogicalToPhysical(1);
                // The mode falls back to None when the grid has no ap or that object has no
                // HighlightManager.
                var highlightModes = (grid.ap != null ? (grid.ap.HighlightManager == null ? HighlightModes.None : grid.ap.HighlightManager.Mode) : HighlightModes.None);
                // A handler exists only when the On flag is set; a null handler turns off all
                // highlight lookups in DrawHighlight.
                this.highlightHandler = ((highlightModes & HighlightModes.On) != 0 ? new HighlightHandler(grid.ap.HighlightManager) : null);
                if (this.highlightHandler != null) {
                    this.highlightHandler.c = this.font;
                    grid.ap.a(this.highlightHandler);
                }
                this.pointInfo = new SeriesPointInfo();
                // This one point-info object is reused: DrawHighlight overwrites Series and Point
                // before each state lookup.
                this.pointInfo.ForcePoint = true;
                this.normalText = (this.hotSpotText = null);
                this.highlightType = DravoTec.WinForms.Internal.Highlight.HighlightType.SeriesPoint;
            }


            /// <summary>
            /// Returns the cell's highlight state, which is Normal when there is no handler. The
            /// caller's bounds come back unchanged whenever text is drawn.
            /// </summary>
            internal HighlightState DrawHighlight(bool applyOffset, int series, int point, int column, int row, ref Rectangle bounds, string text, ref DataGrid.GridLayout layout, bool hotSpot, bool borderFlag)
            {
                HighlightState highlightState;
                Rectangle clientBounds;
                bool styleChanged, dimmed;
                highlightState = HighlightState.Normal;
                styleChanged = false;
                dimmed = false;
                if (this.highlightHandler != null) {
                    this.pointInfo.Series = series;
                    this.pointInfo.Point = point;
                    highlightState = this.highlightHandler.f.GetState(this.highlightType, this.pointInfo);
                    if (highlightState == HighlightState.Highlighted) {
                        styleChanged = true;
                        // For a highlighted point, the font and text color are replaced through
                        // ref arguments, based on the handler.
                        DataGrid.a(this.graphics, series, point, bounds, ref this.font, ref this.textColor, this.highlightHandler);
                    } else if ((highlightState == HighlightState.Dimmed) && this.highlightHandler.g) {
                        styleChanged = true;
                        dimmed = true;
                    }
                }
                // The cell's own style applies only when the point is not highlighted, so
                // highlighting wins. Its result is ORed in so that either change triggers the
                // reset.
                if (highlightState != HighlightState.Highlighted) {
                    styleChanged |= this.grid.a(this.graphics, column, row, bounds, ref this.font, ref this.textColor);
                }
                if (text != null) {
                    // DrawString takes the bounds by ref, so the original rectangle is saved and
                    // restored afterwards.
                    clientBounds = bounds;
                    // With margins 1 and 2, a 100x20 rectangle at (0,0) becomes 98x16 at (1,2).
                    bounds.Inflate(-this.horizontalMargin, -this.verticalMargin);
                    if (applyOffset) {
                        // When layout.f is 10, X moves right by 9 and the width shrinks by 10.
                        bounds.X += layout.f - 1;
                        bounds.Width -= layout.f;
                    }
                    if (hotSpot) {
                        if (dimmed) {
                            // The dimmed color is derived from the text drawer's own color.
                            // styleChanged is already true here, so the reset below undoes it.
                            this.textColor = this.painter.DimmedColor(this.hotSpotText.Color);
                        }
                        this.hotSpotText.DrawString(this.graphics, this.font, text, ref bounds, this.textColor);
                    } else {
                        if (dimmed) {
                            this.textColor = this.painter.DimmedColor(this.normalText.Color);
                        }
                        this.normalText.DrawString(this.graphics, this.font, text, ref bounds, this.textColor);
                    }
                    bounds = clientBounds;
                    if (applyOffset) {
                        if (layout.f != 0) {
                            // This extra grid paint is done only when the offset is nonzero, and
                            // uses the full, uninset bounds.
                            this.grid.a(this.painter, bounds, this.horizontalMargin, borderFlag);
                        }
                        this.painter.m_gx.CurrentObject = null;
                    }
                }
                // Resetting the style here means the next cell starts from the grid's font and an
                // empty color.
                if (styleChanged) {
                    this.textColor = Color.Empty;
                    this.font = this.baseFont;
                }
                return (highlightState);
            }


            /// <summary>
            /// Disposes the hot-spot and normal text drawers and clears both references.
            /// </summary>
            void ReleaseText()
            {
                if (this.normalText != null) {
                    this.normalText.Dispose();
                    this.normalText = null;
                }
                if (this.hotSpotText != null) {
                    if (this.hotSpotText != this.normalText) {
                        this.hotSpotText.Dispose();
                    }
                    this.hotSpotText = null;
                }
            }


            /// <summary>
            /// Call once drawing is finished, so the handler's release step runs and the text
            /// drawers are disposed.
            /// </summary>
            public void Cleanup()
            {
                if (this.highlightHandler != null) {
                    this.highlightHandler.a();
                }
                ReleaseText();
            }
        }
    }

    #endregion
}
