/*
 * Keeps a table of commands whose entries are built on demand from a binary "Commands" resource,
 * together with one horizontal strip image that holds every command's picture. Init must run
 * first: it opens a reader over the resource data, reads how many resource commands there are and
 * fixes the id range; after that GetCommandByIndex creates missing entries from that reader.
 * Commands can also be added at run time or merged from another resource set, with their ids taken
 * from a reserved range. PushCommandTree updates checked state for toggle, group and sub-list
 * commands, and PushCommand turns its result into command events. Dirty flags decide what
 * Serialize writes back.
 */
using DravoTec.WinForms.Internal;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;

namespace DravoTec.WinForms {

	public sealed class CommandCollection : MarshalByRefObject, ICollection, ICommandCollection, IDisposable, IPersistable {

		#region Fields

		/// <summary>
		/// Serialize returns at once when this bit is set in the persister's flags.
		/// </summary>
		private const int PersistSkipMask = 2;
		/// <summary>
		/// Bits tested in Command.State: checked, modified (only modified commands are persisted)
		/// and member of a parent's sub-command list.
		/// </summary>
		private const CommandStates StateChecked = (CommandStates)1;
		private const CommandStates StateModified = (CommandStates)8;
		private const CommandStates StateInSubList = (CommandStates)16;

		/// <summary>
		/// Current resource set, stream and reader; Command constructors receive it by ref and read
		/// their data from it.
		/// </summary>
		private ResourceBundle storage;
		/// <summary>
		/// commandCount counts every used slot, appended ones included; slots below
		/// resourceCommandCount hold resource commands whose id is firstId plus their index.
		/// </summary>
		private int commandCount;
		private int resourceCommandCount;
		private Command[] commands;
		private int firstId;
		private int lastId;
		/// <summary>
		/// ReserveCommands hands out ids upward from reserveStart, and reservePosition is the next
		/// free one.
		/// </summary>
		private int reserveStart;
		private int reservePosition;
		private Image image;
		/// <summary>
		/// Width of a single picture slot in the strip; slot n starts at x = n * imageWidth.
		/// </summary>
		private int imageWidth;
		private int imageHeight;
		private ICommandPaint painter;
		private CommandFlags flags;
		/// <summary>
		/// Static, so one UI object and one client flag are shared by every collection.
		/// </summary>
		private static ICommandUI commandUI;
		private static bool isClient;
		private CultureInfo culture;
		private ILinkHost link;
		private CommandEventHandler commandEvent;
		private CommandEventHandler commandChange;
		private DrawItemCmdEventHandler drawItem;
		private MeasureItemCmdEventHandler measureItem;
		private RenderItemCmdEventHandler renderItem;

		#endregion

		[EditorBrowsable(EditorBrowsableState.Never)]
		public static ICommandUI CmdUI {
			get { return commandUI; }
			// Setting the UI also caches its IsClient value for all collections and passes the
			// same UI to PaintXP.
			set {
				commandUI = value;
				isClient = commandUI.IsClient;
				PaintXP.commandUI = value;
			}
		}

		#region Constructor

		/// <summary>
		/// Starts with the XP painter, invariant culture and only the Interactive flag; the table
		/// stays empty until Init, Add or Serialize fills it.
		/// </summary>
		public CommandCollection() {
			painter = new PaintXP();
			culture = CultureInfo.InvariantCulture;
			flags = CommandFlags.Interactive;
		}

		#endregion

		#region IDisposable Members

		public void Dispose() {
			if (painter != null) {
				painter.Dispose();
				painter = null;
			}
			if (image != null) {
				image.Dispose();
				image = null;
			}
			// The reader and stream exist only after Init or Merge has opened them.
			if (storage.Reader != null) {
				storage.Reader.Close();
				storage.Buffer.Close();
			}
		}

		#endregion

