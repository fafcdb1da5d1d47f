using System;
using System.ComponentModel;

using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Designer;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Array of data values.
	/// </summary>
	/// <remarks>
	/// <para>
	/// <see cref="DataArray"/> objects store data directly in the <b>Chart</b> object or 
	/// maintain a reference to the external data. Each value is associated with some series and point.
	/// Use the <see cref="DataArray"/> indexing syntax to access the values, as follows:
	/// </para>
	/// <para>
	/// double value = chart.Data.Y[series][point];
	/// </para>
	/// <para>
	/// You can store a data reference to the external data source using the <see cref="DataSource"/> property.
	/// </para>
	/// <para>
	/// Usually there is no need to create <see cref="DataArray"/> objects in your code. However you can access
	/// the data through the methods available in this type.
	/// </para>
	/// </remarks>
	/// <example>
	/// <para>This sample demonstrates how to populate chart contents with data values:</para>
	/// <code>
	/// chart.Data.X[0][0] = 0;
	/// chart.Data.Y[0][0] = 5;
	/// chart.Data.X[0][1] = 4;
	/// chart.Data.Y[0][1] = 3;
	/// chart.Data.X[0][2] = 15;
	/// chart.Data.Y[0][2] = 15;
	/// </code>
	/// </example>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class DataArray : IDataArrayEx, IPersistable
	{
		IDataEx m_data;

		double[][] m_values;

		bool m_XValue;
		CompactFormulaHandler m_CompactFormula;
		int m_seriesCount, m_pointCount;
		bool m_sharedSeries;

		/// <summary>
		/// Constructor
		/// </summary>
		public DataArray()
		{
			m_CompactFormula = CompactFormulas.Last;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="data"></param>
		/// <param name="isXValue"></param>
		protected internal DataArray(IDataEx data, bool isXValue) : this()
		{
			m_data = data;
			m_XValue = isXValue;
			m_sharedSeries = m_XValue;
		 }

		#region IPersistable Members

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			m_values = (double[][])persist.Serialize("Data", m_values, null, ObjFlags.NoNull);

			persist.Serialize("IsXValue", ref m_XValue, false);
			persist.Serialize("Shared", ref m_sharedSeries, false);
			if (!saving)
			{
				if (m_values != null && m_values.Length > 0)
				{
					m_seriesCount = m_values.Length;
					m_pointCount = m_values[0].Length;
				}
				else
				{
					m_pointCount = m_seriesCount = 0;
				}
			}
		}

		#endregion

		#region IDataArrayEx Members

		/// <summary>
		/// Sets the number of series and the number of points per series in this array
		/// </summary>
		/// <param name="seriesCount">The number of series in this array</param>
		/// <param name="pointCount">The number of point per series in this array</param>
		/// <param name="allocHidden">Specifies wether to allocate the cell or hide it</param>
		public void SetSize(int seriesCount, int pointCount, bool allocHidden)
		{
			if (m_sharedSeries)
				seriesCount = 1;
			if (seriesCount == m_seriesCount && pointCount == m_pointCount)
				return;

			double[][] oldData = m_values;
			m_values = new double[seriesCount][];
			int keptSeries = 0, keptPoints = 0;
			if (oldData != null)
			{
				keptSeries = Math.Min(seriesCount, m_seriesCount);
				keptPoints = Math.Min(pointCount, m_pointCount);
				if (pointCount == m_pointCount)
				{
					for (int s = 0; s < keptSeries; s++)
						m_values[s] = oldData[s];
				}
				else
				{
					for (int s = 0; s < keptSeries; s++)
					{
						m_values[s] = new double[pointCount];
						for (int r = 0; r < keptPoints; r++)
							m_values[s][r] = oldData[s][r];
						if (allocHidden)
						{
							for (int r = keptPoints; r < pointCount; r++)
								m_values[s][r] = 1e108;
						}
					}
				}
			}
			for (int s = keptSeries; s < seriesCount; s++)
			{
				m_values[s] = new double[pointCount];
				if (allocHidden)
				{
					for (int r = 0; r < pointCount; r++)
						m_values[s][r] = 1e108;
				}
			}
			m_seriesCount = seriesCount;
			m_pointCount = pointCount;
		}

		void IDataArrayEx.ReorderSeries(int[] order)
		{
            if (m_values != null)
            {
                if (!m_sharedSeries)
                {
                    double[][] oldData = m_values;
                    m_values = new double[m_seriesCount][];

                    for (int si = 0; si < m_seriesCount; ++si)
                        m_values[si] = oldData[order[si]];
                }
            }
        }

		void IDataArrayEx.RemoveSeries(int series)
		{
            if (series < m_seriesCount)
            {
                double[][] oldData = m_values;
                m_values = new double[m_seriesCount - 1][];
                int newIndex = 0;

                for (; newIndex < series; ++newIndex)
                    m_values[newIndex] = oldData[newIndex];

                for (int si = series + 1; si < m_seriesCount; ++si, ++newIndex)
                    m_values[newIndex] = oldData[si];

                m_seriesCount--;
            }
		}

		IDataEx IDataArrayEx.Data
		{
			get { return m_data; }
			set { m_data = value; }
		}

		/// <summary>
		/// Shifts the array values by the offset value
		/// </summary>
		/// <param name="offset"></param>
		void IDataArrayEx.ShiftData(int offset)
		{
			int pointCount = m_data.Points;
			if (m_values != null)
			{
				for (int s = 0; s < m_seriesCount; s++)
				{
					for (int r = pointCount - 1; r >= offset; r--)
						m_values[s][r] = m_values[s][r - offset];
				}
			}
		}

		#endregion

		/// <summary>
		/// Accesses one data value by series and point index.
		/// </summary>
		public double this[int series, int point]
		{
			get
			{
				if (m_values == null)
				{
					throw new ArgumentOutOfRangeException("series");
				}
				if (m_sharedSeries)
				{
					series = 0;
				}
				if (series >= m_seriesCount || point >= m_pointCount)
				{
					return 1e108;
				}
				return m_values[series][m_data.GetPointIndex(point)];
			}
			set 
			{
				if ( series > 0 )
				{
					m_sharedSeries = false;
				}

				point = m_data.GetPointIndexFromOffset(point);
			
				m_data.AdjustSize(this, series, point);
				if (m_values != null)
				{
					m_values[series][point] = (double)value;
				}
				else
				{
					m_data.FitNewValue(series, point, m_XValue, value);
				}
			}
		}

		/// <summary>
		/// Accesses one data value by point index.
		/// </summary>
		public double this[int point]
		{
			get { return this[0, point]; }
			set { this[0, point] = value; }
		}

		/// <summary>
		/// Clears the contents of the object.
		/// </summary>
		/// <remarks>
		/// For arrays associated with the external data the method removes 
		/// the link to external data and you will lose all the values of the array.
		/// </remarks>
		public void Clear()
		{
			m_values = null;
			m_seriesCount = m_pointCount = 0;
		}

		/// <summary>
		/// Indicates whether this array has some data.
		/// </summary>
		public bool HasData
		{
			get { return m_values != null; }
		}

		/// <summary>
		/// Method used to calculate values for new series or points.
		/// </summary>
		/// <example>
		/// <para>This sample demonstrates how to set the custom compact formula:</para>
		/// <code>
		///	chart.Data.Y.CompactFormula = new CompactFormulaHandler(NewValue);
		///	
		///	double NewValue(int series, int point)
		///	{
		///	  return 5 * (series + 1) + point;
		///	}
		/// </code>
		/// </example>

		public CompactFormulaHandler CompactFormula
		{
			get { return m_CompactFormula; }
			set { m_CompactFormula = value; }
		}


		/// <summary>
		/// indicates wether this array will be reused by all series
		/// </summary>
		public bool Shared
		{
			get { return m_sharedSeries; }
			set 
			{ 
				m_sharedSeries = value;
				if (value && m_values != null)
					SetSize(1, m_pointCount, true);
			}
		}
	};
}
