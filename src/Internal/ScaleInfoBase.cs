using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Scale and layout state of the chart: the data being painted, the plot and control bounds,
	/// the pixel frame the axes map their values into and the 3D depth values.
	/// </summary>
	public class ScaleInfoBase
	{
		const int LogicalDpi = 96;
		static int screenDpi;

		Chart m_chart;

		public IData m_data;
		public object m_dataRaw;
		public GalleryProp m_dwTypeProp;
		public ScaleFlags m_flags;
		public RepaintFlags m_pendingUpdates;
		public UsedMargins m_usedMargins;
		public IEngine3D m_engine3D;

		// Orientation and data
		public bool m_bHorizontal;
		public bool m_bUseXData;
		public bool m_rotatedView;
		public bool m_multiStacked;
		public int m_dpi;		// pixels per inch of the device painted

		// Series and points
		public int m_seriesCount;
		public int m_visibleSeriesCount;
		public int m_firstSeries;
		public int m_lastSeries;
		public int m_seriesSign;
		public int m_pointCount;
		public int m_firstPoint;
		public int m_lastPoint;
		public int m_pointSign;
		public int m_nNumMark;
		public int m_nScrollPos;
		public int m_nRemainder;
		public int m_nSideBySide;
		public int m_nDepth;
		public PaintMarkFlags[] m_paintFlags;
		public PaneScaleInfo[] m_paneInfo;

		// Bounds and pixel frame
		public RECT m_rcControl;
		public RECT m_rcChart;
		public int m_minXPix;
		public int m_maxXPix;
		public int m_minYPix;
		public int m_maxYPix;
		public int m_xSign;
		public int m_ySign;
		public int m_xyDist;

		// 3D
		public double m_wallWidth;
		public int m_x3DSig;
		public int m_xWall;
		public int m_zDesp;
		public int m_zMax;
		public int m_zSig;
		public int m_zWall;

		public ScaleInfoBase(Chart chart)
		{
			m_chart = chart;
			m_dpi = ScreenDpi;
			m_xSign = 1;
			m_ySign = -1;
			m_seriesSign = 1;
			m_pointSign = 1;
			// one slot until the first layout (the legend may paint its markers before the plot area)
			m_nDepth = 1;
			m_nSideBySide = 1;
			m_x3DSig = 1;
			m_zSig = 1;
			m_wallWidth = 4;
			m_pendingUpdates = RepaintFlags.Layout;
		}

		#region Device units

		/// <summary>
		/// Resolution (dots per inch) of the screen; 96 when it cannot be read.
		/// </summary>
		public static int ScreenDpi
		{
			get
			{
				if (screenDpi == 0)
				{
					int dpi = LogicalDpi;
					try
					{
						using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
							dpi = (int)Math.Round(g.DpiX);
					}
					catch (Exception)
					{
						// no display (service, headless): keep the logical resolution
					}
					screenDpi = dpi > 0 ? dpi : LogicalDpi;
				}
				return screenDpi;
			}
		}

		/// <summary>
		/// Converts a size in logical units (1/96 inch) into screen pixels.
		/// </summary>
		public static int LogicalToScreen(int value)
		{
			return ChartHelpers.MulDiv(value, ScreenDpi, LogicalDpi);
		}

		/// <summary>
		/// Converts a size in logical units (1/96 inch) into pixels of the device being painted
		/// (the screen, or the printer while printing), whose resolution is <see cref="m_dpi"/>.
		/// </summary>
		public int LogicalToPhysical(double value)
		{
			return (int)Math.Round(value * m_dpi / LogicalDpi, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// Horizontal resolution of the device painted (pixels per inch), as the paint extensions receive it.
		/// </summary>
		public int m_nLogX
		{
			get { return m_dpi; }
		}

		/// <summary>
		/// Vertical resolution of the device painted (pixels per inch), as the paint extensions receive it.
		/// </summary>
		public int m_nLogY
		{
			get { return m_dpi; }
		}

		#endregion

		#region State

		public bool IsPrinting
		{
			get { return (m_flags & ScaleFlags.Print) != 0; }
		}

		public bool HasFloor
		{
			get { return (m_flags & ScaleFlags.Floor) != 0; }
		}

		public bool EvenSpacing
		{
			get { return (m_flags & ScaleFlags.EvenSpacing) != 0; }
		}

		public bool UseXData
		{
			get { return m_bUseXData; }
		}

		public bool IsStyle(ChartStyles style)
		{
			return m_chart != null && m_chart.HasChartStyle(style);
		}

		public bool IsFlag(AttributesFlags flag)
		{
			AttributesBase attributes = m_chart != null ? ((IAmbient)m_chart).GlobalAttributes : null;
			return attributes != null && attributes.IsFlag(flag);
		}

		public bool IsChangeAllowed(AllowChanges change)
		{
			return m_chart != null && m_chart.IsChangeAllowed(change);
		}

		#endregion

		#region Layout

		/// <summary>
		/// The data of the chart was replaced (read from a file): show it from its first point and lay the chart out again.
		/// </summary>
		public void k()
		{
			m_nScrollPos = 0;
			m_pendingUpdates |= RepaintFlags.Layout;
		}

		/// <summary>
		/// Starts a new layout pass: the axes report again the margins they use.
		/// </summary>
		public void PrepareLayout()
		{
			m_usedMargins = (UsedMargins)0;
		}

		/// <summary>
		/// Sets the control and plot bounds and the pixel frame the axes map into:
		/// X grows to the right from the left side, Y grows up from the bottom side;
		/// in a horizontal chart X grows up from the bottom side and Y to the right from the left side.
		/// </summary>
		public void SetBounds(Rectangle rcControl, Rectangle rcChart)
		{
			m_rcControl = new RECT(rcControl.Left, rcControl.Top, rcControl.Right, rcControl.Bottom);
			m_rcChart = new RECT(rcChart.Left, rcChart.Top, rcChart.Right, rcChart.Bottom);
			m_minXPix = m_bHorizontal ? rcChart.Bottom : rcChart.Left;
			m_maxXPix = m_bHorizontal ? rcChart.Top : rcChart.Right;
			m_xSign = m_bHorizontal ? -1 : 1;
			m_minYPix = m_bHorizontal ? rcChart.Left : rcChart.Bottom;
			m_maxYPix = m_bHorizontal ? rcChart.Right : rcChart.Top;
			m_ySign = m_bHorizontal ? 1 : -1;
			SetPointDistance();
			// the chart laid out is the one painted next on this thread: its labels go to its events
			if (m_chart != null)
				LabelEventDispatcher.Current = m_chart;
		}

		/// <summary>
		/// Margins around the plot area: left, top, right and bottom; then the whole control (titles that are not
		/// for the plot area only span it) and the plot area (where the embedded scroll bars go).
		/// </summary>
		public Rectangle[] GetMarginsArray()
		{
			RECT control = m_rcControl;
			RECT chart = m_rcChart;
			return new Rectangle[]
			{
				Rectangle.FromLTRB(control.left, chart.top, chart.left, chart.bottom),
				Rectangle.FromLTRB(chart.left, control.top, chart.right, chart.top),
				Rectangle.FromLTRB(chart.right, chart.top, control.right, chart.bottom),
				Rectangle.FromLTRB(chart.left, chart.bottom, chart.right, control.bottom),
				Rectangle.FromLTRB(control.left, control.top, control.right, control.bottom),
				Rectangle.FromLTRB(chart.left, chart.top, chart.right, chart.bottom)
			};
		}

		/// <summary>
		/// Scrolls the visible points so that <paramref name="position"/> (kept inside the data) is the first one shown.
		/// </summary>
		public void ScrollDataTo(int position)
		{
			int max = Math.Max(m_pointCount - 1, 0);
			if (position > max)
				position = max;
			if (position < 0)
				position = 0;
			if (position != m_nScrollPos)
			{
				m_nScrollPos = position;
				m_pendingUpdates |= RepaintFlags.Redraw;
			}
		}

		/// <summary>
		/// Sets the number of points in view (<see cref="m_nNumMark"/>) from the view of the X axis, whose layout scrolled
		/// the data to the first point in view: while the axis shows only part of its scale (zoomed or scrolled), the points
		/// in that part, otherwise (or when the points stand at their X values) all the points after the scroll position.
		/// Then the distance between the points over the plot area follows.
		/// </summary>
		public void SetVisiblePoints(Axis axisX)
		{
			int count = Math.Max(m_pointCount - m_nScrollPos, 0);
			if (!m_bUseXData && axisX != null)
			{
				double min, max;
				axisX.GetOrderedRange(out min, out max, true);
				double view = GeometryHelper.CeilingWithTolerance(max - min);
				if (view > 0 && max - min < Math.Abs(axisX.ValidatedMax - axisX.ValidatedMin) && view < count)
					count = (int)view;
			}
			m_nNumMark = count;
			SetPointDistance();
		}

		void SetPointDistance()
		{
			int length = m_bHorizontal ? m_rcChart.Height : m_rcChart.Width;
			m_xyDist = m_nNumMark > 0 ? length / m_nNumMark : 0;
			m_nRemainder = m_nNumMark > 0 ? length % m_nNumMark : 0;
		}

		#endregion
	}
}
