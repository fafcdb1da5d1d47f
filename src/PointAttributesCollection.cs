using System;
using System.Collections;
using System.ComponentModel;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// The attributes of single data points: the attributes of a point in one series, or of a point
	/// in every series (series -1). The attributes of a point in a series win over the attributes of
	/// the point in every series, which win over the attributes of the series.
	/// </summary>
	public sealed class PointAttributesCollection : ICollection, IDisposable, IListPersist, IRequiresAmbient
	{
		private IAmbient chart;
		private Hashtable items;

		/// <summary>
		/// Initializes a new instance of the <see cref="PointAttributesCollection"/> class (a file being read creates it;
		/// the chart then gives it its ambient).
		/// </summary>
		public PointAttributesCollection() : this(null)
		{
		}

		internal PointAttributesCollection(Chart chart)
		{
			this.chart = chart;
			this.items = new Hashtable();
		}

		private static long Key(int series, int point)
		{
			return ((long)series << 32) | (uint)point;
		}

		#region Access

		/// <summary>
		/// Gets the number of points that have attributes.
		/// </summary>
		public int Count
		{
			get { return this.items.Count; }
		}

		/// <summary>
		/// Gets or sets the attributes of a point in a series (null removes them).
		/// Getting creates the attributes when the point has none.
		/// </summary>
		public PointAttributes this[int series, int point]
		{
			get
			{
				PointAttributes attributes = FindAttributes(series, point);
				if (attributes == null)
				{
					attributes = new PointAttributes(this.chart);
					attributes.SetPosition(series, point);
					this.items[Key(series, point)] = attributes;
				}
				return attributes;
			}
			set
			{
				if (value == null)
				{
					this.items.Remove(Key(series, point));
				}
				else
				{
					if (value.Ambient == null)
						value.SetAmbient(this.chart);
					if (!(value is ConditionalAttributes))
						value.SetPosition(series, point);
					this.items[Key(series, point)] = value;
				}
				Repaint();
			}
		}

		/// <summary>
		/// Gets or sets the attributes of a point in every series.
		/// </summary>
		public PointAttributes this[int point]
		{
			get { return this[-1, point]; }
			set { this[-1, point] = value; }
		}

		/// <summary>
		/// The attributes set on a point of a series (series -1: every series), or null.
		/// </summary>
		internal PointAttributes FindAttributes(int series, int point)
		{
			return (PointAttributes)this.items[Key(series, point)];
		}

		/// <summary>
		/// The attributes that apply to a point of a series: its own or those of the point in every series; null when there are none.
		/// </summary>
		internal PointAttributes GetAttributes(int series, int point)
		{
			PointAttributes attributes = FindAttributes(series, point);
			if (attributes == null && series != -1)
				attributes = FindAttributes(-1, point);
			return attributes;
		}

		/// <summary>
		/// Removes the attributes of every point.
		/// </summary>
		public void Clear()
		{
			if (this.items.Count == 0)
				return;
			this.items.Clear();
			Repaint();
		}

		#endregion

		#region Painting

		/// <summary>
		/// Copies into <paramref name="attributes"/> the attributes of a point: first those of the point
		/// in every series, then those of the point in the series.
		/// </summary>
		/// <returns>true when the point has attributes.</returns>
		internal bool TryApply(int series, int point, AttributesBase attributes)
		{
			bool applied = false;
			PointAttributes all = FindAttributes(-1, point);
			if (all != null)
				applied |= all.Apply(attributes);
			if (series != -1)
			{
				PointAttributes own = FindAttributes(series, point);
				if (own != null)
					applied |= own.Apply(attributes);
			}
			return applied;
		}

		/// <summary>
		/// Applies the attributes of a point to the default attributes computed for it.
		/// </summary>
		internal void SetDefaults(int series, int point, AttributesBase attributes)
		{
			TryApply(series, point, attributes);
		}

		/// <summary>
		/// Removes an attribute from the attributes of every point.
		/// </summary>
		internal void RemoveAttributeFromAll(AttributeCode attributeCode)
		{
			foreach (PointAttributes attributes in this.items.Values)
				attributes.RemoveAttribute(attributeCode);
		}

		private void Repaint()
		{
			if (this.chart != null)
				this.chart.Repaint(RepaintFlags.Points);
		}

		#endregion

		#region IDisposable

		void IDisposable.Dispose()
		{
			// conditional attributes belong to the conditional attributes collection
			foreach (PointAttributes attributes in this.items.Values)
			{
				if (!(attributes is ConditionalAttributes))
					((IDisposable)attributes).Dispose();
			}
			this.items.Clear();
		}

		#endregion

		#region IRequiresAmbient

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.chart = ambient;
			foreach (PointAttributes attributes in this.items.Values)
				attributes.SetAmbient(ambient);
		}

		#endregion

		#region IListPersist

		int IListPersist.GetIndexes(out string[] names)
		{
			names = new string[] { "series", "point" };
			return 2;
		}

		void IListPersist.SetItem(int[] indexes, object item)
		{
			this[indexes[0], indexes[1]] = (PointAttributes)item;
		}

		void IListPersist.EnumeratedItemToIndex(object item, out int[] indexes, out object value)
		{
			PointAttributes attributes = (PointAttributes)item;
			indexes = attributes != null ? new int[] { attributes.Series, attributes.Point } : new int[2];
			value = item;
		}

		object IListPersist.ItemFromIndex(int[] indexes)
		{
			return this[indexes[0], indexes[1]];
		}

		#endregion

		#region ICollection

		void ICollection.CopyTo(Array array, int index)
		{
			this.items.Values.CopyTo(array, index);
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return this.items.SyncRoot; }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.items.Values.GetEnumerator();
		}

		#endregion
	}
}
