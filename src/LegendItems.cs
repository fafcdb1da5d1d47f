using System;
using System.Collections;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{

	/// <summary>
	/// Attributes for an item in the legend.
	/// </summary>
	public class LegendItemAttributes : IRequiresAmbient, IPersistable
	{
		private const FontStyle FontStyleUnset = unchecked((FontStyle)(-1));
		internal const int OrderIndexNotSet = -1;

		private IAmbient parent;
		private bool visible;
		private Color color;
		private FontStyle fontStyle;
		private int orderIndex;
		private bool inverted;

		/// <summary>
		/// Create a new LegendItemAttributes.
		/// </summary>
		public LegendItemAttributes()
		{
			orderIndex = OrderIndexNotSet;
			fontStyle = FontStyleUnset;
			visible = true;
		}

		void IRequiresAmbient.SetAmbient(IAmbient parent)
		{
			this.parent = parent;
		}

		void IPersistable.Serialize(bool storing, IPersistBase descriptor)
		{
			descriptor.Serialize("Visible", ref visible, true);
			descriptor.Serialize("Inverted", ref inverted, false);
			descriptor.Serialize("OrderIndex", ref orderIndex, OrderIndexNotSet);
			descriptor.Serialize("TextColor", ref color);
			fontStyle = (FontStyle)descriptor.Serialize("FontStyle", fontStyle, FontStyleUnset);
		}

		private void UpdateVisual(RepaintFlags flags)
		{
			if (parent != null)
				parent.Repaint(flags);
		}

		/// <summary>
		/// Gets or sets the color of the text when it is drawn in the legend.
		/// </summary>
		public Color TextColor
		{
			get {return color;}
			set
			{
				color = value;
				UpdateVisual(RepaintFlags.Paint);
			}
		}

		/// <summary>
		/// Gets or sets the font style of the text when it is drawn in the legend.
		/// </summary>
		/// <remarks>
		/// Must be a combination of FontStyle values.
		/// </remarks>
		/// <seealso cref="FontStyle"/>
		public FontStyle FontStyle
		{
			get {return fontStyle;}
			set
			{
				fontStyle = value;
				UpdateVisual(RepaintFlags.Paint);
			}
		}

		/// <summary>
		/// Gets or sets whether this object is visible (legend element is drawn).
		/// </summary>
		public bool Visible
		{
			set
			{
				visible = value;
				UpdateVisual(RepaintFlags.Paint | RepaintFlags.Layout | RepaintFlags.LegendItems);
			}
			get { return visible; }
		}

		/// <summary>
		/// Gets or sets the order number in the legend. The order (first to last)
		/// is determined by the least number to the greatest number. Not set means
		/// the current position in the list will be used.
		/// </summary>
		public int OrderIndex
		{
			get {return orderIndex;}
			set {orderIndex = value; UpdateVisual(RepaintFlags.Paint | RepaintFlags.Layout | RepaintFlags.LegendItems);}
		}

		/// <summary>
		/// Gets or sets true if the legend items text and symbol should be inverted.
		/// </summary>
		public bool Inverted
		{
			get {return inverted;}
			set
			{
				inverted = value;
				UpdateVisual(RepaintFlags.Paint);
			}
		}
	}

	/// <summary>
	/// Attributes for collection of legend items.
	/// </summary>
	public class LegendItemAttributesCollection : IRequiresAmbient, ICollection, IListPersist
	{
		private IAmbient parent;
		private Hashtable itemAttributes;
		private bool needSetAmbient;

		/// <summary>
		/// Create a new LegendItemAttributesCollection object.
		/// </summary>
		public LegendItemAttributesCollection() : this(null)
		{
		}

		internal LegendItemAttributesCollection(IAmbient parent)
		{
			this.parent = parent;
			itemAttributes = new Hashtable();
		}

		void IRequiresAmbient.SetAmbient(IAmbient parent)
		{
			this.parent = parent;

			IDictionaryEnumerator enumerator;

			if (needSetAmbient)
			{
				Hashtable copyItemAttributes = itemAttributes;
				itemAttributes = new Hashtable();

				enumerator = copyItemAttributes.GetEnumerator();

				while (enumerator.MoveNext())
				{
					DictionaryEntry entry = (DictionaryEntry)enumerator.Current;
					int[] indexes = (int[])entry.Key;
					itemAttributes[IndexesToItem(indexes)] = entry.Value;
				}

				needSetAmbient = false;
			}

			enumerator = itemAttributes.GetEnumerator();

			while (enumerator.MoveNext())
			{
				IRequiresAmbient value = (IRequiresAmbient)((DictionaryEntry)enumerator.Current).Value;
				value.SetAmbient(parent);
			}
		}

		internal IComparer CreateComparer()
		{
			return new OrderComparer(this);
		}

		/// <summary>
		/// Returns an enumerator that can iterate through the collection.
		/// </summary>
		/// <returns>An IEnumerator.</returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return itemAttributes.GetEnumerator();
		}

		/// <summary>
		/// Copy this collection of elements to the specified array.
		/// </summary>
		/// <param name="items">Copy destination, cannot be null.</param>
		/// <param name="index">Zero-based index in items values are copied to. Must be greater than or equal to zero.</param>
		public void CopyTo(LegendItemAttributes[] items, int index)
		{
			itemAttributes.Values.CopyTo(items, index);
		}

		/// <summary>
		/// Gets the size of the collection.
		/// </summary>
		int ICollection.Count
		{
			get {return itemAttributes.Count;}
		}

		void ICollection.CopyTo(Array array, int index)
		{
			itemAttributes.CopyTo(array, index);
		}

		object ICollection.SyncRoot
		{
			get {return itemAttributes.SyncRoot;}
		}

		bool ICollection.IsSynchronized
		{
			get {return itemAttributes.IsSynchronized;}
		}

		int IListPersist.GetIndexes(out string[] names)
		{
			names = new string[] {"list", "index"};
			return 2;
		}

		void IListPersist.SetItem(int[] indexes, object value)
		{
			object item = IndexesToItem(indexes);
			itemAttributes[item] = value;
		}

		void IListPersist.EnumeratedItemToIndex(object enumObj, out int[] indexes, out object attributes)
		{
			if (enumObj != null)
			{
				DictionaryEntry entry = (DictionaryEntry)enumObj;
				attributes = entry.Value;
				indexes = ItemToIndexes((LegendItemAttributesCollection.BoxItemKey)entry.Key);
			}
			else
			{
				attributes = null;
				indexes = new int[2];
			}
		}

		object IListPersist.ItemFromIndex(int[] indexes)
		{
			return this[IndexesToItem(indexes)];
		}

		private object IndexesToItem(int[] indexes)
		{
			if (parent != null)
			{
				ILegendItemCollection list = parent.LegendBoxItems[indexes[0]];
				return new LegendItemAttributesCollection.BoxItemKey(list, indexes[1]);
			}
			else
			{
				needSetAmbient = true;
				return indexes;
			}
		}

		private int[] ItemToIndexes(LegendItemAttributesCollection.BoxItemKey item)
		{
			ILegendItemCollection[] lists = parent.LegendBoxItems;
			ILegendBoxItemCollection list = item.GetList();

			int foundList = -1;

			for (int i = 0; i < lists.Length; i++)
				if ((object)lists[i] == (object)list)
				{
					foundList = i;
					break;
				}

			if (foundList >= 0)
			{
				int[] indexes = new int[2];
				indexes[0] = foundList;
				indexes[1] = item.GetIndex();
				return indexes;
			}

			return null;
		}

		private void Set(object item, LegendItemAttributes itemAttributes)
		{
			AmbientUtils.SetAmbient(itemAttributes, parent);
			this.itemAttributes[item] = itemAttributes;
		}

		internal LegendItemAttributes Find(ILegendBoxItemCollection list, int index)
		{
			return (LegendItemAttributes)itemAttributes[new LegendItemAttributesCollection.BoxItemKey(list, index)];
		}

		internal LegendItemAttributes Find(ILegendBoxItemCollection list)
		{
			return Find(list, LegendItemAttributes.OrderIndexNotSet);
		}

		private LegendItemAttributes this[object item]
		{
			get
			{
				LegendItemAttributes itemAttributes = (LegendItemAttributes)this.itemAttributes[item];

				if (itemAttributes == null)
				{
					itemAttributes = new LegendItemAttributes();
					Set(item, itemAttributes);
				}

				return itemAttributes;
			}
		}

		/// <summary>
		/// Indexer for per-item attributes. Setting null removes the attributes of the item.
		/// </summary>
		public LegendItemAttributes this[ILegendBoxItemCollection list, int index]
		{
			set
			{
				BoxItemKey item = new BoxItemKey(list, index);
				if (value == null)
					itemAttributes.Remove(item);
				else 
					Set(item, value);
			}
		}

		/// <summary>
		/// Indexer for per-list attributes. Setting null removes the attributes of the list.
		/// </summary>
		public LegendItemAttributes this[ILegendBoxItemCollection list]
		{
			set {this[list, LegendItemAttributes.OrderIndexNotSet] = value;}
		}

		/// <summary>
		/// Removes all elements from the collection.
		/// </summary>
		public void Clear()
		{
			itemAttributes.Clear();
		}

		/// <summary>
		/// Removes all elements associated with the specified legend element within a list.
		/// </summary>
		/// <param name="list">The list containing the specified element.</param>
		/// <param name="index">The zero-based index of the element.</param>
		public void RemoveItemFromList(ILegendBoxItemCollection list, int index)
		{
			BoxItemKey foundItem = new BoxItemKey(list, index);
			itemAttributes.Remove(foundItem);
			ArrayList removeItems = new ArrayList();
			IDictionaryEnumerator enumerator = itemAttributes.GetEnumerator();

			while (enumerator.MoveNext())
			{
				DictionaryEntry entry = (DictionaryEntry)enumerator.Current;
				BoxItemKey item = (BoxItemKey)entry.Key;
				if (item.GetList() == list && item.GetIndex() > index)
					removeItems.Add(entry);
			}

			IEnumerator removeEnumerator = removeItems.GetEnumerator();
			while (removeEnumerator.MoveNext())
			{
				DictionaryEntry entry = (DictionaryEntry)removeEnumerator.Current;
				itemAttributes.Remove(entry.Key);
			}

			removeEnumerator = removeItems.GetEnumerator();
			while (removeEnumerator.MoveNext())
			{
				DictionaryEntry entry = (DictionaryEntry)removeEnumerator.Current;
				BoxItemKey item = (BoxItemKey)entry.Key;
				itemAttributes.Add(new BoxItemKey(item.GetList(), item.GetIndex() - 1), entry.Value);
			}
		}

		private class OrderComparer : IComparer
		{
			private LegendItemAttributesCollection collection;

			internal OrderComparer(LegendItemAttributesCollection collection)
			{
				this.collection = collection;
			}

			public int Compare(object a, object b)
			{
				LegendItemAttributes ai = collection.Find(a as ILegendBoxItemCollection);
				LegendItemAttributes bi = collection.Find(b as ILegendBoxItemCollection);

				int ao = ai == null ? LegendItemAttributes.OrderIndexNotSet : ai.OrderIndex;
				int bo = bi == null ? LegendItemAttributes.OrderIndexNotSet : bi.OrderIndex;

				return ao - bo;
			}
		}

		private class BoxItemKey
		{
			private ILegendBoxItemCollection list;
			private int index;

			public BoxItemKey(ILegendBoxItemCollection list, int index)
			{
				this.list = list;
				this.index = index;
			}

			public override bool Equals(object itemObject)
			{
				BoxItemKey item = itemObject as BoxItemKey;

				if (item != null)
					if (item.list.Equals(list))
						if (item.index == index)
							return true;

				return false;
			}

			public override int GetHashCode()
			{
				return list.GetHashCode() + index.GetHashCode();
			}

			public ILegendBoxItemCollection GetList()
			{
				return list;
			}

			public int GetIndex()
			{
				return index;
			}
		}
	}
}
