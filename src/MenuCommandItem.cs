/*
 * Builds owner-drawn WinForms menu items from a command collection, turning a parent command's
 * sub-command list into a grid of menu items. BuildMenuItems creates one CommandItemInfo per call
 * and shares it with every item it adds. Each item's constructor resolves its command and, if that
 * command has sub-commands, calls BuildMenuItems again to fill its own submenu. Measuring and
 * drawing are passed to the collection's Painter with the shared paint flags. A click goes to
 * PushCommand when there is no click handler, and otherwise to the handler with arguments built
 * from the item's command.
 */
using System;
using System.Windows.Forms;
using DravoTec.WinForms;

namespace DravoTec.WinForms
{
    sealed class MenuCommandItem : System.Windows.Forms.MenuItem
    {
        /// <summary>
        /// Null for empty grid cells; for VirtualList items this holds the parent command, not a
        /// child.
        /// </summary>
        DravoTec.WinForms.Internal.ICommand command;
        /// <summary>
        /// Index into the collection, the raw list entry for VirtualList items, or -1 for an empty
        /// cell.
        /// </summary>
        int commandIndex;
        CommandItemInfo info;
        /// <summary>
        /// A non-zero value adds IndentText to the paint flags when measuring and drawing.
        /// </summary>
        int indent;

        /// <summary>
        /// The meaning of index depends on the case: -1 is an empty cell, a VirtualList entry is
        /// kept raw, it is a collection index when command is given, and otherwise it is an ID
        /// resolved through the collection.
        /// </summary>
        internal MenuCommandItem(DravoTec.WinForms.Internal.ICommandCollection commands, CommandItemInfo info, DravoTec.WinForms.Internal.ICommand command, int index)
        {
            this.info = info;
            base.OwnerDraw = true;
            // Empty cells stay disabled and get no command, so no submenu is built for them.
            if (index == -1)
            {
                this.commandIndex = -1;
                this.Enabled = false;
                return;
            }
            else if ((info.Style & CommandStyles.VirtualList) != 0)
            {
                this.commandIndex = index;
                this.command = info.Command;
                return;
            }
            else if (command != null)
            {
                this.commandIndex = index;
                this.command = command;
            }
            else
            {
                this.commandIndex = commands.GetCommandIndexFromID(index);
                this.command = commands.GetCommandFromIndex(this.commandIndex);
            }
            this.Enabled = this.command.Enabled;
            DravoTec.WinForms.Internal.ISubCommandList subCommands = this.command.SubCommands;
            // This recursion builds nested submenus to any depth the sub-command lists reach.
            if (subCommands != null && subCommands.Count > 0)
            {
                BuildMenuItems(commands, this.command, this, info.ClickHandler, info.ExternalHandler, info.SecondaryHandler, info.UiObject);
            }
        }

        internal static void BuildMenuItems(DravoTec.WinForms.Internal.ICommandCollection commands, DravoTec.WinForms.Internal.ICommand parent, Menu menu, DravoTec.WinForms.Internal.CommandEventHandler clickHandler, bool externalHandler, DravoTec.WinForms.Internal.CommandEventHandler secondaryHandler, DravoTec.WinForms.Internal.IUIObject uiObject)
        {
            MenuCommandItem item = null;
            System.Windows.Forms.Menu.MenuItemCollection items = menu.MenuItems;
            int position = 0;
            DravoTec.WinForms.Internal.CommandsEventArgs query;
            int width, height;
            bool useBreaks;
            int index = 0;
            CommandItemInfo info = new CommandItemInfo(commands, parent, clickHandler, externalHandler, secondaryHandler, uiObject);
            int indent = 0;
            Command subCommand = null;
            DravoTec.WinForms.Internal.ISubCommandList subCommands = info.Command.SubCommands;
            int count = subCommands.Count;
            bool transposed = (info.Style & CommandStyles.Transposed) != 0;
            // Without PreferImage all items go in one line of count cells with no breaks.
            if ((info.Style & CommandStyles.PreferImage) == 0)
            {
                useBreaks = false;
                width = count;
                height = 1;
            }
            else
            {
                query = new DravoTec.WinForms.Internal.CommandsEventArgs(info.Command.ID, -1);
                query.nNotify = DravoTec.WinForms.Internal.CommandEventNotify.Click;
                if (secondaryHandler != null)
                {
                    secondaryHandler(null, query);
                }
                // An empty size from the secondary handler means the grid shape falls back to
                // IntegerSqrtBounds on the item count.
                if (!query.size.IsEmpty)
                {
                    width = query.size.Width;
                    height = query.size.Height;
                }
                else
                {
                    GeometryHelper.IntegerSqrtBounds(count, out width, out height);
                }
                useBreaks = true;
            }
            int slot = 0, line = 0;
            // The grid can have more cells than sub-commands; the extra cells get id -1 and become
            // disabled placeholders.
            int total = width * height;
            for (position = 0; position < total; position++)
            {
                int listIndex = transposed ? slot * height + line : position;
                int id = listIndex < count ? subCommands[listIndex] : -1;
                if (id == -1 || (info.Style & CommandStyles.VirtualList) != 0)
                {
                    subCommand = null;
                    index = id;
                }
                else
                {
                    index = commands.GetCommandIndexFromID(id);
                    subCommand = commands.GetCommandFromIndex(index);
                    // A SmartList command with exactly one child is replaced by that child; its ID
                    // is passed with a null command so the constructor resolves it.
                    if ((subCommand.Style & CommandStyles.SmartList) != 0 && subCommand.SubCommands.Count == 1)
                    {
                        index = subCommand.SubCommands[0];
                        subCommand = null;
                    }
                }
                item = new MenuCommandItem(commands, info, subCommand, index);
                item.indent = indent;
                // The first item of each line gets Break, which starts a new column in the menu
                // and so turns each grid line into a column.
                if (useBreaks && slot == 0)
                {
                    item.Break = true;
                }
                items.Add(item);
                slot++;
                if (slot == width)
                {
                    slot = 0;
                    line++;
                }
            }
        }

