/*
 * Represents one toolbar button bound to a command by its ID. When the item has no owning toolbar,
 * commandIndex holds the raw command ID. Once an owner is set, it holds the index in the owner's
 * command collection, and command holds the resolved command. Assigning ToolBar re-runs the
 * CommandId setter, which resolves the command against the new owner. For selector commands, that
 * setter also syncs the sub-command selection.
 */
namespace DravoTec.WinForms
{
    using DravoTec.WinForms.Internal;
    using DravoTec.WinForms.Adornments;
    using System.Drawing;

    public sealed class ToolBarItem : IPersistable
	{
        /// <summary>
        /// Holds a raw ID while the item is unbound and a collection index once it is bound, so
        /// CommandIndex means different things in the two states.
        /// </summary>
        int commandIndex;
        ToolBar owner;
        ICommand command;

        public ToolBarItem()
        {
        }

        public ToolBarItem(int commandId)
        {
            commandIndex = commandId;
        }

        public ToolBarItem(CommandId commandId)
            : this((int)commandId)
        {
        }

        internal ToolBarItem(ToolBar toolBar)
        {
            owner = toolBar;
        }

        internal ToolBarItem(ToolBar toolBar, int commandId) : this(toolBar)
        {
            CommandId = commandId;
        }


        #region IPersistable Members

        void IPersistable.Serialize(bool storing, IPersistBase persist)
        {
            // On load an absent entry reads as 0, which is then assigned through CommandId. On
            // save an item with no resolved command is written as -1.
            int id = 0;

            if (!storing)
            {
                persist.Serialize("Cmd", ref id, 0);
                CommandId = id;
            }
            else
            {
                if (command != null)
                    id = command.ID;
                else
                    id = -1;
                persist.Serialize("Cmd", ref id, 0);
            }
        }

        #endregion

        internal int CommandIndex
        {
            get
            {
                return commandIndex;
            }
        }

        internal ICommand Command
        {
            get { return command; }
        }

        internal ToolBar ToolBar
        {
            get
            {
                return owner;
            }
            set
            {
                // The ID is captured before the owner changes: it comes from the bound command, or
                // from commandIndex when the item is not yet bound, where that field holds the raw
                // ID.
                if (owner != value)
                {
                    int id = command != null ? command.ID : commandIndex;
                    owner = value;
                    CommandId = id; // Rebinds
                }
            }
        }

        /// <summary>
        /// Returns -1 whenever no command is resolved, including on an item that has no owner and
        /// only holds a raw ID.
        /// </summary>
        public int CommandId
        {
            get
            {
                if (command != null)
                    return command.ID;
                else
                    return -1;
            }
            set
            {
                int i, toolBarItemsCount;
                ISubCommandList toolBarItems;
                ICommand subCommand;
                ICommandCollection commands;

                // Assigning -1 unbinds the item. Without an owner the ID is only stored for later
                // binding, and nothing is repainted.
                if (value != -1)
                {                    
                    if (owner != null)
                    {
                        commands = ((IToolBar)owner).Commands;
                        commandIndex = commands.GetCommandIndexFromID(value);
                        command = commands.GetCommandFromIndex(commandIndex);
                    }
                    else
                    {
                        commandIndex = value;
                        return;
                    }
                }
                else
                {
                    commandIndex = -1;
                    command = null;
                    return;
                }
                if (command != null)
                {
                    // For selector commands, the owner is asked to lay out again. A virtual list
                    // selects its first entry. Otherwise each sub-command is resolved through the
                    // owner's collection, and SelectSubCommand is called for every checked one, in
                    // order.
                    if ((command.Style & CommandStyles.Selector) != 0)
                    {
                        toolBarItems = command.SubCommands;
                        owner.RequestLayout();
                        if ((command.Style & CommandStyles.VirtualList) != 0)
                        {
                            toolBarItems.SelectedIndex = 0;
                        }
                        else
                        {
                            toolBarItemsCount = toolBarItems.Count;
                            for (i = 0; i < toolBarItemsCount; i++)
                            {
                                subCommand = commands[toolBarItems[i]];
                                if (subCommand.Checked)
                                    owner.SelectSubCommand(command, i);
                            }
                        }
                    }
                }                
                owner.Repaint();
            }
        }

        internal Rectangle bounds;
    }
}
