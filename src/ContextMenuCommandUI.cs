/*
 * Builds a WinForms context menu from a command collection and shows it at a point on the sender
 * control, reporting the system menu font and check size for measuring. Before items are built,
 * the shared menu painter is synced to the current command's style. CommandItemInfo holds one
 * item's command, style, handlers and owner, plus paint flags derived from that style.
 */
using System.Drawing;
using Microsoft.Win32;
using System.Resources;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	#region # ContextMenuCommandUI
	
	sealed class ContextMenuCommandUI : ICommandUI
	{
		private static System.Windows.Forms.ContextMenu GetWinMenu(ICommandCollection commands, ICommand current, CommandEventHandler command, CommandMenuFlags commandMenuFlags, CommandEventHandler update, IUIObject owner)
		{
			System.Windows.Forms.ContextMenu menu = new System.Windows.Forms.ContextMenu();
			MenuCommandItem.SyncPainter(commands, current.Style);
			// The ExternalHandler bit of the flags is reduced to a bool before being handed to
			// item building.
			MenuCommandItem.BuildMenuItems(commands, current, menu, command, (commandMenuFlags & CommandMenuFlags.ExternalHandler) != 0, update, owner);
			return menu;
		}

		void ICommandUI.ShowMenu(object sender, Point location, ICommandCollection commands, ICommand current, CommandEventHandler command, CommandMenuFlags commandMenuFlags, CommandEventHandler updateCommand, IUIObject owner)
		{
			var menu = GetWinMenu(commands, current, command, commandMenuFlags, updateCommand, owner);
			// The sender is cast with as, so a sender that is not a Control reaches Show as null.
			menu.Show(sender as System.Windows.Forms.Control, location);
		}

		System.Drawing.Font ICommandUI.MenuFont
		{
			get
			{
				return System.Windows.Forms.SystemInformation.MenuFont;
			}
		}

		System.Drawing.Size ICommandUI.MenuCheckSize
		{
			get
			{
				return System.Windows.Forms.SystemInformation.MenuCheckSize;
			}
		}

		bool ICommandUI.IsClient
		{
			get
			{
				return true;
			}
		}
	}
	#endregion

	/// <exclude/>
	sealed class CommandItemInfo
	{
		internal CommandStyles Style;
		internal ICommandCollection Collection;
		internal CommandPaintFlags PaintFlags;
		internal ICommand Command;
		internal CommandEventHandler ClickHandler;
		internal CommandEventHandler SecondaryHandler;
		internal int CommandId;
		internal bool IsOwnerDraw;
		internal bool ExternalHandler;
		internal IUIObject UiObject;

		public CommandItemInfo(ICommandCollection commands, ICommand selected, CommandEventHandler eventHandler, bool bExternalHandler, CommandEventHandler updateHandler, IUIObject owner)
		{
			this.Collection = commands;
			this.Command = selected;
			this.Style = selected.Style;
			this.ClickHandler = eventHandler;
			this.SecondaryHandler = updateHandler;
			this.CommandId = selected.ID;
			this.IsOwnerDraw = (Style & CommandStyles.OwnerDraw) != 0;
			this.ExternalHandler = bExternalHandler;
			this.UiObject = owner;

			// Each item starts from these four flags; the steps below only add to them or clear
			// NoText.
			this.PaintFlags =	CommandPaintFlags.List |
				CommandPaintFlags.NoSelector |
				CommandPaintFlags.MenuBar |
				CommandPaintFlags.Text;

			// Virtual-list items drop images and are forced to owner-draw even without the
			// OwnerDraw style; all other items get ComboEdit.
			if ((Style & CommandStyles.VirtualList) != 0)
			{
				PaintFlags |= CommandPaintFlags.NoImage;
				IsOwnerDraw = true;
			}
			else
				PaintFlags |= CommandPaintFlags.ComboEdit;

			// NoListSel is set only when a click handler is given.
			if (eventHandler != null)
				PaintFlags |= CommandPaintFlags.NoListSel;

			// PreferImage adds MenuFixes and clears NoText, so the item keeps its text.
			if ((Style & CommandStyles.PreferImage) != 0)
			{
				PaintFlags |= CommandPaintFlags.MenuFixes;
				PaintFlags &= ~CommandPaintFlags.NoText;
			}
		}
	}
}
