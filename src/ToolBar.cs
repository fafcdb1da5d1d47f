/*
 * A dockable toolbar that lays its command items out in a row or column, paints them through the
 * command collection's painter, tracks hover and press from the mouse, and runs a command when the
 * pointer is released over the item pressed. RecalcLayout gives each item bounds inside the
 * centered band stored in lastRect, and PaintItems shifts those bounds by the paint rectangle's
 * origin. The mouse handlers share hilitedItem, pushedItem, itemWithFocus and hilite: OnMouseMove
 * picks the hovered item, OnMouseDown pushes it and OnMouseUp runs it. The command collection must
 * be set, through IToolBar.Commands or Serialize, before layout or painting, since both use it
 * without a null check. OnCommandChange receives changes from that collection and repaints the
 * matching items.
 */
using DravoTec.WinForms.Internal;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace DravoTec.WinForms
{
	[TypeConverter(typeof(ExpandableObjectConverter)), ToolboxItem(false)]
	public sealed class ToolBar : DockableBar, IDockableBarMouse, IToolBar, IPersistable, IHitTest, IEnumerable, IPainter, IHitTestElement, IContentProvider
	{
		/// <summary>
		/// Returned to the base class as the result of BarEvent.ChangeDock; every other bar event
		/// returns 0.
		/// </summary>
		private const int DockedSize = 28;
		private ICommandCollection commands;
		private ToolBarItem[] items;
		private ToolBarFlags toolBarFlags;
		/// <summary>
		/// Index into items, or -1 for none; also used by UpdateHilite, HitTestItem and the mouse
		/// handlers.
		/// </summary>
		private int hilitedItem;
		/// <summary>
		/// Item whose command text GetContent returns; set on every mouse move, even for disabled
		/// items.
		/// </summary>
		private int itemWithFocus;
		/// <summary>
		/// Item pressed by OnMouseDown, or -1; while it is set, mouse moves are tracked outside the
		/// display rectangle.
		/// </summary>
		private int pushedItem;
		private HiliteFlags hilite;
		/// <summary>
		/// Band left after CenterItems; OnMouseMove tests whether the pointer lies within its
		/// thickness.
		/// </summary>
		private Rectangle lastRect;
		/// <summary>
		/// Size of a measured space, set only when RecalcLayout measures a text item; half its
		/// width becomes the text gap when painting.
		/// </summary>
		private Size zeroSize;
		public ToolBar() : base(ElementColor.ActiveAnchor)
		{
			this.hilitedItem = -1;
			this.pushedItem = -1;
			this.itemWithFocus = -1;
			base.Flags |= (BarFlags.PaintBackground | BarFlags.AdornmentGrabber | BarFlags.InteractiveOnly);
			base.Border = DockBorder.None;
			base.ZOrder = 10;
			base.AutoSize = true;
		}
		internal ToolBar(IFrameAmbient ambient) : this()
		{
			((IRequiresFrameAmbient)this).SetAmbient(ambient);
		}
		public override string ToString()
		{
			return "ToolBar";
		}
		private void ApplyVisibility()
		{
			// This can only hide the bar; when the flag is clear, visibility is left as it is.
			if ((this.toolBarFlags & ToolBarFlags.Hidden) != 0)
			{
				base.Visible = false;
			}
		}
		void IPersistable.Serialize(bool storing, IPersistBase persist)
		{
			base.Serialize(storing, persist);
			// Legacy data stops after the base state, so flags, commands and items keep their
			// current values.
			if ((persist.Flags & PersFlags.Legacy) != PersFlags.None)
			{
				return;
			}
			this.toolBarFlags = (ToolBarFlags)persist.Serialize("Flags", (Enum)this.toolBarFlags, (Enum)default(ToolBarFlags));
			this.commands = (ICommandCollection)persist.Serialize("Commands", this.commands, null, ObjFlags.ByReference);
			// Items are stored or loaded only when Dirty is set; otherwise they keep whatever Init
			// or earlier calls gave them.
			if ((this.toolBarFlags & ToolBarFlags.Dirty) != 0)
			{
				this.items = (ToolBarItem[])persist.Serialize("Items", this.items, null, ObjFlags.Shared);
				if (!storing)
				{
					ToolBarItem[] items = this.items;
					for (int i = 0; i < items.Length; i++)
					{
						ToolBarItem toolBarItem = items[i];
						// Loaded items are re-attached to this bar as their owner.
						toolBarItem.ToolBar = this;
					}
				}
			}
			if (!storing)
			{
				// A loaded InCommand bit would make OnMouseUp and OnMouseLeave ignore all input,
				// so it is cleared.
				this.toolBarFlags &= ~ToolBarFlags.InCommand;
				this.commands.CommandChange += new CommandEventHandler(this.OnCommandChange);
				this.RecalcLayout();
			}
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			if (this.items != null)
			{
				return this.items.GetEnumerator();
			}
			// With no items, an empty enumerator is returned instead of failing.
			return new ToolBarItem[0].GetEnumerator();
		}
		IHitTestElement IHitTest.HitTest(int mouseX, int mouseY)
		{
			// The whole bar is the hit element, whatever the coordinates.
			return this;
		}
		HitType IHitTestElement.HitType
		{
			get
			{
				return HitType.DockableBar;
			}
		}
		object IHitTestElement.ContextData
		{
			get
			{
				return null;
			}
		}
		private void PaintItems(IGraphicsEx gx, Rectangle bounds)
		{
			if (this.items == null)
			{
				return;
			}
			CommandPaint commandPaint;
			// Fills commandPaint with brushes, font and style; it is disposed after the loop.
			CommandPaintFlags painterFlags = this.getPainterFlags(out commandPaint);
			ICommandPaint painter = this.commands.Painter;
			painter.SyncSystem(false, CommandStyles.None);
			for (int i = 0; i < this.items.Length; i++)
			{
				ToolBarItem toolBarItem = this.items[i];
				// Bounds are relative to the layout origin; items whose bounds are empty are not
				// painted.
				Rectangle rectangle = toolBarItem.bounds;
				if (rectangle.IsEmpty)
				{
					continue;
				}
				HiliteFlags hilite = HiliteFlags.None;
				if (i == this.hilitedItem)
				{
					hilite |= HiliteFlags.On;
				}
				if (i == this.pushedItem)
				{
					hilite |= HiliteFlags.Pushed;
				}
				rectangle.Offset(bounds.Location);
				painter.Paint(this.commands, gx, ref rectangle, painterFlags, toolBarItem.Command, hilite, ref commandPaint, toolBarItem.CommandIndex, 0);
			}
			commandPaint.Dispose();
		}
		protected override bool PaintClient(PaintBar paint, ref PaintInfo paintInfo)
		{
			this.PaintItems(paintInfo.gx, paintInfo.r);
			return true;
		}
		protected override int OnBarEvent(BarEvent barEvent, object param)
		{
			switch (barEvent)
			{
			case BarEvent.Init:
				this.ApplyVisibility();
				break;
			case BarEvent.ChangeDock:
				// Orientation is stored in the Vertical flag, which layout, hit testing and paint
				// flags all read.
				if (!base.IsHorizontal)
				{
					this.toolBarFlags |= ToolBarFlags.Vertical;
				}
				else
				{
					this.toolBarFlags &= ~ToolBarFlags.Vertical;
				}
				return ToolBar.DockedSize;
			case BarEvent.ChangeClient:
				this.RecalcLayout();
				break;
			case BarEvent.VisibleChanged:
			{
				IAmbient ambient = base.Ambient as IAmbient;
				if (ambient != null)
				{
					ambient.Repaint(RepaintFlags.ShapesLayoutChanged);
				}
				break;
			}
			}
			return 0;
		}
		bool IContentProvider.HasContent()
		{
			// Content exists only while images are shown, that is while TextOnly is clear.
			return (this.toolBarFlags & ToolBarFlags.TextOnly) == 0;
		}
		string IContentProvider.GetContent(Point point)
		{
			// The point is ignored; the answer depends only on the last hovered item, and
			// separators, which have no command, give null.
			if (this.itemWithFocus >= 0)
			{
				ICommand command = this.items[this.itemWithFocus].Command;
				if (command != null)
				{
					return command.Text;
				}
			}
			return null;
		}
		internal void RequestLayout()
		{
			// Only sets SyncSelectors, which FindItem and OnCommandChange read so that selector
			// items follow their subcommands; no layout is recomputed here.
			this.toolBarFlags |= ToolBarFlags.SyncSelectors;
		}
		internal void SelectSubCommand(ICommand command, int index)
		{
			if ((command.Style & CommandStyles.VirtualList) != CommandStyles.None)
			{
				return;
			}
			// Writes the selection back; with ChildImage the parent then shows the image of the
			// chosen subcommand, looked up by the id at that index.
			ISubCommandList subCommands = command.SubCommands;
			subCommands.SelectedIndex = index;
			if ((command.Style & CommandStyles.ChildImage) != CommandStyles.None)
			{
				command.ImageIndex = this.commands[subCommands[index]].ImageIndex;
			}
		}
		void IToolBar.Init(int[] ids)
		{
			// Replaces all items with one per id without setting Dirty, unlike SetItems, so
			// Serialize won't store them unless Dirty is set separately.
			int count = ids.Length;
			this.items = new ToolBarItem[count];
			for (int i = 0; i < count; i++)
			{
				this.items[i] = new ToolBarItem(this, ids[i]);
			}
			this.RecalcLayout();
		}
		bool IToolBar.HasItems
		{
			get
			{
				return this.items != null;
			}
		}
		ICommandCollection IToolBar.Commands
		{
			get
			{
				return this.commands;
			}
			set
			{
				this.commands = value;
				// Subscribing here routes changes in the collection to OnCommandChange.
				this.commands.CommandChange += new CommandEventHandler(this.OnCommandChange);
			}
		}
		bool IToolBar.Dirty
		{
			get
			{
				return (this.toolBarFlags & ToolBarFlags.Dirty) != 0;
			}
			set
			{
				if (value)
				{
					this.toolBarFlags |= ToolBarFlags.Dirty;
					return;
				}
				this.toolBarFlags &= ~ToolBarFlags.Dirty;
			}
		}
		ICollection IToolBar.Items
		{
			get
			{
				return this.items;
			}
		}
		private Font Font
		{
			get
			{
				// The collection's font wins; the ambient font is used only when it is null.
				Font font = this.commands.Font;
				if (font != null)
				{
					return font;
				}
				return base.Ambient.AmbientFont;
			}
		}
		private void SetItems(ToolBarItem[] newItems)
		{
			// Dirty makes Serialize persist the new array; null is accepted and clears the bar.
			this.toolBarFlags |= ToolBarFlags.Dirty;
			this.items = newItems;
			this.RecalcLayout();
			base.Repaint();
		}
		void IPainter.Paint(IGraphicsEx gx, Rectangle rect)
		{
			this.PaintBackgroundArea(gx, rect);
		}
		private CommandPaintFlags getPainterFlags(out CommandPaint commandPaint)
		{
			Color backColor = this.BackColor;
			// The background brush uses a shade computed from BackColor, not BackColor itself.
			AdornmentPainter.GetShadeColors(backColor, out backColor, out backColor);
			commandPaint.painterBack = this;
			commandPaint.brushBack = new SolidBrush(backColor);
			commandPaint.penSeparatorDark = null;
			commandPaint.penSeparatorLight = null;
			commandPaint.fontText = this.Font;
			commandPaint.xGapText = this.zeroSize.Width / 2;
			commandPaint.brushText = SystemBrushes.ControlText;
			commandPaint.brushTextDisabled = new SolidBrush(SystemColors.GrayText);
			commandPaint.cmdStyle = CommandStyles.None;
			commandPaint.imageGap = 0;
			if ((this.toolBarFlags & ToolBarFlags.TextOnly) != 0)
			{
				commandPaint.cmdStyle |= CommandStyles.ShowTextOnly;
			}
			// ComboEdit and Toolbar are always set; Horz is added only when the bar is not
			// vertical.
			CommandPaintFlags result = CommandPaintFlags.ComboEdit | CommandPaintFlags.Toolbar;
			if ((this.toolBarFlags & ToolBarFlags.Vertical) == 0)
			{
				result |= CommandPaintFlags.Horz;
			}
			return result;
		}
		private void CenterItems(ref Rectangle rect)
		{
			// Shrinks rect to the painter's SizeFull, centered across the bar's thickness and
			// offset along it by SizeGap; for example, a horizontal rect 28 high with
			// SizeFull.Height 22 gives offset 3, so rect.Y grows by 3.
			Size sizeFull = this.commands.Painter.SizeFull;
			Size sizeGap = this.commands.Painter.SizeGap;
			int offset;
			if ((this.toolBarFlags & ToolBarFlags.Vertical) != 0)
			{
				offset = (rect.Width - sizeFull.Width) / 2;
				rect.X += offset;
				rect.Y += sizeGap.Height;
			}
			else
			{
				offset = (rect.Height - sizeFull.Height) / 2;
				rect.X += sizeGap.Width;
				rect.Y += offset;
			}
			rect.Size = sizeFull;
		}
		private void RecalcLayout()
		{
			if (this.items == null)
			{
				return;
			}
			if (base.Ambient == null)
			{
				return;
			}
			this.lastRect = this.DisplayRectangle;
			// A zero-sized display rectangle leaves all previous item bounds unchanged.
			if (this.lastRect.Width == 0 || this.lastRect.Height == 0)
			{
				return;
			}
			// CenterItems writes its result back into lastRect, which OnMouseMove later uses.
			this.CenterItems(ref this.lastRect);
			Rectangle rectangle = this.lastRect;
			Graphics graphics = null;
			int separatorGap = this.commands.Painter.SeparatorGap;
			int selectorBox = this.commands.Painter.SelectorBox;
			bool textOnly = (this.toolBarFlags & ToolBarFlags.TextOnly) != 0;
			Font font = null;
			int textGap = 0;
			ToolBarItem[] items = this.items;
			for (int i = 0; i < items.Length; i++)
			{
				ToolBarItem toolBarItem = items[i];
				ICommand command = toolBarItem.Command;
				int size;
				if (command == null)
				{
					// A null command is a separator and takes the painter's SeparatorGap.
					size = separatorGap;
				}
				else
				{
					// In text-only mode the image index is forced to -1, yet a command with
					// PreferImage and no ShowTextOnly still takes the image path.
					int imageIndex = textOnly ? -1 : command.ImageIndex;
					bool useImage = (imageIndex != -1 || (command.Style & CommandStyles.PreferImage) != CommandStyles.None) && (command.Style & CommandStyles.ShowTextOnly) == CommandStyles.None;
					if (useImage)
					{
						// An image item spans the band's length in that direction, which after
						// CenterItems equals SizeFull.
						size = ((this.toolBarFlags & ToolBarFlags.Vertical) != 0) ? rectangle.Height : rectangle.Width;
					}
					else
					{
						// Graphics is created once, lazily, only if some item needs text
						// measurement; zeroSize is updated at the same time.
						if (graphics == null)
						{
							graphics = base.CreateGraphics().Graphics;
							font = this.Font;
							this.zeroSize = graphics.MeasureString(" ", font).ToSize();
							// The gap is the width of "W", halved unless text-only; for example,
							// 12 becomes 6 when images are shown.
							textGap = graphics.MeasureString("W", font).ToSize().Width;
							if (!textOnly)
							{
								textGap /= 2;
							}
						}
						if ((command.Style & CommandStyles.OwnerDraw) == CommandStyles.None)
						{
							size = graphics.MeasureString(command.Text, font).ToSize().Width + textGap;
						}
						else
						{
							// Owner-drawn items are sized by the collection's OnMeasureItem; with
							// ChildImage, the selected subcommand's id is measured instead.
							int id = command.ID;
							if ((command.Style & CommandStyles.ChildImage) != CommandStyles.None)
							{
								id = command.SubCommands[command.SubCommands.SelectedIndex];
							}
							MeasureItemCmdEventArgs measureArgs = new MeasureItemCmdEventArgs(graphics, font, id, 0);
							this.commands.OnMeasureItem(measureArgs);
							size = ((this.toolBarFlags & ToolBarFlags.Vertical) != 0) ? measureArgs.ItemHeight : measureArgs.ItemWidth;
						}
					}
					if ((command.Style & CommandStyles.Selector) != CommandStyles.None && !textOnly)
					{
						// Selector commands get room for the selector box except in text-only
						// mode.
						size += selectorBox;
					}
				}
				if ((this.toolBarFlags & ToolBarFlags.Vertical) != 0)
				{
					toolBarItem.bounds = new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, size);
					// Each item starts one pixel after the previous one; an item at Y 3 with size
					// 22 ends at Bottom 25, so the next starts at Y 26.
					rectangle.Y = toolBarItem.bounds.Bottom + 1;
				}
				else
				{
					toolBarItem.bounds = new Rectangle(rectangle.X, rectangle.Y, size, rectangle.Height);
					rectangle.X = toolBarItem.bounds.Right + 1;
				}
			}
			if (graphics != null)
			{
				graphics.Dispose();
			}
		}
		private void FillEmptyItems(ToolBarItem[] items, int start, int count)
		{
			for (int i = 0; i < count; i++)
			{
				// Placeholders with command id -1 fill slots that Insert leaves empty.
				items[start] = new ToolBarItem(this, -1);
				start++;
			}
		}
		private void InvalidateItem(int index)
		{
			ToolBarItem toolBarItem = this.items[index];
			Rectangle rectangle = toolBarItem.bounds;
			// Inflated by one pixel so the item's edge is repainted too.
			rectangle.Inflate(1, 1);
			base.Repaint(rectangle);
		}
		/// <summary>
		/// Returns the index of the item whose CommandIndex equals commandIndex. When SyncSelectors
		/// is set, it also returns a selector item whose subcommands contain subCommandId, putting
		/// that subcommand's position in subIndex. Items with CommandIndex -1 are skipped, and -1
		/// means no match.
		/// </summary>
		private int FindItem(int commandIndex, int subCommandId, out int subIndex)
		{
			subIndex = -1;
			if (this.items == null)
			{
				return -1;
			}
			int count = this.items.Length;
			bool syncSelectors = (this.toolBarFlags & ToolBarFlags.SyncSelectors) != 0;
			if (!syncSelectors)
			{
				subCommandId = -1;
			}
			for (int i = 0; i < count; i++)
			{
				int itemCommandIndex = this.items[i].CommandIndex;
				if (itemCommandIndex == -1)
				{
					continue;
				}
				if (itemCommandIndex == commandIndex)
				{
					return i;
				}
				if (!syncSelectors)
				{
					continue;
				}
				ICommand command = this.commands.GetCommandFromIndex(itemCommandIndex);
				if ((command.Style & CommandStyles.Selector) == CommandStyles.None)
				{
					continue;
				}
				int index = command.SubCommands.IndexOf(subCommandId);
				if (index != -1)
				{
					subIndex = index;
					return i;
				}
			}
			return -1;
		}
		private int HitTestItem(int mouseX, int mouseY)
		{
			// Assumes items is not null; OnMouseMove checks this before calling.
			int count = this.items.Length;
			bool vertical = (this.toolBarFlags & ToolBarFlags.Vertical) != 0;
			int position = vertical ? mouseY : mouseX;
			// With nothing hovered, every item is scanned in order.
			if (this.hilitedItem == -1)
			{
				for (int i = 0; i < count; i++)
				{
					if (this.items[i].bounds.Contains(mouseX, mouseY))
					{
						return i;
					}
				}
				return -1;
			}
			int index = this.hilitedItem;
			ToolBarItem toolBarItem = this.items[index];
			if (toolBarItem.bounds.Contains(mouseX, mouseY))
			{
				return index;
			}
			// Otherwise the search walks from the hovered item toward the pointer; for example,
			// horizontal bounds from 26 to 48 with mouse x 20 search backward.
			bool backward = vertical ? (position < toolBarItem.bounds.Top) : (position < toolBarItem.bounds.Left);
			while (true)
			{
				if (backward)
				{
					index--;
					if (index < 0)
					{
						return -1;
					}
				}
				else
				{
					index++;
					if (index >= count)
					{
						return -1;
					}
				}
				toolBarItem = this.items[index];
				if (toolBarItem.bounds.Contains(mouseX, mouseY))
				{
					return index;
				}
				if (backward)
				{
					// Once the pointer is beyond the item just passed, it lies in a gap, so there
					// is no hit.
					if (vertical ? (position >= toolBarItem.bounds.Bottom) : (position >= toolBarItem.bounds.Right))
					{
						return -1;
					}
				}
				else if (vertical ? (position < toolBarItem.bounds.Top) : (position < toolBarItem.bounds.Left))
				{
					return -1;
				}
			}
		}
		private void UpdateHilite(int oldItem, HiliteFlags oldHilite)
		{
			// Repaints the old and the new item only when the item or its hilite flags changed.
			if (this.hilitedItem == oldItem && this.hilite == oldHilite)
			{
				return;
			}
			if (this.hilitedItem != -1)
			{
				this.InvalidateItem(this.hilitedItem);
			}
			if (oldItem != -1)
			{
				this.InvalidateItem(oldItem);
			}
		}
		bool IDockableBarMouse.OnMouseMove(MouseEventArgs e)
		{
			int x = e.X;
			int y = e.Y;
			Rectangle displayRectangle = this.DisplayRectangle;
			// Unless an item is pushed, moves outside the display rectangle are not handled.
			if (this.pushedItem == -1 && !displayRectangle.Contains(x, y))
			{
				return false;
			}
			if (this.items == null)
			{
				return false;
			}
			bool inBand;
			if ((this.toolBarFlags & ToolBarFlags.Vertical) != 0)
			{
				inBand = x >= this.lastRect.Left && x < this.lastRect.Right;
			}
			else
			{
				// inBand tests only the band's thickness; position along the bar is settled by
				// HitTestItem.
				inBand = y >= this.lastRect.Top && y < this.lastRect.Bottom;
			}
			int previousHilitedItem = this.hilitedItem;
			HiliteFlags previousHilite = this.hilite;
			this.hilite = HiliteFlags.On;
			if (!inBand)
			{
				// Outside the band the pushed item, if any, stays hovered but loses Pushed, so
				// releasing the button won't run it.
				this.hilitedItem = this.pushedItem;
			}
			else if (this.pushedItem != -1)
			{
				ToolBarItem toolBarItem = this.items[this.pushedItem];
				if (toolBarItem.bounds.Contains(x, y))
				{
					// Pushed is kept only while the pointer is still over the pushed item.
					this.hilite |= HiliteFlags.Pushed;
				}
				this.hilitedItem = this.pushedItem;
			}
			else
			{
				this.hilitedItem = this.HitTestItem(x, y);
			}
			this.itemWithFocus = this.hilitedItem;
			if (this.hilitedItem != -1 && this.hilitedItem != this.pushedItem)
			{
				ICommand command = this.items[this.hilitedItem].Command;
				// Disabled commands are never highlighted, so OnMouseDown can't push them.
				if (command != null && !command.Enabled)
				{
					this.hilitedItem = -1;
				}
			}
			this.UpdateHilite(previousHilitedItem, previousHilite);
			return true;
		}
		bool IDockableBarMouse.OnMouseDown(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return false;
			}
			Rectangle displayRectangle = this.DisplayRectangle;
			if (!displayRectangle.Contains(e.X, e.Y))
			{
				return false;
			}
			// A press does nothing unless an earlier OnMouseMove set hilitedItem.
			if (this.hilitedItem == -1)
			{
				return false;
			}
			this.pushedItem = this.hilitedItem;
			this.hilite = (HiliteFlags.On | HiliteFlags.Pushed);
			this.InvalidateItem(this.hilitedItem);
			return true;
		}
		bool IDockableBarMouse.OnMouseUp(MouseEventArgs e)
		{
			// InCommand is set while PushCommand runs, so a mouse up arriving meanwhile is
			// ignored.
			if ((this.toolBarFlags & ToolBarFlags.InCommand) != 0)
			{
				return false;
			}
			if (this.pushedItem == -1)
			{
				return false;
			}
			// The command runs only when the button is released with Pushed still set, that is
			// over the pressed item.
			if ((this.hilite & HiliteFlags.Pushed) != HiliteFlags.None && this.hilitedItem != -1)
			{
				CommandMenuFlags commandMenuFlags = 0;
				ToolBarItem toolBarItem = this.items[this.hilitedItem];
				this.toolBarFlags |= ToolBarFlags.InCommand;
				if ((this.toolBarFlags & ToolBarFlags.TextOnly) != 0)
				{
					commandMenuFlags |= CommandMenuFlags.TopMenu;
				}
				// The command is anchored at the item's bottom-left corner; TopMenu is passed in
				// text-only mode.
				this.commands.PushCommand(base.Control, toolBarItem.CommandIndex, toolBarItem.Command, new Point(toolBarItem.bounds.Left, toolBarItem.bounds.Bottom), null, commandMenuFlags);
				this.InvalidateItem(this.hilitedItem);
				this.toolBarFlags &= ~ToolBarFlags.InCommand;
			}
			else if (this.hilitedItem != -1)
			{
				this.InvalidateItem(this.hilitedItem);
			}
			// Press and hover both reset, so the next move must hit-test again.
			this.pushedItem = -1;
			this.hilitedItem = -1;
			return true;
		}
		void IDockableBarMouse.OnMouseLeave()
		{
			// While a command runs, leaving keeps the item highlighted.
			if ((this.toolBarFlags & ToolBarFlags.InCommand) != 0)
			{
				return;
			}
			if (this.hilitedItem != -1)
			{
				this.InvalidateItem(this.hilitedItem);
				this.hilitedItem = -1;
			}
		}
		void IDockableBarMouse.OnMouseEnter()
		{
		}
		void IDockableBarMouse.OnMouseHover()
		{
		}
		void IDockableBarMouse.OnCancel()
		{
		}
		private void OnCommandChange(object sender, CommandsEventArgs e)
		{
			if (this.IgnoreLayout != 0)
			{
				return;
			}
			// nID -1 repaints the whole bar rather than single items.
			if (e.nID == -1)
			{
				base.Repaint();
				return;
			}
			bool syncSelectors = (this.toolBarFlags & ToolBarFlags.SyncSelectors) != 0;
			// Changes raised by this bar's own control are ignored unless SyncSelectors is set.
			bool fromThis = (object)this == (object)e.control;
			if (!fromThis || syncSelectors)
			{
				int subIndex;
				int index = this.FindItem(e.nPos, e.nID, out subIndex);
				if (index != -1)
				{
					if (syncSelectors)
					{
						ICommand command = this.items[index].Command;
						// A matching selector takes the new subcommand selection; a plain item
						// matched by this bar's own change returns without repainting.
						if ((command.Style & CommandStyles.Selector) != CommandStyles.None && subIndex >= 0)
						{
							this.SelectSubCommand(command, subIndex);
						}
						else if (fromThis)
						{
							return;
						}
					}
					this.InvalidateItem(index);
				}
			}
			// A second item described by nPos2 and nID2 is repainted as well, if found.
			if (e.nID2 != -1)
			{
				int subIndex2;
				int index2 = this.FindItem(e.nPos2, e.nID2, out subIndex2);
				if (index2 != -1)
				{
					this.InvalidateItem(index2);
				}
			}
		}
		protected override DockBorder DefaultDockBorder
		{
			get
			{
				return DockBorder.None;
			}
		}
		protected override DockArea DefaultDock
		{
			get
			{
				return DockArea.Top;
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int Length
		{
			get
			{
				return this.items == null ? 0 : this.items.Length;
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ShowImages
		{
			get
			{
				return (this.toolBarFlags & ToolBarFlags.TextOnly) == 0;
			}
			// Only the flag changes; item sizes follow at the next RecalcLayout.
			set
			{
				if (value)
				{
					this.toolBarFlags &= ~ToolBarFlags.TextOnly;
					return;
				}
				this.toolBarFlags |= ToolBarFlags.TextOnly;
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ToolBarItem this[int n]
		{
			get
			{
				return this.items[n];
			}
			set
			{
				// Needs an existing array; the new item is laid out and marked for persisting.
				this.items[n] = value;
				value.ToolBar = this;
				this.RecalcLayout();
				this.toolBarFlags |= ToolBarFlags.Dirty;
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public CommandCollection Commands
		{
			get
			{
				// Null when the collection is not a CommandCollection.
				return this.commands as CommandCollection;
			}
		}
		public void Clear()
		{
			this.SetItems(null);
		}
		public void RemoveAt(int position, int count)
		{
			// Needs items to be non-null; a position at or past the end does nothing.
			int length = this.items.Length;
			if (position >= length)
			{
				return;
			}
			int end = position + count;
			if (end > length)
			{
				end = length;
			}
			// Count is clamped to the end; length 5, position 3 and count 4 give end 5, count 2
			// and a new length of 3.
			count = end - position;
			ToolBarItem[] newItems = new ToolBarItem[length - count];
			Array.Copy(this.items, 0, newItems, 0, position);
			Array.Copy(this.items, end, newItems, position, length - end);
			this.SetItems(newItems);
		}
		public void RemoveAt(int position)
		{
			this.RemoveAt(position, 1);
		}
		public void Insert(int position, ToolBarItem item)
		{
			item.ToolBar = this;
			// On an empty bar the array is padded with placeholders; Insert(2, item) gives two
			// placeholders, then the item.
			if (this.items == null)
			{
				this.items = new ToolBarItem[position + 1];
				this.FillEmptyItems(this.items, 0, position + 1);
				this.items[position] = item;
				this.SetItems(this.items);
				return;
			}
			int length = this.items.Length;
			// Positions past the end append.
			position = Math.Min(position, length);
			ToolBarItem[] newItems = new ToolBarItem[length + 1];
			Array.Copy(this.items, 0, newItems, 0, position);
			if (position < length)
			{
				Array.Copy(this.items, position, newItems, position + 1, length - position);
			}
			newItems[position] = item;
			item.ToolBar = this;
			this.SetItems(newItems);
		}
		public int FindCommand(CommandId id)
		{
			return this.FindCommand((int)id);
		}
		/// <summary>
		/// Matches on CommandId, not CommandIndex, and returns the first matching position, or -1.
		/// </summary>
		public int FindCommand(int id)
		{
			if (this.items == null)
			{
				return -1;
			}
			int index = 0;
			ToolBarItem[] items = this.items;
			for (int i = 0; i < items.Length; i++)
			{
				ToolBarItem toolBarItem = items[i];
				if (toolBarItem.CommandId == id)
				{
					return index;
				}
				index++;
			}
			return -1;
		}
	}
}
