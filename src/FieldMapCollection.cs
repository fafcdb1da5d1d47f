/*
 * Holds the FieldMap list that tells the chart how each data-source column is used, and can build
 * that list from a data provider's schema. FillFromSchema passes the provider's item properties to
 * PopulateFields, which rebuilds the list from scratch. ProcessType picks a default usage from
 * each column's type code, and then counters and the settings' Style flags adjust it. The settings
 * given to the constructor are the shared state read during this inference. The other members pass
 * straight through to the underlying ArrayList, so items keep insertion order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	#region FieldMapCollection

	/// <summary>
	/// Collection of FieldMaps
	/// </summary>
	public sealed class FieldMapCollection : ICollection
	{
		/// <summary>
		/// Untyped store, so the indexer casts each item back to FieldMap.
		/// </summary>
		ArrayList m_list;
		/// <summary>
		/// Supplies the Style flags and the DataProvider used for inference. It is null when the
		/// parameterless constructor is used, and then FillFromSchema throws.
		/// </summary>
		DataSourceSettings dataSourceSettings;

		/// <summary>
		/// Created a new empty FieldMapCollection
		/// </summary>
		public FieldMapCollection ()
		{
			m_list = new ArrayList ();
		}

        public FieldMapCollection(DataSourceSettings dataSourceSettings)
            : this()
        {
            this.dataSourceSettings = dataSourceSettings;
        }

        internal DataSourceSettings DataSourceSettings
        {
            get
            {
                return dataSourceSettings;
            }
        }

        internal void PopulateFields (PropertyDescriptorCollection props)
		{
			int n = props.Count;

			// Replaces any existing maps, and the capacity is set for one map per property.
			m_list.Clear ();
		    m_list.Capacity = n;

            DataSourceStyles style = this.dataSourceSettings.Style;
		
			Type type;
			string name;
			string displayName;
			TypeCode typeCode;

			// The values counter counts numeric columns so they can be paired. The xValues and
			// labels counters count columns typed that way, so only the first of each keeps its
			// usage.
			int values = 0, xValues = 0, labels = 0;

			for (int i = 0; i < n; i++)
			{
				PropertyDescriptor descriptor = props [i];
				
				type = descriptor.PropertyType;
				name = descriptor.Name;
				displayName = descriptor.DisplayName;
				typeCode = Type.GetTypeCode (type);

                FieldUsage usage = ProcessType(typeCode);

				if (usage == FieldUsage.XValue)
				{
					xValues ++;
					if (xValues > 1)
						usage = FieldUsage.NotUsed;
				}
				else if (usage == FieldUsage.Label)
				{
					labels ++;
					if (labels > 1)
						usage = FieldUsage.NotUsed;
				}
				else if (usage == FieldUsage.Value)
				{
					// With ReadXValues, numeric columns alternate starting with an X value: for
					// three doubles, value columns 0 and 2 become XValue and column 1 stays Value.
					// These conversions do not increase xValues.
					if ((style & DataSourceStyles.ReadXValues) != 0)
					{
						if ((values & 1) == 0)
							usage = FieldUsage.XValue;
					}
					else if ((style & DataSourceStyles.ReadYFromValues) != 0)
					{
						// ReadYFromValues pairs columns the same way, with the even-numbered
						// numeric column becoming FromValue.
						if ((values & 1) == 0)
							usage = FieldUsage.FromValue;
					}
					values ++;
				}

				FieldMap map = new FieldMap ();
				map.Usage = usage;
				map.Name = name;
				map.DisplayName = displayName;
                m_list.Add(map);
			}

			// When there is no numeric column but there are label or X-value columns, nothing can
			// be plotted, so every map is switched off.
			if (values == 0 && (labels > 0 || xValues > 0))
			{
				foreach (FieldMap f in m_list)
					f.Usage = FieldUsage.NotUsed;
				return;
			}

			// A column typed as an X value beats a label. For DateTime, string, int, the string
			// column becomes NotUsed. Numeric pairing does not count here, so for string, double,
			// double with ReadXValues the label stays.
			if (labels > 0 && xValues > 0)
			{
				foreach (FieldMap f in m_list)
				{
					if (f.Usage == FieldUsage.Label)
						f.Usage = FieldUsage.NotUsed;
				}
			}
		}

		/// <summary>
		/// Maps a type code to a default usage. Codes not listed, such as Object or DBNull, give
		/// NotUsed.
		/// </summary>
		FieldUsage ProcessType (TypeCode type)
		{
			switch (type)
			{
				case TypeCode.Boolean:
                case TypeCode.SByte:
			    case TypeCode.Byte:
                case TypeCode.Int16:
			    case TypeCode.UInt16:
                case TypeCode.Int32:
			    case TypeCode.UInt32:
                case TypeCode.Int64:
			    case TypeCode.UInt64:
                case TypeCode.Single:
			    case TypeCode.Double:
			    case TypeCode.Decimal:
			        return FieldUsage.Value;

			    case TypeCode.Char:
			    case TypeCode.String:
			        return FieldUsage.Label;

			    // Reading Style here means dataSourceSettings must be set.
			    case TypeCode.DateTime:
			        if ( (dataSourceSettings.Style & DataSourceStyles.DatesAsLabels) != 0 )
			            return FieldUsage.Label;
				    else
				        return FieldUsage.XValue;
			}
			return FieldUsage.NotUsed;
		}

        #region m_list forwarded members
        /// <summary>
		/// Indexes the collection
		/// </summary>
		public FieldMap this [int n]
		{
			get
			{
				return (FieldMap)m_list[n];
			}

			set
			{
				m_list[n] = value;
			}
		}

		/// <summary>
		/// Fills out the array from the specified data source settings
		/// </summary>
		public void FillFromSchema ()
		{
			if (dataSourceSettings == null || dataSourceSettings.DataProvider == null)
				throw new InvalidOperationException (Chart.GetResourceString ("ErrNoDataSource"));

			// Any current contents are discarded and rebuilt from the provider's properties.
			PopulateFields (dataSourceSettings.DataProvider.GetItemProperties ());
		}

		#region ICollection Members

		/// <summary>
		///Gets the number of items in the collection
		/// </summary>
		public int Count
		{
			get
			{
				return m_list.Count;
			}
		}

		/// <summary>
		/// Clears the collection
		/// </summary>
		public void Clear ()
		{
			m_list.Clear ();
		}

        /// <summary>
        /// Static, so it can be called on a null reference.
        /// </summary>
        public static bool IsNullOrEmpty(FieldMapCollection fields)
        {
            return fields == null || fields.Count == 0;
        }

		void ICollection.CopyTo (Array array, int index)
		{
			m_list.CopyTo (array, index);
		}

		object ICollection.SyncRoot
		{
			get
			{
				return m_list.SyncRoot;
			}
		}

		bool ICollection.IsSynchronized
		{
			get
			{
				return m_list.IsSynchronized;
			}
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return m_list.GetEnumerator ();
		}
		#endregion
		#endregion

        #region IList forwarded members
        /// <summary>
		/// Removes the element at the specified index
		/// </summary>
		public void RemoveAt (int index)
		{
			m_list.RemoveAt (index);
		}

		/// <summary>
		/// Returns the index of the item
		/// </summary>
		public int IndexOf (FieldMap obj)
		{
			return m_list.IndexOf (obj);
		}

		/// <summary>
		/// Indicates if an item exists in the collection
		/// </summary>
		public bool Contains (FieldMap item)
		{
			return m_list.Contains (item);
		}

		/// <summary>
		/// Removes an item
		/// </summary>
		public void Remove (FieldMap item)
		{
			m_list.Remove (item);
		}

		/// <summary>
		/// Appends an array of items
		/// </summary>
		public void AddRange (FieldMap [] items)
		{
			m_list.AddRange (items);
		}


		/// <summary>
		/// Appends a new item
		/// </summary>
		public void Add (FieldMap item)
		{
			m_list.Add (item);
		}

		/// <summary>
		/// Inserts a new item at the specified index
		/// </summary>
		public void Insert (int index, FieldMap item)
		{
			m_list.Insert (index, item);
		}

		/// <summary>
		/// Copies the collection into an array
		/// </summary>
		public void CopyTo (FieldMap [] items, int index)
		{
			m_list.CopyTo (items, index);
		}
		#endregion
	}
	#endregion
}