		void IPersistable.Serialize(bool writing, IPersistBase persist) {
			const string PERSIST = "Command";
			if (((int)persist.Flags & PersistSkipMask) != 0)
				return;
			// Flags are handled first so that, when reading, the restored flags decide which
			// sections follow.
			flags = (CommandFlags)persist.Serialize("Flags", flags, CommandFlags.Interactive);
			// The command list is persisted only when CheckIndexState has marked something dirty.
			if ((flags & (CommandFlags.HasSelection | CommandFlags.OutOfRange)) != 0) {
				if (writing) {
					int end = commandCount;
					// HasSelection writes from index 0; with only OutOfRange set, just the
					// appended commands are scanned, e.g. 40 resource and 43 total commands gives
					// indexes 40 to 42.
					int start = (flags & CommandFlags.HasSelection) != 0 ? 0 : resourceCommandCount;
					// The count comes before the entries so that reading can size the array before
					// storing commands by position.
					persist.Serialize("CommandCount", ref commandCount, 0);
					for (int i = start; i < end; ++i) {
						ICommand command = commands[i];
						if (command == null || (command.State & StateModified) == 0)
							continue;
						persist.Serialize(PERSIST, command, null, 0);
					}
					// Terminates the list of commands
					ICommand terminator = new Command(this, -1, 0);
					persist.Serialize(PERSIST, terminator, null, 0);
				} else {
					int count = 0;
					persist.Serialize("CommandCount", ref count, 0);
					// The array only grows here; commandCount still takes the saved count even
					// when it is smaller.
					if (count > commandCount)
						Resize(count);
					commandCount = count;
					while (true) {
						ICommand command = new Command(this);
						persist.Serialize(PERSIST, command, PERSIST, 0);
						// A command read back with position -1 is the terminator written above and
						// ends the list.
						if (command.Position == -1)
							break;
						// Each command goes back to its saved slot; slots not written stay null
						// and are rebuilt from resources on demand.
						commands[command.Position] = (Command)command;
					}
				}
			}
			// The picture is persisted only after ReplaceImage or AppendImage set ImageChanged.
			if ((flags & CommandFlags.ImageChanged) != 0)
				persist.Serialize("Picture", ref image);
		}

		/// <summary>
		/// Reads from whatever resource set storage holds at the moment, which during Merge is the
		/// merged set.
		/// </summary>
		Image LoadImage(string prop) {
			return (Image)storage.Resources.GetObject(prop);
		}

		/// <summary>
		/// The strip height becomes the picture height, while the slot width comes from Init.
		/// </summary>
		void SetupImage() {
			if (image == null)
				image = LoadImage("Image");
			imageHeight = image.Size.Height;
			painter.SetImage(image, imageWidth, imageHeight);
		}

		/// <summary>
		/// Copies the first commandCount slots, so size must not be smaller than commandCount.
		/// </summary>
		void Resize(int size) {
			Command[] newCommands = new Command[size];
			if (commands != null)
				Array.Copy(commands, 0, newCommands, 0, commandCount);
			commands = newCommands;
		}

		/// <summary>
		/// Both ends of the range are inclusive.
		/// </summary>
		internal bool IsIdInRange(int id) {
			return id >= firstId && id <= lastId;
		}

		/// <summary>
		/// Returns false without marking anything while IgnoreDirty is set; otherwise records
		/// whether the touched id lies inside or outside the resource range, which Serialize uses
		/// to choose its start index.
		/// </summary>
		internal bool CheckIndexState(int id) {
			if ((flags & CommandFlags.IgnoreDirty) != 0)
				return false;
			if (IsIdInRange(id))
				flags |= CommandFlags.HasSelection;
			else
				flags |= CommandFlags.OutOfRange;
			return true;
		}

		#region Implementation of ICommandCollection

		internal CultureInfo Culture { get { return culture; } }

		ICommandPaint ICommandCollection.Painter {
			get { return painter; }
			set { painter = value; }
		}

		/// <summary>
		/// Loads the strip at most once; it returns true only when it loaded just now, and a
		/// non-client collection loads only when forced.
		/// </summary>
		bool ICommandCollection.DelayedInit(bool force) {
			if (image != null)
				return false;
			if (isClient || force) {
				this.SetupImage();
				return true;
			}
			return false;
		}

