/*
 * Provides an ArrayList-backed collection that gives each item the owner's ambient when the item
 * enters the collection. When supportPosition is set, it also gives each item its position through
 * IRequiresIndex. Add, AddRange, Insert and the indexer setter go through PrepareItemBeforeAdding.
 * Insert and RemoveAt renumber the items that follow. Mutations request a repaint with
 * repaintFlags, and with no ambient nothing is repainted. Subclasses supply NewItem and can extend
 * item preparation.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Base class for collections whose items receive the ambient of their owner.
	/// </summary>
	[TypeConverter(typeof(CollectionItemsConverter))]
	[DebuggerDisplay("Count = {Count} ({this.ToString()})")]
	[DebuggerTypeProxy(typeof(RequiresAmbientCollection.RequiresAmbientCollectionDebugView))]
	public abstract class RequiresAmbientCollection : MarshalByRefObject, ICollection, IRequiresAmbient, IDisposable
	{
		/// <summary>
		/// May be null, and then items get no ambient; a later SetAmbient pushes the new one to
		/// every current item.
		/// </summary>
		private IAmbient ambient;
		private ArrayList items;
		private bool supportPosition;
		/// <summary>
		/// Passed to ambient.Repaint after Add, AddRange, Insert, RemoveAt and Clear.
		/// </summary>
		private RepaintFlags repaintFlags;

		/// <summary>
		/// Creates and returns a new item for the collection.
		/// </summary>
		protected abstract object NewItem();

		protected RequiresAmbientCollection(bool supportPosition, RepaintFlags repaintFlags)
			: this((IAmbient)null, supportPosition, repaintFlags)
		{
		}

		protected RequiresAmbientCollection(IAmbient ambient, bool supportPosition, RepaintFlags repaintFlags)
		{
			this.ambient = ambient;
			this.repaintFlags = repaintFlags;
			this.items = new ArrayList();
			this.supportPosition = supportPosition;
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			SetAmbient(ambient);
		}

		protected virtual void SetAmbient(IAmbient ambient)
		{
			this.ambient = ambient;
			foreach (object item in this)
				AmbientUtils.SetAmbient(item, ambient);
		}

		void ICollection.CopyTo(Array array, int index)
		{
			items.CopyTo(array, index);
		}

		bool ICollection.IsSynchronized
		{
			get { return items.IsSynchronized; }
		}

		object ICollection.SyncRoot
		{
			get { return items.SyncRoot; }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}

		void IDisposable.Dispose()
		{
			// Disposes each item that implements IDisposable but leaves it in the list.
			foreach (object item in items)
			{
				IDisposable disposable = item as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}
		}

		protected void Repaint()
		{
			if (ambient != null)
				((IAmbientDisplay)ambient).Repaint();
		}

		protected void Repaint(RepaintFlags flags)
		{
			if (ambient != null)
				ambient.Repaint(flags);
		}

		protected virtual void PrepareItemBeforeAdding(object item, int index)
		{
			if (ambient != null)
				AmbientUtils.SetAmbient(item, ambient);
			if (supportPosition)
				SetItemIndex(item, index);
		}

		protected object this[int index]
		{
			get { return items[index]; }
			set
			{
				// The new item is prepared with the slot's index; the replaced item is not
				// touched.
				items[index] = value;
				PrepareItemBeforeAdding(value, index);
			}
		}

		protected IAmbient Ambient
		{
			get { return ambient; }
			set { ambient = value; }
		}

		private static void SetItemIndex(object item, int index)
		{
			IRequiresIndex indexed = item as IRequiresIndex;
			if (indexed != null)
				indexed.SetIndex(index);
		}

		protected void Remove(object item)
		{
			int index = items.IndexOf(item);
			if (index >= 0)
				RemoveAt(index);
		}

		protected void Add(object item)
		{
			// Prepared with Count before it is appended, so its index equals its final position;
			// with 3 items it gets 3.
			PrepareItemBeforeAdding(item, Count);
			items.Add(item);
			Repaint(repaintFlags);
		}

		protected void AddRange(ICollection collection)
		{
			// Indices run consecutively from the current Count.
			int index = Count;
			foreach (object item in collection)
				PrepareItemBeforeAdding(item, index++);
			items.AddRange(collection);
			Repaint(repaintFlags);
		}

		protected void Insert(int index, object item)
		{
			// First prepared with -1, then every item from index onward is renumbered. For
			// example, inserting at 1 into [A,B] gives the new item 1 and B 2.
			PrepareItemBeforeAdding(item, -1);
			items.Insert(index, item);
			if (supportPosition)
			{
				for (int i = index; i < items.Count; i++)
					SetItemIndex(items[i], i);
				SetItemIndex(item, index);
			}
			Repaint(repaintFlags);
		}

		protected void CopyTo(object[] items, int index)
		{
			this.items.CopyTo(items, index);
		}

		protected void Sort(IComparer comparer)
		{
			items.Sort(comparer);
		}

		/// <summary>
		/// Gets the number of items in the collection.
		/// </summary>
		[Browsable(false)]
		public int Count
		{
			get { return items.Count; }
		}

		/// <summary>
		/// Removes all items from the collection.
		/// </summary>
		public virtual void Clear()
		{
			items.Clear();
			Repaint(repaintFlags);
		}

		/// <summary>
		/// Removes the item at the specified position.
		/// </summary>
		/// <param name="index">The position of the item to remove.</param>
		public virtual void RemoveAt(int index)
		{
			items.RemoveAt(index);
			if (supportPosition)
			{
				// Renumbers the items after the removed one; removing index 0 from [A,B,C] leaves
				// B at 0 and C at 1.
				for (int i = index; i < items.Count; i++)
					SetItemIndex(items[i], i);
			}
			Repaint(repaintFlags);
		}

		/// <summary>
		/// Returns the position of the specified item in the collection.
		/// </summary>
		public int IndexOf(object obj)
		{
			return items.IndexOf(obj);
		}

		/// <summary>
		/// Determines whether the collection holds the specified item.
		/// </summary>
		public bool Contains(object item)
		{
			return items.Contains(item);
		}

		private class RequiresAmbientCollectionDebugView
		{
			[DebuggerBrowsable(DebuggerBrowsableState.Never)]
			private RequiresAmbientCollection collection;

			public RequiresAmbientCollectionDebugView(RequiresAmbientCollection collection)
			{
				this.collection = collection;
			}

			public object[] GetItems()
			{
				// Supplies a plain array of the items for the debugger view.
				if (collection.items == null)
					return null;
				return collection.items.ToArray();
			}
		}
	}
}
