/*
 * Lays out and paints a chart legend inside a dockable bar, as a grid of cells that each hold a
 * marker or key text next to an item's label. Layout is lazy: events and property setters set a
 * needs-layout flag. Painting or a size query then runs RecalcLayout, which measures each visible
 * item collection through MeasureCollection and lets CalcRowsColumns pick the grid shape.
 * PaintItems and HitTestItem share that layout state and walk GetVisibleCollections in the same
 * order, so a point maps back to the item painted there. Mouse events go to the highlight
 * attributes, which call back through IsHighlight and OnHighlight.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	[TypeConverter(typeof(ExpandableObjectConverter)), ToolboxItem(false)]
	public sealed class LegendBox : DockableBar, IRequiresAmbient, IPersistable, IDisposable, IUIObject, IHitTest, IUIObjPaint, IDockableBarMouse, IHighlightSource, HighlightTarget
	{
		private const int DefaultMarginY = 7;
		private const int DefaultMarginX = 5;
		private const int DefaultExternalGap = 10;
		private const double DefaultLineSpacing = 2d;
		private IAmbient ambient;
		/// <summary>
		/// Total number of visible items across all visible collections, summed by
		/// MeasureCollection during RecalcLayout.
		/// </summary>
		private int itemCount;
		/// <summary>
		/// Widest key or marker area of any collection, in physical units; it is reserved at the
		/// left of each cell, or at the right when right-to-left.
		/// </summary>
		private int keyWidth;
		private int columnCount;
		private int rowCount;
		/// <summary>
		/// Widest label of any collection; after RecalcLayout it also includes keyWidth, so it is
		/// the full cell width.
		/// </summary>
		private int itemWidth;
		/// <summary>
		/// Font or text height; after RecalcLayout it also includes lineGap, so it is the full row
		/// pitch.
		/// </summary>
		private int itemHeight;
		/// <summary>
		/// Extra space between rows, derived from lineSpacing; for example a font height of 14 with
		/// spacing 2 gives 14, and spacing 1.5 gives 7.
		/// </summary>
		private int lineGap;
		/// <summary>
		/// Width of a measured "o", but at least 8; it is used for the spacing around keys, markers
		/// and columns.
		/// </summary>
		private int gapWidth;
		/// <summary>
		/// Half the font height; it sizes series markers and the marker area of cells without key
		/// text.
		/// </summary>
		private int markerSize;
		private LegendBoxStyles style;
		private AmbientColor textColor;
		private AmbientFont font;
		private ContentLayout contentLayout;
		/// <summary>
		/// Holds NeedsLayout and DockChanged; the layout fields above are valid only while
		/// NeedsLayout is clear.
		/// </summary>
		private LegendStateFlags state;
		/// <summary>
		/// Content area left after the margins on the last paint; HitTestItem only accepts points
		/// inside it.
		/// </summary>
		private Rectangle itemsRect;
		private CustomLegendItemCollection customItems;
		private LegendItemAttributesCollection itemAttributes;
		private int marginX;
		private int marginY;
		/// <summary>
		/// Item found by the last IHitTest.HitTest call, or null when the point missed all items;
		/// HitType and ContextData report it.
		/// </summary>
		private SeriesPointIndex hitIndex;
		/// <summary>
		/// Row pitch as a multiple of the font height; 1 means no gap between rows.
		/// </summary>
		private double lineSpacing;
		private HighlightLegendAttributes highlight;
		public LegendBox() : this((IAmbient)null)
		{
		}
		/// <summary>
		/// The ambient may be null here; highlight support and measuring then wait until
		/// IRequiresAmbient.SetAmbient supplies one.
		/// </summary>
		internal LegendBox(IAmbient ambient) : base(ElementColor.LegendBackground)
		{
			this.ambient = ambient;
			this.style = LegendBoxStyles.ShowMenu;
			this.contentLayout = ContentLayout.Center;
			this.textColor = new AmbientColor(ElementColor.LegendText);
			this.font = default(AmbientFont);
			// Starts stale so that the first paint or size query measures the items.
			this.state = LegendStateFlags.NeedsLayout;
			if (this.ambient != null)
			{
				this.InitHighlight();
			}
			base.PlotAreaOnly = true;
			base.AutoSize = true;
			base.Dock = DockArea.Top;
			base.Compact = true;
			base.Border = DockBorder.Bottom;
			base.ExternalGap = DefaultExternalGap;
			base.Flags |= BarFlags.SupportTitles;
			this.marginX = DefaultMarginX;
			this.marginY = DefaultMarginY;
			base.ZOrder = 30;
			this.lineSpacing = DefaultLineSpacing;
		}
		/// <summary>
		/// Hands the new ambient to the highlight and to both child collections, then forces a
		/// relayout because fonts, colors and scaling come from it.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
			this.InitHighlight();
			AmbientUtils.SetAmbient(this.itemAttributes, ambient);
			AmbientUtils.SetAmbient(this.customItems, ambient);
			this.state |= LegendStateFlags.NeedsLayout;
		}
		/// <summary>
		/// One method both loads and saves: each persist call handles one direction, and its result
		/// is assigned back so that a load replaces the field. Keys added later are guarded by
		/// FileVersion, so older streams keep their defaults.
		/// </summary>
		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			this.Serialize(saving, persist);
			this.font.Serialize("Font", persist);
			this.contentLayout = (ContentLayout)persist.Serialize("ContentLayout", this.contentLayout, ContentLayout.Center);
			this.style = (LegendBoxStyles)persist.Serialize("Flags", this.style, LegendBoxStyles.ShowMenu);
			this.textColor.Serialize("TextColor", persist);
			// Highlight settings are skipped when this FileContents bit is set.
			if ((persist.FileContents & 8388608) == 0)
			{
				this.highlight = (HighlightLegendAttributes)persist.Serialize("Highlight", this.highlight, "HighlightLegendAttributes", ObjFlags.None);
			}
			persist.Serialize("MarginX", ref this.marginX, DefaultMarginX);
			persist.Serialize("MarginY", ref this.marginY, DefaultMarginY);
			this.itemAttributes = (LegendItemAttributesCollection)persist.Serialize("ItemAttributes", this.itemAttributes, "LegendItemAttributesCollection", ObjFlags.CopyValues);
			if (persist.FileVersion >= 3)
			{
				this.customItems = (CustomLegendItemCollection)persist.Serialize("CustomItems", this.customItems, "CustomLegendItemCollection", ObjFlags.CopyValues);
			}
			if (persist.FileVersion >= 4)
			{
				// Goes through a local because the property can't be passed by ref; the value is
				// applied only when loading.
				bool plotAreaOnly = base.PlotAreaOnly;
				persist.Serialize("PlotAreaOnly", ref plotAreaOnly, true);
				if (!saving)
				{
					this.PlotAreaOnly = plotAreaOnly;
				}
			}
			if (persist.FileVersion >= 10)
			{
				persist.Serialize("LineSpacing", ref this.lineSpacing, DefaultLineSpacing);
			}
			// Keeps Compact consistent with the loaded layout, the same rule the ContentLayout
			// setter applies.
			if (!saving)
			{
				this.Compact = (this.contentLayout != ContentLayout.Spread);
			}
		}
		/// <summary>
		/// Reuses an existing highlight object, for example one just deserialized, by pointing it
		/// back at this legend. Otherwise it creates a new one, then binds it to the current
		/// ambient and control.
		/// </summary>
		private void InitHighlight()
		{
			if (this.highlight == null)
			{
				this.highlight = new HighlightLegendAttributes(this);
			}
			else
			{
				this.highlight.Target = this;
			}
			AmbientUtils.SetAmbient(this.highlight, this.ambient);
			this.highlight.Control = base.Control;
		}
		/// <summary>
		/// Disposes the font holder and any custom items after the base bar has released its own
		/// resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			this.font.Dispose();
			AdornmentPainter.DisposeObject(this.customItems);
		}
		/// <summary>
		/// Does nothing while no ambient is attached.
		/// </summary>
		private void RequestRepaint(RepaintFlags flags)
		{
			if (this.ambient != null)
			{
				this.ambient.Repaint(flags);
			}
		}
		/// <summary>
		/// Translates bar notifications into layout invalidation. Most cases only set NeedsLayout
		/// so the work happens at the next paint. BestSize instead measures right away to report a
		/// size for a proposed dock position.
		/// </summary>
		protected override int OnBarEvent(BarEvent barEvent, object param)
		{
			switch (barEvent)
			{
			case BarEvent.ChangeDock:
				// DockChanged makes the next ChangeClient force a relayout even when its parameter
				// is false.
				this.state |= (LegendStateFlags.NeedsLayout | LegendStateFlags.DockChanged);
				break;
			case BarEvent.ChangeClient:
				if ((bool)param || (this.state & LegendStateFlags.DockChanged) != 0)
				{
					this.state |= LegendStateFlags.NeedsLayout;
					this.state &= ~LegendStateFlags.DockChanged;
				}
				break;
			case BarEvent.SizeChanged:
				if ((int)param != 0)
				{
					base.Repaint();
				}
				this.state |= LegendStateFlags.NeedsLayout;
				break;
			case BarEvent.BestSize:
			{
				BarBestSize barBestSize = (BarBestSize)param;
				Size sizeAvail = barBestSize.sizeAvail;
				// Measures against the whole available area, then trims the margins before
				// choosing a grid for the proposed dock position.
				Rectangle r = new Rectangle(0, 0, sizeAvail.Width, sizeAvail.Height);
				this.RecalcLayout(barBestSize.gx, ref r, barBestSize.printing);
				int marginWidth = this.ambient.ScaleInfo.LogicalToPhysical(this.marginX * 2);
				int marginHeight = this.ambient.ScaleInfo.LogicalToPhysical(this.marginY * 2);
				sizeAvail.Width -= marginWidth;
				sizeAvail.Height -= marginHeight;
				int rows;
				int columns;
				// Passing final=false leaves the counts unclamped; for example 7 items that fit 3
				// per row give 3 rows even if only 2 fit.
				this.CalcRowsColumns(barBestSize.nDockPos, ref sizeAvail, out rows, out columns, false);
				barBestSize.size = this.CalcSize(columns, rows);
				// The stored grid came from the current dock, so a different shape means the
				// layout is stale for this position.
				if (rows != this.rowCount || columns != this.columnCount)
				{
					this.state |= LegendStateFlags.NeedsLayout;
				}
				break;
			}
			case BarEvent.PrepareGraphics:
				if (this.ambient != null)
				{
					this.ambient.PrepareGraphics(param as IGraphicsEx);
				}
				break;
			case BarEvent.VisibleChanged:
				if (this.highlight != null)
				{
					this.highlight.SetControlVisible((bool)param);
				}
				this.RequestRepaint(RepaintFlags.LegendStyle);
				break;
			}
			return 0;
		}
		/// <summary>
		/// Relayouts only when stale and bit 1 of the paint flags is set. The Invalidated flag is
		/// passed as the printing argument, and rMain drives the scale update.
		/// </summary>
		protected override bool PaintClient(PaintBar paint, ref PaintInfo paintInfo)
		{
			if ((this.state & LegendStateFlags.NeedsLayout) != 0 && ((int)paint & 1) != 0)
			{
				this.RecalcLayout(paintInfo.gx, ref paintInfo.rClient, (paint & Internal.PaintBar.Invalidated) != Internal.PaintBar.None, ref paintInfo.rMain);
			}
			return this.PaintItems(paintInfo.gx, paintInfo.rClient);
		}
		/// <summary>
		/// Reports the compact size from the current grid, measuring first if the layout is stale.
		/// </summary>
		protected override Size GetCompactDisplaySizeAndLayout(IGraphicsEx gx, Rectangle r, out ContentLayout layout)
		{
			if ((this.state & LegendStateFlags.NeedsLayout) != 0)
			{
				this.RecalcLayout(gx, ref r, false);
			}
			layout = this.contentLayout;
			return this.CalcSize(this.columnCount, this.rowCount);
		}
		/// <summary>
		/// Width is the columns times the cell width, plus both margins. Height drops one lineGap
		/// because the last row needs no gap below it. For example, with unscaled margins 5 and 7,
		/// 3 columns of 80 and 2 rows of 28 with lineGap 14: width 240+10+1=251, height
		/// 56+14-14+1=57.
		/// </summary>
		private Size CalcSize(int columns, int rows)
		{
			int marginWidth = this.ambient.ScaleInfo.LogicalToPhysical(this.marginX * 2);
			int marginHeight = this.ambient.ScaleInfo.LogicalToPhysical(this.marginY * 2);
			return new Size(columns * this.itemWidth + marginWidth + 1, rows * this.itemHeight + marginHeight - this.lineGap + 1);
		}
		void IUIObjPaint.GetPaintLocation(out object control, out Rectangle rect)
		{
			control = base.Control;
			rect = base.PaintRectangle;
		}
		/// <summary>
		/// Each mouse callback forwards to the highlight attributes and returns false.
		/// </summary>
		bool IDockableBarMouse.OnMouseDown(MouseEventArgs e)
		{
			return false;
		}
		bool IDockableBarMouse.OnMouseMove(MouseEventArgs e)
		{
			this.highlight.HandleMouseMove(e, this);
			return false;
		}
		bool IDockableBarMouse.OnMouseUp(MouseEventArgs e)
		{
			this.highlight.HandleMouseClick(e, this);
			return false;
		}
		void IDockableBarMouse.OnMouseLeave()
		{
			this.highlight.HandleMouseLeave(this);
		}
		void IDockableBarMouse.OnMouseEnter()
		{
			this.highlight.HandleMouseEnter(this);
		}
		void IDockableBarMouse.OnMouseHover()
		{
			this.highlight.HandleMouseHover(this);
		}
		void IDockableBarMouse.OnCancel()
		{
		}
		/// <summary>
		/// A point counts as a highlight only if it lands on an item and that item's collection
		/// fills the event arguments for its index.
		/// </summary>
		bool IHighlightSource.IsHighlight(Chart chart, Point point, HighlightEventArgs args)
		{
			ILegendItemCollection legendItemCollection;
			ILegendBoxItem legendBoxItem;
			int itemIndex;
			return this.HitTestItem(point, out legendItemCollection, out legendBoxItem, out itemIndex) && legendItemCollection.GetHighlightArgs(chart, itemIndex, args);
		}
		void IHighlightSource.ResetMouse()
		{
			base.ResetMouseEventArgs();
		}
		/// <summary>
		/// A global mode change only updates the highlight mode. Any other change repaints, unless
		/// it is a transition.
		/// </summary>
		void HighlightTarget.OnHighlight(object sender, HighlightEventArgs args)
		{
			HighlightModes mode = args.Mode;
			if ((mode & HighlightModes.GlobalChange) != HighlightModes.None)
			{
				this.highlight.SetMode(mode);
				return;
			}
			if ((mode & HighlightModes.Transition) == HighlightModes.None)
			{
				this.Repaint();
			}
		}
		/// <summary>
		/// Returns this legend in every case; only hitIndex records whether an item was under the
		/// point.
		/// </summary>
		IHitTestElement IHitTest.HitTest(int x, int y)
		{
			ILegendItemCollection legendItemCollection;
			ILegendBoxItem legendBoxItem;
			int itemIndex;
			if (this.HitTestItem(new Point(x, y), out legendItemCollection, out legendBoxItem, out itemIndex))
			{
				this.hitIndex = new SeriesPointIndex(itemIndex, 0);
			}
			else
			{
				this.hitIndex = null;
			}
			return this;
		}
		HitType IHitTestElement.HitType
		{
			get
			{
				if (this.hitIndex == null)
				{
					return HitType.MouseCursor;
				}
				return HitType.LegendBoxItem;
			}
		}
		object IHitTestElement.ContextData
		{
			get
			{
				return this.hitIndex;
			}
		}
		int IUIObject.GetCommandMenu()
		{
			// Picks the dock command for the current side by offsetting a base id with the
			// DockArea value, and checks it so the menu shows the current dock.
			CommandId dockCommand = (CommandId)(29540 + (int)base.Dock);
			ICommand command = this.ambient.GetCommand(dockCommand);
			command.Checked = true;
			return 99;
		}
		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs args, ref bool handled)
		{
			// For the dock command, the target DockArea arrives in nID2.
			CommandId commandId = (CommandId)args.nID;
			if (commandId == CommandId.Font)
			{
				this.Font = AdornmentPainter.ShowFontDialog(this.Font, ref handled);
				return;
			}
			if (commandId == CommandId.ToolLeft)
			{
				base.Dock = (DockArea)args.nID2;
			}
		}
		string IUIObject.GetString(UIString which)
		{
			if (which != UIString.Id)
			{
				return null;
			}
			return base.GetId();
		}
		object IUIObject.GetValue(UIValue which)
		{
			return null;
		}
		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}
		/// <summary>
		/// Returns true without drawing when the grid is empty. Otherwise it paints every visible
		/// collection into the rectangle inside the margins and returns false. row and column are
		/// passed by ref, so each collection continues in the grid cell where the previous one
		/// stopped.
		/// </summary>
		private bool PaintItems(IGraphicsEx gx, Rectangle rect)
		{
			if (this.rowCount == 0 || this.columnCount == 0)
			{
				return true;
			}
			Rectangle clipRect = rect;
			ScaleInfoBase scaleInfo = this.ambient.ScaleInfo;
			int physicalMarginX = scaleInfo.LogicalToPhysical(this.marginX);
			int physicalMarginY = scaleInfo.LogicalToPhysical(this.marginY);
			rect.Inflate(-physicalMarginX, -physicalMarginY);
			// Stored so that hit testing uses exactly the area that was painted.
			this.itemsRect = rect;
			SeriesMarkPainter paintHelper = new SeriesMarkPainter(this.ambient as Chart, gx);
			paintHelper.AttributesGlobal.markerSize = (short)this.markerSize;
			Rectangle textRect = Rectangle.Empty;
			textRect.X = rect.X;
			textRect.Y = rect.Y;
			Rectangle keyRect = textRect;
			int cellWidth;
			int cellHeight;
			this.GetCellSize(rect, out cellWidth, out cellHeight);
			DrawTextStyles drawTextStyles = DrawTextStyles.None;
			if ((this.style & LegendBoxStyles.Wordbreak) != 0)
			{
				drawTextStyles |= DrawTextStyles.WordBreak;
			}
			else
			{
				drawTextStyles |= DrawTextStyles.SingleLine;
			}
			// In Spread layout a cell can be taller than an item, so single-line text is centered
			// vertically; a 40-pixel cell holding a 28-pixel item moves the text down 6.
			if (this.contentLayout == ContentLayout.Spread && (this.style & LegendBoxStyles.Wordbreak) == 0)
			{
				textRect.Y += (cellHeight - this.itemHeight) / 2;
			}
			// Left-to-right cells put the key or marker first, so text starts keyWidth into the
			// cell.
			if (!this.IsRightToLeft)
			{
				textRect.X += this.keyWidth;
			}
			int row = 0;
			int column = 0;
			foreach (ILegendItemCollection current in this.GetVisibleCollections())
			{
				this.PaintCollection(paintHelper, current, rect, ref textRect, ref keyRect, ref row, ref column, cellWidth, cellHeight, drawTextStyles, ref clipRect);
			}
			paintHelper.ReleaseResources();
			return false;
		}
		/// <summary>
		/// Draws one collection's items, moving through the grid cell by cell, and returns true if
		/// the painter is detecting and found a hit. A collection-level attribute can replace the
		/// base color and font. A font made for the collection is disposed at the end. A font made
		/// for a single item is disposed after that item and replaced by baseFont.
		/// </summary>
		private bool PaintCollection(SeriesMarkPainter painter, ILegendItemCollection collection, Rectangle bounds, ref Rectangle textRect, ref Rectangle keyRect, ref int row, ref int column, int cellWidth, int cellHeight, DrawTextStyles textStyles, ref Rectangle clipRect)
		{
			bool detected = false;
			bool drawMarker = false;
			int markerHeight = 0;
			int bottom = clipRect.Bottom;
			Font font = this.Font;
			Font baseFont = font;
			bool fontCreated = false;
			Color color;
			if (painter.IsStyle(ChartStyles.Monochrome))
			{
				color = Color.Black;
			}
			else
			{
				color = this.TextColor;
			}
			bool inverted = false;
			if (this.itemAttributes != null)
			{
				LegendItemAttributes collectionAttributes = this.itemAttributes.Find((ILegendBoxItemCollection)collection);
				if (collectionAttributes != null)
				{
					ApplyItemAttributes(collectionAttributes, ref color, ref font);
					if (!object.ReferenceEquals(font, baseFont))
					{
						fontCreated = true;
						baseFont = font;
					}
					inverted = collectionAttributes.Inverted;
				}
			}
			StringAlignment stringAlignment = this.IsRightToLeft ? StringAlignment.Far : StringAlignment.Near;
			StringAlignment lineAlignment = StringAlignment.Near;
			painter.InitializePaintRange(false);
			collection.BeforeLoop(painter, inverted, true, ref drawMarker);
			if (drawMarker)
			{
				markerHeight = cellHeight;
			}
			textRect.Height = Math.Min(cellHeight, bottom - textRect.Y);
			// With HidePartial, a collection whose first row would not fit above the clip bottom
			// draws nothing.
			if ((this.style & LegendBoxStyles.HidePartial) != 0 && textRect.Y + cellHeight - this.lineGap > bottom)
			{
				return detected;
			}
			DrawText drawText = new DrawText(color, stringAlignment, lineAlignment, textStyles);
			DrawText keyDrawText = new DrawText(color, StringAlignment.Near, StringAlignment.Near);
			// Asks the painter to skip highlight attributes for these markers.
			painter.m_flags |= PaintMarkFlags.NoHighlightAttr;
			IGraphicsEx gx = painter.m_gx;
			string key;
			string text;
			ILegendBoxItem legendBoxItem;
			int index;
			// Empty labels and items hidden by attributes are skipped before the column advances.
			// They take no cell, which matches the count from CountItems.
			while (collection.NextItem(painter, false, out key, out text, out legendBoxItem, out index))
			{
				if (string.IsNullOrEmpty(text))
				{
					continue;
				}
				if (textRect.Y > bounds.Bottom)
				{
					break;
				}
				Color itemColor = color;
				if (this.itemAttributes != null)
				{
					LegendItemAttributes legendItemAttributes = this.itemAttributes.Find((ILegendBoxItemCollection)collection, index);
					if (legendItemAttributes != null)
					{
						if (!legendItemAttributes.Visible)
						{
							continue;
						}
						ApplyItemAttributes(legendItemAttributes, ref itemColor, ref font);
					}
				}
				if (stringAlignment == StringAlignment.Far)
				{
					// Right-to-left text fills the cell up to the key area on its right;
					// left-to-right text fills from after the key area. Both are clipped at the
					// right bound.
					textRect.Width = Math.Min(cellWidth, bounds.Right - textRect.X) - this.keyWidth + 1;
				}
				else
				{
					textRect.Width = Math.Min(cellWidth - this.keyWidth, bounds.Right - textRect.X) + 1;
				}
				if (painter.m_highlightState == HighlightState.Dimmed)
				{
					itemColor = painter.DimmedColor(itemColor);
				}
				// In detecting mode the text is not drawn. Its measured bounds are filled with the
				// painter's detection brush instead, so that DetectCheck can test them.
				if (!painter.m_bDetecting)
				{
					drawText.DrawString(gx, font, text, ref textRect, itemColor);
				}
				else
				{
					Size textSize = gx.MeasureString(text, font).ToSize();
					Rectangle textBounds = AdornmentPainter.RectTranslate(ref textRect, ref textSize, stringAlignment, lineAlignment, false, stringAlignment == StringAlignment.Far);
					gx.FillRectangle(painter.m_brushFill, textBounds);
				}
				// A collection with key legends shows "key:" beside the text, or ":key" when
				// right-to-left. Otherwise a series marker is drawn, unless NoColor is set.
				if (collection.HasKeyLegends)
				{
					if (stringAlignment == StringAlignment.Far)
					{
						key = ":" + key;
					}
					else
					{
						key += ":";
					}
					if (stringAlignment != StringAlignment.Far)
					{
						keyRect.X = textRect.Left - this.keyWidth + this.gapWidth / 4;
						keyRect.Width = Math.Min(this.keyWidth, bounds.Right - keyRect.X) - 1;
					}
					else
					{
						keyRect.X = textRect.Right + this.gapWidth;
						keyRect.Width = Math.Min(this.keyWidth, bounds.Right - keyRect.X) - 1 - this.gapWidth / 4;
					}
					if (!painter.m_bDetecting)
					{
						keyDrawText.DrawString(gx, font, key, ref keyRect, itemColor);
					}
					else
					{
						Size keySize = gx.MeasureString(key, font).ToSize();
						Rectangle keyBounds = AdornmentPainter.RectTranslate(ref keyRect, ref keySize, StringAlignment.Near, StringAlignment.Near, false, stringAlignment == StringAlignment.Far);
						gx.FillRectangle(painter.m_brushFill, keyBounds);
					}
				}
				else if ((this.style & LegendBoxStyles.NoColor) == 0)
				{
					int markerX;
					if (stringAlignment != StringAlignment.Far)
					{
						// Centers the marker in the key area to the left of the text.
						markerX = textRect.X - (this.keyWidth + this.gapWidth / 2) / 2;
					}
					else
					{
						markerX = Math.Max(textRect.Right + this.gapWidth, bounds.X) + this.markerSize - this.gapWidth / 4;
					}
					painter.DrawSeriesMarker(markerX, textRect.Y + this.markerSize, this.markerSize, markerHeight, collection.DrawLine(painter));
				}
				if (!object.ReferenceEquals(font, baseFont))
				{
					font.Dispose();
					font = baseFont;
				}
				if (painter.m_bDetecting && painter.DetectCheck())
				{
					detected = true;
					break;
				}
				// Moves one cell right until columnCount is reached, then goes to the start of the
				// next row. With 3 columns, the fourth item lands at row 1, column 0. Items after
				// the last row, or beyond a partial row under HidePartial, are not painted.
				column++;
				if (column < this.columnCount)
				{
					textRect.X += cellWidth;
					continue;
				}
				textRect.X = bounds.X;
				if (stringAlignment != StringAlignment.Far)
				{
					textRect.X += this.keyWidth;
				}
				textRect.Y += cellHeight;
				if ((this.style & LegendBoxStyles.HidePartial) != 0 && textRect.Bottom - this.lineGap > bottom)
				{
					break;
				}
				textRect.Height = Math.Min(cellHeight, bottom - textRect.Y);
				keyRect.Y = textRect.Y;
				keyRect.Height = textRect.Height;
				column = 0;
				row++;
				if (row >= this.rowCount)
				{
					break;
				}
			}
			collection.AfterLoop(painter);
			painter.ReleaseResources();
			drawText.Dispose();
			keyDrawText.Dispose();
			if (fontCreated)
			{
				baseFont.Dispose();
			}
			gx.CurrentObject = null;
			return detected;
		}
		/// <summary>
		/// Used for size queries, where there is no main rectangle to pass to the scale update.
		/// </summary>
		private void RecalcLayout(IGraphicsEx gx, ref Rectangle rect, bool printing)
		{
			Rectangle invalidationRect = Rectangle.Empty;
			this.RecalcLayout(gx, ref rect, printing, ref invalidationRect);
		}
		/// <summary>
		/// Recomputes font-based metrics and the grid. NeedsLayout is cleared first, and when no
		/// ambient is attached nothing changes. An empty rect falls back to DisplayRectangle. A
		/// Graphics made here because none was given is disposed at the end.
		/// </summary>
		private void RecalcLayout(IGraphicsEx gx, ref Rectangle rect, bool printing, ref Rectangle mainRect)
		{
			if (this.ambient == null)
			{
				return;
			}
			this.ambient.UpdateScaleInfo(gx, printing, mainRect);
			ScaleInfoBase scaleInfo = this.ambient.ScaleInfo;
			this.state &= ~LegendStateFlags.NeedsLayout;
			bool graphicsCreated = false;
			if (gx == null)
			{
				gx = this.CreateGraphics();
				graphicsCreated = true;
			}
			Rectangle rectangle;
			if (rect.IsEmpty)
			{
				rectangle = this.DisplayRectangle;
			}
			else
			{
				rectangle = rect;
			}
			int marginWidth = scaleInfo.LogicalToPhysical(this.MarginX * 2);
			int marginHeight = scaleInfo.LogicalToPhysical(this.MarginY * 2);
			Size size = new Size(rectangle.Width - marginWidth, rectangle.Height - marginHeight);
			Font font = this.Font;
			int fontHeight = (int)gx.GetFontHeight(font);
			this.itemHeight = fontHeight;
			// For example, a font height of 14 with lineSpacing 2 gives lineGap 14; with
			// lineSpacing 1 it gives 0.
			this.lineGap = (int)((double)fontHeight * (this.lineSpacing - 1.0));
			this.markerSize = fontHeight / 2;
			Size charSize = gx.MeasureString("o", font).ToSize();
			this.gapWidth = Math.Max(charSize.Width, 8);
			// The accumulators are reset because MeasureCollection only raises them through
			// Math.Max.
			this.itemCount = 0;
			this.itemWidth = 0;
			this.keyWidth = 0;
			foreach (ILegendItemCollection current in this.GetVisibleCollections())
			{
				this.MeasureCollection(current, gx, printing);
			}
			this.itemWidth += this.keyWidth;
			this.itemHeight += this.lineGap;
			// final=true clamps the grid to what fits, so painting never goes past the available
			// rows and columns.
			this.CalcRowsColumns(base.Dock, ref size, out this.rowCount, out this.columnCount, true);
			if (graphicsCreated)
			{
				((IDisposable)gx).Dispose();
			}
		}
		/// <summary>
		/// Widens the shared cell metrics to fit this collection; a collection with no visible
		/// items leaves them untouched. Key area example: without key text, markerSize 7 and
		/// gapWidth 8 give 21 + 4 = 25.
		/// </summary>
		private void MeasureCollection(ILegendItemCollection collection, IGraphicsEx gx, bool printing)
		{
			int count = this.CountItems(collection);
			if (count == 0)
			{
				return;
			}
			Font font = this.Font;
			bool scaled;
			Size keySize;
			Size textSize = collection.GetTextExtent(gx, font, out scaled, out keySize);
			int textWidth = textSize.Width;
			int keyTextWidth = 0;
			if (collection.HasKeyLegends)
			{
				keyTextWidth = keySize.Width + this.gapWidth;
			}
			// Extents not already scaled for printing are converted to physical units here.
			if (printing && !scaled)
			{
				ScaleInfoBase scaleInfo = this.ambient.ScaleInfo;
				textWidth = scaleInfo.LogicalToPhysical(textWidth);
				keyTextWidth = scaleInfo.LogicalToPhysical(keyTextWidth);
			}
			// Horizontal legends add a gap after each label to separate the columns.
			if (this.IsHorizontal)
			{
				textWidth += this.gapWidth;
			}
			int keyAreaWidth;
			if (collection.HasKeyLegends)
			{
				keyAreaWidth = keyTextWidth;
			}
			else
			{
				keyAreaWidth = this.markerSize * 3;
			}
			keyAreaWidth += this.gapWidth / 2;
			this.itemCount += count;
			this.itemWidth = Math.Max(this.itemWidth, textWidth);
			this.keyWidth = Math.Max(this.keyWidth, keyAreaWidth);
			this.itemHeight = Math.Max(this.itemHeight, textSize.Height);
		}
		/// <summary>
		/// Chooses a grid for itemCount items. Horizontal docks fill rows: 7 items and width 300
		/// with cell width 80 allow 3 columns, so ceil(7/3) = 3 rows. If those rows fit, the
		/// columns are rebalanced to ceil(7/3) = 3. Vertical docks do the same with rows and
		/// columns swapped.
		/// </summary>
		private void CalcRowsColumns(DockArea dock, ref Size size, out int rows, out int columns, bool final)
		{
			if (this.itemCount == 0)
			{
				rows = 0;
				columns = 0;
				return;
			}
			int height;
			// Adding one lineGap offsets the gap that CalcSize removes for the last row. With
			// HidePartial the height is adjusted by the margin and external gap instead.
			if ((this.style & LegendBoxStyles.HidePartial) == 0)
			{
				height = size.Height + this.lineGap;
			}
			else
			{
				height = size.Height + this.marginY - this.ExternalGap;
			}
			int maxColumns = Math.Min(this.itemCount, size.Width / this.itemWidth);
			int maxRows = Math.Min(this.itemCount, height / this.itemHeight);
			if (!AdornmentPainter.IsVertical(dock))
			{
				if (maxColumns == 0)
				{
					rows = 0;
					columns = 0;
					return;
				}
				rows = (this.itemCount + maxColumns - 1) / maxColumns;
				if (rows == 0)
				{
					columns = 0;
					return;
				}
				if (rows > maxRows)
				{
					columns = Math.Min(this.itemCount, maxColumns);
				}
				else
				{
					columns = (this.itemCount + rows - 1) / rows;
				}
			}
			else
			{
				if (maxRows == 0)
				{
					rows = 0;
					columns = 0;
					return;
				}
				columns = (this.itemCount + maxRows - 1) / maxRows;
				if (columns == 0)
				{
					rows = 0;
					return;
				}
				if (columns > maxColumns)
				{
					rows = Math.Min(this.itemCount, maxRows);
				}
				else
				{
					rows = (this.itemCount + columns - 1) / columns;
				}
			}
			// When final, the counts are capped to what fits; the unclamped result is only used to
			// compare grid shapes in BestSize.
			if (final)
			{
				rows = Math.Min(rows, maxRows);
				columns = Math.Min(columns, maxColumns);
			}
			// A grid with no room for a column still gets one, unless HidePartial is set without
			// Wordbreak.
			if (columns == 0 && ((this.style & LegendBoxStyles.Wordbreak) != 0 || (this.style & LegendBoxStyles.HidePartial) == 0))
			{
				columns = 1;
			}
		}
		/// <summary>
		/// Cells get at least the item size, and can be stretched to share the rectangle evenly.
		/// Horizontal docks stretch the height, vertical docks stretch the width, and Spread
		/// stretches both. For example, a width of 300 with 3 columns gives cells 100 wide.
		/// rowCount and columnCount must be nonzero, which both callers check first.
		/// </summary>
		private void GetCellSize(Rectangle rect, out int width, out int height)
		{
			height = this.itemHeight;
			if (AdornmentPainter.IsHorizontalDock(base.Dock) || this.contentLayout == ContentLayout.Spread)
			{
				height = Math.Max(height, rect.Height / this.rowCount);
			}
			width = this.itemWidth;
			if (AdornmentPainter.IsVertical(base.Dock) || this.contentLayout == ContentLayout.Spread)
			{
				width = Math.Max(width, rect.Width / this.columnCount);
			}
		}
		private bool IsRightToLeft
		{
			get
			{
				if (this.ambient.RightToLeft)
				{
					return true;
				}
				return (this.style & LegendBoxStyles.RightAlign) != 0;
			}
		}
		/// <summary>
		/// Keeps collections that are shown in the legend and not hidden by a collection-level
		/// attribute. It sorts them with the attributes' comparer when attributes exist. Layout,
		/// painting and hit testing all depend on this order being the same.
		/// </summary>
		private ICollection GetVisibleCollections()
		{
			ILegendItemCollection[] array = this.ambient.LegendBoxItems;
			ArrayList arrayList = new ArrayList();
			for (int i = 0; i < array.Length; i++)
			{
				ILegendItemCollection legendItemCollection = array[i];
				if (!legendItemCollection.ShowInLegend)
				{
					continue;
				}
				bool visible = true;
				if (this.itemAttributes != null)
				{
					LegendItemAttributes legendItemAttributes = this.itemAttributes.Find((ILegendBoxItemCollection)legendItemCollection);
					if (legendItemAttributes != null && !legendItemAttributes.Visible)
					{
						visible = false;
					}
				}
				if (visible)
				{
					arrayList.Add(legendItemCollection);
				}
			}
			if (this.itemAttributes != null)
			{
				arrayList.Sort(this.itemAttributes.CreateComparer());
			}
			return arrayList;
		}
		/// <summary>
		/// Starts from the collection's visible count and subtracts each labelled entry whose
		/// per-item attribute is hidden.
		/// </summary>
		private int CountItems(ILegendItemCollection collection)
		{
			int count = collection.CountVisible();
			if (this.itemAttributes != null)
			{
				ILabelCollection labels = collection.Labels;
				int labelIndex = 0;
				while (labels != null && labelIndex < labels.Count)
				{
					if (!string.IsNullOrEmpty(labels[labelIndex]))
					{
						LegendItemAttributes legendItemAttributes = this.itemAttributes.Find((ILegendBoxItemCollection)collection, labelIndex);
						if (legendItemAttributes != null && !legendItemAttributes.Visible)
						{
							count--;
						}
					}
					labelIndex++;
				}
			}
			return count;
		}
		/// <summary>
		/// An empty color keeps the current one. A FontStyle of -1 keeps the font; any other style
		/// creates a new Font, which the caller must dispose.
		/// </summary>
		private static void ApplyItemAttributes(LegendItemAttributes attributes, ref Color color, ref Font font)
		{
			Color textColor = attributes.TextColor;
			if (!textColor.IsEmpty)
			{
				color = textColor;
			}
			if (attributes.FontStyle != (FontStyle)(-1))
			{
				font = new Font(font, attributes.FontStyle);
			}
		}
		/// <summary>
		/// Maps a point to a grid cell, then to a linear position row * columnCount + column; row
		/// 1, column 2 of a 3-column grid gives 5. It subtracts each visible collection's count to
		/// find the owning collection. It then replays that collection with a detecting painter,
		/// skipping the same items that painting skips, until it reaches the position.
		/// </summary>
		private bool HitTestItem(Point point, out ILegendItemCollection collection, out ILegendBoxItem item, out int index)
		{
			collection = null;
			item = null;
			index = -1;
			if (this.rowCount == 0 || this.columnCount == 0 || !this.itemsRect.Contains(point))
			{
				return false;
			}
			int cellWidth;
			int cellHeight;
			this.GetCellSize(this.itemsRect, out cellWidth, out cellHeight);
			int column = 0;
			// With a single column or row, the index stays 0, so that a stretched cell can't give
			// an out-of-range index.
			if (this.columnCount > 1)
			{
				column = (point.X - this.itemsRect.Left) / cellWidth;
			}
			int row = 0;
			if (this.rowCount > 1)
			{
				row = (point.Y - this.itemsRect.Top) / cellHeight;
			}
			int remaining = row * this.columnCount + column;
			foreach (ILegendItemCollection current in this.GetVisibleCollections())
			{
				int itemsInCollection = this.CountItems(current);
				if (itemsInCollection > remaining)
				{
					collection = current;
					break;
				}
				remaining -= itemsInCollection;
			}
			if (collection == null)
			{
				return false;
			}
			bool inverted = false;
			if (this.itemAttributes != null)
			{
				LegendItemAttributes collectionAttributes = this.itemAttributes.Find((ILegendBoxItemCollection)collection);
				if (collectionAttributes != null)
				{
					inverted = collectionAttributes.Inverted;
				}
			}
			// A painter with no device is enough here, because the walk only needs the item
			// sequence.
			SeriesMarkPainter paintHelper = new SeriesMarkPainter(this.ambient as Chart, new GraphicsEx(null));
			paintHelper.m_bDetecting = true;
			paintHelper.InitializePaintRange(false);
			bool drawMarker = false;
			collection.BeforeLoop(paintHelper, inverted, true, ref drawMarker);
			string key;
			string text;
			ILegendBoxItem legendBoxItem;
			int itemIndex;
			while (collection.NextItem(paintHelper, false, out key, out text, out legendBoxItem, out itemIndex))
			{
				if (string.IsNullOrEmpty(text))
				{
					continue;
				}
				if (this.itemAttributes != null)
				{
					LegendItemAttributes legendItemAttributes = this.itemAttributes.Find((ILegendBoxItemCollection)collection, itemIndex);
					if (legendItemAttributes != null && !legendItemAttributes.Visible)
					{
						continue;
					}
				}
				if (remaining == 0)
				{
					break;
				}
				remaining--;
			}
			index = itemIndex;
			collection.AfterLoop(paintHelper);
			item = legendBoxItem;
			paintHelper.ReleaseResources();
			return true;
		}
		/// <summary>
		/// These defaults match the values set in the constructor.
		/// </summary>
		protected override DockBorder DefaultDockBorder
		{
			get
			{
				return DockBorder.Bottom;
			}
		}
		protected override DockArea DefaultDock
		{
			get
			{
				return DockArea.Top;
			}
		}
		/// <summary>
		/// Falls back to the ambient's legend text color until a color is set here.
		/// </summary>
		[NotifyParentProperty(true)]
		public Color TextColor
		{
			get
			{
				return this.textColor.Get(this.ambient);
			}
			set
			{
				this.textColor.Set(value);
				base.Repaint();
			}
		}
		/// <summary>
		/// Setting a font remeasures the frame, since it changes every cell size.
		/// </summary>
		[Browsable(false)]
		public Font Font
		{
			get
			{
				return this.font.Get(this.ambient);
			}
			set
			{
				this.font.Set(value);
				base.RecalcFrameLayout(true);
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public LegendBoxStyles Style
		{
			get
			{
				return this.style;
			}
			set
			{
				this.style = value;
				base.Repaint();
			}
		}
		[NotifyParentProperty(true), DefaultValue(ContentLayout.Center), EldevexDescription("LegendBox.ContentLayout")]
		public ContentLayout ContentLayout
		{
			get
			{
				return this.contentLayout;
			}
			// Spread turns Compact off, so the bar can stretch its cells to fill its area.
			set
			{
				this.contentLayout = value;
				base.Compact = (this.contentLayout != ContentLayout.Spread);
				this.state |= LegendStateFlags.NeedsLayout;
				base.Repaint();
			}
		}
		[EldevexDescription("LegendBox.PlotAreaOnly"), NotifyParentProperty(true), DefaultValue(true)]
		public bool PlotAreaOnly
		{
			get
			{
				return base.PlotAreaOnly;
			}
			set
			{
				base.PlotAreaOnly = value;
			}
		}
		/// <summary>
		/// Margins are logical units, converted through ScaleInfo wherever they are used.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MarginX
		{
			get
			{
				return this.marginX;
			}
			set
			{
				this.marginX = value;
				base.RecalcFrameLayout(true);
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int MarginY
		{
			get
			{
				return this.marginY;
			}
			set
			{
				this.marginY = value;
				base.RecalcFrameLayout(true);
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public HighlightLegendAttributes Highlight
		{
			get
			{
				return this.highlight;
			}
		}
		/// <summary>
		/// Created on first access so that legends without custom items carry no collection;
		/// ShouldSerializeCustomItems depends on this.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CustomLegendItemCollection CustomItems
		{
			get
			{
				if (this.customItems == null)
				{
					this.customItems = new CustomLegendItemCollection(this.ambient);
				}
				return this.customItems;
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public LegendItemAttributesCollection ItemAttributes
		{
			get
			{
				if (this.itemAttributes == null)
				{
					this.itemAttributes = new LegendItemAttributesCollection(this.ambient);
				}
				return this.itemAttributes;
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Editor("DravoTec.Designer.CfxCollectionEditor,DravoTec.Designer, Version=7.0.5764.29669", typeof(UITypeEditor)), EldevexDescription("LegendBox.Titles"), NotifyParentProperty(true)]
		public TitleCollection Titles
		{
			get
			{
				return base.Titles;
			}
		}
		/// <summary>
		/// Marks the layout stale and remeasures the frame, because lineGap and the row pitch
		/// depend on this value.
		/// </summary>
		[NotifyParentProperty(true), DefaultValue(2d), EldevexDescription("LegendBox.LineSpacing")]
		public double LineSpacing
		{
			get
			{
				return this.lineSpacing;
			}
			set
			{
				this.lineSpacing = value;
				this.state |= LegendStateFlags.NeedsLayout;
				base.RecalcFrameLayout(true);
			}
		}
		/// <summary>
		/// Designer hook: the font is saved only when it was set here rather than taken from the
		/// ambient.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFont()
		{
			return !this.font.IsFromAmbient;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColor()
		{
			return !this.textColor.IsFromAmbient;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeCustomItems()
		{
			return this.customItems != null;
		}
		/// <summary>
		/// Sets these serial flags, then recalculates the frame layout with false.
		/// </summary>
		public void SizeToFit()
		{
			base.State |= SerialFlags.Seek | SerialFlags.Delete;
			base.RecalcFrameLayout(false);
		}
		public override string ToString()
		{
			return "Legend Box";
		}
	}
}