		void ICommandCollection.Init(ResourceSet set, int imageWidth, int firstId, int lastId, int reserveStart, ILinkHost link) {
			ResourceSet oldSet = storage.Resources;
			storage.Resources = set;
			object resource = storage.Resources.GetObject("Commands");
			// The "Commands" resource may be stored either as a base64 string or as a byte array.
			string str = resource as string;
			byte[] data;
			if (str != null)
				data = Convert.FromBase64String(str);
			else
				data = (byte[])resource;
			storage.Buffer = new MemoryStream(data, false);
			storage.Reader = new BinaryReader(storage.Buffer);
			// With resources already in place and firstId -1, only the texts of existing resource
			// commands are reloaded, keyed by index; ids, counts and the image stay as they are.
			if (oldSet != null && firstId == -1) {
				// Only the texts are refreshed from the new resources
				for (int i = 0; i < resourceCommandCount; i++) {
					ICommand command = commands[i];
					if (command != null)
						command.Text = set.GetString(i.ToString(culture));
				}
				return;
			}
			// The first Int32 of the data is the number of resource commands; the rest is read
			// later by Command constructors.
			resourceCommandCount = storage.Reader.ReadInt32();
			// A count already restored by Serialize is kept.
			if (commandCount == 0)
				commandCount = resourceCommandCount;
			this.firstId = firstId;
			// A lastId of -1 means resourceCommandCount is used as the upper bound.
			this.lastId = lastId == -1 ? resourceCommandCount : lastId;
			// Each full Init resets the reservation cursor to its start.
			reservePosition = reserveStart;
			this.reserveStart = reserveStart;
			if (commands == null)
				commands = new Command[commandCount];
			this.imageWidth = imageWidth;
			SetupImage();
			this.link = link;
		}

		int ICommandCollection.Merge(ResourceSet set, int count) {
			((ICommandCollection)this).DelayedInit(true);
			// The current storage is saved here and restored once the merged commands have been
			// read.
			ResourceSet oldSet = storage.Resources;
			MemoryStream oldBuffer = storage.Buffer;
			BinaryReader oldReader = storage.Reader;
			storage.Resources = set;
			object resource = storage.Resources.GetObject("Commands");
			byte[] data;
			if (resource is string)
				data = Convert.FromBase64String((string)resource);
			else
				data = (byte[])resource;
			storage.Buffer = new MemoryStream(data, false);
			storage.Reader = new BinaryReader(storage.Buffer);
			Image mergedImage = LoadImage("Image");
			// Merged pictures are appended to the strip, and their first slot number becomes the
			// image offset for the new commands.
			int imageStart = AppendImage(mergedImage);
			mergedImage.Dispose();
			int idStart = ((ICommandCollection)this).ReserveCommands(count);
			int firstNew = commandCount;
			Resize(commandCount + count);
			// Each new command is read in turn from the merged data; i is its index there, idStart
			// its id base and commandCount its slot here.
			for (int i = 0; i < count; i++) {
				Command commandNew = new Command(this, ref storage, commandCount, i, idStart, imageStart);
				commands[commandCount++] = commandNew;
			}
			storage.Buffer.Close();
			storage.Reader.Close();
			storage.Resources = oldSet;
			storage.Buffer = oldBuffer;
			storage.Reader = oldReader;
			// After every new command is in the table, selector commands tell their sub-command
			// lists which slot the parent occupies.
			for (int i = 0; i < count; i++) {
				Command command = commands[firstNew + i];
				if ((command.Style & CommandStyles.Selector) != 0)
					command.SubCommands.AssignParentIndex(firstNew + i);
			}
			return idStart;
		}

		void ICommandCollection.Remove(int id) {
			// Removal only nulls the slot; the count shrinks only when the last slot is removed,
			// so gaps remain, and a removed resource slot is rebuilt from resources by
			// GetCommandByIndex.
			int index = FindIndex(id);
			if (index == -1)
				return;
			commands[index] = null;
			if (index == commandCount - 1)
				commandCount--;
		}

