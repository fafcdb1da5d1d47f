using System;
using System.Collections;
using System.ComponentModel;
using System.Data;

namespace DravoTec.WinForms.DataProviders
{
	/// <summary>
	/// <para>This class implements the IDataProvider interface to function with DataView objects.</para>
	/// </summary>
	///
	public sealed class DataViewProvider : DravoTec.WinForms.Internal.IDataProvider
	{
		// --- fields

		private System.Data.DataView	data_view;
		private int						position;
		private IEnumerator				itsEnumerator;

		#region constructors

		/// <summary>
		/// <para>Constructs the data object.</para>
		/// </summary>
		///
		public DataViewProvider() : base()
		{
		}

		/// <summary>
		/// <para>Constructs the data object with a DataView object as a data source.</para>
		/// </summary>
		///
		public DataViewProvider(System.Data.DataView dv) : this()
		{
			DataView = dv;
		}

		#endregion constructors

		#region IDataProvider members

		// --- properties

		/// <summary>
		/// <para>The data view that is the underlying data source for this provider.</para>
		/// <para>This property can be (re)assigned, and the new data view object will be activated in place of the old dta view object.</para>
		/// </summary>
		///
		public System.Data.DataView DataView
		{
			set 
			{ 
				data_view = value;
				position = 0;
				itsEnumerator = data_view.GetEnumerator();	
			}
			get { return data_view; }
		}

		/// <summary>
		/// <para>Returns the current data object.</para>
		/// </summary>
		/// <value>Returns the current data object at the Position index.</value>
		///
		Object DravoTec.WinForms.Internal.IDataProvider.Current { get { return itsEnumerator.Current; } }

		// --- methods

		/// <summary>
		/// <para>Returns the property descriptors of the view's columns.</para>
		/// </summary>
		///
		PropertyDescriptorCollection DravoTec.WinForms.Internal.IDataProvider.GetItemProperties()
		{
			System.Data.DataColumnCollection ColumnCol = data_view.Table.Columns;
			int Count = ColumnCol.Count;
			PropertyDescriptor[] PropertyArray = new PropertyDescriptor[Count];

			for (int i = 0; i < Count; i++)
				PropertyArray[i] = new DataViewColumnDescriptor(ColumnCol[i],i);

			return new PropertyDescriptorCollection(PropertyArray);
		}

		/// <summary>
		/// <para>Returns or sets the position of the data cursor.</para>
		/// </summary>
		///
		int DravoTec.WinForms.Internal.IDataProvider.Position 
		{
			get { return position; }
			set 
			{ 
				position = value; 
				if (position <= 0)
					itsEnumerator.Reset();
			}
		}

		/// <summary>
		/// <para>Returns the number of items in the collection.</para>
		/// </summary>
		/// <value>Returns the number of data points in the collection.</value>
		///
		int DravoTec.WinForms.Internal.IDataProvider.Count 
		{
			get { return data_view.Count; }
		}

		/// <summary>
		/// <para>Moves to the next item in the collection.</para>
		/// </summary>
		/// <returns>Returns true if the Position is not past the end.</returns>
		///
		bool DravoTec.WinForms.Internal.IDataProvider.MoveNext()
		{
			return itsEnumerator.MoveNext();
		}

		// --- flags

		/// <summary>
		/// <para>Specifies the capabilities of this data provider so that chart engine clients may take advantage of those capabilities.</para>
		/// <para>If the DataProvider has ColumnNames (a valid GetItemsProperties method), it can exist in a DataTable (Design Time Category)</para>
		/// </summary>
		///
		DravoTec.WinForms.Internal.DataProviderFlags DravoTec.WinForms.Internal.IDataProvider.Flags 
		{
			get { return DravoTec.WinForms.Internal.DataProviderFlags.ColumnNames; }
		}

		// --- events

		/// <summary>
		/// <para>This event is fired when the data of the data view object is changed.</para>
		/// </summary>
		///
		event DravoTec.WinForms.Internal.DataChangedEventHandler DravoTec.WinForms.Internal.IDataProvider.DataChanged
		{
			add { }
			remove { }
		}

		#endregion IDataProvider members
	}
}
