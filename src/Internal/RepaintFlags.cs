namespace DravoTec.WinForms.Internal
{
	using System;

	/// <summary>
	/// What changed in the chart and must be recalculated or repainted.
	/// </summary>
	/// <remarks>
	/// The low bits are fixed by the code: the four margins (1 &lt;&lt; DockArea, the same as UsedMargins), the
	/// constants of Chart.2.cs (resize 0x10, plot 0x20, data grid 0x100, legend 0x200, tool bar 0x400, menu bar 0x800,
	/// layout 0x1000, control 0x2000, designer 0xF0000, bars 0x100000, deferred 0x4000000), the clear-scale flag of
	/// AxisTabPage (0x200000) and the literal values of GlobalAttributes, Axis and Grids. Several names of the code
	/// stand for the same change and share a value. Names that are not tested alone are combinations of the bits the
	/// chart acts on (ApplyRepaintFlags and AccumulateRepaint), so that each change leads to a repaint.
	/// </remarks>
	[Flags]
	public enum RepaintFlags : long
	{
		None = 0,
		NoRepaint = None,

		// Margins (1 << DockArea)
		Left = 0x1,
		Top = 0x2,
		Right = 0x4,
		Bottom = 0x8,
		LeftMargin = Left,
		TopMargin = Top,
		RightMargin = Right,
		BottomMargin = Bottom,
		MarginLeft = Left,
		MarginTop = Top,
		MarginRight = Right,
		MarginBottom = Bottom,
		BarAll = Left | Top | Right | Bottom,
		RepaintAreaMargins = BarAll,

		// Size of the chart changed
		Size = 0x10,
		ForceChangeSize = Size,

		// Plot area must be painted again
		InvalidatePlotArea = 0x20,
		Invalidate = InvalidatePlotArea,
		PlotArea = InvalidatePlotArea,
		Redraw = InvalidatePlotArea,
		Paint = InvalidatePlotArea,
		Repaint = InvalidatePlotArea,
		RepaintArea = InvalidatePlotArea,
		RepaintAreaPlot = InvalidatePlotArea,
		RepaintGrid = InvalidatePlotArea,
		InvalidateGallery = InvalidatePlotArea,
		InvalidateNoErase = InvalidatePlotArea,
		PREPAINT = InvalidatePlotArea,
		REFRESH = InvalidatePlotArea,
		Gp = InvalidatePlotArea,
		Tp = InvalidatePlotArea,

		// Layout inside the chart (margins, labels, panes)
		SoftLayout = 0x40,
		HardLayout = 0x80,
		MarginChanged = SoftLayout,
		RecalcLayout = SoftLayout,
		RECALCLAYOUT = SoftLayout,
		RelayoutGallery = SoftLayout,
		AffectsLayoutBounds = SoftLayout,
		Aspect = SoftLayout,
		ShapesLayoutChanged = SoftLayout,
		Cp = SoftLayout,
		AffectsAxesWidthAdjustment = HardLayout,
		PANELAYOUT = HardLayout,
		PanesInfo = HardLayout,
		LayoutInfo = HardLayout,

		// Docked bars
		DataGrid = 0x100,
		Legend = 0x200,
		LegendBox = Legend,
		LegendChange = Legend,
		LegendItems = Legend,
		LegendStyle = Legend,
		LegendVisibility = Legend,
		LegendNeedsUpdate = Legend,
		UpdateLegend = Legend,
		CustomLegendItems = Legend,
		DataLegends = Legend,
		ToolBar = 0x400,

		// Layout of the frame (bars and chart surface)
		Layout = 0x1000,
		Frame = Layout,

		// Whole control must be painted again
		InvalidateControl = 0x2000,
		Control = InvalidateControl,
		Controls = InvalidateControl,
		ControlsOnly = InvalidateControl,

		// Data values
		SoftData = 0x4000,
		Data = SoftData,
		DataChanged = SoftData,
		DataUpdated = SoftData,
		UpdateData = SoftData,
		PARSEDATA = SoftData,
		ShiftData = SoftData,
		DamageData = SoftData,
		PrepareSeries = SoftData,
		Recalc = SoftData,
		Recalculate = SoftData,
		PrepareCalc = SoftData,
		PrepareFormulas = SoftData,
		PrepareSurfaces = SoftData,
		AnnotationCalc = SoftData,
		HardData = 0x400000,
		AllocationFlags = HardData,

		// Attributes of series and points (raises AttributesChanged)
		Attributes = 0x8000,
		Attribute = Attributes,
		Series = Attributes | InvalidatePlotArea,
		Points = Attributes | InvalidatePlotArea,
		ConditionalValues = Attributes | InvalidatePlotArea,
		MarkerBorder = Attributes | InvalidatePlotArea,
		MarkerBorderEffect = Attributes | InvalidatePlotArea,

		// Designer and command states (Chart.2.cs DesignRepaintFlag = 0xF0000)
		Galleries = 0x10000,
		GalleryType = Galleries,
		Specific = 0x20000,
		View3D = 0x40000,
		AxesStyle = 0x80000,
		DesignerRefresh = Galleries | Specific | View3D | AxesStyle,
		DesignerNotify = 0x800000,

		// Titles are painted by the bars (Chart.2.cs BarsRepaintFlag = 0x100000)
		Titles = 0x100000,

		// Scale of the axes
		CLEARTOFIT = 0x200000,
		ResetMinMax = CLEARTOFIT,
		ReloadAxisScale = CLEARTOFIT,
		FZp = CLEARTOFIT,
		ScaleInfo = 0x1000000 | SoftLayout,
		Axes = ScaleInfo,
		Axis = ScaleInfo,
		RECALCAXES = ScaleInfo,
		RepaintAxes = ScaleInfo,
		RepaintAxis = ScaleInfo,
		Scale = ScaleInfo,
		ValueScale = ScaleInfo,
		RecalculateScale = ScaleInfo,
		AxisMinMax = ScaleInfo,
		For = ScaleInfo,
		ApplyTo = ScaleInfo,
		Zoom = 0x2000000 | ScaleInfo,
		Scrollbar = 0x10000000 | ScaleInfo,
		Labels = 0x20000000 | SoftLayout,
		OuterObj = Labels,
		AxisCustomGridLine = 0x40000000 | SoftLayout,
		RepaintGridFlags = 0x80000000 | InvalidatePlotArea,
		RepaintGridBrushes = RepaintGridFlags,
		RepaintGridPen = RepaintGridFlags,
		RepaintGridShadow = RepaintGridFlags,

		// Highlighting of the axes
		HighlightAxisX = 0x100000000,
		HighlightAxisX2 = 0x200000000,
		HighlightAxisY = 0x400000000,
		HighlightAxisY2 = 0x800000000,

		// Cached drawing objects
		SoftBitmaps = 0x1000000000,
		HardBitmaps = 0x2000000000,
		Palette = 0x4000000000,
		Font = 0x8000000000 | SoftBitmaps | Layout,
		Background = 0x10000000000 | InvalidateControl,
		BackgroundInfo = Background,
		Adornments = Background,

		// 3D surfaces
		Curves = 0x20000000000 | InvalidatePlotArea,
		ResetCurves = 0x40000000000 | Curves,

		// Views of the chart (NC = frame and bars, SN = chart surface)
		NCViews = 0x80000000000,
		SNViews = 0x100000000000,
		UIObjects = 0x200000000000,
		ClearCaches = 0x400000000000 | UIObjects | SoftBitmaps,
		FullRepaint = InvalidateControl | InvalidatePlotArea,

		// How to repaint
		DelayRedraw = 0x4000000,
		DoNotAnimate = 0x800000000000,
		Fast = 0x1000000000000,
		Live = 0x2000000000000,
		Lock = 0x4000000000000,
		Free = 0x8000000000000,
		Inherited = 0x10000000000000,

		All = BarAll | Size | InvalidatePlotArea | SoftLayout | HardLayout | DataGrid | Legend | ToolBar | 0x800 | Layout
			| InvalidateControl | SoftData | HardData | Attributes | DesignerRefresh | DesignerNotify | Titles | CLEARTOFIT
			| ScaleInfo | Zoom | Scrollbar | Labels | AxisCustomGridLine | RepaintGridFlags | SoftBitmaps | HardBitmaps | Palette
			| Font | Background | Curves | ResetCurves | NCViews | SNViews | UIObjects | ClearCaches
	}
}