		ILinkHost ICommandCollection.LinkHost { get { return link; } }

		int ICommandCollection.GetCommandIndexFromID(int id) {
			return FindIndex(id);
		}

		/// <summary>
		/// Resource ids map by arithmetic: firstId 100 with 40 resource commands sends id 105 to
		/// index 5, while id 150 (index 50) or any id below 100 falls through to a linear scan of
		/// the appended commands.
		/// </summary>
		private int FindIndex(int id) {
			if (id >= firstId) {
				int index = id - firstId;
				if (index < resourceCommandCount)
					return index;
			}
			for (int i = resourceCommandCount; i < commandCount; i++) {
				Command command = commands[i];
				if (command != null && command.ID == id)
					return i;
			}
			return -1;
		}

		Command ICommandCollection.GetCommandFromIndex(int index) {
			return GetCommandByIndex(index);
		}

		/// <summary>
		/// Missing entries are created from the current reader with id base firstId and image
		/// offset 0, so Init must have run.
		/// </summary>
		internal Command GetCommandByIndex(int index) {
			Command command = commands[index];
			if (command == null)
				commands[index] = command = new Command(this, ref storage, index, index, firstId, 0);
			return command;
		}

		int ICommandCollection.ProcessPush(object context, int position, ICommand command, out int marker) {
			return PushCommandTree(context, position, command, out marker);
		}

		/// <summary>
		/// Returns the id to report for the push and sets marker to extra data for the event.
		/// </summary>
		internal int PushCommandTree(object context, int position, ICommand command, out int marker) {
			int id = command.ID;
			bool isNew = false;
			int oldIndex = -1;
			int oldId = -1;
			int result;
			marker = 0;
			// A virtual-list push stores the negated position as selection, so position 3 gives
			// SelectedIndex -3 and result -3.
			if ((command.Style & CommandStyles.VirtualList) != 0) {
				command.SubCommands.SelectedIndex = -position;
				isNew = true;
				result = -position;
			} else {
				result = id;
				if ((command.Style & (CommandStyles.TwoState | CommandStyles.Group)) != 0) {
					bool grouped = (command.Style & CommandStyles.Group) != 0;
					ICommand parent = command.ParentIndex != 0 ? GetCommandByIndex(command.ParentIndex) : null;
					// For a sub-list member, the first checked sibling in the parent's list is
					// cleared, this one is checked, marker carries its id and the parent's id is
					// reported.
					if ((command.State & StateInSubList) != 0) {
						// Uncheck the sibling that was checked in the parent's list
						foreach (int subId in parent.SubCommands) {
							int subIndex = FindIndex(subId);
							ICommand sibling = GetCommandByIndex(subIndex);
							if ((sibling.State & StateChecked) != 0) {
								oldIndex = subIndex;
								oldId = subId;
								sibling.State &= ~StateChecked;
								break;
							}
						}
						command.State |= StateChecked;
						marker = id;
						result = parent.ID;
					} else if ((command.State & StateChecked) != 0 && !grouped) {
						command.State &= ~StateChecked;
					} else {
						// For a group, the backward scan clears any checked member and stops at
						// the head, with marker the distance to it: head at 4 and push at 7 gives
						// marker 3.
						if (grouped) {
							// Search back to the group head
							for (int i = position; i >= 0; i--) {
								ICommand sibling = GetCommandByIndex(i);
								if ((sibling.State & StateChecked) != 0) {
									sibling.State &= ~StateChecked;
									oldIndex = i;
									oldId = sibling.ID;
								}
								if ((sibling.Style & CommandStyles.GroupHead) == CommandStyles.GroupHead) {
									marker = position - i;
									break;
								}
							}
							// Only when nothing was checked before the pushed command are later
							// members searched, stopping at the next head or at the first
							// non-group command.
							if (oldIndex == -1) {
								// Search forward to the end of the group
								for (int i = position + 1; i < commandCount; i++) {
									ICommand sibling = GetCommandByIndex(i);
									if ((sibling.Style & CommandStyles.GroupHead) == CommandStyles.GroupHead)
										break;
									if ((sibling.Style & CommandStyles.Group) == 0)
										break;
									if ((sibling.State & StateChecked) != 0) {
										sibling.State &= ~StateChecked;
										oldIndex = i;
										oldId = sibling.ID;
										break;
									}
								}
							}
						}
						command.State |= StateChecked;
						// Reports the command marker slots above this one: the group head for
						// groups, the command itself for plain two-state (marker 0).
						result = commands[command.Position - marker].ID;
					}
					isNew = true;
					// A selector parent records which sub-command is now selected and, with
					// ChildImage, takes over its picture.
					if (parent != null && (parent.Style & CommandStyles.Selector) != 0) {
						parent.SubCommands.SelectedIndex = parent.SubCommands.IndexOf(id);
						if ((parent.Style & CommandStyles.ChildImage) != 0)
							parent.ImageIndex = command.ImageIndex;
					}
				}
			}
			// The change event fires only on the client side with a listener, and passes the
			// position, id, index and id of the cleared sibling (-1 when none).
			if (isNew && isClient && commandChange != null)
				OnCommandChange(context, command.Position, id, oldIndex, oldId);
			return result;
		}

