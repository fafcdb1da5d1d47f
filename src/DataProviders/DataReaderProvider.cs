/*
 * Exposes a forward-only IDataReader as an IDataProvider: MoveNext calls Read, and Current is the
 * reader itself, so each column descriptor reads from whatever row the reader is on. Position and
 * Count report -1, Position assignments are ignored, and no change events are raised.
 */
using System;
using DravoTec.WinForms.Internal;
using System.Data;
using System.ComponentModel;

namespace DravoTec.WinForms.DataProviders
{
	public sealed class DataReaderProvider : IDataProvider
	{
		IDataReader reader;
		int rowIndex;
		
		public DataReaderProvider()
		{
			rowIndex = -1;
		}
		
		public DataReaderProvider(IDataReader dataReader)
		{
			reader = dataReader;
		}
		
		public IDataReader DataReader
		{
			
			get { return reader; }
			
			set { reader = value; }
		}
		
		object IDataProvider.Current
		{
			
			get {
			return reader;}
		}
		
		PropertyDescriptorCollection IDataProvider.GetItemProperties()
		{
			int index = 0;
			DataTable schema;
			
			schema = reader.GetSchemaTable();
			// Builds one descriptor per schema row from its ColumnName and DataType, and the loop
			// counter doubles as the ordinal, so three schema rows give ordinals 0, 1 and 2.
			PropertyDescriptor[] descriptors = new PropertyDescriptor[schema.Rows.Count];
			DataRow row;
			System.Collections.IEnumerator rows = schema.Rows.GetEnumerator();
			System.IDisposable disposable;
			try
			{
				{
					while(rows.MoveNext())
{
						row = (DataRow) rows.Current;
						descriptors[index] = new ReaderColumnDescriptor((string) row["ColumnName"], index, (Type) row["DataType"]);
						index += 1;
					}
				}
			}
			finally
			{
				disposable = rows as System.IDisposable;
				if (disposable != null) disposable.Dispose();
			}
			return new PropertyDescriptorCollection(descriptors);
		}

		int IDataProvider.Position
		{
			
			get { return -1; }
			
			set {}
		}
		
		int IDataProvider.Count
		{
			
			get {
			return -1;}
		}
		
		bool IDataProvider.MoveNext()
		{
			rowIndex += 1;
			return reader.Read();
		}

        DataProviderFlags IDataProvider.Flags {
            get { return DravoTec.WinForms.Internal.DataProviderFlags.ColumnNames; }
        }
		
		event DataChangedEventHandler IDataProvider.DataChanged
		{
			add {}
			remove {}
		}
	}
    internal sealed class ReaderColumnDescriptor : TypedDescriptor
    {
        private int ordinal;
        public ReaderColumnDescriptor(string name, int columnOrdinal, Type type)
            : base(name, type)
        {
            ordinal = columnOrdinal;
        }
		
		/// <summary>
		/// Takes the reader as component, matching what Current returns, and reads the field at the
		/// stored ordinal of the current row.
		/// </summary>
		public override object GetValue(object component)
		{
			IDataReader dataReader = (IDataReader) component;
			return dataReader.GetValue(ordinal);
		}
    }
}
