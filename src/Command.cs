using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	// ------------------------------------------------------------
	sealed class CommandCollectionEnumerator : IEnumerator
	{
		int pos;
		CommandCollection cmds;

		public CommandCollectionEnumerator(CommandCollection cmds)
		{
			this.cmds = cmds;
			this.pos = -1;
		}

		object IEnumerator.Current {
			get { return this.cmds.GetCommandByIndex(this.pos); }
		}

		public bool MoveNext()
		{
			this.pos++;
			return (pos < this.cmds.Count);
		}

		public void Reset()
		{
			this.pos = -1;
		}
	}

	/// <summary>
	/// Represents a command.
	/// </summary>
	public sealed class Command : Internal.ICommand, Internal.IPersistable
	{
		string text;

		int imageIndex, pos, id, parentIndex;
		Internal.CommandStates state;
		SubCommandCollection subCommands = null;
		CommandStyles style;

		CommandCollection cmds;
		string script;
		bool _generatePostBack;

		public Command(int id)
		{
			this.id = id;
		}

		internal Command(CommandCollection cmds, int pos, int id)
		{
			this.cmds = cmds;
			this.pos = pos;
			this.id = id;
		}

		internal Command(CommandCollection cmds)
		{
			this.cmds = cmds;
		}

		internal Command(CommandCollection cmds, ref Internal.ResourceBundle file, int pos, int index, int baseId, int scale)
		{
			this.cmds = cmds;

			this.pos = pos;
			this.id = baseId + index;

			file.Buffer.Position = 4 + index * 4 * 4;

			this.imageIndex = file.Reader.ReadInt32();
			if (this.imageIndex != -1)
			{
				this.imageIndex += scale;
			}

			this.style = (CommandStyles)file.Reader.ReadInt32();
			int ptr = file.Reader.ReadInt32();

			int count = file.Reader.ReadInt32();
			if (count != 0)
			{
				if ((this.style & CommandStyles.SelectorChild) != 0)
				{
					this.parentIndex = count;
				}
				else if (count >= 0)
				{
					subCommands = SubCommands;
					file.Buffer.Position = ptr;

					for (int i = 0; i < count; i++)
					{
						int id = file.Reader.ReadInt32();
						if (id != -1)
						{
							id += baseId;
						}
						subCommands.SetCommandId(i, id);
					}
				}
				else
					SubCommands.SetVirtualCount(-count);
			}

			this.text = file.Resources.GetString(index.ToString(this.cmds.Culture));
		}

		// ------------------------------------------------------------
		#region Interface IPersistable
		void Internal.IPersistable.Serialize(bool bWriting, IPersistBase persist)
		{
			persist.Serialize("Pos", ref this.pos, 0);

			if (this.pos <= 0)
				return;

			persist.Serialize("ID", ref this.id, 0);
			persist.Serialize("Text", ref this.text);
			persist.Serialize("Picture", ref this.imageIndex, 0);
			persist.Serialize("Script", ref this.script);

			this.state = (Internal.CommandStates)persist.Serialize("State", (Enum)this.state, Internal.CommandStates.Normal);
			this.style = (CommandStyles)persist.Serialize("Style", (Enum)this.style, CommandStyles.None);
			this.subCommands = (SubCommandCollection) persist.Serialize("SubCommands", subCommands, "SubCommandCollection");

			if (persist.FileVersion >= 2)
				persist.Serialize("GeneratePostBack", ref this._generatePostBack, false);

			if (!bWriting && this.subCommands != null)
			{
				this.subCommands.Commands = this.cmds;
				this.subCommands.CommandId = this.id;
			}
		}

		// ------------------------------------------------------------
		internal void Attach(CommandCollection cmds, int pos)
		{
			this.pos = pos;
			this.cmds = cmds;

			UpdateState(Internal.CommandStates.Normal);

			if (Checked)
			{
				int result;
				this.cmds.PushCommandTree(null, this.pos, this, out result);
			}
		}

		// ------------------------------------------------------------
		internal void UpdateState(Internal.CommandStates flags)
		{
			if (this.cmds != null && this.cmds.CheckIndexState(this.id))
				this.state |= flags | Internal.CommandStates.DirtyState;
		}

		#endregion

		#region Interface Internal.ICommand
		Internal.CommandStates Internal.ICommand.State {
			get {
				return this.state;
			}

			set {
				this.state = value;
			}
		}

		Internal.ISubCommandList Internal.ICommand.SubCommands
		{
			get { return this.subCommands; }
		}

		Internal.ICommandCollection Internal.ICommand.Commands
		{
			get { return this.cmds; }
		}

		int Internal.ICommand.ParentIndex
		{
			get { return this.parentIndex; }
			set { this.parentIndex = value; }
		}

		int Internal.ICommand.Position {
			get { return this.pos; }
		}

		int Internal.ICommand.ImageIndex {
			get { return this.imageIndex; }
			set	{ this.imageIndex = value; }
		}

		string Internal.ICommand.Text
		{
			get { return this.text; }
			set { this.text = value; }
		}
		#endregion

		/// <summary> Returns a string that represents the current object.</summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			return this.text;
		}

		// ------------------------------------------------------------
		/// <summary>
		/// Gets or sets a value indicating whether the command is enabled or disabled.
		/// </summary>
		/// <value>true if the command is enabled, otherwise false</value>
		public bool Enabled {
			get { return ((this.state & Internal.CommandStates.CommandDisabled) == 0); }
			set {
				if (!value)
				{
					if ((this.state & Internal.CommandStates.CommandDisabled) != 0)
						return;
					this.state |= Internal.CommandStates.CommandDisabled;
				}
				else
				{
					if ((this.state & Internal.CommandStates.CommandDisabled) == 0)
						return;
					this.state &= ~Internal.CommandStates.CommandDisabled;
				}

				if (this.cmds != null)
					((Internal.ICommandCollection)this.cmds).OnCommandChange(this, this.pos, this.id, -1, -1);
			}
		}

		// ------------------------------------------------------------
		/// <summary>
		/// Gets or sets a value indicating whether the command is checked.
		/// </summary>
		/// <value>true if the command is checked, otherwise false</value>
		public bool Checked {
			get {	return ((this.state & Internal.CommandStates.Checked) != 0); }
			set {
				if (value)
				{
					if ((this.state & Internal.CommandStates.Checked) != 0)
						return;
				}
				else
				{
					if ((this.state & Internal.CommandStates.Checked) == 0)
						return;
				}

				if (this.cmds != null)
				{
					int result;
					this.cmds.PushCommandTree(null, this.pos, this, out result);
				}
				if (this.Checked != value)
					this.state ^= Internal.CommandStates.Checked;
			}
		}

		/// <summary>
		/// Unique command id. Unlike the index of the command, this value is pernament.
		/// </summary>
		public int ID
		{
			get { return this.id; }
		}

		/// <summary>
		/// Gets or sets the index for the image to display on the tab.
		/// </summary>
		public int ImageIndex
		{
			get { return this.imageIndex; }

			set {
				this.imageIndex = value;
				UpdateState(Internal.CommandStates.Normal);
			}
		}

		/// <summary>
		/// Gets or sets the text displayed on the tab. An ampersand (&amp;) in the Text property of a ToolBarButton sets the next character in the string as the accelerator key. Use a double ampersand (&amp;&amp;) to override this functionality and display an ampersand on the tab.
		/// </summary>
		public string Text {
			get { return this.text; }

			set {
				this.text = value;
				UpdateState(Internal.CommandStates.Normal);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the appearance of the button, and determines if the button works like a push button or a check button.
		/// </summary>
		public CommandStyles Style
		{
			get { return this.style; }
			set {
				this.style = value;
				UpdateState(Internal.CommandStates.Normal);
			}
		}

		/// <summary>
		/// Gets or sets a value indicating the command created together with combo boxes, tree boxes, tag boxes, buttons,
		/// list boxes and other types of user input.
		/// </summary>
		public SubCommandCollection SubCommands {
			get {
				if (this.subCommands == null)
				{
					this.subCommands = new SubCommandCollection(this.id, this.cmds);
				}
				return this.subCommands;
			}
		}

		/// <summary>
		/// True if the command is predefined.
		/// </summary>
		public bool Predefined {
			get { return this.cmds == null || this.cmds.IsIdInRange(this.id); }
		}
	}

	// ------------------------------------------------------------
	public sealed class SubCommandCollection : Internal.ISubCommandList, Internal.IPersistable, ICollection
	{
		ArrayList itemsList;

		int selected;
		int virtualCount;
		CommandCollection commands;

		internal CommandCollection Commands {
			get { return this.commands; }
			set { this.commands = value; }
		}

		int commandId;
		internal int CommandId {
			get { return this.commandId; }
			set { this.commandId = value; }
		}

		// ------------------------------------------------------------
		#region Interface IPersistable

		// ------------------------------------------------------------
		void Internal.IPersistable.Serialize(bool bWriting, IPersistBase persist)
		{
			persist.Serialize("VirtualCount", ref this.virtualCount, -1);
			if (bWriting)
			{
				int[] tmp = (int[])this.itemsList.ToArray(typeof(int));
				persist.Serialize("Items", tmp, null, Internal.ObjFlags.NoCreate);
			}
			else
			{
				int[] tmp = (int[])persist.Serialize("Items", null, null, Internal.ObjFlags.NoCreate);
				this.itemsList.AddRange(tmp);
			}
		}

		#endregion

		// ------------------------------------------------------------
		/// <summary>
		/// Constructor.
		/// </summary>
		public SubCommandCollection()
		{
			this.itemsList = new ArrayList();
			this.selected = -1;
			this.virtualCount = -1;
		}

		internal SubCommandCollection(int commandId, CommandCollection commands)
			: this()
		{
			this.commands = commands;
			this.commandId = commandId;
		}

		private int VirtualCount
		{
			get {
				Internal.CommandsEventArgs args = new Internal.CommandsEventArgs(commandId, virtualCount);
				args.nNotify = Internal.CommandEventNotify.Count;
				commands.RaiseCommandEvent(args);

				virtualCount = args.nID2;
				return args.nID2;
			}
		}

		int Internal.ISubCommandList.VirtualCount
		{
			get { return this.virtualCount; }
		}

		internal void SetCommandId(int index, int commandId)
		{
			if (index < itemsList.Count)
			{
				itemsList[index] = commandId;
			}
			else
			{
				itemsList.Insert( index, commandId );
			}
		}

		internal void SetVirtualCount(int count)
		{
			virtualCount = count;
			itemsList.Clear();
			selected = 0;
		}

		void UpdateAll()
		{
			if (commands == null)
				return;

			Command cmd = commands[commandId];
			cmd.UpdateState(Internal.CommandStates.DirtyCommand);
		}

		void UpdateCommand(int commandId)
		{
			if (commandId == -1)
				return;

			Command parent = commands[this.commandId];
			if ((parent.Style & CommandStyles.Selector) == 0)
				return;

			int parentIndex = ((Internal.ICommandCollection)commands).GetCommandIndexFromID(this.commandId);
			AssignParentIndex(parentIndex);
			commands[commandId].Style |= (CommandStyles.Group|CommandStyles.SelectorChild);
		}

		internal void AssignParentIndex(int parentIndex)
		{
			foreach (int id in itemsList)
			{
				Internal.ICommand cmd = commands[id];
				cmd.ParentIndex = parentIndex;
				cmd.State |= Internal.CommandStates.SubCommand;
			}
		}

		void CheckCollection(int commandId)
		{
			// method can only be called with valid commands
			if (commands == null)
				throw new InvalidOperationException("The command must be added to the Commands collection");
			if (commandId != -1 && commands[commandId] == null)
				throw new ArgumentOutOfRangeException("commandId");
		}

		/// <summary>
		/// Accesses the command at a specified index.
		/// </summary>
		public int this[int index]
		{
			get {
				if (virtualCount == -1)
				{	// not required to be a virtual command collection
					if (index < itemsList.Count)
					{
						return (int)itemsList[index];
					}
					else
						return -1;
				}
				else
				{
					if (index >= virtualCount)
						return -1;
					return index;
				}
			}

			set {
				UpdateAll();
				SetCommandId(index, value);
				UpdateCommand(value);
			}
		}

		/// <summary>
		/// Gets or sets the sub-command button that is currently selected.
		/// </summary>
		public int SelectedIndex
		{
			get { return this.selected; }

			set {
				selected = Math.Max(Math.Min(value, Count-1), 0);
			}
		}

		#region ICollection
		void ICollection.CopyTo(Array array, int index)
		{
			this.itemsList.CopyTo(array, index);
		}

		bool ICollection.IsSynchronized
		{
			get { return this.itemsList.IsSynchronized; }
		}

		object ICollection.SyncRoot
		{
			get { return this.itemsList.SyncRoot; }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			if (this.virtualCount == -1)
			{
				return this.itemsList.GetEnumerator();
			}
			else
				return new DravoTec.WinForms.Internal.CommandVirtualList(VirtualCount);
		}
		#endregion

		/// <summary>
		/// Gets the number of items in the collection.
		/// </summary>
		public int Count
		{
			get {
				if (this.virtualCount == -1)
				{
					return this.itemsList.Count;
				}
				else
					return VirtualCount;
			}
		}

		/// <summary>
		/// Adds an array of sub-commands to the collection.
		/// </summary>
		public void AddRange(int[] commands)
		{
			itemsList.AddRange(commands);
			foreach (int c in commands)
				UpdateCommand(c);

			UpdateAll();
		}

		/// <summary>
		/// Adds a sub-command to the collection.
		/// </summary>
		public void Add(int commandId)
		{
			CheckCollection(commandId);

			itemsList.Add(commandId);
			UpdateCommand(commandId);
			UpdateAll();
		}

		/// <summary>
		/// Adds a sub-command to the collection.
		/// </summary>
		public void Add(CommandId commandId)
		{
			Add((int)commandId);
		}

		/// <summary>
		/// Inserts a sub-command to the collection.
		/// </summary>
		public void Insert(int index, int commandId)
		{
			CheckCollection(commandId);

			itemsList.Insert(index, commandId);
			UpdateCommand(commandId);
			UpdateAll();
		}

		/// <summary>
		/// Inserts a sub-command to the collection.
		/// </summary>
		public void Insert(int index, CommandId commandId)
		{
			Insert(index, (int)commandId);
		}

		/// <summary>
		/// Copies the sub-command ids to an int array.
		/// </summary>
		public void CopyTo(int[] items, int index)
		{
			itemsList.CopyTo(items, index);
		}

		/// <summary>
		/// Removes all sub-commands from the collection.
		/// </summary>
		public void Clear()
		{
			UpdateAll();
			itemsList.Clear();
		}

		/// <summary>
		/// Removes a sub-command from the collection.
		/// </summary>
		public void RemoveAt(int index)
		{
			UpdateAll();
			itemsList.RemoveAt(index);
		}

		/// <summary>
		/// Returns the index of a sub-command command object in the collection.
		/// </summary>
		public int IndexOf(int commandId)
		{
			int count = itemsList.Count;
			for (int i = 0; i < count; i++)
			{
				if (commandId == (int)itemsList[i])
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Determines whether an sub-command is in the collection.
		/// </summary>
		public bool Contains(int commandId)
		{
			return (IndexOf(commandId) >= 0);
		}
 	}
}