		/// <summary>
		/// Returns true only when the command has sub-commands and notify is false, telling the
		/// caller to show a menu as the overload below does.
		/// </summary>
		bool ICommandCollection.PushCommand(object context, int position, ICommand command, bool notify, IUIObject uiObject) {
			if (command == null)
				return false;
			int marker;
			int eventId = PushCommandTree(context, position, command, out marker);
			ISubCommandList subCommands = command.SubCommands;
			if (subCommands == null || subCommands.Count == 0) {
				// A command without sub-commands raises the pushed id with marker as argument.
				RaiseCommandEvent(eventId, marker, uiObject);
				return false;
			}
			if (notify) {
				// With notify, the event carries the command's own id and the pushed id as
				// argument.
				RaiseCommandEvent(command.ID, eventId, uiObject);
				return false;
			}
			return true;
		}

		void ICommandCollection.PushCommand(object context, int position, ICommand command, Point location, CommandEventHandler callback, CommandMenuFlags flags) {
			ICommandCollection collection = this;
			if (!collection.PushCommand(context, position, command, false, null))
				return;
			collection.ShowCommandMenu(command, position, context, location, callback, flags, null);
		}

		void ICommandCollection.ShowCommandMenu(ICommand command, int index, object context, Point location, CommandEventHandler callback, CommandMenuFlags flags, IUIObject uiObject) {
			if (command == null)
				command = GetCommandByIndex(index);
			commandUI.ShowMenu(context, location, this, command, callback, flags, commandEvent, uiObject);
		}

		/// <summary>
		/// Hands out consecutive ids: with reserveStart 1000, reserving 5 returns 1000 and moves
		/// the cursor to 1005.
		/// </summary>
		int ICommandCollection.ReserveCommands(int count) {
			int start = reservePosition;
			reservePosition += count;
			return start;
		}

		void ICommandCollection.ResetReserved() {
			reservePosition = reserveStart;
		}

		bool ICommandCollection.IgnoreDirty {
			get {
				return (flags & CommandFlags.IgnoreDirty) != 0;
			}
			set {
				if (value)
					flags |= CommandFlags.IgnoreDirty;
				else
					flags &= ~CommandFlags.IgnoreDirty;
			}
		}

		void ICommandCollection.OnCommandEvent(CommandsEventArgs e) {
			RaiseCommandEvent(e);
		}

		internal void RaiseCommandEvent(CommandsEventArgs e) {
			if (commandEvent != null)
				commandEvent(this, e);
		}

		/// <summary>
		/// The UI object is attached to the arguments before listeners are called.
		/// </summary>
		private void RaiseCommandEvent(int id, int argument, IUIObject uiObject) {
			if (commandEvent != null) {
				CommandsEventArgs e = new CommandsEventArgs(id, argument);
				e.uiObject = uiObject;
				commandEvent(this, e);
			}
		}

