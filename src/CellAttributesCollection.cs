/*
 * Stores CellAttributes sparsely in a hashtable keyed by a (row, column) index. A column of -1
 * marks an entry for a whole row, and a row of -1 marks an entry for a whole column. MergeInto
 * layers the row entry, then the column entry, then the cell entry onto a target, so later layers
 * override earlier ones. Setting a new ambient passes it down to every stored entry.
 */
using System;
using System.Collections;
using System.Security.Permissions;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public sealed class CellAttributesCollection : MarshalByRefObject, IListPersist, IRequiresAmbient, ICollection
	{
		#region fields
		private IAmbient ambient;
		private Hashtable hash;
		#endregion


		#region constructors
		public CellAttributesCollection()
		{
			this.hash = new Hashtable();
		}
		public CellAttributesCollection(IAmbient ambient):this()
		{
			this.ambient = ambient;
		}
		#endregion


		#region interface
		public CellAttributes this[int row, int column]
		{
			get
			{
				// Reading a missing entry creates an empty one and stores it, so reads can raise
				// the count.
				SeriesPointIndex index = new SeriesPointIndex(row, column);
				CellAttributes attributes = (CellAttributes)hash[index];
				if (attributes == null)
				{
					attributes = new CellAttributes(ambient);
					hash[index] = attributes;
				}
				return attributes;
			}
			set
			{
				SeriesPointIndex index = new SeriesPointIndex(row, column);
				// Assigning null removes the entry instead of storing it.
				if (value == null)
				{
					hash.Remove(index);
					return;
				}
				AmbientUtils.SetAmbient(value, ambient);
				hash[index] = value;
			}
		}
		/// <summary>
		/// Accesses the entry for the whole row, stored at column -1.
		/// </summary>
		public CellAttributes this[int row]
		{
			get
			{
				return this[row, -1];
			}
			set
			{
				this[row, -1] = value;
			}
		}
		public void Clear()
		{
			hash.Clear();
		}
		#endregion


		#region methods
		internal bool MergeInto(CellAttributes cellAttributes, int row, int column)
		{
			// Reads the hashtable directly so that missing layers stay null and are skipped.
			// Example: row 2 has a Red background, column 5 has a Blue background, and cell (2,5)
			// has Black text, so the merged result has a Blue background and Black text.
			bool returnValue = cellAttributes.MergeFrom((CellAttributes)hash[new SeriesPointIndex(row, -1)]);
			returnValue |= cellAttributes.MergeFrom((CellAttributes)hash[new SeriesPointIndex(-1, column)]);
			returnValue |= cellAttributes.MergeFrom((CellAttributes)hash[new SeriesPointIndex(row, column)]);
			// True if any of the three layers exists.
			return returnValue;
		}
		#endregion


		#region interface IRequiresAmbient
		void IRequiresAmbient.SetAmbient(IAmbient value) 
		{
			this.ambient = value;
			foreach(DictionaryEntry entry in hash)
				((IRequiresAmbient)entry.Value).SetAmbient(value);
		}
		#endregion
		

		#region IEnumerable implementation
		/// <summary>
		/// Yields DictionaryEntry pairs with SeriesPointIndex keys, not bare attributes.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.hash.GetEnumerator();
		}
		#endregion
	
		#region ICollection implementation
		int ICollection.Count
		{
			get
			{
				return this.hash.Count;
			}
		}
		void ICollection.CopyTo(Array array, int index) 
		{
			this.hash.CopyTo(array, index);
		}
		/// <summary>
		/// Copies only the values, in hashtable order, without their indexes.
		/// </summary>
		public void CopyTo(CellAttributes[] items, int index)
		{
			this.hash.Values.CopyTo(items, index);
		}
		object ICollection.SyncRoot
		{
			get
			{
				return this.hash.SyncRoot;
			}
		}
		bool ICollection.IsSynchronized
		{
			get
			{
				return this.hash.IsSynchronized;
			}
		}	
		#endregion

		#region interface IListPersist
		
		int IListPersist.GetIndexes(out string[] labels) {
			labels = new string[] {"row", "column"};
			return 2;
		}
		void IListPersist.SetItem(int[] indexes, object item) {
			this[indexes[0], indexes[1]] = (CellAttributes)item;
		}
		void IListPersist.EnumeratedItemToIndex(object item, out int[] indexes, out object value) {
			if (item == null) {
				value = null;
				indexes = new int[2];
			}
			else {
				DictionaryEntry enumeratedItem = (DictionaryEntry)item;
				value = enumeratedItem.Value;
				SeriesPointIndex index = (SeriesPointIndex)enumeratedItem.Key;
				// The series and point fields carry the row and column.
				indexes = new int[] {index.series, index.point};
			}
		}
		object IListPersist.ItemFromIndex(int[] indexes) {
			// Uses the creating getter, so asking for a missing index adds an empty entry.
			return this[indexes[0], indexes[1]];
		}
		#endregion	
	}
}
