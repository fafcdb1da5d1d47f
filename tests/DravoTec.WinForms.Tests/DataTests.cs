using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DravoTec.WinForms.DataProviders;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class DataTests
	{
		static double[] ValuesOf(Chart chart, int series)
		{
			var values = new double[chart.Data.Points];
			for (int point = 0; point < values.Length; point++)
				values[point] = chart.Data[series, point];
			return values;
		}

		// Series x points, the values, the point labels and the series texts, as the chart holds them.
		static string Contents(Chart chart)
		{
			var text = new StringBuilder(chart.Data.Series + "x" + chart.Data.Points);
			for (int series = 0; series < chart.Data.Series; series++)
				text.Append(" " + chart.Series[series].Text + ":" + string.Join(",", ValuesOf(chart, series)));
			for (int point = 0; point < chart.Data.Points; point++)
				text.Append(point == 0 ? " " : ",").Append(chart.AxisX.Labels[point]);
			return text.ToString();
		}

		// values set from code reach the chart: the values read back, the Y axis fits them, and the series
		// attributes follow a Data.Series that grew at once, before a commit or a paint
		[Fact]
		public void ValuesSetFromCodeAreShownWithTheirOwnSeriesAttributes()
		{
			using (var host = new ChartForm())
			{
				Chart chart = host.Chart;
				ChartForm.Fill(chart, 4, 5, (s, p) => 10 * s + p);
				chart.Data.Series = 5;
				chart.Series[4].Color = Color.Magenta;
				for (int point = 0; point < 5; point++)
					chart.Data.Y[4, point] = point == 2 ? 250 : -20;
				chart.Gallery = Gallery.Bar;
				using (Bitmap picture = host.Picture())
					Assert.True(ChartForm.Count(picture, Color.Magenta) > 200);
				Assert.Equal(5, chart.Series.Count);
				Assert.Equal(31, chart.Data[3, 1]);
				Assert.Equal(250, chart.Data[4, 2]);
				Assert.True(chart.AxisY.Max >= 250 && chart.AxisY.Min <= -20, chart.AxisY.Min + ".." + chart.AxisY.Max);
			}
		}

		[Fact]
		public void UnsetValuesAreHiddenOnRequestAndXValuesAreSharedUntilASeriesSetsItsOwn()
		{
			using (var host = new ChartForm())
			{
				DataValues data = host.Chart.Data;
				data.Clear();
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
		}

		// Clear leaves the chart without values: no sample data comes back at the next paint
		[Fact]
		public void RemoveSeriesShiftsTheRestAndClearEmptiesTheChart()
		{
			using (var host = new ChartForm())
			{
				Chart chart = host.Chart;
				ChartForm.Fill(chart, 3, 1, (s, p) => s + 10);
				chart.Series[2].Text = "third";
				chart.Data.RemoveSeries(0);
				Assert.Equal(2, chart.Data.Series);
				Assert.Equal(new double[] { 11, 12 }, new[] { chart.Data[0, 0], chart.Data[1, 0] });
				Assert.Equal("third", chart.Series[1].Text);
				Assert.Throws<ArgumentOutOfRangeException>(() => chart.Data.RemoveSeries(2));

				chart.Data.Clear();
				host.Picture().Dispose();
				Assert.Equal(0, chart.Data.Series);
				Assert.Equal(0, chart.Data.Points);
				Assert.False(chart.Data.Y.HasData);
			}
		}

		[Fact]
		public void RecalculateScaleFitsTheYAxisToTheValuesAddingUpStackedSeries()
		{
			foreach (bool stacked in new[] { false, true })
				using (var host = new ChartForm())
				{
					Chart chart = host.Chart;
					chart.Gallery = Gallery.Bar;
					chart.AllSeries.Stacked = stacked ? Stacked.Normal : Stacked.No;
					ChartForm.Fill(chart, 2, 2, (s, p) => new double[] { -3, 5, 2, 7 }[2 * s + p]);
					chart.Data.RecalculateScale();
					Assert.Equal(-3, chart.AxisY.Min);
					Assert.Equal(stacked ? 12 : 7, chart.AxisY.Max);
				}
		}

		static DataTable SalesTable()
		{
			var table = new DataTable();
			table.Columns.Add("Month", typeof(string));
			table.Columns.Add("Sales", typeof(double));
			table.Columns.Add("Cost", typeof(int));
			table.Rows.Add("Jan", 12.5, 4);
			table.Rows.Add("Feb", 3.0, 5);
			table.Rows.Add("Mar", 7.25, 6);
			return table;
		}

		// a DataTable as the DataSource gives a series per numeric column, a point per row and the text column as labels
		[Fact]
		public void DataTableAsDataSourceGivesTheChartItsColumnsAndRows()
		{
			using (var host = new ChartForm())
			{
				Chart chart = host.Chart;
				DataTable table = SalesTable();
				chart.DataSource = table;
				host.Picture().Dispose();
				Assert.Same(table, chart.DataSource);
				Assert.Equal("2x3 Sales:12.5,3,7.25 Cost:4,5,6 Jan,Feb,Mar", Contents(chart));
			}
		}

		public class Reading
		{
			public string Name { get; set; }
			public double Low { get; set; }
		}

		// A bound source is read when assigned to a chart already on a form (a list, a binding source, the first
		// table of a data set), and again when it changes; a source the sample data can make nothing of is
		// painted once, not for ever.
		[Fact]
		public void BoundSourcesAreReadWhenAssignedAndWhenTheyChange()
		{
			using (var host = new ChartForm())
			{
				Chart chart = host.Chart;
				DataTable table = SalesTable();
				chart.DataSource = table;
				table.Rows[0]["Sales"] = 99.0;
				table.Rows.Add("Apr", 1.0, 7);
				Assert.Equal("2x4 Sales:99,3,7.25,1 Cost:4,5,6,7 Jan,Feb,Mar,Apr", Contents(chart));

				chart.DataSource = new List<Reading> { new Reading { Name = "A", Low = 1 }, new Reading { Name = "B", Low = 2 } };
				Assert.Equal("1x2 Low:1,2 A,B", Contents(chart));
				var source = new BindingSource { DataSource = new BindingList<Reading> { new Reading { Name = "C", Low = 3 } } };
				chart.DataSource = source;
				Assert.Equal("1x1 Low:3 C", Contents(chart));
				source.Add(new Reading { Name = "D", Low = 4 });
				Assert.Equal("1x2 Low:3,4 C,D", Contents(chart));

				var set = new DataSet();
				set.Tables.Add(SalesTable());
				chart.DataSource = set;
				Assert.Equal("2x3 Sales:12.5,3,7.25 Cost:4,5,6 Jan,Feb,Mar", Contents(chart));

				// sample data on the columns of an empty table that has nothing to plot: it is loaded once, not at every paint
				var names = new DataTable();
				names.Columns.Add("Name", typeof(string));
				chart.DataSource = names;
				chart.RandomData.Update();
				int invalidated = 0;
				chart.Controls.OfType<ChartSurface>().Single().Invalidated += delegate
				{
					if (++invalidated == 200)
						host.Form.Hide();
				};
				chart.Refresh();
				Application.DoEvents();
				Assert.InRange(invalidated, 1, 50);

				// a text that is no number, mapped as a value, stops the reading; once mended the table is read again
				var texts = new DataTable();
				texts.Columns.Add("Month", typeof(string));
				texts.Columns.Add("Sales", typeof(string));
				texts.Rows.Add("Jan", "n/a");
				chart.DataSourceSettings.Fields.Add(new FieldMap("Month", FieldUsage.Label));
				chart.DataSourceSettings.Fields.Add(new FieldMap("Sales", FieldUsage.Value));
				Assert.Throws<FormatException>(() => chart.DataSource = texts);
				texts.Rows[0]["Sales"] = "5";
				Assert.Equal(5, chart.Data[0, 0]);
			}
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
					cells.Add(column.Name + "=" + Convert.ToString(column.GetValue(item), CultureInfo.InvariantCulture));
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
			var expected = new List<string> { "Month=Jan;Sales=12.5;Cost=4", "Month=Feb;Sales=3;Cost=5", "Month=Mar;Sales=7.25;Cost=6" };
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

		// a delimited text file through a TextProvider: the header names the series, the first column labels the
		// points; dates written with '-' in the provider's DateFormat are X values, a value that is no number is hidden
		[Fact]
		public void TextFileAsDataSourceGivesTheChartItsColumnsAndRows()
		{
			string file = Path.GetTempFileName();
			try
			{
				File.WriteAllText(file, "Month,Sales,Cost\nJan,20,10\nFeb,25.5,n/a\n");
				using (var host = new ChartForm())
				{
					Chart chart = host.Chart;
					chart.DataSource = new TextProvider(file);
					Assert.Equal("2x2 Sales:20,25.5 Cost:10," + DataValues.Hidden.ToString(CultureInfo.CurrentCulture) + " Jan,Feb", Contents(chart));

					var dates = new TextProvider(new StringReader("Day,Temp\n2024-01-01,3\n2024-01-04,5\n"));
					dates.DateFormat = "yyyy-MM-dd";
					chart.DataSource = dates;
					Assert.Equal(new DateTime(2024, 1, 4).ToOADate(), chart.Data.X[0, 1]);
					Assert.Equal(new double[] { 3, 5 }, ValuesOf(chart, 0));
					Assert.Equal(AxisFormat.Date, chart.AxisX.LabelsFormat.Format);
				}
			}
			finally
			{
				File.Delete(file);
			}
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

			// separators set before Open are kept; a file of a header only has no rows, an empty one no columns
			provider = new TextProvider();
			provider.Separators = ";";
			provider.Open(new StringReader("Day;Value\n"));
			Assert.Equal(2, ((IDataProvider)provider).GetItemProperties().Count);
			Assert.False(((IDataProvider)provider).MoveNext());
			Assert.Empty(((IDataProvider)new TextProvider(new StringReader(""))).GetItemProperties());
		}

		// a chart given no data paints sample data; RandomData shapes it, before and after the first paint
		[Fact]
		public void ChartWithoutDataPaintsSampleDataShapedByRandomData()
		{
			using (var host = new ChartForm())
			{
				Chart chart = host.Chart;
				Assert.Equal("3x10", chart.Data.Series + "x" + chart.Data.Points);
				using (Bitmap picture = host.Picture())
					Assert.True(ChartForm.Count(picture, chart.Series[0].Color) > 200);

				chart.RandomData.Series = 5;
				chart.RandomData.Points = 20;
				host.Picture().Dispose();
				Assert.Equal("5x20", chart.Data.Series + "x" + chart.Data.Points);

				chart.RandomData.Style = RandomDataStyles.NegativeValues | RandomDataStyles.XValues | RandomDataStyles.Labels;
				host.Picture().Dispose();
				Assert.True(Enumerable.Range(0, 5).SelectMany(series => ValuesOf(chart, series)).Min() < 0);
				Assert.True(chart.Data.X.HasData);
				Assert.Equal("Label 1", chart.AxisX.Labels[0]);
			}
		}

		// Sample data comes from RandomData.File while the chart has no data of its own (after the first paint too)
		[Fact]
		public void SampleDataIsLoadedFromTheRandomDataFileOnlyWhileThereIsNoData()
		{
			string file = Path.GetTempFileName();
			try
			{
				File.WriteAllText(file, "\tSales\nJan,4\nFeb,6\n");
				using (var host = new ChartForm())
				{
					Chart chart = host.Chart;
					chart.RandomData.File = file;
					chart.RandomData.Update();
					host.Picture().Dispose();
					Assert.Equal("1x2 Sales:4,6 Jan,Feb", Contents(chart));

					ChartForm.Fill(chart, 1, 3, (s, p) => p);
					chart.RandomData.Update();
					host.Picture().Dispose();
					Assert.Equal(new double[] { 0, 1, 2 }, ValuesOf(chart, 0));
				}
			}
			finally
			{
				File.Delete(file);
			}
		}

		static void Stream(Chart chart, RealTimeAction action, params double[] values)
		{
			foreach (double value in values)
			{
				chart.RealTime.BeginAddData(1, action);
				chart.Data[0, 0] = value;
				chart.RealTime.EndAddData(false, false);
			}
		}

		// streamed points fill the buffer, then scroll out the oldest or (Loop) overwrite it in place
		[Fact]
		public void RealTimeBufferKeepsTheLatestPointsAndScrollsOrLoopsOnceFull()
		{
			foreach (RealTimeMode mode in new[] { RealTimeMode.Scroll, RealTimeMode.Loop })
				using (var host = new ChartForm())
				{
					Chart chart = host.Chart;
					chart.Data.Series = 1;
					chart.Data.Points = 0;
					chart.RealTime.BufferSize = 3;
					chart.RealTime.Mode = mode;
					Stream(chart, RealTimeAction.Append, 0, 1, 2);
					Assert.False(chart.RealTime.IsBufferFull);
					using (Bitmap before = host.Picture())
					{
						Stream(chart, RealTimeAction.Append, 3, 4);
						Assert.True(chart.RealTime.IsBufferFull);
						Assert.Equal(mode == RealTimeMode.Scroll ? new double[] { 2, 3, 4 } : new double[] { 3, 4, 2 }, ValuesOf(chart, 0));
						using (Bitmap after = host.Picture())
							Assert.NotEqual(ChartForm.Count(before, chart.Series[0].Color), ChartForm.Count(after, chart.Series[0].Color));
					}
				}
		}

		// Without a buffer an inserted point goes in front; a buffer set on a painted chart holds only the streamed points
		[Fact]
		public void RealTimeInsertGoesInFrontAndTheBufferHoldsOnlyStreamedPoints()
		{
			using (var host = new ChartForm())
			{
				Chart chart = host.Chart;
				ChartForm.Fill(chart, 1, 3, (s, p) => 5 + p);
				Stream(chart, RealTimeAction.Insert, 1);
				Assert.Equal(new double[] { 1, 5, 6, 7 }, ValuesOf(chart, 0));

				chart.Data.Points = 0;
				chart.RealTime.BufferSize = 10;
				host.Picture().Dispose();
				Stream(chart, RealTimeAction.Append, 10, 11, 12);
				host.Picture().Dispose();
				Assert.Equal(new double[] { 10, 11, 12 }, ValuesOf(chart, 0));
			}
		}

		[Fact]
		public void RealTimeAddDataMustBeCalledInPairs()
		{
			using (var host = new ChartForm())
			{
				RealTimeSettings realTime = host.Chart.RealTime;
				Assert.Throws<InvalidOperationException>(() => realTime.EndAddData(false, false));
				realTime.BeginAddData(2, RealTimeAction.Append);
				Assert.Throws<InvalidOperationException>(() => realTime.BeginAddData(1, RealTimeAction.Insert));
			}
		}

		// The values the chart shows (its compacted ones too), as Export(FileFormat.Text) writes them.
		static string Shown(Chart chart)
		{
			var stream = new MemoryStream();
			chart.Export(FileFormat.Text, stream);
			string text = Encoding.Unicode.GetString(stream.ToArray()).TrimStart('\uFEFF');
			return string.Join(" ", text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries));
		}

		// Compact shows one point per group of points, made by the compact formula, until UndoCompact
		[Fact]
		public void CompactShowsTheFormulaOfEachGroupUntilUndone()
		{
			using (var host = new ChartForm())
			{
				Chart chart = host.Chart;
				ChartForm.Fill(chart, 1, 6, (s, p) => new double[] { 1, 5, 3, 7, 2, 2 }[p]);
				chart.Series[0].Text = "S";
				chart.Data.Y.CompactFormula = CompactFormulas.Average;
				chart.Data.Compact(2);
				host.Picture().Dispose();
				Assert.True(chart.Data.Compacted);
				Assert.Equal("S 3 5 2", Shown(chart));
				Assert.Equal(6, chart.Data.Points);

				chart.Data.UndoCompact();
				Assert.False(chart.Data.Compacted);
				Assert.Equal("S 1 5 3 7 2 2", Shown(chart));
			}
		}

		[Fact]
		public void CompactFormulasAggregateARangeOfPoints()
		{
			using (var host = new ChartForm())
			{
				double[] values = { 4, 9, 1, 6 };
				ChartForm.Fill(host.Chart, 4, values.Length, (s, p) => values[p] + s * 100);
				IDataArray y = host.Chart.Data.Y;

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
		}

		static void Mouse(Control surface, string method, int clicks, int x, int y)
		{
			surface.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(MouseEventArgs) }, null)
				.Invoke(surface, new object[] { new MouseEventArgs(MouseButtons.Left, clicks, x, y, 0) });
		}

		// with AllowDrag the user drags a marker up; DataChangedByUser reports the point and the value follows the mouse
		[Fact]
		public void DraggingAMarkerChangesItsValueAndRaisesDataChangedByUser()
		{
			using (var host = new ChartForm())
			{
				Chart chart = host.Chart;
				ChartForm.Fill(chart, 1, 5, (s, p) => 20 + 5 * p);
				chart.Gallery = Gallery.Lines;
				chart.AllowChanges |= AllowChanges.AllowDrag;
				// the marker of point 2 (30) where the plot area on the screen has it
				Application.DoEvents();
				chart.Refresh();
				Application.DoEvents();
				var reported = new List<string>();
				chart.DataChangedByUser += (sender, e) => reported.Add(e.Series + "," + e.Point);
				Control surface = chart.Controls.OfType<ChartSurface>().Single();
				int x = chart.AxisX.ValueToPixel(3), y = chart.AxisY.ValueToPixel(30);
				Assert.Equal(2, chart.HitTest(x, y).Point);
				int to = chart.AxisY.ValueToPixel(40);
				Mouse(surface, "OnMouseDown", 1, x, y);
				Mouse(surface, "OnMouseMove", 0, x, to);
				Mouse(surface, "OnMouseUp", 1, x, to);
				Assert.Equal("0,2", reported.Distinct().Single());
				Assert.InRange(chart.Data[0, 2], 39, 41);
			}
		}

		// a grid cell opens its editor with the value in the plain pattern of the axis format (not the custom format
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