		void ICommandCollection.OnCommandChange(object context, int position, int newID, int oldID, int marker) {
			OnCommandChange(context, position, newID, oldID, marker);
		}

		void OnCommandChange(object context, int position, int newID, int oldID, int marker) {
			if (commandChange != null)
				commandChange(this, new CommandsEventArgs(context, position, newID, oldID, marker));
		}

		void ICommandCollection.OnDrawItem(Graphics gr, Font fnt, int image, int type, int Left, int Top, int Width, int Height, DrawItemCmdState DrawCommandState, int pos) {
			if (drawItem != null)
				drawItem(this, new DrawItemCmdEventArgs(gr, fnt, new Rectangle(Left, Top, Width, Height), image, DrawCommandState, type, pos));
		}

		void ICommandCollection.OnMeasureItem(MeasureItemCmdEventArgs e) {
			// Items start at 18 logical units converted to screen units; listeners may change the
			// size.
			e.ItemWidth = e.ItemHeight = ScaleInfoBase.LogicalToScreen(18);
			if (measureItem != null)
				measureItem(this, e);
		}

		void ICommandCollection.OnRederItem(RenderItemCmdEventArgs e) {
			if (renderItem != null)
				renderItem(this, e);
		}

		/// <summary>
		/// The private events and the interface events add to and remove from the same delegate
		/// fields.
		/// </summary>
		private event CommandEventHandler CommandEvent {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				commandEvent += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				commandEvent -= value;
			}
		}

		event CommandEventHandler ICommandCollection.CommandEvent {
			add {
				commandEvent += value;
			}
			remove {
				commandEvent -= value;
			}
		}