        internal static void SyncPainter(DravoTec.WinForms.Internal.ICommandCollection commands, CommandStyles style)
        {
            commands.Painter.SyncSystem(true, style);
        }

        /// <summary>
        /// Drawing uses the item's own command and index, not the owner-draw target that measuring
        /// uses.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            DravoTec.WinForms.Internal.CommandPaintFlags flags = this.info.PaintFlags;
            if (this.indent != 0)
            {
                flags |= DravoTec.WinForms.Internal.CommandPaintFlags.IndentText;
            }
            this.info.Collection.Painter.OnDrawItem(this.info.Collection, AdornmentPainter.CreateDrawItemArgs(e, null, this.commandIndex), flags, this.command, this.commandIndex);
        }

        void GetPaintTarget(out DravoTec.WinForms.Internal.ICommand target, out int targetIndex)
        {
            // Owner-draw settings measure against the parent command and its ID instead of the
            // item's own command.
            if (this.info.IsOwnerDraw)
            {
                target = this.info.Command;
                targetIndex = this.info.CommandId;
            }
            else
            {
                target = this.command;
                targetIndex = this.commandIndex;
            }
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            DravoTec.WinForms.Internal.ICommand target;
            int targetIndex;
            this.GetPaintTarget(out target, out targetIndex);
            DravoTec.WinForms.Internal.MeasureItemCmdEventArgs measure = AdornmentPainter.CreateMeasureItemArgs(e, null, targetIndex, e.Index);
            DravoTec.WinForms.Internal.CommandPaintFlags flags = this.info.PaintFlags;
            if (this.indent != 0)
            {
                flags |= DravoTec.WinForms.Internal.CommandPaintFlags.IndentText;
            }
            this.info.Collection.Painter.OnMeasureItem(this.info.Collection, measure, flags, target, targetIndex);
            e.ItemWidth = measure.ItemWidth;
            e.ItemHeight = measure.ItemHeight;
        }

        protected override void OnClick(EventArgs e)
        {
            int index = this.commandIndex;
            // VirtualList entries are negated before they reach PushCommand or ProcessPush, so
            // entry 5 is pushed as -5.
            if ((this.info.Style & CommandStyles.VirtualList) != 0)
            {
                index = -index;
            }
            if (this.info.ClickHandler == null)
            {
                this.info.Collection.PushCommand(null, index, this.command, true, this.info.UiObject);
                return;
            }
            DravoTec.WinForms.Internal.CommandsEventArgs args;
            object sender;
            // Without an external handler, the arguments carry the un-negated commandIndex and the
            // sender is null.
            if (!this.info.ExternalHandler)
            {
                args = new DravoTec.WinForms.Internal.CommandsEventArgs(null, this.command.ID, this.commandIndex, -1, -1);
                sender = null;
            }
            else
            {
                int state;
                int result = this.info.Collection.ProcessPush(this, index, this.command, out state);
                DravoTec.WinForms.Internal.ISubCommandList subCommands = this.command.SubCommands;
                // Commands with sub-commands report their ID with the ProcessPush result; leaf
                // commands report the result with its output state.
                if (subCommands != null && subCommands.Count != 0)
                {
                    args = new DravoTec.WinForms.Internal.CommandsEventArgs(this.command.ID, result);
                }
                else
                {
                    args = new DravoTec.WinForms.Internal.CommandsEventArgs(result, state);
                }
                // An external handler receives the control the owning context menu was opened on.
                sender = this.GetContextMenu().SourceControl;
            }
            args.uiObject = this.info.UiObject;
            this.info.ClickHandler(sender, args);
        }
    }
}
