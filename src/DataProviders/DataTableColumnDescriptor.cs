namespace DravoTec.WinForms.DataProviders
{
	/// <summary>
	/// <para>This Descriptor class specifies field descriptions for the DataTableProvider.</para>
	/// </summary>
	///
	internal sealed class DataTableColumnDescriptor : DravoTec.WinForms.Internal.BasicDescriptor
	{
		private System.Data.DataColumn dataColumn;
		private int index;
		public DataTableColumnDescriptor(System.Data.DataColumn col, int idx) : base(col.ColumnName)
		{
			dataColumn = col;
			index = idx;
		}

		#region PropertyDescriptor members

		/// <summary>
		/// <para>Returns the value of the specified data point.</para>
		/// </summary>
		///
		public override object GetValue(object descriptor)
		{
			// The component must be a DataRow; any other object makes this cast throw
			// InvalidCastException.
			System.Data.DataRow Row = (System.Data.DataRow)descriptor;
			// Reads by ordinal, so index must be this column's position in the row's table. Empty
			// cells come back as DBNull.Value, not null.
			return Row[index];
		}

		/// <summary>
		/// <para>Queries the types of the data in the field.</para>
		/// </summary>
		///
		public override System.Type PropertyType
		{
			get { return dataColumn.DataType; }
		}

		#endregion PropertyDescriptors memmbers
	}
}