		private event CommandEventHandler CommandChange {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				commandChange += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				commandChange -= value;
			}
		}

		event CommandEventHandler ICommandCollection.CommandChange {
			add {
				commandChange += value;
			}
			remove {
				commandChange -= value;
			}
		}

		private event DrawItemCmdEventHandler DrawItem {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				drawItem += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				drawItem -= value;
			}
		}

		event DrawItemCmdEventHandler ICommandCollection.DrawItem {
			add {
				drawItem += value;
			}
			remove {
				drawItem -= value;
			}
		}

		private event MeasureItemCmdEventHandler MeasureItem {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				measureItem += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				measureItem -= value;
			}
		}

		event MeasureItemCmdEventHandler ICommandCollection.MeasureItem {
			add {
				measureItem += value;
			}
			remove {
				measureItem -= value;
			}
		}

		private event RenderItemCmdEventHandler RenderItem {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				renderItem += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				renderItem -= value;
			}
		}

		event RenderItemCmdEventHandler ICommandCollection.RenderItem {
			add {
				renderItem += value;
			}
			remove {
				renderItem -= value;
			}
		}

		Image ICommandCollection.LoadImage(string image) {
			return this.LoadImage(image);
		}

		bool ICommandCollection.IsReserved(int id) {
			// The upper bound is the next free id, so with cursor 1005 id 1005 also counts.
			return id >= reserveStart && id <= reservePosition;
		}

		bool ICommandCollection.Interactive {
			get {
				return (this.flags & CommandFlags.Interactive) != 0;
			}
			set {
				if (value)
					flags |= CommandFlags.Interactive;
				else
					flags &= ~CommandFlags.Interactive;
			}
		}

		/// <summary>
		/// Walks back from the command's slot to the nearest group head; order is the distance, and
		/// -1 is returned when no head exists or the id is unknown.
		/// </summary>
		int ICommandCollection.GetGroupHead(ICommand command, out int order) {
			order = 0;
			int index = FindIndex(command.ID);
			for (int i = index; i >= 0; --i) {
				Command sibling = GetCommandByIndex(i);
				if ((sibling.Style & CommandStyles.GroupHead) != CommandStyles.GroupHead) {
					continue;
				}
				order = index - i;
				return sibling.ID;
			}
			return -1;
		}
		#endregion

		#region Properties

		public Font Font {
			get {
				return painter.Font;
			}
			set {
				painter.Font = value;
			}
		}

		public Command this[CommandId commandId] {
			get { return this[(int)commandId]; }
		}

		/// <summary>
		/// Resource ids are created on demand; other ids return the stored entry, which may be null
		/// after Remove.
		/// </summary>
		public Command this[int commandId] {
			get {
				if (commandId >= firstId) {
					int index = commandId - firstId;
					if (index < resourceCommandCount)
						return GetCommandByIndex(index);
				}
				int nIndex = FindIndex(commandId);
				if (nIndex == -1)
					return null;
				return commands[nIndex];
			}
		}
		#endregion

		/// <summary>
		/// Draws over slot index at x = imageWidth * index (width 16 and index 3 gives x 48)
		/// without clearing it first, so transparent pixels keep the old picture.
		/// </summary>
		public void ReplaceImage(int index, Image image) {
			((ICommandCollection)this).DelayedInit(true);
			if ((flags & CommandFlags.IgnoreDirty) == 0)
				flags |= CommandFlags.ImageChanged;
			Graphics gr = Graphics.FromImage(this.image);
			gr.DrawImageUnscaled(image, imageWidth * index, 0, image.Width, this.image.Height);
			gr.Dispose();
		}

		/// <summary>
		/// Builds a wider bitmap from the old strip plus the new picture, keeping the old height,
		/// disposes the old strip and returns the first new slot: width 320 and slot 16 give 20.
		/// </summary>
		public int AppendImage(Image image) {
			((ICommandCollection)this).DelayedInit(true);

			if ((flags & CommandFlags.IgnoreDirty) == 0)
				flags |= CommandFlags.ImageChanged;

			int width = this.image.Width;
			int height = this.image.Height;

			int addWidth = image.Width;
			Bitmap newImg = new Bitmap(width + addWidth, height);

			Graphics gr = Graphics.FromImage(newImg);
			gr.DrawImageUnscaled(this.image, 0, 0, width, height);
			gr.DrawImageUnscaled(image, width, 0, addWidth, height);
			gr.Dispose();
			this.image.Dispose();
			this.image = newImg;
			painter.SetImage(this.image, imageWidth, imageHeight);
			return width / imageWidth;
		}

		public Image Image {
			get {
				return image;
			}
		}

		/// <summary>
		/// Grows the array once up front so that Add does not need to grow it item by item.
		/// </summary>
		public void AddRange(Command[] items) {
			Resize(commandCount + items.Length);
			foreach (Command item in items) {
				Add(item);
			}
		}

		/// <summary>
		/// Grows by ten slots when full, then attaches the command with its slot number as
		/// position.
		/// </summary>
		public void Add(Command command) {
			if (commands == null || commandCount == commands.Length) {
				Resize(commandCount + 10);
			}
			commands[commandCount] = command;
			command.Attach(this, commandCount);
			commandCount++;
		}

		/// <summary>
		/// Copies commandCount slots, including null gaps left by Remove.
		/// </summary>
		public void CopyTo(Command[] items, int index) {
			Array.Copy(commands, 0, items, index, commandCount);
		}

		public int Count {
			get {
				return commandCount;
			}
		}

		#region IEnumerable Members
		IEnumerator IEnumerable.GetEnumerator() {
			return new CommandCollectionEnumerator(this);
		}
		#endregion

		#region ICollection Implementation

		void ICollection.CopyTo(Array items, int index) {
			Array.Copy(commands, 0, items, index, commandCount);
		}

		bool ICollection.IsSynchronized {
			get {
				return commands.IsSynchronized;
			}
		}

		object ICollection.SyncRoot {
			get {
				return commands.SyncRoot;
			}
		}

		#endregion

		[Flags]
		internal enum CommandFlags : int {
			None = 0,
			HasSelection = 1,
			ImageChanged = 2,
			OutOfRange = 4,
			IgnoreDirty = 16,
			Interactive = 32,
			InteractiveCopy = 32,
		}
	}
}
