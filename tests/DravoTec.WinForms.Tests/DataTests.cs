using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using DravoTec.WinForms.DataProviders;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class DataTests
	{
		// Only the Chart implements IDataAmbient; this stand-in answers the calls DataValues makes on it.
		// Every call is recorded; unlisted members return their type's default.
		sealed class TestAmbient : RealProxy
		{
			public readonly AttributesBase Attributes = new AttributesBase();
			public readonly List<string> Calls = new List<string>();
			public readonly List<int> Scrolls = new List<int>();
			public readonly List<IDataProvider> Reads = new List<IDataProvider>();
			public DataValues Active;
			public bool Stacked;
			public readonly IDataAmbient Ambient;

			public TestAmbient() : base(typeof(IDataAmbient))
			{
				Ambient = (IDataAmbient)GetTransparentProxy();
				Attributes.axisX = new AxisX();
				Attributes.axisY = new AxisY();
				AmbientUtils.SetAmbient(Attributes.axisX, Ambient);
				AmbientUtils.SetAmbient(Attributes.axisY, Ambient);
			}

			public override IMessage Invoke(IMessage message)
			{
				var call = (IMethodCallMessage)message;
				var method = (MethodInfo)call.MethodBase;
				Calls.Add(method.Name);
				object result = method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
				switch (method.Name)
				{
					case "get_GlobalAttributes": result = Attributes; break;
					case "get_ScaleInfo": result = new ScaleInfoBase(null); break;
					case "SetData": Active = (DataValues)call.Args[0]; break;
					case "ScrollPlotArea": Scrolls.Add((int)call.Args[0]); break;
					case "ReadFromDataProvider": Reads.Add((IDataProvider)call.Args[0]); break;
					case "IsSeriesVisible": result = true; break;
					case "IsSeriesStacked": result = Stacked; break;
					case "GetSeriesAxes":
						return new ReturnMessage(null, new object[] { call.Args[0], Attributes.axisX, Attributes.axisY }, 3, call.LogicalCallContext, call);
				}
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}

		[Fact]
		public void ValuesSetFromCodeGrowTheDataAndAreCommittedToTheChart()
		{
			var host = new TestAmbient();
			var data = new DataValues(host.Ambient);
			data[1, 4] = 7;
			data.Y[0, 1] = -2;
			Assert.Equal(2, data.Series);
			Assert.Equal(5, data.Points);
			Assert.Equal(7, data.Y[1, 4]);
			Assert.Equal(-2, data[0, 1]);
			Assert.Equal(0, data[0, 4]);
			Assert.True(data.CommitChanges());
			Assert.Contains("DataSizeChanged", host.Calls);
			Assert.Contains("DataChanged", host.Calls);
			Assert.False(data.CommitChanges());
		}

		[Fact]
		public void UnsetValuesAreHiddenOnRequestAndXValuesAreSharedUntilASeriesSetsItsOwn()
		{
			var data = new DataValues(new TestAmbient().Ambient);
			data.InitializeHidden = true;
			data[0, 3] = 1;
			Assert.Equal(DataValues.Hidden, data[0, 2]);
			Assert.True(((IData)data).IsHidden(0, 2));
			Assert.False(((IData)data).IsHidden(0, 3));

			data[2, 3] = 1;
			data.X[0, 3] = 5;
			Assert.True(data.X.Shared);
			Assert.Equal(5, data.X[2, 3]);
			data.X[2, 3] = 6;
			Assert.False(data.X.Shared);
			Assert.Equal(6, data.X[2, 3]);
		}

		[Fact]
		public void RemoveSeriesShiftsTheRestAndClearEmptiesTheData()
		{
			var data = new DataValues(new TestAmbient().Ambient);
			for (int series = 0; series < 3; series++)
				data[series, 0] = series + 10;
			data.RemoveSeries(0);
			Assert.Equal(2, data.Series);
			Assert.Equal(11, data[0, 0]);
			Assert.Equal(12, data[1, 0]);
			Assert.Throws<ArgumentOutOfRangeException>(() => data.RemoveSeries(2));

			data.Clear();
			Assert.Equal(0, data.Series);
			Assert.Equal(0, data.Points);
			Assert.False(data.Y.HasData);
		}

		[Fact]
		public void RecalculateScaleFitsTheYAxisToTheValuesAddingUpStackedSeries()
		{
			foreach (bool stacked in new[] { false, true })
			{
				var host = new TestAmbient { Stacked = stacked };
				var data = new DataValues(host.Ambient);
				data[0, 0] = -3;
				data[0, 1] = 5;
				data[1, 0] = 2;
				data[1, 1] = 7;
				data.RecalculateScale();
				Assert.Equal(-3, host.Attributes.axisY.Min);
				Assert.Equal(stacked ? 12 : 7, host.Attributes.axisY.Max);
			}
		}

		[Fact]
		public void SampleDataIsLoadedFromTheRandomDataFileOnlyWhileThereIsNoData()
		{
			string file = Path.GetTempFileName();
			try
			{
				File.WriteAllText(file, "\tSales\nJan,4\nFeb,6\n");
				var host = new TestAmbient();
				var data = new DataValues(host.Ambient);
				new RandomData(data).File = file;
				((IDataEx)data).RandomIfNeeded(RandomFlags.None);
				Assert.Equal(new List<string> { "Legend=Jan;Sales=4", "Legend=Feb;Sales=6" }, Read(Assert.Single(host.Reads)));

				host = new TestAmbient();
				data = new DataValues(host.Ambient);
				data[0, 0] = 1;
				new RandomData(data).File = file;
				((IDataEx)data).RandomIfNeeded(RandomFlags.None);
				Assert.Empty(host.Reads);

				// a missing sample file leaves the chart without sample data
				data = new DataValues(new TestAmbient().Ambient);
				new RandomData(data).File = file + ".missing";
				((IDataEx)data).RandomIfNeeded(RandomFlags.None);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void CompactReplacesGroupsOfPointsByTheirFormulaAndUndoRestoresTheSource()
		{
			var host = new TestAmbient();
			var data = new DataValues(host.Ambient);
			for (int point = 0; point < 10; point++)
				data[0, point] = point;
			data.Y.CompactFormula = CompactFormulas.Average;
			data.Compact(2);

			DataValues compacted = host.Active;
			Assert.NotSame(data, compacted);
			Assert.True(data.Compacted);
			Assert.Equal(5, compacted.Points);
			Assert.Equal(new[] { 0.5, 2.5, 4.5, 6.5, 8.5 }, ValuesOf(compacted, 0));

			data.UndoCompact();
			Assert.Same(data, host.Active);
			Assert.False(data.Compacted);
			Assert.Equal(10, data.Points);
		}

		[Fact]
		public void CompactFormulasAggregateARangeOfPoints()
		{
			var data = new DataValues(new TestAmbient().Ambient);
			double[] values = { 4, 9, 1, 6 };
			for (int series = 0; series < 4; series++)
				for (int point = 0; point < values.Length; point++)
					data[series, point] = values[point] + series * 100;
			IDataArray y = data.Y;

			Assert.Equal(1, CompactFormulas.Min(y, 0, 0, 3));
			Assert.Equal(9, CompactFormulas.Max(y, 0, 0, 3));
			Assert.Equal(5, CompactFormulas.Average(y, 0, 0, 3));
			Assert.Equal(9, CompactFormulas.First(y, 0, 1, 2));
			Assert.Equal(1, CompactFormulas.Last(y, 0, 1, 2));
			// low, close, high series
			Assert.Equal(new[] { 1.0, 106, 209 }, new[] { CompactFormulas.HiLowClose(y, 0, 0, 3), CompactFormulas.HiLowClose(y, 1, 0, 3), CompactFormulas.HiLowClose(y, 2, 0, 3) });
			// low, open, close, high series
			Assert.Equal(new[] { 1.0, 104, 206, 309 }, new[] { CompactFormulas.OpenHiLowClose(y, 0, 0, 3), CompactFormulas.OpenHiLowClose(y, 1, 0, 3), CompactFormulas.OpenHiLowClose(y, 2, 0, 3), CompactFormulas.OpenHiLowClose(y, 3, 0, 3) });
		}

		static DataValues StreamIntoBuffer(TestAmbient host, RealTimeMode mode)
		{
			var data = new DataValues(host.Ambient);
			data.Series = 1;
			RealTimeSettings realTime = data.RealTime;
			realTime.BufferSize = 3;
			realTime.Mode = mode;
			for (int value = 0; value < 5; value++)
			{
				realTime.BeginAddData(1, RealTimeAction.Append);
				data[0, 0] = value;
				realTime.EndAddData(false, false);
				Assert.Equal(value >= 3, realTime.IsBufferFull);
			}
			Assert.Equal(3, data.Points);
			return data;
		}

		[Fact]
		public void RealTimeBufferKeepsTheLatestPointsAndScrollsOrLoopsOnceFull()
		{
			var host = new TestAmbient();
			Assert.Equal(new double[] { 2, 3, 4 }, ValuesOf(StreamIntoBuffer(host, RealTimeMode.Scroll), 0));
			Assert.Equal(new[] { 1, 1 }, host.Scrolls);

			// a loop overwrites the oldest point in place and repaints it instead of scrolling
			host = new TestAmbient();
			Assert.Equal(new double[] { 3, 4, 2 }, ValuesOf(StreamIntoBuffer(host, RealTimeMode.Loop), 0));
			Assert.Empty(host.Scrolls);
			Assert.Contains("InvalidatePoint", host.Calls);
		}

		[Fact]
		public void RealTimeAddDataMustBeCalledInPairs()
		{
			var data = new DataValues(new TestAmbient().Ambient);
			RealTimeSettings realTime = data.RealTime;
			Assert.Throws<InvalidOperationException>(() => realTime.EndAddData(false, false));
			realTime.BeginAddData(2, RealTimeAction.Append);
			Assert.Throws<InvalidOperationException>(() => realTime.BeginAddData(1, RealTimeAction.Insert));
			data[0, 0] = 1;
			data[0, 1] = 2;
			realTime.EndAddData(false, false);
			Assert.Equal(2, data.Points);
		}

		static double[] ValuesOf(DataValues data, int series)
		{
			var values = new double[data.Points];
			for (int point = 0; point < values.Length; point++)
				values[point] = data[series, point];
			return values;
		}

		static DataTable SalesTable()
		{
			var table = new DataTable();
			table.Columns.Add("Month", typeof(string));
			table.Columns.Add("Sales", typeof(double));
			table.Rows.Add("Jan", 12.5);
			table.Rows.Add("Feb", 3.0);
			table.Rows.Add("Mar", 7.25);
			return table;
		}

		// Reads like DataSourceSettings: rewind, first row, columns, then the rest of the rows.
		static List<string> Read(IDataProvider provider)
		{
			var rows = new List<string>();
			provider.Position = -1;
			if (!provider.MoveNext())
				return rows;
			PropertyDescriptorCollection columns = provider.GetItemProperties();
			do
			{
				object item = provider.Current;
				var cells = new List<string>();
				foreach (PropertyDescriptor column in columns)
					cells.Add(column.Name + "=" + Convert.ToString(column.GetValue(item), System.Globalization.CultureInfo.InvariantCulture));
				rows.Add(string.Join(";", cells));
			}
			while (provider.MoveNext());
			return rows;
		}

		[Fact]
		public void DetectDataProviderPicksAProviderForEachKindOfSource()
		{
			DataTable table = SalesTable();
			var tableProvider = Assert.IsType<DataTableProvider>(DataSourceSettings.DetectDataProvider(table, null));
			Assert.Same(table, tableProvider.DataTable);
			var viewProvider = Assert.IsType<DataViewProvider>(DataSourceSettings.DetectDataProvider(table.DefaultView, null));
			Assert.Same(table.DefaultView, viewProvider.DataView);
			Assert.IsType<DataReaderProvider>(DataSourceSettings.DetectDataProvider(table.CreateDataReader(), null));
			var set = new DataSet();
			set.Tables.Add(table);
			Assert.Same(table, Assert.IsType<DataTableProvider>(DataSourceSettings.DetectDataProvider(set, null)).DataTable);
			var text = new TextProvider(new StringReader("1,2"));
			Assert.Same(text, DataSourceSettings.DetectDataProvider(text, null));
			Assert.Null(DataSourceSettings.DetectDataProvider(null, null));
			Assert.Null(DataSourceSettings.DetectDataProvider(new object(), null));
		}

		[Fact]
		public void ProvidersReadTheRowsOfTheirSourceAgainAfterARewind()
		{
			DataTable table = SalesTable();
			var expected = new List<string> { "Month=Jan;Sales=12.5", "Month=Feb;Sales=3", "Month=Mar;Sales=7.25" };
			var descriptor = new DataTableColumnDescriptor(table.Columns[1], 1);
			Assert.Equal("Sales", descriptor.Name);
			Assert.Equal(typeof(double), descriptor.PropertyType);
			Assert.Equal(12.5, descriptor.GetValue(table.Rows[0]));

			var tableProvider = new DataTableProvider(table);
			Assert.Equal(expected, Read(tableProvider));
			Assert.Equal(expected, Read(tableProvider));

			var view = new DataView(table, "Sales > 5", "Sales", DataViewRowState.CurrentRows);
			var viewProvider = new DataViewProvider(view);
			Assert.Equal(new List<string> { expected[2], expected[0] }, Read(viewProvider));
			Assert.Equal(new List<string> { expected[2], expected[0] }, Read(viewProvider));

			Assert.Equal(expected, Read(new DataReaderProvider(table.CreateDataReader())));

			var bindingProvider = new BindingManagerProvider(new BindingContext()[table], table);
			Assert.Equal(expected, Read(bindingProvider));
			Assert.Equal(expected, Read(bindingProvider));
		}

		[Fact]
		public void ProvidersSignalChangesOfTheirSource()
		{
			DataTable table = SalesTable();
			var list = new BindingList<string> { "a" };
			IDataProvider tableProvider = new DataTableProvider(table);
			IDataProvider bindingProvider = new BindingManagerProvider(new BindingContext()[list], list);
			int tableChanges = 0, listChanges = 0;
			tableProvider.DataChanged += delegate { tableChanges++; };
			bindingProvider.DataChanged += delegate { listChanges++; };

			table.Rows[0]["Sales"] = 1.0;
			Assert.True(tableChanges > 0);
			list.Add("b");
			Assert.Equal(1, listChanges);
		}

		[Fact]
		public void TextProviderReadsDelimitedColumnsWithTheirTypes()
		{
			// a header starting with a separator has an unnamed legend column
			var provider = new TextProvider(new StringReader("\tSales,Cost\nJan,1.5,2\n\"Feb, late\",3\n"));
			Assert.Equal(new List<string> { "Legend=Jan;Sales=1.5;Cost=2", "Legend=Feb, late;Sales=3;Cost=" }, Read(provider));
			Assert.Equal(typeof(double), ((IDataProvider)provider).GetItemProperties()["Cost"].PropertyType);

			// a header of names only takes the column types from the first row
			provider = new TextProvider(new StringReader("Day\tValue\n1/5/2024\t-4\n"));
			PropertyDescriptorCollection columns = ((IDataProvider)provider).GetItemProperties();
			Assert.Equal(typeof(DateTime), columns["Day"].PropertyType);
			Assert.True(((IDataProvider)provider).MoveNext());
			object row = ((IDataProvider)provider).Current;
			Assert.Equal(new DateTime(2024, 1, 5), columns["Day"].GetValue(row));
			Assert.Equal(-4.0, columns["Value"].GetValue(row));
			Assert.False(((IDataProvider)provider).MoveNext());
		}

		// J9: a grid cell opens its editor with the value in the plain pattern of the axis format (not the custom format
		// of the labels), and the edited text is read back into a value with the same format
		[Fact]
		public void GridCellEditorShowsThePlainPatternAndReadsItBack()
		{
			ValueFormat format = new AxisY().GetValueFormat();
			format.Culture = CultureInfo.InvariantCulture;
			format.Format = AxisFormat.Date;
			format.CustomFormat = "MMM yyyy;MMM";
			double day = new DateTime(2020, 3, 15).ToOADate();
			string text = format.FormatWithDefaultPattern(day);
			Assert.Equal("03/15/2020", text);
			Assert.Equal(day, format.Parse(text));
			Assert.Equal("Mar 2020", format.FormatNumber(day));

			format.Format = AxisFormat.Number;
			format.Decimals = 2;
			format.CustomFormat = "0.0 'kg'";
			text = format.FormatWithDefaultPattern(1234.5);
			Assert.Equal("1,234.50", text);
			Assert.Equal(1234.5, format.Parse(text));
			Assert.Equal("1234.5 kg", format.FormatNumber(1234.5));
		}
	}
}
