/*
 * Binds a chart to a data source and copies the source's rows into the chart's raw data. Setting
 * DataSource picks an IDataProvider through DetectDataProvider, subscribes to its change event
 * when the provider supports one, and usually reads at once. ReadData positions the provider,
 * sizes series and points from the field mappings counted by FieldCounts, then walks each row and
 * routes every mapped field into Y values, X values, from-values, labels or key labels. It then
 * rebuilds the series legend and commits. The Reading flag keeps change events and binding-context
 * refreshes from starting a second read while one is running.
 */
using System;
using System.Data;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.DataProviders;

namespace DravoTec.WinForms
{
	/// <summary> 
	/// The @DataSource class. It serves as a collection of holder for data, 
	/// and a collection of fields to be mapped into series, axes or labels.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class DataSourceSettings : IPersistable, IAssignDataProvider
	{
		/// <summary>
		/// Default label separator
		/// </summary>
		private const string DefaultLabelSeparator = " - ";

        /// <summary>
        /// The original data source
        /// </summary>
        private object dataSource;
        /// <summary>
        /// The data provider
        /// </summary>
        private IDataProvider dataProvider;
        /// <summary>
        /// Data source owner
        /// </summary>
        private Chart chart;
        /// <summary>
        /// Data change handler
        /// </summary>
        private DataChangedEventHandler dataChangedHandler;
        /// <summary>
        /// Local flags
        /// </summary>
		private LocalFlags localFlags;
		/// <summary>
		/// Field mappings
		/// </summary>
		private FieldMapCollection fields;
		/// <summary>
		/// Flags
		/// </summary>
		private DataSourceStyles style;
		/// <summary>
		/// Label separator
		/// </summary>
		private string labelSeparator;

		/// <summary> 
		/// Constructor method.
		/// </summary>
		public DataSourceSettings()
		{
			// A single delegate kept in a field is what AttachDataProvider adds to, and
			// DetachDataProvider removes from, the provider's DataChanged event.
			this.dataChangedHandler = new DataChangedEventHandler(this.OnDataChanged);

			// The default style rewinds the provider before each read. Serialize uses the same
			// value as its default, so the two must stay equal.
			this.style = DataSourceStyles.RewindBeforeReading;
		}

		/// <summary> 
		/// Constructor method.
		/// </summary>	
		internal DataSourceSettings(Chart c) : this()
		{
			this.chart = c;
		}

        /// <summary>
        /// One method serves both loading and saving. Only the separator, the style flags and the
        /// field map persist; the data source and provider are rebuilt at run time.
        /// </summary>
        void IPersistable.Serialize(bool saving, IPersistBase pb)
        {
			pb.Serialize("LabelSeparator", ref this.labelSeparator);
			this.style = (DataSourceStyles)pb.Serialize("Flags", this.style, DataSourceStyles.RewindBeforeReading);
			this.fields = (FieldMapCollection)pb.Serialize("Fields", this.fields, "FieldMapCollection", ObjFlags.CustomCreate);
		}

		internal void SetChart(Chart chart)
		{
            this.chart = chart;
        }

        IDataProvider IAssignDataProvider.DataProvider
        {
            set
            {
                // Stores the provider as given. It neither detaches the previous provider nor
                // subscribes to the new one's DataChanged event.
                this.dataProvider = value;
            }
        }

		internal IDataProvider DataProvider
        {
            get
            {
                return this.dataProvider;
            }
        }

		/// <summary>
		/// Returns the provider that actually supplies the data, detecting one when none is bound
		/// </summary>
		internal IDataProvider GetEffectiveDataProvider()
		{
			// Falls back to detection without storing the result, so each call may build a new
			// provider. An extended provider that wraps another one yields the inner provider.
			IDataProvider dataProvider = this.dataProvider;
			if (dataProvider == null)
			{
				dataProvider = DetectDataProvider(this.dataSource, this.chart);
			}
			IDataProviderEx dataEx = dataProvider as IDataProviderEx;
			if (dataEx != null && dataEx.DataProvider != null)
				return dataEx.DataProvider;

			return dataProvider;
		}

		/// <summary>
		/// Attaches the settings to the chart once its handle exists and binds the data source set before
		/// </summary>
		internal void AttachChart(Chart chart)
		{
			this.SetChart(chart);
			// With no chart, detection finds no binding manager, so a list assigned earlier may
			// have left the provider null. Now that the binding context exists, detection is run
			// again.
			if (this.dataSource != null && this.dataProvider == null)
			{
				this.RebindDataProvider();
			}
		}

		/// <summary>
		/// Returns the provider of the current data source
		/// </summary>
		internal IDataProvider GetDataProvider()
		{
			return this.GetEffectiveDataProvider();
		}

		/// <summary>
		/// Binds again the data source when the binding context of the chart changes and reads its data
		/// through the new binding manager
		/// </summary>
		internal void RefreshBindingContext()
		{
			// Nothing to do when no source or chart is set. During a read, rebinding would swap
			// the provider under the running loop.
			if (this.dataSource == null || this.chart == null || (this.localFlags & LocalFlags.Reading) != 0)
			{
				return;
			}
			// providers and readers do not depend on the binding context
			if (this.dataSource is IDataProvider || this.dataSource is IDataReader)
			{
				return;
			}
			this.RebindDataProvider();
			// Only binding-manager providers depend on the context, so only they are read again.
			if (this.dataProvider is BindingManagerProvider)
			{
				this.ReadData();
			}
		}

		internal void RebindDataProvider()
		{
			// The old provider is detached before it is replaced; otherwise it would keep raising
			// OnDataChanged into these settings.
			this.DetachDataProvider();
			this.dataProvider = DetectDataProvider(this.dataSource, this.chart);
			this.AttachDataProvider();
		}

		/// <summary>
		/// Detects the right <see cref="IDataProvider"/> for a given <paramref name="dataSource"/>.
		/// This method is not intended for direct call.
		/// </summary>
		/// <param name="dataSource">The data</param>
		/// <param name="chart">The chart</param>
		/// <returns>The data provider, or null when none applies</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
        public static IDataProvider DetectDataProvider(object dataSource, Chart chart)
        {
            if (dataSource == null)
            {
                return null;
            }
            // A provider passed as the source is returned unchanged. For an extended provider, the
            // binding manager for its inner source is looked up only so the chart's BindingContext
            // creates and caches it; the result is discarded.
            IDataProvider dataProvider = dataSource as IDataProvider;
            if (dataProvider != null)
            {
                IDataProviderEx dataProviderEx = dataProvider as IDataProviderEx;
                if (dataProviderEx != null && chart != null)
                {
                    object dataSourceEx = dataProviderEx.GetDataSource(chart);
                    GetBindingManager(dataSourceEx, chart);
                }
                return dataProvider;
            }
            IDataReader dataReader = dataSource as IDataReader;
            if (dataReader != null)
            {
                return new DataReaderProvider(dataReader);
            }
            // With a chart and a binding context, tables, views and lists go through a binding
            // manager, so the table and view providers below serve only when neither is present. A
            // DataSet is excluded here so that it reaches the first-table case. Example: a
            // DataTable on a chart with a BindingContext yields a BindingManagerProvider, while
            // the same table with a null chart yields a DataTableProvider.
            if (chart != null && !(dataSource is DataSet))
            {
                BindingManagerBase bindingManagerBase = GetBindingManager(dataSource, chart);
                if (bindingManagerBase != null)
                {
                    return new BindingManagerProvider(bindingManagerBase, dataSource);
                }
            }
            DataTable dataTable = dataSource as DataTable;
            if (dataTable != null)
            {
                return new DataTableProvider(dataTable);
            }
            DataView dataView = dataSource as DataView;
            if (dataView != null)
            {
                return new DataViewProvider(dataView);
            }
            DataSet dataSet = dataSource as DataSet;
            if (dataSet != null)
            {
                // Only the first table of the set is read; the others are ignored.
                return new DataTableProvider(dataSet.Tables[0]);
            }
            return null;
        }

        /// <summary>
        /// Returns null when the control has no binding context or the source is null; the
        /// context's indexer creates the manager on first request.
        /// </summary>
        private static BindingManagerBase GetBindingManager(object dataSource, Control control)
        {
            BindingManagerBase bindingManagerBase = null;
            BindingContext bindingContext = control.BindingContext;
            if (bindingContext != null && dataSource != null)
            {
                bindingManagerBase = bindingContext[dataSource];
            }
            return bindingManagerBase;
        }

        /// <summary>
        /// Switches on the declared property type and unboxes with that exact type, so the boxed
        /// value must match it. Booleans become 1 or 0, and dates go through
        /// LayoutHelper.DateToDouble. Codes with no case, such as Object or DBNull, give 0.
        /// </summary>
        private double ToDouble(TypeCode typeCode, object value)
        {
            switch (typeCode)
            {
                case TypeCode.Boolean:
                    return (bool)value ? 1.0 : 0.0;
                case TypeCode.Byte:
                    return (byte)value;
                case TypeCode.Char:
                    return (char)value;
                case TypeCode.DateTime:
                    return LayoutHelper.DateToDouble((DateTime)value);
                case TypeCode.Decimal:
                    return decimal.ToDouble((decimal)value);
                case TypeCode.Double:
                    return (double)value;
                case TypeCode.Int16:
                    return (short)value;
                case TypeCode.Int32:
                    return (int)value;
                case TypeCode.Int64:
                    return (long)value;
                case TypeCode.SByte:
                    return (sbyte)value;
                case TypeCode.Single:
                    return (float)value;
                case TypeCode.String:
                    // Strings are parsed with the chart's culture: under a culture with a comma
                    // decimal separator, "3,5" gives 3.5. Unparsable text throws FormatException,
                    // which leaves ReadData through its finally block.
                    return double.Parse((string)value, this.chart.Culture);
                case TypeCode.UInt16:
                    return (ushort)value;
                case TypeCode.UInt32:
                    return (uint)value;
                case TypeCode.UInt64:
                    return (ulong)value;
                default:
                    return 0.0;
            }
        }

        /// <summary>
        /// Strings are used as they are. Dates use the axis label format when its Format value is
        /// Date or greater in the enum, and otherwise the short date of the current culture. Every
        /// other value uses ToString.
        /// </summary>
        private static string FormatLabel(TypeCode typeCode, object value, Axis axis)
        {
            switch (typeCode)
            {
                case TypeCode.String:
                    return (string)value;
                case TypeCode.DateTime:
                    DateTime dateTime = (DateTime)value;
                    ValueFormat labelsFormat = axis.LabelsFormat;
                    if (labelsFormat.Format >= AxisFormat.Date)
                    {
                        return labelsFormat.FormatDateTime(dateTime, labelsFormat.Culture);
                    }
                    return dateTime.ToShortDateString();
                default:
                    return value.ToString();
            }
        }

        /// <summary>
        /// Events raised by the provider while this object is itself reading are ignored, which
        /// prevents a recursive read.
        /// </summary>
        private void OnDataChanged(object sender, DataChangedEventArgs e)
        {
            if ((this.localFlags & LocalFlags.Reading) == 0)
            {
                this.ReadData();
            }
        }

		/// <summary>
		/// Detaches the currently bound data provider
		/// </summary>
		internal void DetachDataProvider()
		{
            // Attach and detach apply the same ChangedEvent test, so a subscription is only
            // removed from a provider that could have received it.
            if (this.dataProvider != null && (this.dataProvider.Flags & DataProviderFlags.ChangedEvent) != 0)
			{
				this.dataProvider.DataChanged -= this.dataChangedHandler;
			}
		}

		/// <summary>
		/// Attaches the currently bound data provider
		/// </summary>
		internal void AttachDataProvider()
		{
            if (this.dataProvider != null && (this.dataProvider.Flags & DataProviderFlags.ChangedEvent) != 0)
			{
				this.dataProvider.DataChanged += this.dataChangedHandler;
			}
		}

		/// <summary>
		/// Updates the current data
		/// </summary>
		internal void ReadData()
		{
            // The finally block clears Reading and calls EndUpdate even when a conversion throws,
            // so the chart is not left suspended and later change events are not ignored forever.
            this.chart.BeginUpdate();
            this.localFlags |= LocalFlags.Reading;
            try
            {
                this.ReadAllData();
            }
            finally
            {
                this.localFlags &= ~LocalFlags.Reading;
                this.chart.EndUpdate();
            }
        }

		private void ReadAllData()
		{
			// Without a provider the existing chart data is left untouched.
			if (this.dataProvider == null)
			{
				return;
			}
			IDataEx rawData = ((IDualData)this.chart).RawData;
			FieldMapCollection fieldMap;
			PropertyDescriptorCollection descriptors;
			int position;
			// TryBeginRead fails when the source has no rows. The raw data and the displayed data
			// are then both cleared, and random data is shown in design mode or when the provider
			// asks for it.
			if (this.TryBeginRead(out fieldMap, out descriptors, out position))
			{
				FieldCounts counts = new FieldCounts(fieldMap, descriptors);
				// Unless KeepScale is set, the axes rescale to the new data.
				if ((this.style & DataSourceStyles.KeepScale) == 0)
				{
					((IDataAmbient)this.chart).ResetAxesScale();
				}
				this.UpdateAxisFormat(counts);
				// Conditional attributes are suspended during the bulk fill and recalculated once
				// after the commit, rather than on each cell.
				if (this.chart.ShouldSerializeConditionalAttributes())
				{
					this.chart.ConditionalAttributes.SuspendUpdate();
				}
				bool transposed;
				// Order matters: SetDataSize clears and sizes the data, ReadRows fills it, and the
				// legend is built before the single commit.
				this.SetDataSize(rawData, counts, out transposed);
				this.ReadRows(rawData, fieldMap, descriptors, counts, transposed);
				this.UpdateSeriesLegend(rawData, fieldMap, descriptors, transposed);
				rawData.CommitChanges();
				if (this.chart.ShouldSerializeConditionalAttributes())
				{
					this.chart.ConditionalAttributes.ResumeUpdate();
					this.chart.ConditionalAttributes.Recalculate();
				}
				// Puts the provider back where it was. With RewindBeforeReading the saved position
				// is -1, so the provider is left before its first row.
				this.dataProvider.Position = position;
				return;
			}
			rawData.Clear();
			IDataEx data = ((IDualData)this.chart).Data;
			if (rawData != data)
			{
				data.Clear();
			}
			IDataProviderEx dataProviderEx = this.dataProvider as IDataProviderEx;
			if (this.chart.IsDesignMode || (dataProviderEx != null && dataProviderEx.ForceRandomData))
			{
				this.chart.RandomData.Update();
			}
		}

		private bool TryBeginRead(out FieldMapCollection fieldMap, out PropertyDescriptorCollection properties, out int position)
		{
            // An extended provider may rewrite the field map before reading. Without rewinding,
            // the current position is saved and reading starts from the next row.
            fieldMap = this.fields;
			properties = null;
			IDataProviderEx dataProviderEx = this.dataProvider as IDataProviderEx;
			if (dataProviderEx != null)
			{
				fieldMap = dataProviderEx.TransformFieldMap(this.fields);
			}
			position = -1;
            if ((this.style & DataSourceStyles.RewindBeforeReading) == 0)
            {
                position = this.dataProvider.Position;
            }
            else
            {
                this.dataProvider.Position = -1;
            }
            // ReadRows uses a do/while loop, so it relies on this successful MoveNext having
            // already placed the provider on the first row.
            if (!this.dataProvider.MoveNext())
			{
				return false;
			}
			properties = this.dataProvider.GetItemProperties();
			if (fieldMap == null || fieldMap.Count == 0)
			{
				// With no mappings, a map is built from every item property. It is not stored in
				// Fields, so the automatic mapping is repeated on each read.
				fieldMap = new FieldMapCollection(this);
				fieldMap.PopulateFields(properties);
			}
			return true;
		}

		/// <summary>
		/// Normally each Value field is a series and each row a point; Transpose swaps the two.
		/// Transpose is ignored when there is exactly one X field and several values. Example: 12
		/// rows and 3 value fields give 3 series of 12 points, or 12 series of 3 points when
		/// transposed.
		/// </summary>
		private void SetDataSize(IDataEx data, FieldCounts counts, out bool transposed)
		{
			transposed = (this.style & DataSourceStyles.Transpose) != 0;
			if (counts.XValueCount == 1 && counts.ValueCount > 1)
			{
				transposed = false;
			}
			int count = this.dataProvider.Count;
			int series;
			int points;
			if (transposed)
			{
				// A count of -1 means the provider cannot tell its row count. Transposed, that
				// gives one series; otherwise it gives zero points.
				series = count == -1 ? 1 : count;
				points = counts.ValueCount;
			}
			else
			{
				series = counts.ValueCount;
				points = count != -1 ? count : 0;
			}
			IDataProviderEx dataProviderEx = this.dataProvider as IDataProviderEx;
			// Extended providers flagged RequiredDataSize receive the same dimensions the data
			// gets.
			if (dataProviderEx != null && (this.dataProvider.Flags & DataProviderFlags.RequiredDataSize) != 0)
			{
				dataProviderEx.Series = series;
				dataProviderEx.Points = points;
			}
			data.Clear();
			data.Series = series;
			data.Points = points;
		}

		/// <summary>
		/// The X axis switches to Date when an X or label field is a DateTime and the axis is not
		/// already in a date format. It goes back to None when no such field exists but the axis
		/// still formats dates. Other formats are left alone.
		/// </summary>
		private void UpdateAxisFormat(FieldCounts counts)
		{
			Axis axisX = this.chart.AllSeries.AxisX;
			if (counts.IsDateTime)
			{
				if (!axisX.LabelsFormat.IsDateTime)
				{
					axisX.LabelsFormat.Format = AxisFormat.Date;
				}
			}
			else
			{
				if (axisX.LabelsFormat.IsDateTime)
				{
					axisX.LabelsFormat.Format = AxisFormat.None;
				}
			}
		}

		private void ReadRows(IDataEx data, FieldMapCollection fieldMap, PropertyDescriptorCollection properties, FieldCounts counts, bool transposed)
		{
			Axis axisX = this.chart.AllSeries.AxisX;
			IDataProviderEx dataProviderEx = this.dataProvider as IDataProviderEx;
			// When an extended provider reports DynamicSeriesIndex false, value fields do not
			// advance the indexes. Every value on a row then lands in the same cell unless a
			// heading field moves it.
			bool add = dataProviderEx != null ? dataProviderEx.DynamicSeriesIndex : true;
			// Equals TypeCode.DBNull, so isNull below covers both null references and database
			// nulls.
			TypeCode nullTypeCode = Type.GetTypeCode(DBNull.Value.GetType());
			IDataArray yvalue;
			IDataArray xvalue;
			IDataArray yfrom;
			ILabelCollection labels;
			ILabelCollection keyLabels;
			this.GetDataArrays(data, counts, transposed, out yvalue, out xvalue, out yfrom, out labels, out keyLabels);
			StringBuilder labelText = new StringBuilder(512);
			StringBuilder keyLabelText = new StringBuilder(512);
			int series = 0;
			// Y and from-values use series and point, X values use xSeries and xPoint, and labels
			// use row. Example, not transposed: fields Value A, Value B, Label on row 4 put A at
			// [0,4], B at [1,4] and the label at row 4. Then the point advances and the series
			// counters reset.
			int xSeries = 0;
			int point = 0;
			int xPoint = 0;
			int row = 0;
			do
			{
				object current = this.dataProvider.Current;
				foreach (FieldMap field in fieldMap)
				{
					// The lookup ignores case. Mapped fields missing from the source are skipped
					// without error.
					PropertyDescriptor propertyDescriptor = properties.Find(field.Name, true);
					if (propertyDescriptor == null)
					{
						continue;
					}
					TypeCode typeCode = Type.GetTypeCode(propertyDescriptor.PropertyType);
					if (dataProviderEx != null)
					{
						// The extended provider is told which usage is being read before the value
						// is fetched.
						dataProviderEx.CurrentFieldUsage = field.Usage;
					}
					object value = propertyDescriptor.GetValue(current);
					bool isNull = value == null || Type.GetTypeCode(value.GetType()) == nullTypeCode;
					switch (field.Usage)
					{
						case FieldUsage.Value:
							// Null Y and X values are stored as the fixed constant 1E+108, while
							// null from-values below are stored as 0.
							yvalue[series, point] = isNull ? 1E+108 : this.ToDouble(typeCode, value);
							if (add)
							{
								if (!transposed)
								{
									series++;
								}
								else
								{
									point++;
								}
							}
							break;
						case FieldUsage.XValue:
							xvalue[xSeries, xPoint] = isNull ? 1E+108 : this.ToDouble(typeCode, value);
							if (add)
							{
								if (!transposed)
								{
									xSeries++;
								}
								else
								{
									xPoint++;
								}
							}
							break;
						case FieldUsage.FromValue:
							// A from-value is written at the current cell without advancing. When
							// values advance, it pairs with the next Value field in map order.
							yfrom[series, point] = isNull ? 0.0 : this.ToDouble(typeCode, value);
							break;
						case FieldUsage.Label:
							if (!isNull && labels != null)
							{
								string text = FormatLabel(typeCode, value, axisX);
								// A single label on a normal layout goes straight to its row.
								// Otherwise labels are joined with LabelSeparator and flushed at
								// the end of the row, for example "North" and "Q1" become "North -
								// Q1".
								if (counts.LabelCount == 1 && !transposed)
								{
									labels[row] = text;
								}
								else
								{
									if (labelText.Length != 0)
									{
										labelText.Append(this.LabelSeparator);
									}
									labelText.Append(text);
								}
							}
							break;
						case FieldUsage.KeyLabel:
							if (!isNull && keyLabels != null)
							{
								string text = FormatLabel(typeCode, value, axisX);
								if (counts.KeyLabelCount == 1 && !transposed)
								{
									keyLabels[row] = text;
								}
								else
								{
									if (keyLabelText.Length != 0)
									{
										keyLabelText.Append(this.LabelSeparator);
									}
									keyLabelText.Append(text);
								}
							}
							break;
						case FieldUsage.ColumnHeading:
							// A column heading sets both the Y and X series index from the field's
							// numeric value.
							series = xSeries = (int)this.ToDouble(typeCode, value);
							break;
						case FieldUsage.RowHeading:
							// A row heading moves the Y point, the X point and the label row
							// together.
							int heading = (int)this.ToDouble(typeCode, value);
							xPoint = heading;
							point = heading;
							row = heading;
							break;
					}
				}
				if (transposed)
				{
					// When transposed, each row is a series, so the series attributes are resized
					// to the data before labels are written into them.
					ResetSeriesAttributes(data);
				}
				// These conditions are the complement of the direct-write cases above, so a joined
				// label is flushed only when one was built.
				if (labels != null && (counts.LabelCount > 1 || (counts.LabelCount == 1 && transposed)))
				{
					labels[row] = labelText.ToString();
					labelText.Length = 0;
				}
				if (keyLabels != null && (counts.KeyLabelCount > 1 || (counts.KeyLabelCount == 1 && transposed)))
				{
					keyLabels[row] = keyLabelText.ToString();
					keyLabelText.Length = 0;
				}
				// Move on to the next point, or to the next series when transposed, and restart
				// the other index at zero.
				if (!transposed)
				{
					point++;
					xPoint++;
					xSeries = series = 0;
				}
				else
				{
					series++;
					xSeries++;
					point = xPoint = 0;
				}
				row++;
			}
			while (this.dataProvider.MoveNext());
		}

		/// <summary>
		/// Arrays for absent field kinds stay null, and ReadRows writes to them only when such
		/// fields exist. With exactly one X field, the X array is marked shared across series.
		/// </summary>
		private void GetDataArrays(IDataEx data, FieldCounts counts, bool transposed, out IDataArray yValues, out IDataArray xValues, out IDataArray fromValues, out ILabelCollection labels, out ILabelCollection keyLabels)
		{
			yValues = data.Y;
			if (counts.XValueCount > 0)
			{
				IDataArray xvalue = data.X;
				xValues = xvalue;
				xvalue.Shared = (counts.XValueCount == 1);
			}
			else
			{
				xValues = null;
			}
			if (counts.FromValueCount > 0)
			{
				fromValues = data.YFrom;
			}
			else
			{
				fromValues = null;
			}
			// When transposed, labels go to the series attributes; otherwise they go to the value
			// legends. With KeepLabels both collections are null, so label fields are read but not
			// stored.
			if ((this.style & DataSourceStyles.KeepLabels) == 0)
			{
				labels = (transposed ? data.GetSeriesAttributes() : data.GetValuesLegend(false));
				labels.Clear();
				keyLabels = (transposed ? data.GetSeriesAttributes() : data.GetValuesLegend(true));
				keyLabels.Clear();
				return;
			}
			labels = null;
			keyLabels = null;
		}

        /// <summary>
        /// Skipped when KeepSeriesLegend is set or the provider does not supply column names. When
        /// transposed, the fields are points, so the names go to the value legend instead of the
        /// series attributes.
        /// </summary>
        private void UpdateSeriesLegend(IDataEx data, FieldMapCollection fieldMap, PropertyDescriptorCollection properties, bool transposed)
        {
            DataProviderFlags flags = this.dataProvider.Flags;
            if ((this.style & DataSourceStyles.KeepSeriesLegend) != 0 || (flags & DataProviderFlags.ColumnNames) == 0)
            {
                return;
            }
            IDataProviderEx dataProviderEx = this.dataProvider as IDataProviderEx;
            ResetSeriesAttributes(data);
            ILabelCollection legend = transposed ? data.GetValuesLegend(false) : data.GetSeriesAttributes();
            legend.Clear();
            if (dataProviderEx != null)
            {
                // Column items from an extended provider take precedence. Otherwise the display
                // names of the Value fields are used in map order, which matches the order in
                // which ReadRows assigns them to series.
                properties = dataProviderEx.PostColumnItems();
            }
            else
            {
                properties = null;
            }
            if (properties != null)
            {
                int column = 0;
                foreach (PropertyDescriptor propertyDescriptor in properties)
                {
                    legend[column++] = propertyDescriptor.DisplayName;
                }
                return;
            }
            if (fieldMap == null)
            {
                return;
            }
            int index = 0;
            foreach (FieldMap field in fieldMap)
            {
                if (field.Usage != FieldUsage.Value)
                {
                    continue;
                }
                legend[index++] = field.DisplayName;
            }
        }

        /// <summary>
        /// Resizes the series attributes collection to match the data's current series count.
        /// </summary>
        private static void ResetSeriesAttributes(IData data)
        {
            data.GetSeriesAttributes().SyncWithData(data);
        }

		/// <summary>
		/// Used only to see whether the underlying table has rows. It handles a DataTable and a
		/// BindingSource over a DataView or a DataSet, using the named member or the first table.
		/// </summary>
		private static DataTable GetDataTable(object value)
		{
			DataTable dataTable = value as DataTable;
			if (dataTable != null)
			{
				return dataTable;
			}
			BindingSource bindingSource = value as BindingSource;
			if (bindingSource == null)
			{
				return null;
			}
			DataView dataView = bindingSource.List as DataView;
			if (dataView != null)
			{
				return dataView.Table;
			}
			DataSet dataSet = bindingSource.DataSource as DataSet;
			if (dataSet == null)
			{
				return null;
			}
			if (string.IsNullOrEmpty(bindingSource.DataMember))
			{
				return dataSet.Tables[0];
			}
			return dataSet.Tables[bindingSource.DataMember];
		}

		/// <summary> 
		/// Updates the chart contents.
		/// </summary>
		public void ReloadData()
		{
			// Public entry for a full reread; the chart must already be set.
			this.ReadData();
		}

		/// <summary> 
		/// The sets of @(mapping) between data source content and @DataSeries and @DataLabels. 
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(false)]
		public FieldMapCollection Fields
		{
			// Created on first access so that the designer and callers always get a collection.
			get
			{
				if (this.fields == null)
				{
					this.fields = new FieldMapCollection(this);
				}
				return this.fields;
			}
		}

