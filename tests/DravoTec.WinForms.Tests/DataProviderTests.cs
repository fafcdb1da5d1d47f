using System.Data;
using DravoTec.WinForms.DataProviders;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class DataProviderTests
	{
		[Fact]
		public void DataTableColumnDescriptorReadsTheRowValueOfItsColumn()
		{
			var table = new DataTable();
			table.Columns.Add("Month", typeof(string));
			table.Columns.Add("Sales", typeof(double));
			table.Rows.Add("Jan", 12.5);
			var descriptor = new DataTableColumnDescriptor(table.Columns[1], 1);
			Assert.Equal("Sales", descriptor.Name);
			Assert.Equal(typeof(double), descriptor.PropertyType);
			Assert.Equal(12.5, descriptor.GetValue(table.Rows[0]));
		}
	}
}
