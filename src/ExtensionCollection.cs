using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// The extensions of a chart: objects that add galleries (<see cref="IGalleryType"/>), commands,
	/// painting (<see cref="IPaintX"/>), mouse (<see cref="IMouseX"/>) and keyboard (<see cref="IKeyboardX"/>) handling.
	/// </summary>
	/// <remarks>
	/// The galleries added by extensions get the gallery numbers after the built-in galleries,
	/// in the order of the extensions in the collection.
	/// </remarks>
	public sealed class ExtensionCollection : IList
	{
		private ArrayList items;
		private Chart chart;
		private Hashtable galleryCommands;
		private EventHandler createObjectDelegate;

		/// <summary>
		/// Initializes a new, empty, instance of the <see cref="ExtensionCollection"/> class.
		/// </summary>
		public ExtensionCollection()
		{
			this.items = new ArrayList();
		}

		#region Collection

		/// <summary>
		/// Gets the number of extensions.
		/// </summary>
		public int Count
		{
			get { return this.items.Count; }
		}

		/// <summary>
		/// Gets or sets an extension.
		/// </summary>
		public object this[int index]
		{
			get { return this.items[index]; }
			set
			{
				Detach(this.items[index]);
				RemoveGalleryCommands(this.items[index]);
				this.items[index] = value;
				Attach(value);
				AddGalleryCommands(value);
			}
		}

		/// <summary>
		/// Adds an extension and attaches it to the chart.
		/// </summary>
		public int Add(object extension)
		{
			int index = this.items.Add(extension);
			Attach(extension);
			AddGalleryCommands(extension);
			return index;
		}

		/// <summary>
		/// Removes an extension.
		/// </summary>
		public void Remove(object extension)
		{
			if (this.items.Contains(extension))
			{
				this.items.Remove(extension);
				Detach(extension);
				RemoveGalleryCommands(extension);
			}
		}

		public void RemoveAt(int index)
		{
			Remove(this.items[index]);
		}

		public void Insert(int index, object extension)
		{
			this.items.Insert(index, extension);
			Attach(extension);
			AddGalleryCommands(extension);
		}

		public bool Contains(object extension)
		{
			return this.items.Contains(extension);
		}

		public int IndexOf(object extension)
		{
			return this.items.IndexOf(extension);
		}

		/// <summary>
		/// Removes every extension.
		/// </summary>
		public void Clear()
		{
			Reset(true);
		}

		public void CopyTo(object[] array, int index)
		{
			this.items.CopyTo(array, index);
		}

		void ICollection.CopyTo(Array array, int index)
		{
			this.items.CopyTo(array, index);
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return this.items.SyncRoot; }
		}

		bool IList.IsFixedSize
		{
			get { return false; }
		}

		bool IList.IsReadOnly
		{
			get { return false; }
		}

		public IEnumerator GetEnumerator()
		{
			return this.items.GetEnumerator();
		}

		/// <summary>
		/// Removes every extension; with <paramref name="dispose"/>, the extensions are detached from the chart and disposed.
		/// </summary>
		internal void Reset(bool dispose)
		{
			object[] extensions = this.items.ToArray();
			this.items.Clear();
			this.galleryCommands = null;
			if (!dispose)
				return;
			foreach (object extension in extensions)
			{
				Detach(extension);
				IDisposable disposable = extension as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}
		}

		#endregion

		#region Attaching

		/// <summary>
		/// Attaches the extensions to <paramref name="target"/>: a <see cref="Chart"/> (or null to detach them)
		/// or the <see cref="CommandCollection"/> the extensions add their commands to.
		/// </summary>
		internal void AttachTo(object target)
		{
			CommandCollection commands = target as CommandCollection;
			if (commands != null)
			{
				foreach (object extension in this.items)
				{
					IExtensionX extensionX = extension as IExtensionX;
					if (extensionX != null)
						extensionX.InitializeCommands(commands);
					AddGalleryCommands(extension);
				}
				return;
			}
			this.chart = target as Chart;
			foreach (object extension in this.items)
				Attach(extension);
		}

		private void Attach(object extension)
		{
			ILinkedExtension linked = extension as ILinkedExtension;
			if (linked != null)
				linked.Chart = this.chart;
			IExtensionX extensionX = extension as IExtensionX;
			if (extensionX != null && this.chart != null)
				extensionX.Attach(this.chart);
			if (this.chart != null)
				AmbientUtils.SetAmbient(extension, this.chart);
		}

		private void Detach(object extension)
		{
			ILinkedExtension linked = extension as ILinkedExtension;
			if (linked != null)
				linked.Chart = null;
			IExtensionX extensionX = extension as IExtensionX;
			if (extensionX != null)
				extensionX.Attach(null);
		}

		/// <summary>
		/// The handler the persister calls before it creates an object: while the extensions are read,
		/// an extension already in the collection is reused for an object of its type.
		/// </summary>
		internal EventHandler CreateObjectDelegate
		{
			set { this.createObjectDelegate = value; }
		}

		internal void CreateObjectHandler(object sender, EventArgs e)
		{
			CreateSerializedObjectEventArgs args = e as CreateSerializedObjectEventArgs;
			if (args != null && args.Type != null)
			{
				foreach (object extension in this.items)
				{
					if (extension != null && extension.GetType() == args.Type)
					{
						args.Object = extension;
						return;
					}
				}
			}
			if (this.createObjectDelegate != null)
				this.createObjectDelegate(sender, e);
		}

		#endregion

		#region Galleries

		/// <summary>
		/// Adds the commands of a gallery extension to the gallery menu, once the chart has its commands.
		/// </summary>
		private void AddGalleryCommands(object extension)
		{
			IGalleryType galleryType = extension as IGalleryType;
			if (galleryType != null && this.chart != null && this.chart.ShouldSerializeCommands())
				ChartCommands.AddGalleryCommands(this.chart, galleryType);
		}

		/// <summary>
		/// Removes the commands of a gallery extension from the gallery menu.
		/// </summary>
		private void RemoveGalleryCommands(object extension)
		{
			if (this.galleryCommands == null || !(extension is IGalleryType))
				return;
			ArrayList commandIds = new ArrayList();
			foreach (DictionaryEntry command in this.galleryCommands)
			{
				if (((DictionaryEntry)command.Value).Key == extension)
					commandIds.Add(command.Key);
			}
			foreach (int commandId in commandIds)
			{
				this.galleryCommands.Remove(commandId);
				if (this.chart != null && this.chart.ShouldSerializeCommands())
					ChartCommands.RemoveGalleryCommand(this.chart, commandId);
			}
		}

		/// <summary>
		/// The gallery number of <paramref name="galleryType"/> (after the built-in galleries), or 0 when it is not an extension.
		/// </summary>
		internal int GetGalleryIndex(IGalleryType galleryType)
		{
			int gallery = (int)Gallery.Gantt;
			foreach (object extension in this.items)
			{
				if (extension is IGalleryType)
				{
					gallery++;
					if (extension == galleryType)
						return gallery;
				}
			}
			return 0;
		}

		/// <summary>
		/// The gallery number of <paramref name="galleryType"/>; the gallery is added to the extensions when it is not one.
		/// </summary>
		internal int GetGalleryInfo(IGalleryType galleryType, out int subType)
		{
			subType = 0;
			int gallery = GetGalleryIndex(galleryType);
			// a built-in gallery class stands for the first built-in gallery it paints
			for (Gallery builtIn = Gallery.Lines; gallery == 0 && builtIn <= Gallery.Gantt; builtIn++)
			{
				IGalleryType known;
				IGalleryTypeEx knownEx;
				this.chart.AllSeries.ResolveGalleryType(builtIn, out known, out knownEx);
				if (known.GetType() == galleryType.GetType())
					return subType = (int)builtIn;
			}
			if (gallery == 0)
			{
				Add(galleryType);
				gallery = GetGalleryIndex(galleryType);
			}
			return gallery;
		}

		/// <summary>
		/// The extension gallery with the number <paramref name="gallery"/>, or null.
		/// </summary>
		internal IGalleryType GetGalleryType(int gallery, out int subType)
		{
			subType = 0;
			int current = (int)Gallery.Gantt;
			foreach (object extension in this.items)
			{
				IGalleryType galleryType = extension as IGalleryType;
				if (galleryType != null && ++current == gallery)
					return galleryType;
			}
			return null;
		}

		/// <summary>
		/// Registers the command <paramref name="commandId"/> that selects sub type <paramref name="subType"/> of a gallery.
		/// </summary>
		internal void RegisterGalleryCommand(int commandId, IGalleryType galleryType, int subType)
		{
			if (this.galleryCommands == null)
				this.galleryCommands = new Hashtable();
			this.galleryCommands[commandId] = new DictionaryEntry(galleryType, subType);
		}

		/// <summary>
		/// The gallery (and its sub type) selected by the command <paramref name="commandId"/>, or null.
		/// </summary>
		internal IGalleryType FindGalleryCommand(int commandId, out int subType)
		{
			subType = 0;
			if (this.galleryCommands == null || !this.galleryCommands.ContainsKey(commandId))
				return null;
			DictionaryEntry entry = (DictionaryEntry)this.galleryCommands[commandId];
			subType = (int)entry.Value;
			return (IGalleryType)entry.Key;
		}

		#endregion

		#region Hooks

		/// <summary>
		/// Calls a keyboard method of the extensions until one handles it.
		/// </summary>
		internal bool Call(ExtensionHook hook, IKeyboardXMethod method, object[] args)
		{
			foreach (object extension in this.items.ToArray())
			{
				IKeyboardX keyboard = extension as IKeyboardX;
				if (keyboard == null)
					continue;
				bool handled;
				switch (method)
				{
					case IKeyboardXMethod.KeyDown:
						handled = keyboard.KeyDown((System.Windows.Forms.KeyEventArgs)args[0]);
						break;
					case IKeyboardXMethod.KeyUp:
						handled = keyboard.KeyUp((System.Windows.Forms.KeyEventArgs)args[0]);
						break;
					default:
						handled = keyboard.SetFocus((bool)args[0]);
						break;
				}
				if (handled)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Calls a mouse method of the extensions until one handles it.
		/// </summary>
		internal bool Call(ExtensionHook hook, IMouseXMethod method, object[] args)
		{
			System.Windows.Forms.MouseEventArgs e = (System.Windows.Forms.MouseEventArgs)args[0];
			foreach (object extension in this.items.ToArray())
			{
				IMouseX mouse = extension as IMouseX;
				if (mouse == null)
					continue;
				bool handled;
				switch (method)
				{
					case IMouseXMethod.MouseDown:
						handled = mouse.MouseDown(e);
						break;
					case IMouseXMethod.MouseUp:
						handled = mouse.MouseUp(e);
						break;
					default:
						handled = mouse.MouseMove(e);
						break;
				}
				if (handled)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Lets the extensions paint at a stage of the chart painting.
		/// </summary>
		internal void Call(ExtensionHook hook, IPaintXMethod method, IGraphicsEx gx, Rectangle bounds, bool printing, int logX, int logY)
		{
			foreach (object extension in this.items.ToArray())
			{
				IPaintX painter = extension as IPaintX;
				if (painter == null)
					continue;
				switch (method)
				{
					case IPaintXMethod.PaintBackground:
						painter.PaintBackground(gx, bounds, printing, logX, logY);
						break;
					case IPaintXMethod.PaintBefore:
						painter.PaintBefore(gx, bounds, printing, logX, logY);
						break;
					case IPaintXMethod.PaintAfter:
						painter.PaintAfter(gx, bounds, printing, logX, logY);
						break;
					default:
						painter.PaintRecalc(gx, bounds, printing);
						break;
				}
			}
		}

		#endregion
	}
}