		/// <summary>
		/// Flags @DataSourceStyles customize certain framework operations such as transpose, simply use series or keep labels collections.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
		public DataSourceStyles Style
		{
			get
			{
				return this.style;
			}
			set
			{
				this.style = value;
			}
		}

        /// <summary>
        /// Replaces the source and provider directly. It neither changes event subscriptions nor
        /// reads data.
        /// </summary>
        internal void SetDataSource(object value)
        {
			this.dataSource = value;
			this.dataProvider = DetectDataProvider(this.dataSource, this.chart);
		}

		/// <summary>
		/// Denotes the data source attached to the @Chart control.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object DataSource
        {
            get
            {
                return this.dataSource;
            }
            set
            {
                object oldDataSource = this.dataSource;
                this.localFlags &= ~LocalFlags.Assigned;
                bool readData = false;
                DataTable dataTable = GetDataTable(value);
                if (dataTable == null)
                {
                    DataView dataView = value as DataView;
                    if (dataView != null)
                    {
                        dataTable = dataView.Table;
                    }
                }
                // A table that already has rows is read at once.
                if (dataTable != null && dataTable.Rows.Count != 0)
                {
                    readData = true;
                }
                this.dataSource = value;
                this.RebindDataProvider();
                if (this.dataProvider != null)
                {
                    if (!(this.dataProvider is BindingManagerProvider))
                    {
                        readData = true;
                    }
                    // Any provider other than a binding manager is read. A binding-manager
                    // provider flagged DelayReadToBind is read only once it reports rows.
                    if ((this.dataProvider.Flags & DataProviderFlags.DelayReadToBind) == 0 || this.dataProvider.Count > 0)
                    {
                        readData = true;
                    }
                }
                string tableName = dataTable != null ? dataTable.TableName : "";
                // Two reserved table names bypass the normal read. The first only refreshes random
                // data; the second replaces the source with the table's "Data" extended property
                // and reads that instead.
                if (tableName == "DravoTec.Wizard.DataTable")
                {
                    this.chart.RandomData.Update();
                    return;
                }
                if (tableName == "DravoTec.Wizard.DesignData")
                {
                    this.dataSource = dataTable.ExtendedProperties["Data"];
                    this.RebindDataProvider();
                    this.ReadData();
                    return;
                }
                if (readData)
                {
                    this.ReadData();
                    return;
                }
                // At run time with nothing to read, only a repaint is requested. At design time,
                // the chart is told when a previous source was replaced, and random data is shown.
                if (!this.chart.IsDesignMode)
                {
                    this.chart.ApplyRepaintFlags(RepaintFlags.DataChanged);
                    return;
                }
                if (oldDataSource != null)
                {
                    IDataAmbient dataAmbient = this.chart;
                    dataAmbient.ChangeDataSourceAtDesignTime();
                }
                this.chart.RandomData.Update();
            }
        }

