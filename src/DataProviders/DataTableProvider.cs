namespace DravoTec.WinForms.DataProviders
{
	/// <summary>
	/// <para>This class implements the IDataProvider interface to function with DataTable objects.</para>
	/// </summary>
	public sealed class DataTableProvider : DravoTec.WinForms.Internal.IDataProvider
	{
		// --- private fields

		private System.Data.DataTable		dataTable;
		private int							position;
		private System.Collections.IEnumerator
											itsEnumerator;
		private System.Data.DataRowChangeEventHandler
											dataRowDeletedEventHandler;
		private System.Data.DataColumnChangeEventHandler
											dataColumnChangeEventHandler;
		private System.Data.DataRowChangeEventHandler
											dataRowChangedEventHandler;
		private event DravoTec.WinForms.Internal.DataChangedEventHandler
											dataChangedHandler;

		// --- private methods

		#region constructors, destructors and initializers

		/// <summary>
		/// Constructs the data object.
		/// </summary>
		///
		public DataTableProvider() : base()
		{
			dataRowDeletedEventHandler = new System.Data.DataRowChangeEventHandler(ForwardDataDeletedEvent);
			dataColumnChangeEventHandler = new System.Data.DataColumnChangeEventHandler(ForwardDataChangedEvent);
			dataRowChangedEventHandler = new System.Data.DataRowChangeEventHandler(ForwardDataChangedEvent);

			this.position = -1;
		}
		
		/// <summary>
		/// Constructs the data object with a DataTable object as a data source.
		/// </summary>
		///
		public DataTableProvider(System.Data.DataTable dt) : this()
		{
			DataTable = dt;
		}

		// --- event dispatchers

		// --- ForwardDataDeletedEvent
		private void ForwardDataDeletedEvent(object sender, System.Data.DataRowChangeEventArgs e)
		{
			OnDataChanged(new DravoTec.WinForms.Internal.DataChangedEventArgs());
		}
		
		// DataColumnChangeEventHandler, ForwardDataChangedEvent
		private void ForwardDataChangedEvent(object sender, System.Data.DataColumnChangeEventArgs e)
		{
			OnDataChanged(new DravoTec.WinForms.Internal.DataChangedEventArgs());
		}

		// DataRowChangeEventHandler, ForwardDataChangedEvent
		private void ForwardDataChangedEvent(object sender, System.Data.DataRowChangeEventArgs e)
		{
			OnDataChanged(new DravoTec.WinForms.Internal.DataChangedEventArgs());
		}

		/// <summary>
		/// Sets a new data table.
		/// </summary>
		///
		private void SetDataTable(System.Data.DataTable value)
		{
			if (dataTable != null)
			{
				dataTable.RowDeleted -= dataRowDeletedEventHandler;
				dataTable.ColumnChanged -= dataColumnChangeEventHandler;
				dataTable.RowChanged -= dataRowChangedEventHandler;
			}
			if (value != null)
			{
				value.RowDeleted += dataRowDeletedEventHandler;
				value.ColumnChanged += dataColumnChangeEventHandler;
				value.RowChanged += dataRowChangedEventHandler;
			}
		}

		#endregion constructors, destructors and initializers

		#region IDataProvider members

		// --- properties

		/// <summary>
		/// <para>The data table that is the underlying data source for this provider.</para>
		/// <para>This property can be (re)assigned, and the new data table object will be activated in place of the old data table object.</para>
		/// </summary>
		///
		public System.Data.DataTable DataTable
		{
			set
			{
				SetDataTable(value);

				dataTable = value;
				Reset();
			}
			get
			{
				return dataTable;
			}
		}

		/// <summary>
		/// <para>Returns the current data object.</para>
		/// </summary>
		/// <value>Returns the current data object at the Position index.</value>
		///
		object DravoTec.WinForms.Internal.IDataProvider.Current
		{
			get
			{
				if (Enumerator != null)
					return Enumerator.Current;
				else
					return null;
			}
		}

		// --- methods

		/// <summary>
		/// <para>Returns the property descriptors of the table's columns.</para>
		/// </summary>
		///
		System.ComponentModel.PropertyDescriptorCollection DravoTec.WinForms.Internal.IDataProvider.GetItemProperties()
		{
			System.Data.DataColumnCollection ColumnCol = dataTable.Columns;
			int Count = ColumnCol.Count;
			System.ComponentModel.PropertyDescriptor[] PropertyArray = new System.ComponentModel.PropertyDescriptor[Count];

			for (int i = 0; i < Count; i++)
				PropertyArray[i] = new DataTableColumnDescriptor(ColumnCol[i],i);

			return new System.ComponentModel.PropertyDescriptorCollection(PropertyArray);
		}

		/// <summary>
		/// <para>Returns or sets the position of the data cursor.</para>
		/// </summary>
		///
		int DravoTec.WinForms.Internal.IDataProvider.Position
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
				if (position < 0)
					Reset();
			}
		}

		/// <summary>
		/// <para>Returns the number of items in the collection.</para>
		/// </summary>
		/// <value>Returns the number of data points in the collection.</value>
		///
		int DravoTec.WinForms.Internal.IDataProvider.Count
		{
			get
			{
				return dataTable.Rows.Count;
			}
		}

		/// <summary>
		/// <para>Moves to the next item in the collection.</para>
		/// </summary>
		/// <returns>Returns true if the Position is not past the end.</returns>
		///
		bool DravoTec.WinForms.Internal.IDataProvider.MoveNext()
		{
			if (Enumerator != null)
			{
				position++;
				return Enumerator.MoveNext();
			}
			return false;
		}

		// --- flags

		/// <summary>
		/// <para>Specifies the capabilities of this data provider so that chart engine clients may take advantage of those capabilities.</para>
		/// <para>If the DataProvider has ColumnNames (a valid GetItemsProperties method), it can exist in a DataTable (Design Time Category)</para>
		/// </summary>
		///
		DravoTec.WinForms.Internal.DataProviderFlags DravoTec.WinForms.Internal.IDataProvider.Flags
		{
			get { return DravoTec.WinForms.Internal.DataProviderFlags.ColumnNames | DravoTec.WinForms.Internal.DataProviderFlags.ChangedEvent; }
		}

		// --- events

		/// <summary>
		/// <para>This event is fired when the data of the data table object is changed.</para>
		/// </summary>
		///
		event DravoTec.WinForms.Internal.DataChangedEventHandler DravoTec.WinForms.Internal.IDataProvider.DataChanged
		{
			add { dataChangedHandler += value; }
			remove { dataChangedHandler -= value; }
		}
		
		// --- event dispatchers

		/// <summary>
		/// <para>This method dispatches the DataChanged event.</para>
		/// </summary>
		///
		private void OnDataChanged(DravoTec.WinForms.Internal.DataChangedEventArgs e)
		{
			if (dataChangedHandler != null)
				dataChangedHandler(this,e);
		}

		#endregion IDataProvider members

		#region internal methods

		/// <summary>
		/// <para>This internal method provides access to the DataTable's IEnumerator.</para>
		/// </summary>
		///
		private System.Collections.IEnumerator Enumerator
		{
			set { itsEnumerator = value; }
			get
			{
				if (itsEnumerator == null && dataTable.Rows.Count > 0)
				{
					itsEnumerator = dataTable.Rows.GetEnumerator();
				}

				return itsEnumerator;
			}
		}

		/// <summary>
		/// <para>This resets the position and enumerator.</para>
		/// </summary>
		///
		private void Reset()
		{
			Enumerator = null;
			position = -1;
		}
		
		#endregion internal methods
	}
}
