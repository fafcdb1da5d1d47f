/*
 * Holds chart values in three series-by-point arrays (Y, X and YFrom), along with logical counts,
 * allocated capacities and a bit set of state flags. Writes through the arrays and the
 * Series/Points setters mostly set flags and ask the ambient host to repaint. CommitChanges later
 * resizes storage, notifies the ambient and refits axes. When no real data has been given, sample
 * data comes from a random provider or a text file on demand. Compact builds a second instance
 * that reduces runs of source points with each array's compact formula and installs it on the
 * ambient, and UndoCompact reinstalls this one.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Collections.Generic;

using DravoTec.WinForms.DataProviders;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
#pragma warning disable 621

    /// <summary>
    /// Represents values in the currently displayed data.
    /// </summary>
    public sealed class DataValues : IPersistable, IDataEx
	{
		#region constants definition
		/// <summary>
		/// Fallback counts LoadData uses when neither a caller nor the current data supplies a
		/// series or point count.
		/// </summary>
		internal const int MinSeriesCount= 3, MinPointCount= 10;
        /// <summary>
        /// Value that marks a point as hidden.
        /// </summary>
        public const double Hidden= 1e108;
		#endregion

		#region variables definition

		/// <summary>
		/// Host for axes, labels, repaints and data providers; every notification this class sends
		/// goes through it.
		/// </summary>
		private IDataAmbient ambient;
		/// <summary>
		/// State bits. HasRealData tests c, InitializeHidden k, AggressiveAllocation l and
		/// InterpolateHidden m; CommitChanges acts on i, d, e, j and h. Starts as o, which
		/// AdjustSize clears.
		/// </summary>
		private DataFlags flags= DataFlags.o;
		/// <summary>
		/// points and series are logical counts; the allocated fields are the capacity the arrays
		/// are sized to, which may exceed points so that appends avoid a reallocation each time.
		/// allocationStep is the growth granularity.
		/// </summary>
		private int points, series, pointsAllocated, seriesAllocated, allocationStep= 128;
        /// <summary>
        /// Accumulated by ResizeAndRandomize; RandomIfNeeded discards it when it loads sample data.
        /// </summary>
        private RandomFlags pendingRandomFlags;
		private string randomDataFile;
		private IDataArrayEx valuesY;
		private IDataArrayEx valuesYFrom;
		private IDataArrayEx valuesX;
		private RealTimeSettings realTime;
		/// <summary>
		/// Step last passed to Compact; zero means the data is not compacted.
		/// </summary>
		private double compactedBy;
		/// <summary>
		/// Set when Compact must run on the next CommitChanges: after CompactedBy is assigned,
		/// after an array size adjustment while compacted, or after loading a non-zero step.
		/// </summary>
		private bool compactPending= false;

		/// <summary>
		/// A compacted copy points back to its source through sourceData, and the source keeps the
		/// copy in compactedData; Compact branches on whether sourceData is null.
		/// </summary>
		private DataValues sourceData, compactedData;
		/// <summary>
		/// Nesting depth of SuspendUpdate/ResumeUpdate; while non-zero, repaint requests and
		/// FitNewValue are skipped.
		/// </summary>
		private int suspendCount= 0;
		#endregion

		#region creation & destroying

		/// <summary>
		/// Each array receives this instance as its owner so it can call back through IDataEx; only
		/// the X array is created with true.
		/// </summary>
		internal DataValues( IDataAmbient dataAmbient )
		{
			ambient= dataAmbient;
			valuesY= new DataArray( this as IDataEx, false );
			valuesX= new DataArray( this as IDataEx, true );
			valuesYFrom= new DataArray( this as IDataEx, false );
			realTime= new RealTimeSettings( this );
		}

		#endregion

		#region IPersistable Members

		/// <summary>
		/// One method both saves and loads; persist returns the loaded or current value. Arrays are
		/// persisted only when c is set. On load without them, b is cleared so that sample data is
		/// loaded again later.
		/// </summary>
		void IPersistable.Serialize( bool saving, IPersistBase persist )
		{
			flags= ( DataFlags ) persist.Serialize( "Flags", flags, DataFlags.o );
			persist.Serialize( "Point", ref points, 0 );
			persist.Serialize( "Series", ref series, 0 );
			persist.Serialize( "PointAllocated", ref pointsAllocated, points );
			persist.Serialize( "SeriesAllocated", ref seriesAllocated, series );

			if( HasRealData )
			{
				valuesY= ( IDataArrayEx ) persist.Serialize( "Y", valuesY );
				valuesX= ( IDataArrayEx ) persist.Serialize( "X", valuesX );
				valuesYFrom= ( IDataArrayEx ) persist.Serialize( "YFrom", valuesYFrom );
			}
			else if( !saving )
				flags&= ~DataFlags.b;

			realTime= ( RealTimeSettings ) persist.Serialize( "RealTime", realTime, "RealTimeSettings" );
			persist.Serialize( "CompactedBy", ref compactedBy, 0 );
			if( ! saving )
			{
				// Loaded arrays are re-pointed at this instance so their callbacks reach the live
				// owner.
				valuesY.Data= this;
				valuesX.Data= this;
				valuesYFrom.Data= this;

				if( realTime != null )
					realTime.Attach( this );

				// A saved compaction is not rebuilt during loading; it is deferred to the next
				// CommitChanges.
				if( compactedBy != 0 )
					compactPending= true;

				// Drops any randomize request bit restored from storage.
				flags&= ~DataFlags.g;
			}
		}

		#endregion

		#region cloning

		/// <summary>
		/// Empty instance that receives compacted output. b and c are set so that RandomIfNeeded
		/// never replaces its values with samples; only n is carried over from this instance.
		/// </summary>
		internal DataValues CloneForCompaction()
		{
			return new DataValues( ambient ) { flags= DataFlags.b | DataFlags.c | ( flags & DataFlags.n ) };
		}

		#endregion

		#region internal interface

		/// <summary>
		/// Requests made while an update suspension is open are dropped, not queued.
		/// </summary>
		internal void RequestRepaint( RepaintFlags repaintFlags )
		{
			if( suspendCount == 0 )
				ambient.Repaint( repaintFlags );
		}

		internal IDataAmbient Ambient
		{
			get
			{
				return ambient;
			}
		}

		/// <summary>
		/// Loads data from text file with specified filename.
		/// </summary>
		internal string RandomDataFile
		{
			get
			{
				return randomDataFile;
			}
			set
			{
				randomDataFile= value;
				// In design mode, clearing b and f lets the next RandomIfNeeded reload samples
				// from the new file.
				if( Ambient.DesignMode )
				{
					flags&= ~( DataFlags.b | DataFlags.f );

					RequestRepaint( RepaintFlags.Axes | RepaintFlags.Data | RepaintFlags.AllocationFlags );
				}
			}
		}

		/// <summary>
		/// Returns true if value object contains real values
		/// </summary>
		internal bool HasRealData { get { return ( flags & DataFlags.c ) != 0; } }


		/// <summary>
		/// Allocates value members to the desired size. Marks the first not been randomized.
		/// </summary>
		internal void RequestRandomize( RandomFlags randomFlags )
		{
			// Zero counts keep the current series and point counts.
			ResizeAndRandomize( 0, 0, randomFlags );
		}

		/// <summary>
		/// Allocates value members to the desired size. Marks the members not been randomized.
		/// </summary>
		internal void ResizeAndRandomize( int seriesCount, int pointCount, RandomFlags randomFlags )
		{
			// Real data is never replaced by sample data.
			if( HasRealData )
				return;

			// g records a randomize request, which RandomIfNeeded honours even when samples are
			// already loaded.
			flags|= DataFlags.g;

			if( seriesCount > 0 )
				Series= seriesCount;
			if( pointCount > 0 )
				Points= pointCount;

			// The Series/Points setters above set c, so c is cleared again here to keep the data
			// marked as sample data.
			flags&= ~( DataFlags.f | DataFlags.c );
			pendingRandomFlags|= randomFlags;
			RequestRepaint( RepaintFlags.Axes | RepaintFlags.Data | RepaintFlags.AllocationFlags );
		}

		/// <summary>
		/// Determines whether given value can be interpreted as "hidden".
		/// </summary>
		internal static bool IsHiddenValue( double value )
		{
			// Exact comparison with the sentinel; nearby values are not treated as hidden.
			return value == Hidden;
		}

		/// <summary>
		/// Lets totals count hidden points as zero.
		/// </summary>
		internal static double ValueOrZero( double value )
		{
			return IsHiddenValue( value ) ? 0 : value;
		}

		internal RealTimeSettings RealTime
		{
			get
			{
				return realTime;
			}
		}

		/// <summary>
		/// Writes tab-separated text: an optional header row of series labels, then one row per
		/// point led by its label. With X included, each series takes two columns (X, then Y).
		/// Hidden values become empty cells, and numbers use each series' axis format. The writer
		/// is flushed but not closed, so the caller keeps the stream.
		/// </summary>
		internal void ExportText( Stream stream, Encoding encoding, bool includeX )
		{
			TextWriter writer= new StreamWriter( stream, encoding );

			double value;
			AxisX axisX;
			AxisY axisY;

			ILabelCollection seriesLabels= ambient.GetSeriesAttributes( this ), pointLabels= ambient.GetValuesLegend( this, false );

			bool hasSeriesLabels= seriesLabels != null && seriesLabels.Count != 0;
			bool hasPointLabels= pointLabels != null && pointLabels.Count != 0;
			bool writeX= includeX && valuesX.HasData;

			// Header example with point labels, X included and two series: "\t\tS1\t\tS2", which
			// puts each name above its Y column.
			if( hasSeriesLabels )
			{
				if( hasPointLabels )
					writer.Write( '\t' );
				for( int i1= 0; i1 < series; ++i1 )
				{
					if( writeX )
						writer.Write( '\t' );
					writer.Write( seriesLabels[ i1 ] );
					if( i1 + 1 < series )
						writer.Write( '\t' );
				}
				writer.WriteLine();
			}

			for( int i2= 0; i2 < points; ++i2 )
			{
				if( hasPointLabels )
				{
					writer.Write( pointLabels[ i2 ] );
					writer.Write( '\t' );
				}

				for( int i1= 0; i1 < series; ++i1 )
				{
					// Axes are looked up per series because each series may be formatted by a
					// different axis.
					ambient.GetSeriesAxes( i1, out axisX, out axisY );

					if( writeX )
					{
						if( !IsHiddenValue( value= ( ( IDataArray ) valuesX )[ i1, i2 ] ) )
							writer.Write( axisX.GetValueFormat().FormatNumber( value ) );
						writer.Write( '\t' );
					}

					if( !IsHiddenValue( value= ( ( IDataArray ) valuesY )[ i1, i2 ] ) )
						writer.Write( axisY.GetValueFormat().FormatNumber( value ) );

					// No trailing tab follows the last series.
					if( i1 + 1 < series )
						writer.Write( '\t' );
				}

				writer.WriteLine();
			}
			writer.Flush();
		}

		/// <summary>
		/// Only grows. Series capacity equals the new count exactly, while point capacity is
		/// rounded up. Aggressive mode: counts up to 128 get 128; otherwise the capacity doubles
		/// (starting at least at 128), e.g. 128 needing 300 goes to 256, then 512. Otherwise it
		/// rounds to the next whole step: 300 gives (2+1)*128 = 384, and an exact 256 also gives
		/// 384. j tells CommitChanges that the size changed.
		/// </summary>
		private void GrowAllocation( int seriesCount, int pointCount )
		{
			bool grown= false;
			if( seriesCount > series )
			{
				series= seriesAllocated= seriesCount;
				flags|= DataFlags.j;
				grown= true;
			}

			if( pointCount > points )
			{
				if( pointCount > pointsAllocated )
				{
					if( AggressiveAllocation )
					{
						if( pointCount <= allocationStep )
							pointsAllocated= allocationStep;
						else
							while( pointsAllocated < pointCount )
								pointsAllocated= Math.Max( pointsAllocated * 2, allocationStep );
					}
					else
						pointsAllocated= ( pointCount / allocationStep + 1 ) * allocationStep;
					grown= true;
				}

				points= pointCount;
				flags|= DataFlags.j;
			}
			if( grown )
				ReallocateArrays();
		}

		/// <summary>
		/// Trims capacity to the exact counts once at least one step of point slots is unused
		/// (points 100, capacity 384 gives 100); skipped while a real-time buffer is configured.
		/// </summary>
		private void ShrinkAllocation()
		{
			if( !HasRealTimeBuffer && pointsAllocated - points >= allocationStep )
			{
				pointsAllocated= points;
				seriesAllocated= series;
				ReallocateArrays();
			}
		}

		/// <summary>
		/// Reallocates the internal arrays to be of the same size as points and series.
		/// </summary>
		private void ReallocateArrays()
		{
			// Arrays with no data yet are left unsized. Every resize ends by resetting the
			// real-time buffer.
			bool initializeHidden= InitializeHidden;
			if( valuesY.HasData )
				valuesY.SetSize( seriesAllocated, pointsAllocated, initializeHidden );
			if( valuesX.HasData )
				valuesX.SetSize( seriesAllocated, pointsAllocated, initializeHidden );
			if( valuesYFrom.HasData )
				valuesYFrom.SetSize( seriesAllocated, pointsAllocated, initializeHidden );
			realTime.ResetBuffer();
		}

		private bool HasRealTimeBuffer
		{
			get
			{
				return realTime.BufferSize != 0;
			}
		}

		private bool HasRealTimeLoop
		{
			get
			{
				return realTime.Mode == RealTimeMode.Loop;
			}
		}

        /// <summary>
        /// Maps real point index to its position in the internal storage.
        /// </summary>
        /// <param name="point">Real point index</param>
        /// <param name="loop">Loop position in buffer</param>
        /// <returns>Internal index</returns>
        private int GetStorageIndex( int point, bool loop )
		{
			// Without a real-time buffer, logical and storage indices are the same.
			return HasRealTimeBuffer ? realTime.ToPhysicalIndex( point, loop ) : point;
		}

		/// <summary>
		/// Non-positive counts fall back to the current counts, or to 3 series and 10 points when
		/// empty.
		/// </summary>
		private void LoadData( int seriesCount, int pointCount )
		{
			IDataProvider provider;
			if( seriesCount <= 0 )
				seriesCount= series > 0 ? series : MinSeriesCount;
			if( pointCount <= 0 )
				pointCount= points > 0 ? points : MinPointCount;

			try
			{
				if( string.IsNullOrEmpty( randomDataFile ) )
					provider= new RandomDataProvider( ambient, seriesCount, pointCount, ambient.CurrentDataSourceColumns );
				else
					provider= new TextProvider( randomDataFile );

				// Missing-file, missing-directory and access errors are swallowed, so whatever was
				// read before the failure stays.
				ambient.ReadFromDataProvider( provider );
			}
			catch( System.IO.DirectoryNotFoundException )
			{
			}
			catch( System.IO.FileNotFoundException )
			{
			}
			catch( System.UnauthorizedAccessException )
			{
			}
			catch( System.Security.SecurityException )
			{
			}

			// the sample is loaded (even one that wrote no value), and it is no real data
			flags= ( flags | DataFlags.b ) & ~( DataFlags.f | DataFlags.c );
		}

		#endregion
    
		#region IData methods

		SeriesAttributesCollection IData.GetSeriesAttributes()
		{
			return ambient.GetSeriesAttributes( this );
		}

		ILabelCollection IData.GetValuesLegend( bool forceCreate )
		{
			return ambient.GetValuesLegend( this, forceCreate );
		}

		int IData.GetPointIndex( int point )
		{
			// Loop mode is passed through to the buffer mapping.
			return GetStorageIndex( point, HasRealTimeLoop );
		}

		int IData.GetPointIndexFromOffset( int offset )
		{
			// While values are being added or a buffer exists, offsets are resolved by the
			// real-time settings.
			return ( realTime.AddingValues || HasRealTimeBuffer ) ? realTime.ResolveLogicalIndex( offset ) : offset;
		}

		/// <summary>
		/// Sums one point across all series, split by sign, with hidden and zero values counting as
		/// 0. Returns positive minus negative, the sum of magnitudes: values 3, -2 and hidden give
		/// 3 - (-2) = 5.
		/// </summary>
		double IData.GetPointTotal( int point, out double positive, out double negative )
		{
			double value;
			positive= negative= value= 0;
			for( int i= 0; i < series; ++i )
				if( ( value= ValueOrZero( ( ( IDataArray ) valuesY )[ i, point ] ) ) > 0 )
					positive+= value;
				else
					negative+= value;
			return positive - negative;
		}

		/// <summary>
		/// -1 covers every series. positive and negative are running totals across points, never
		/// reset per point. One series 2, -1, 3 gives sums 2, 3, 6, so it returns 6 with
		/// maxPositive 5 and minNegative -1.
		/// </summary>
		double IData.GetSeriesTotal( int seriesIndex, out double maxPositive, out double minNegative )
		{
			double value;
			double positive, negative, max= 0;

			int start, end;

			if( seriesIndex == -1 )
			{
				start= 0;
				end= series-1;
			}
			else
				end= start= seriesIndex;
			
			positive= negative= value= 0;
			maxPositive= minNegative= 0;
			for( int i= 0; i < points; ++i )
			{
				for( int j= start; j <= end; ++j )
					if( ( value= ValueOrZero( ( ( IDataArray ) valuesY )[ j, i ] ) ) > 0 )
						positive+= value;
					else
						negative+= value;

				double sum = positive-negative;
				maxPositive = Math.Max(maxPositive, positive);
				minNegative = Math.Min(minNegative, negative);
				max = Math.Max(max, sum);
			}
			return max;
		}

		/// <summary>
		/// Hidden if Y holds the sentinel, or if X values exist and X holds it.
		/// </summary>
		bool IData.IsHidden( int seriesIndex, int point )
		{
			if( IsHiddenValue( ( ( IDataArray ) valuesY )[ seriesIndex, point ] ) )
				return true;

			if( !valuesX.HasData )
				return false;

			return IsHiddenValue( ( ( IDataArray ) valuesX )[ seriesIndex, point ] );
		}

		void IData.SuspendUpdate()
		{
			// Each call needs a matching ResumeUpdate; repaints resume only when the count returns
			// to zero.
			suspendCount++;
		}

		void IData.ResumeUpdate()
		{
			suspendCount--;
		}

        /// <summary>
        /// Array write callback: marks the data loaded, real and changed, clears g and o, then
        /// sizes storage.
        /// </summary>
        void IDataEx.AdjustSize( IDataArrayEx array, int seriesIndex, int point )
		{
			flags|= DataFlags.b | DataFlags.c | DataFlags.i;
			flags&= ~( DataFlags.g | DataFlags.o );
			AdjustArraySize( array, seriesIndex, point );
		}

		/// <summary>
		/// A pending count change (d or e) sets capacity exactly to the counts, or to the real-time
		/// buffer size, and reallocates every array. A write past the counts without a buffer goes
		/// through GrowAllocation instead, which reallocates by itself, so the later reallocation
		/// is skipped. The written array is always sized, because ReallocateArrays skips arrays
		/// with no data.
		/// </summary>
		private void AdjustArraySize( IDataArrayEx array, int seriesIndex, int point )
		{
			bool reallocate= false, repaint= false;
			if( ( flags & ( DataFlags.d | DataFlags.e ) ) != 0 )
			{
				if( HasRealTimeBuffer )
					pointsAllocated= realTime.BufferSize;
				else
					pointsAllocated= points;
				seriesAllocated= series;
				flags|= DataFlags.j;
				flags&= ~( DataFlags.d | DataFlags.e );
				reallocate= true;
				repaint= true;
			}

			// With a real-time buffer, writes outside the counts never grow storage.
			if( !HasRealTimeBuffer && ( seriesIndex >= series || point >= points ) )
			{
				GrowAllocation( seriesIndex + 1, point + 1 );
				reallocate= false;
				repaint= true;
			}

			array.SetSize( seriesAllocated, pointsAllocated, InitializeHidden );

			if( reallocate )
				ReallocateArrays();
			if( repaint )
				RequestRepaint( RepaintFlags.Axes | RepaintFlags.Data | RepaintFlags.Recalculate );
			// Any size adjustment while compacted schedules a new compaction.
			if( compactedBy != 0 )
				compactPending= true;
        }

        /// <summary>
        /// Asks the ambient whether the new value needs an axis refit. If so, h makes CommitChanges
        /// call AdjustAxesScale, and a recalculating repaint is requested.
        /// </summary>
        void IDataEx.FitNewValue( int seriesIndex, int point, bool isX, double value )
		{
			if( suspendCount != 0 )
				return;

			AxisX axisX;
			AxisY axisY;
			ambient.GetSeriesAxes( seriesIndex, out axisX, out axisY );

			Axis axis;
			if( isX )
				axis= axisX;
			else
				axis= axisY;

			if( ambient.FitNewValue( axis, seriesIndex, point, value ) )
			{
				flags|= DataFlags.h;
				RequestRepaint( RepaintFlags.Axes | RepaintFlags.Data | RepaintFlags.Recalculate );
			}
			else
				RequestRepaint( RepaintFlags.Axes | RepaintFlags.Data );
		}

		int IData.RealTimeDataOffset { get { return realTime.DataOffset; } }
		int IData.RealTimeLabelOffset { get { return realTime.LabelOffset; } }
		int IData.RealTimeHeadPosition { get { return realTime.BufferHead; } }

		void IDataEx.RandomIfNeeded( RandomFlags randomFlags )
		{
			// With b or f set, reloads only when c is clear and g is set, that is, sample data
			// with a randomize request pending.
			if( ( flags & ( DataFlags.b | DataFlags.f ) ) != 0 )
			{
				if( ( flags & DataFlags.c ) != 0 )
					return;
				if( ( flags & DataFlags.g ) == 0 )
					return;
			}
			flags&= ~DataFlags.g;
			flags|= DataFlags.b;
			// Pending random flags are discarded, not passed to LoadData.
			pendingRandomFlags= RandomFlags.None;

			LoadData( series, points );
		}
        
		void IDataEx.ReorderSeries( int[] order )
		{
			// All three arrays are reordered the same way so their series stay aligned.
			valuesY.ReorderSeries( order );
			valuesX.ReorderSeries( order );
			valuesYFrom.ReorderSeries( order );
        }

		void IDataEx.ShiftData( int count )
		{
			valuesY.ShiftData( count );
			valuesX.ShiftData( count );
			valuesYFrom.ShiftData( count );
        }

		IDataEx IDataEx.CompactedData
		{
			get
			{
				return compactedData;
			}
		}
		#endregion

		#region public data accessing

        /// <summary>
		/// Gets or sets the number of series.
		/// </summary>
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable(false)]
		public int Series
		{
			get
			{
				return series;
			}
			set
			{
				// Only the count is recorded. Through d, storage is resized at the next
				// CommitChanges or array write. Any assignment, even with an equal value, sets c.
				if( series != value )
				{
					series= value;
					flags|= DataFlags.d| DataFlags.i;
					RequestRepaint( RepaintFlags.Data | RepaintFlags.Recalculate );
				}
				flags|= DataFlags.c;
			}
		}

		/// <summary>
		/// Gets or sets the number of points.
		/// </summary>
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable(false)]
        public int Points
		{
			get
			{
				return points;
			}
			set
			{
				// Same as Series: e defers the resize, and any assignment sets c.
				if( points != value )
				{
					points= value;
					flags|= DataFlags.e| DataFlags.i;
					RequestRepaint( RepaintFlags.Data | RepaintFlags.Recalculate );
				}
				flags|= DataFlags.c;
			}
		}

        /// <summary>
        /// Gets access to Y values.
        /// </summary>
		[Browsable(false)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public IDataArray Y
		{
			get
			{
				return valuesY;
			}
		}

        /// <summary>
        /// Gets access to X values.
        /// </summary>
		[Browsable(false)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public IDataArray X
		{
			get
			{
				return valuesX;
			}
		}

        /// <summary>
        /// Gets access to YFrom values.
        /// </summary>
		[Browsable(false)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public IDataArray YFrom
		{
			get
			{
				return valuesYFrom;
			}
		}

        /// <summary>
        /// Represents data samples for each of the series.
        /// </summary>
		[Browsable(false)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public double this[ int series, int point ]
		{
			get
			{
				return ( (IDataArray) Y )[ series, point ];
			}
			set
			{
				((IDataArray) Y)[ series, point ] = value;
			}
		}

        /// <summary>
        /// Provides read-only access to the values legend.
        /// </summary>
        /// <remarks>
        /// This collection of strings contains legend item for each point in data values.
        /// </remarks>
		[Browsable(false)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public LabelCollection Labels
		{
			get
			{
                return (LabelCollection)ambient.GetValuesLegend( this, false );
			}
		}

		/// <summary>
		/// Passed to every array resize; changing it affects only later resizes.
		/// </summary>
		[Browsable(false)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public bool InitializeHidden
		{
			get
			{
				return ( flags & DataFlags.k ) != 0;
			}
			set
			{
				if( value )
					flags|= DataFlags.k;
				else
					flags&= ~DataFlags.k;
			}
		}

		[Browsable(false)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public bool InterpolateHidden
		{
			get
			{
				return ( flags & DataFlags.m ) != 0;
			}
			set
			{
				if( value )
					flags|= DataFlags.m;
				else
					flags&= ~DataFlags.m;
				RequestRepaint( RepaintFlags.Data );
			}
		}


		/// <summary>
		/// Chooses doubling growth over step rounding in GrowAllocation.
		/// </summary>
		[Browsable(false)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public bool AggressiveAllocation
		{
			get
			{
				return ( flags & DataFlags.l ) != 0;
			}
			set
			{
				if( value )
					flags|= DataFlags.l;
				else
					flags&= ~DataFlags.l;
			}
		}

		[Browsable(false)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public bool Compacted
		{
			get
			{
				return ( compactedBy != 0 );
			}
		}

		[Browsable(false)]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public double CompactedBy
		{
			get
			{
				return compactedBy;
			}
			// Nothing is compacted here; the next CommitChanges calls Compact, and a value of 0
			// undoes compaction there.
			set
			{
				compactedBy= value;
				compactPending= true;
				flags|= DataFlags.i;
				RequestRepaint( RepaintFlags.Data| RepaintFlags.Recalculate | RepaintFlags.UpdateLegend );
			}
		}

        /// <summary>
		/// Commits changes that have or will be made to the member variables.
		/// </summary>
		/// <returns>true if changes have been committed; false if there was nothing to commit</returns>
		public bool CommitChanges()
		{
			// Nothing happens unless i was set by a change since the last commit.
			if( ( flags & DataFlags.i ) == 0 )
				return false;

			// A pending compaction takes the place of the rest of the commit; i, h and j stay set.
			if( compactPending )
			{
				Compact( compactedBy );
				return true;
			}

            // Pending count changes are applied as a write at the last cell. AdjustArraySize
            // clears d and e, and growth or reallocation sets j.
            if( ( flags & ( DataFlags.d | DataFlags.e ) ) != 0 )
				AdjustArraySize( valuesY, series - 1, points - 1 );

            // Read after the size adjustment so that its j bit counts.
            bool
                sizeChanged= ( flags & ( DataFlags.d | DataFlags.e | DataFlags.j ) ) != 0,
                fitChanged= ( flags & DataFlags.h ) != 0;

			flags&= ~( DataFlags.i | DataFlags.h | DataFlags.j );

			if( sizeChanged )
			{
				ambient.DataSizeChanged( this );
				// Trims spare capacity left by growth once the ambient has been told of the size
				// change.
				ShrinkAllocation();
			}

			if( fitChanged )
				ambient.AdjustAxesScale();

			// Every commit that reaches this point notifies the ambient.
			ambient.DataChanged( this );
			return true;
		}

		
		/// <summary>
		/// Compacts numerical data, case they contain too many values.
		/// </summary>
		/// <param name="step">Distance between averaged points. Zero restores the original values.</param>
		public void Compact( double step )
		{
			// On the source instance, builds and links a compacted clone, runs Compact on it
			// (which takes the second branch) and installs it on the ambient. On the clone, it
			// walks X-axis tick positions twice: first to count the target points, then to fill
			// them.
			if( step == 0 )
			{
				UndoCompact();
				return;
			}

			( ( IDataEx ) this ).RandomIfNeeded( RandomFlags.None );
		    compactedBy= step;
		    compactPending= false;

			if( sourceData == null )
			{
				ambient.UpdateScaleInfo( null, false, Rectangle.Empty );
				compactedData= CloneForCompaction();
				compactedData.sourceData= this;
				compactedData.Compact( step );

				ambient.SetData( compactedData );
				ambient.DataChanged( this );
				return;
			}

			int sourcePoints= sourceData.Points;
			Axis axisX= ambient.GlobalAttributes.axisX;

			// Starts at series 0's first X value, or else at the X axis minimum; a minimum of
			// double.MaxValue falls back to 0.
			double start= sourceData.valuesX.HasData ? ( ( IDataArray ) sourceData.valuesX )[ 0, 0 ] : axisX.Min;
			if( start == double.MaxValue )
				start= 0;

			// The scan spans one axis unit per source point.
			double end= start + sourcePoints;
			bool tick= false;
			double offset= 0;
			AxisLabelFormatter formatter= axisX.CreateScaleData( Ambient.ScaleInfo, sourceData );
			double passingStep= formatter.NextTickPosition( start, start, step, ref tick );
			int pointCnt= 0;
			double passingNext= start;
			int sourceIndex= 0;
			// First pass: each positive tick width advances the source index by that many whole
			// points. If every width resolves to 3 with 10 source points, the index goes 3, 6, 9
			// and stops, giving 3 target points.
			while( sourceIndex < sourcePoints - 1 )
			{
				if( passingStep > 0 )
				{
					sourceIndex+= ( int ) passingStep;
					passingNext+= passingStep;
					pointCnt++;
				}
				passingStep= formatter.ResolveTickOffset( passingNext, end, out tick, out tick, ref offset );
			}

			// Restarts the tick sequence for the fill pass.
			passingNext= start;
			int current= 0;
			passingStep= formatter.NextTickPosition( start, start, step, ref tick );

			// Target counts go through the setters, so d, e and c are set on this copy.
			Series= sourceData.Series;
			Points= pointCnt;

			bool hasX= sourceData.valuesX.HasData;
			// The X axis offset holds the step while X values exist; UndoCompact resets it to 0.
			if( hasX )
				axisX.SetOffset( step );

			CompactFormulaHandler formulaX= sourceData.valuesX.CompactFormula;
			CompactFormulaHandler formulaY= sourceData.valuesY.CompactFormula;

			int target= 0;
			while( target < pointCnt )
			{
				if( passingStep > 0 )
				{
					int first= current;
					passingNext+= passingStep;

					for( int seriesIndex= 0; seriesIndex < series; ++seriesIndex )
					{
						// Each series reduces the same window, so current ends at first plus
						// width.
						current= first;
						int width= ( int ) passingStep;

						// Inclusive source range for the formula, clamped to the last source
						// point. With width 3 and no X values: [0,2], [3,5], [6,8]. With X values:
						// [0,3], [4,6], [7,9].
						int from= current;
						if( hasX && from > 0 )
							from++;

						int to= current + width;
						if( !hasX )
							to--;
						to= Math.Min( to, sourcePoints - 1 );

						( ( IDataArray ) valuesY )[ seriesIndex, target ]= formulaY( sourceData.Y, seriesIndex, from, to );

						// A shared X array is written only for series 0.
						if( hasX && ( seriesIndex == 0 || !valuesX.Shared ) )
							( ( IDataArray ) valuesX )[ seriesIndex, target ]= formulaX( sourceData.X, seriesIndex, from, to );

						current+= width;
					}
					target++;
				}
				passingStep= formatter.ResolveTickOffset( passingNext, end, out tick, out tick, ref offset );
			}

            RequestRepaint( RepaintFlags.All );
		}

		/// <summary>
		/// Performs the opposite opration to Compact command. Restores to original source values with all changes made in the meantime.
		/// </summary>
		public void UndoCompact()
		{
			// Reinstalls this instance on the ambient; compactedData keeps its reference.
			ambient.SetData( this );
			compactPending= false;
			compactedBy= 0;
			ambient.GlobalAttributes.axisX.SetOffset( 0 );
			ambient.DataChanged( this );
            RequestRepaint( RepaintFlags.All );
		}

        /// <summary>
        /// Recalculates the Min/Max scales.
        /// </summary>
        public void RecalculateScale()
        {
            // Accumulated-scale galleries set Y from GetSeriesTotal over all series. 100% stacking
            // fixes Y at 0..100, or 0..1 with percentage labels, extended to the negative bound
            // when Min is already below zero. Any other case resets the scales and expands them
            // point by point.
            if (!valuesY.HasData)
                return;

            if ((ambient.ScaleInfo.m_dwTypeProp & GalleryProp.AcumScale) != 0)
            {
                Axis axis = ambient.GlobalAttributes.axisY;
                if (axis.AutoScale)
                {
                    double max, min;
                    ((IData)this).GetSeriesTotal(-1, out max, out min);
                    axis.Min = min;
                    axis.Max = max;
                    axis.AutoScale = true;
                }
                return;
            }

            Stacked calc;
            if( ( ambient.GlobalAttributes.typeProp & GalleryProp.Stacked ) != 0 )
                calc = ambient.GlobalAttributes.stacked;
            else
                calc = Stacked.No;

            if (calc == Stacked.Stacked100)
            {
                Axis axis = ambient.GlobalAttributes.axisY;
                if (axis.AutoScale)
                {
                    double max = axis.LabelsFormat.Format == AxisFormat.Percentage ? 1 : 100;
                    axis.Min = axis.Min < 0 ? -max : 0;
                    axis.Max = max;
                    axis.AutoScale = true;
                }
                return;
            }

            ambient.ResetAxesScale();

            // Sums are kept per axis and restarted at each point. Stacked series keep separate
            // positive and negative sums, so stacked values 4, -1 and 3 on one axis expand it to
            // 4, -1 and 7.
            Dictionary<AxisY, AxisTotals> totals= new Dictionary<AxisY, AxisTotals>();
            for (int i1 = 0; i1 < points; ++i1)
            {
                totals.Clear();

                for (int i2 = 0; i2 < series; i2++)
                {
                    if (!ambient.IsSeriesVisible(i2))
                        continue;
                    AxisX axisX;
                    AxisY axisY;
                    ambient.GetSeriesAxes(i2, out axisX, out axisY);

                    double value= ((IDataArray)valuesY)[i2, i1];

                    if (axisY.AutoScale && !IsHiddenValue(value))
                    {
                        AxisTotals total;
                        if (ambient.IsSeriesStacked(i2))
                        {
                            totals.TryGetValue(axisY, out total);
                            if (total == null)
                            {
                                total = new AxisTotals();
                                totals[axisY] = total;
                            }

                            if (value >= 0)
                            {
                                total.PositiveSum += value;
                                axisY.ExpandRange(total.PositiveSum);
                            }
                            else
                            {
                                total.NegativeSum += value;
                                axisY.ExpandRange(total.NegativeSum);
                            }
                        }
                        else
                        {
                            // A non-stacked series starts a fresh entry and expands only by its
                            // own value and its YFrom value.
                            totals[axisY] = total = new AxisTotals();
                            if (value >= 0)
                                total.PositiveSum = value;
                            else
                                total.NegativeSum = value;

                            axisY.ExpandRange(value);
                            if (valuesYFrom.HasData)
                                axisY.ExpandRange(((IDataArray)valuesYFrom)[i2, i1]);
                        }
                    }

                    // X is expanded for every visible series, whatever the Y axis autoscale and
                    // hidden state.
                    if (valuesX.HasData)
                        axisX.ExpandRange(((IDataArray)valuesX)[i2, i1]);
                }
            }
            ambient.AdjustAxesScale();
        }

        /// <summary>
        /// Per-axis stacked sums for a single point.
        /// </summary>
        private class AxisTotals
        {
            public double NegativeSum;
            public double PositiveSum;
        }
		
		/// <summary>
		/// Clears out point values in all series.
		/// </summary>
		public void Clear()
		{
			// f with b cleared keeps RandomIfNeeded from refilling sample data unless c is clear
			// and a randomize request is pending.
			flags|= DataFlags.f;
			valuesY.Clear();
			valuesX.Clear();
			valuesYFrom.Clear();
			realTime.ResetBuffer();
			// Capacities stay as they are; only the counts reset.
			series= points= 0;
			flags&= ~DataFlags.b;
			ambient.ResetAxesScale();
			// Calls the ambient directly, so this repaint is sent even while updates are
			// suspended.
			ambient.Repaint( RepaintFlags.AllocationFlags );			
		}

        /// <summary>
        /// Removes data for given series from DataValues.
        /// </summary>
        public void RemoveSeries(int seriesIndex)
        {
            if (seriesIndex >= series)
                throw new ArgumentOutOfRangeException("seriesIndex");

            // The count is decremented before the arrays and the ambient drop the series.
            series--;

            valuesY.RemoveSeries(seriesIndex);
            valuesX.RemoveSeries(seriesIndex);
            valuesYFrom.RemoveSeries(seriesIndex);
            ambient.RemoveSeriesAttributes(seriesIndex);
			ambient.Repaint( RepaintFlags.Axes | RepaintFlags.Data | RepaintFlags.AllocationFlags );
        }
        
		#endregion
	}
}
