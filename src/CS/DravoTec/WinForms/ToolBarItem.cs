namespace DravoTec.WinForms
{
    using DravoTec.WinForms.Internal;
    using DravoTec.WinForms.Adornments;
    using System.Drawing;

    public sealed class ToolBarItem : IPersistable
	{
        int __commandID;
        ToolBar __toolBar;
        ICommand __command;

        public ToolBarItem()
        {
        }

        public ToolBarItem(int commandId)
        {
            __commandID = commandId;
        }

        public ToolBarItem(CommandId commandId)
            : this((int)commandId)
        {
        }

        internal ToolBarItem(ToolBar toolBar)
        {
            __toolBar = toolBar;
        }

        internal ToolBarItem(ToolBar toolBar, int commandId) : this(toolBar)
        {
            CommandId = commandId;
        }


        #region IPersistable Members

        void IPersistable.Serialize(bool storing, IPersistBase persist)
        {
            int __cmd = 0;

            if (!storing)
            {
                persist.Serialize("Cmd", ref __cmd, 0);
                CommandId = __cmd;
            }
            else
            {
                if (__command != null)
                    __cmd = __command.ID;
                else
                    __cmd = -1;
                persist.Serialize("Cmd", ref __cmd, 0);
            }
        }

        #endregion

        internal int CommandIndex
        {
            get
            {
                return __commandID;
            }
        }

        internal ICommand Command
        {
            get { return __command; }
        }

        internal ToolBar ToolBar
        {
            get
            {
                return __toolBar;
            }
            set
            {
                if (__toolBar != value)
                {
                    int __id = __command != null ? __command.ID : __commandID;
                    __toolBar = value;
                    CommandId = __id; // Rebinds
                }
            }
        }

        public int CommandId
        {
            get
            {
                if (__command != null)
                    return __command.ID;
                else
                    return -1;
            }
            set
            {
                int i, toolBarItemsCount;
                ISubCommandList toolBarItems;
                ICommand subCommand;
                ICommandCollection commands;

                if (value != -1)
                {                    
                    if (__toolBar != null)
                    {
                        commands = ((IToolBar)__toolBar).Commands;
                        __commandID = commands.GetCommandIndexFromID(value);
                        __command = commands.GetCommandFromIndex(__commandID);
                    }
                    else
                    {
                        __commandID = value;
                        return;
                    }
                }
                else
                {
                    __commandID = -1;
                    __command = null;
                    return;
                }
                if (__command != null)
                {
                    if ((__command.Style & CommandStyles.Selector) != 0)
                    {
                        toolBarItems = __command.SubCommands;
                        __toolBar.RequestLayout();
                        if ((__command.Style & CommandStyles.VirtualList) != 0)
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
                                    __toolBar.SelectSubCommand(__command, i);
                            }
                        }
                    }
                }                
                __toolBar.Repaint();
            }
        }

        internal Rectangle bounds;
    }
}