		/// <summary>
		/// The label separator, used when several label fields are joined into one label
		/// </summary>
		[DefaultValue(" - ")]
		public string LabelSeparator
		{
			get
			{
				// A null value falls back to the default, so assigning null restores " - " while
				// keeping null in storage for serialization.
				if (this.labelSeparator == null)
				{
					return DefaultLabelSeparator;
				}
				return this.labelSeparator;
			}
			set
			{
				this.labelSeparator = value;
			}
		}

		#region FieldCounts
		/// <summary>
		/// Counts the mapped fields per usage and sets IsDateTime when any X value or label field
		/// is declared as DateTime. Heading fields are not counted.
		/// </summary>
		private class FieldCounts
		{
			public FieldCounts(FieldMapCollection fields, PropertyDescriptorCollection itemProperties)
			{
				foreach (FieldMap fieldMap in fields)
				{
					bool checkType = false;
					switch (fieldMap.Usage)
					{
						case FieldUsage.Value:
							this.ValueCount++;
							break;
						case FieldUsage.KeyLabel:
							this.KeyLabelCount++;
							break;
						case FieldUsage.XValue:
							this.XValueCount++;
							checkType = true;
							break;
						case FieldUsage.FromValue:
							this.FromValueCount++;
							break;
						case FieldUsage.Label:
							this.LabelCount++;
							checkType = true;
							break;
					}
					if (checkType && !this.IsDateTime)
					{
						PropertyDescriptor propertyDescriptor = itemProperties.Find(fieldMap.Name, true);
						if (propertyDescriptor != null && Type.GetTypeCode(propertyDescriptor.PropertyType) == TypeCode.DateTime)
						{
							this.IsDateTime = true;
						}
					}
				}
			}

			public readonly int ValueCount;

			public readonly int XValueCount;

			public readonly bool IsDateTime;

			public readonly int FromValueCount;

			public readonly int LabelCount;

			public readonly int KeyLabelCount;
		}
		#endregion

		#region Local Data
		[Flags]
		private enum LocalFlags
		{
			/// <summary>
			/// Set for the duration of ReadData; OnDataChanged and RefreshBindingContext check it
			/// to avoid re-entering a read.
			/// </summary>
			Reading = 1,
			Assigned = 2
		}
		#endregion
	}
}
