/*
 * Paints DataGrid cells with optional highlight styling, holding the graphics, fonts, padding and
 * text painters for one paint pass. The constructor captures the grid font, scale-derived padding
 * and, when the highlight manager's mode includes On, a highlight session. The text painters stay
 * null until SetTextStyle creates them, so it must run before PaintHighlight is given text.
 * PaintHighlight resolves a cell's highlight state, lets the owner style cells that are not
 * highlighted, draws text inside padded bounds, and then restores the font and color. Release
 * disposes the session and the text painters.
 */
using System.ComponentModel;
using System.Drawing;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms {
	public sealed partial class DataGrid : DockableBar, DravoTec.WinForms.Internal.IRequiresAmbient, DravoTec.WinForms.Internal.IPersistable, DravoTec.WinForms.Internal.IUIObject, DravoTec.WinForms.Internal.IScrollBarContainer, DravoTec.WinForms.Internal.IDockableBarMouse, DravoTec.WinForms.Internal.IHitTest, IHighlightSource, HighlightTarget {
		#region Private classes
		private struct CellPaintState {
			internal HighlightState PaintHighlight(bool showMarker, int series, int point, int row, int column, ref Rectangle bounds, string text, ref CellMetrics metrics, bool useSecondaryText, bool markerFlag) {
				bool styled;
				bool dimmed;
				HighlightState state;
				styled = false;
				dimmed = false;
				state = HighlightState.Normal;
				// Without a session the state stays Normal, and only the owner's PaintCell can
				// style the cell.
				if (highlightSession != null) {
					this.pointInfo.Series = series;
					this.pointInfo.Point = point;
					// pointInfo is reused for every cell, and only Series and Point change per
					// call.
					state = highlightSession.Manager.GetState(this.highlightType, this.pointInfo);
					if (state == HighlightState.Highlighted) {
						styled = true;
						DataGrid.PaintCellStyle(graphics, bounds, ref this.currentFont, ref this.highlightColor, highlightSession);
					}
					else if (state == HighlightState.Dimmed) {
						if (highlightSession.DimText) {
							// Dimmed changes rendering only when the session dims text; the flag
							// later swaps the text color for the chart's dimmed version.
							styled = dimmed = true;
						}
					}
				}
				// Owner styling runs only for cells that are not highlighted, and its result is
				// OR-ed in so either source triggers the reset at the end.
				if (state != HighlightState.Highlighted) {
					styled |= this.owner.PaintCell(graphics, row, column, bounds, ref this.currentFont, ref this.highlightColor);
				}
				if (text != null) {
					Rectangle savedBounds = bounds;
					// Example: paddingX 1 and paddingY 2 shrink a 100x20 cell to 98x16 for the
					// text.
					bounds.Inflate(-this.paddingX, -this.paddingY);
					if (showMarker) {
						// Leaves room for the marker by shifting the text right by gap-1 and
						// narrowing it by gap.
						bounds.X += metrics.gap - 1;
						bounds.Width -= metrics.gap;
					}
					if (!useSecondaryText) {
						if (dimmed) {
							this.highlightColor = this.chart.DimmedColor(this.primaryText.Color);
						}
						this.primaryText.DrawString(graphics, this.currentFont, text, ref bounds, this.highlightColor);
					}
					else {
						if (dimmed) {
							this.highlightColor = this.chart.DimmedColor(this.secondaryText.Color);
						}
						this.secondaryText.DrawString(graphics, this.currentFont, text, ref bounds, this.highlightColor);
					}
					// DrawString takes bounds by ref, so the unpadded cell rectangle is restored
					// for the marker and for the caller.
					bounds = savedBounds;
					if (showMarker) {
						if (metrics.gap != 0) {
							this.owner.PaintMarker(this.chart, bounds, this.paddingX, markerFlag);
						}
						this.chart.m_gx.CurrentObject = null;
					}
				}
				// Resets only when something styled this cell, so the next cell starts from the
				// grid's default font and an empty color.
				if (styled) {
					this.highlightColor = Color.Empty;
					this.currentFont = this.defaultFont;
				}
				return state;
			}

			public void Release() {
				if (highlightSession != null) {
					highlightSession.Dispose();
				}
				this.DisposeTexts();
			}

			private void DisposeTexts() {
				if (this.primaryText != null) {
					this.primaryText.Dispose();
					this.primaryText = null;
				}
				// secondaryText may be the same object as primaryText, so the reference check
				// stops a second Dispose.
				if ((this.secondaryText != null) && ((object)this.secondaryText != (object)this.primaryText)) {
					this.secondaryText.Dispose();
				}
				this.secondaryText = null;
			}

			internal void SetTextStyle(HighlightType type, Color textColor, Color alternateColor, StringAlignment alignment) {
				this.DisposeTexts();
				this.highlightType = type;
				// Monochrome forces black but leaves an empty alternate color empty, so the
				// secondary painter still shares the primary.
				if (this.isMonochrome) {
					textColor = Color.Black;
					if (!alternateColor.IsEmpty) {
						alternateColor = Color.Black;
					}
				}
				this.primaryText = new DravoTec.WinForms.Internal.DrawText(textColor, alignment, StringAlignment.Center);
				// An empty alternate color means both text kinds draw through one painter.
				if (alternateColor.IsEmpty) {
					this.secondaryText = this.primaryText;
				}
				else {
					this.secondaryText = new DravoTec.WinForms.Internal.DrawText(this.primaryText, alternateColor);
				}
			}

			private DravoTec.WinForms.Internal.IGraphicsEx graphics;
			private SeriesMarkPainter chart;
			private Font currentFont;
			private Font defaultFont;
			private Color highlightColor;
			private DataGrid owner;
			internal bool isMonochrome;
			private int paddingY;
			private int paddingX;
			private HighlightPaintContext highlightSession;
			private SeriesPointInfo pointInfo;
			private DravoTec.WinForms.Internal.DrawText primaryText;
			private DravoTec.WinForms.Internal.DrawText secondaryText;
			private HighlightType highlightType;
			public CellPaintState(DataGrid grid, SeriesMarkPainter painter, DravoTec.WinForms.Internal.IGraphicsEx gx) {
				this.chart = painter;
				this.graphics = gx;
				this.currentFont = grid.Font;
				this.defaultFont = this.currentFont;
				this.highlightColor = Color.Empty;
				this.owner = grid;
				this.isMonochrome = painter.IsStyle(ChartStyles.Monochrome);
				// Padding is given in logical units and converted to physical pixels by the
				// painter's scale info.
				this.paddingY = painter.m_scaleInfo.LogicalToPhysical(2);
				this.paddingX = painter.m_scaleInfo.LogicalToPhysical(1);
				// A session is created only when the attributes and manager exist and the mode
				// includes the On flag.
				if (grid.highlightAttributes == null || grid.highlightAttributes.HighlightManager == null ||
					(grid.highlightAttributes.HighlightManager.Mode & HighlightModes.On) == 0) {
					this.highlightSession = null;
				}
				else {
					this.highlightSession = new HighlightPaintContext(grid.highlightAttributes.HighlightManager);
					this.highlightSession.Font = this.currentFont;
					grid.highlightAttributes.ApplyStyle(this.highlightSession);
				}
				this.pointInfo = new SeriesPointInfo();
				this.pointInfo.ForcePoint = true;
				DravoTec.WinForms.Internal.DrawText noText = null;
				this.secondaryText = null;
				this.primaryText = noText;
				this.highlightType = HighlightType.SeriesPoint;
			}
		}
		#endregion
	}
}
