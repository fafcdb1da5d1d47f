/*
 * Contracts for chart data. IData exposes Y, X and YFrom value arrays sized by Series and Points,
 * along with totals, hidden checks and real-time offsets. IDataEx adds changes such as clearing,
 * reordering and shifting, and IDataArrayEx does the same for a single array. IDualData pairs a
 * Data view with a RawData view, IDataAmbient receives change notices such as DataChanged and
 * DataSizeChanged, and IDataProvider is a record cursor read through ReadFromDataProvider.
 */
namespace DravoTec.WinForms.Internal
{
	using System.ComponentModel;
	using System.Drawing;

    public interface IDataX
    {
        bool DataChanged();
    }

    /// <summary>
    /// Names the single method of IDataX; ExtensionInterfaces uses the same pattern of one enum
    /// member per interface method.
    /// </summary>
    public enum IDataXMethod
    {
        DataChanged
    }

	public interface IData
	{
		IDataArray Y { get; }
		IDataArray X { get; }
		IDataArray YFrom { get; }
		SeriesAttributesCollection GetSeriesAttributes();
		ILabelCollection GetValuesLegend(bool keys);
		/// <summary>
		/// Both total methods return a double plus two out doubles; this one is indexed by series
		/// and the next one by point.
		/// </summary>
		double GetSeriesTotal(int seriesIndex, out double totalPossitive, out double totalNegative);
		double GetPointTotal(int pointIndex, out double totalPossitive, out double totalNegative);
		bool IsHidden(int seriesIndex, int pointIndex);

		int Series { get; set; }
		int Points { get; set; }
		int RealTimeDataOffset { get; }
		int RealTimeLabelOffset { get; }
		int RealTimeHeadPosition { get; }
		int GetPointIndex(int point);
		int GetPointIndexFromOffset(int offset);
		bool InterpolateHidden { get; }
		void SuspendUpdate ();
		void ResumeUpdate ();
	}

	public interface IDataAmbient : IAmbient
	{
		bool FitNewValue(Axis axis, int series, int point, double value);
		void DataChanged(IData data);
		void DataSizeChanged(IData data);
		void AdjustAxesScale();
		void ResetAxesScale();
		SeriesAttributesCollection GetSeriesAttributes(IData data);
		ILabelCollection GetValuesLegend(IData data, bool keys);
		void InvalidatePoint(int pointIndex, GalleryProp typeProp, bool invalidatePrevious, bool includeLegend, int extraDistance);
		void ScrollPlotArea(int increment, bool scrollLabels, bool useStep);
		void SetData(DataValues data);
		ISite Site { get; }
		void ChangeDataSourceAtDesignTime();
		PropertyDescriptorCollection CurrentDataSourceColumns { get; }
		PropertyDescriptorCollection GetDataSourceColumns(object dataSource);
		void ReadFromDataProvider(IDataProvider dataProvider);
	}

	public interface ILabelCollection
	{
		System.Drawing.Size GetTextExtent( IGraphicsEx gx, Font font, bool setFont, out bool fresh );
		string this[int index]{ set; get;}
		int Count { get; }
		int CountNotEmpty{ get; }
		bool IsEmpty{ get; }
		void Clear();
	}

	public interface IDualData
	{
		IDataEx Data{ get; }
		IDataEx RawData{ get; }
		bool DualData{ get; set;}
		bool RecalculateScaleIfNeeded ();
		void PrepareRandomDataIfNeeded();
	}
	
	public interface IDataEx : IData
	{
		void Clear ();
		void RecalculateScale();
		void RandomIfNeeded( RandomFlags flags);
		/// <summary>
		/// AdjustSize and FitNewValue both address one (seriesIndex, pointIndex) cell; FitNewValue
		/// also says whether the value is an X value.
		/// </summary>
		void AdjustSize( IDataArrayEx dataArray, int seriesIndex, int pointIndex);
		void FitNewValue(int seriesIndex, int pointIndex, bool isXValue, double value);
		bool CommitChanges ();
		void ReorderSeries ( int [] order );
		void ShiftData ( int offset );
		bool Compacted{ get; }
		double CompactedBy{ get; }
		IDataEx CompactedData{ get; }
	}

	public interface IDataArrayEx : IDataArray
	{
		IDataEx Data{ set;get;}
		void SetSize( int seriesCount, int pointCount, bool allocHidden );
		void ReorderSeries ( int [] order );
		void RemoveSeries ( int seriesIndex );
		void ShiftData ( int offset );
	}

	public interface IDataProvider
	{
		PropertyDescriptorCollection GetItemProperties();
		object Current { get; }
		int Position { get; set; }
		/// <summary>
		/// MoveNext, Current, Position and Count form an IEnumerator-like cursor whose position can
		/// also be set directly.
		/// </summary>
		bool MoveNext();
		DataProviderFlags Flags { get; }
		int Count { get; }
		event DataChangedEventHandler DataChanged;
	};

	public interface IAssignDataProvider
	{
		IDataProvider DataProvider { set; }
	}

	public interface IDataProviderEx : IDataProvider
	{
		FieldMapCollection TransformFieldMap(FieldMapCollection fieldMap);
		PropertyDescriptorCollection PostColumnItems();
		bool DynamicSeriesIndex { get; }
		FieldUsage CurrentFieldUsage { get; set;}
		/// <summary>
		/// An IDataProviderEx is itself an IDataProvider and also exposes another IDataProvider
		/// here, the same type that IAssignDataProvider sets.
		/// </summary>
		IDataProvider DataProvider { get; }
		bool ForceRandomData { set; get; }
		object GetDataSource(Chart chart);
		void SetDataSource(object dataSource);
		int Series {get; set; }
		int Points { get; set; }
	};
}
