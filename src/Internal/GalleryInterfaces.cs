namespace DravoTec.WinForms.Internal
{
	using System;
	using System.Drawing;
	using System.Text;

	public interface IRequiresIndex
	{
		void SetIndex(int index);
	}

	public interface IGalleryDesign
	{
		void GetRandomData(double[] dataArray, System.Random random, int seriesIndex, int seriesCount, int pointIndex, int pointCount);
		void SetRange(double min, double max);
		int DesiredSeries { get; }
		int DesiredPoints { get; }
		string GetLabel(int pointIndex);
	}

	[Flags]
	public enum GetInfoStringFlag {
		None = 0,
		Title = 1,
		Url = 2,
		EncodeNewLine = 16,
		EncodeWhite = 32,
		EncodeChar = 64,
		EncodeTag = 128
	}

	[Flags]
	public enum ScaleFlags
	{
		EvenSpacing = 0x0020,
		Print = 0x0040,
		Floor = 0x0080,
		AutoLoaded = 0x0400,
		PersLoading = 0x0800,
		IgnoreInvalDraw = 0x1000,
		InvalidGallery = 0x2000,
	}

	[Flags]
	public enum RandomFlags
	{
		None = 0x0000,
		Invalidate = 0x0001,
	}
	
	public enum SpecialCommand
	{
		Toolbars
	}

	[Flags]
	public enum LayoutFlag
	{
		None				= 0x0000,
		FullLayout			= 0x0001,
		NoVisible			= 0x0002,
		ClientImage			= 0x0004,
		BuiltinBorder		= 0x0008,
		IgnoreBars			= 0x0010,
		Border				= 0x0020,
		Print				= 0x1000,
		PrintLike			= 0x2000,
		Interactive			= 0x4000
	}

	[Flags]
	public enum HiliteFlags
	{
		None				= 0x0000,
		On					= 0x0001,
		Off					= 0x0002,
		Pushed				= 0x0004
	}

	public enum LayoutClientState
	{
		PreLayout,			//called when not sure if it will end up in this bar or not ( or still accounting ) so no real recalc should be made
		Layout,				//recalclayout confirmed, so we *do* our recalc
		PreLayoutPaint,		//will we paint NOW or no (not sure if this is the right bar, but possible).
		LayoutPaint,		//we do paint NOW
	}

	[Flags]
	public enum PaintMarkFlags
	{
		InBetween = 0x0001,
		UseXData = 0x0002,
		NoHighlightAttr = 0x0004,
		NewBrush = 0x0008,
		NewPen = 0x0010,
		HighlightSeries = 0x0020,
		HighlightPoint = 0x0040,
		HighlightMarker = 0x0080,
		ChangedAttr = 0x0100,
		FirstStack = 0x0200,
		MiddleStack = 0x0400,
		LastStack = 0x0800
	}

	[Flags]
	public enum Outside
	{
		None = 0x00,
		Up = 0x01,
		Down = 0x02,
		Vertical = 0x03,
		Left = 0x04,
		Right = 0x08,
		Horizontal = 0x0c
	}

	public enum GalleryAttribute
	{
		DynamicSeries,
		DesignObject,
		Reset,
		GalleryBitmap,
		NumTypes,
		InfoString,
		GalleryStrings,
		Highlight,
		NumSeriesPaint,
		DesignString,
		DynamicSeriesOnMainGallery
	}

	[Flags]
	public enum GalleryProp :  long
	{
		OneSeries		=	0x0001 ,		//one series per gallery
		NeedPen			=	0x0002 ,		//only Bars dont need a pen (AreaBars too!)
		Connected		=	0x0004 ,		//data points linked by lines
		MustCluster		=	0x0008 ,		//symbols must be evenly spaced for clustering
		Stacked			=	0x0010 ,		//data points stacked on each other
		Horz			=	0x0020 ,		//gallery paints horizontally (data points not cartesian)
		Marker			=	0x0040 ,		//gallery uses markers as the main visual aid
		SideBySide		=	0x0080 ,		//series in this case of gallery are treated Side by Side when needed
		NoDetect		=	0x0100 ,		//gallery does not try to detect the type on loading
		XY				=	0x0200 ,		//this gallery uses two different arrays of values for independent X and Y representation
		Centered		=	0x0400 ,		//data points must be centered in the majorgrid (donut,areaparetocurve,radarmarker)
		Cylinder		=	0x0800 ,		//data points have a cylinder like base (bar,linemarker,donut)
		Axis			=	0x1000 ,		//this gallery makes full use if an axis
		No3D			=	0x2000 ,
		No3DView		=	0x4000 ,		//no elevation or rotation of  the view
		NoMulti			=	0x10000 ,		//gallery does not do multi-selection
		Percentage      =   0x20000 ,		//gallery data represents percentages
		UseIniValues	=	0x40000 ,		//gallery may use default loading INI values
		InfoString		=	0x80000 ,
		NoClip			=	0x100000 ,		//gallery should not clip data points
		AcumScale		=	0x200000 ,		//the WHOLE series can be requested acumulated
		ConnectedZAxis	=	0x400000 ,		//lines must be connected on different series (area)
		NoCluster		=	0x800000 ,		//elements are not moved to another ZLevel when highlighted (slice)
		ClipStraight	=	0x1000000 ,
		ForcesZoom		=	0x2000000 ,		//gallery forces zoom on major iterations (Hilo,HiLoOpen etc)
		ForcePointLabel	=	0x4000000 ,		//force redo of pointlabel in redrawing (candle,hilo,etc)
		AcumSeries		=	0x8000000 ,
		AlwaysHorz      =   0x10000000 ,	//gallery will only paint horizontally
		NoTransparency	=	0x20000000 ,	
		CustomLegend	=   0x40000000 ,	//gallery sets its own legend (may use more than one point on the legend/series)
		NoCrossTab	=   0x80000000 ,	
		XValues			=	0x100000000 ,	//gallery uses the X values
		YValues			=	0x200000000 ,	//gallery uses the Y values
		HasAxesY2		=	0x400000000 ,	//gallery may use a secondary Y axis
		SameAxisY1Y2	=	0x800000000 ,	//primary and secondary Y axes share the scale
		Missing			=	0x1000000000 ,	//gallery handles hidden (missing) values
		Legend			=	0x2000000000 ,	//gallery shows points (not series) in the legend
		DataDependent	=	0x4000000000 ,	//gallery appearance depends on the data values
	}

	public interface IGalleryType
	{
		int GetNumSeries ( int nGallery );
		GalleryProp GetProperties(int nGallery);
		object GetAttr( int nGallery, GalleryAttribute nAttr, object objParam, PaintMarkBase pms);
		void Paint ( int nGallery, PaintMarkBase pms, out int pnChangeSeries, out int pnChangePoint);
		void Reset();
	}

	public interface IGalleryTypeHitTest
	{
		bool HitTest ( int nGallery, PaintMarkBase pms, int xMouse, int yMouse, out IUIObject objHit);
	}

	public interface IGalleryTypeEx : IGalleryType
	{
		bool ScaleResize( int nGallery, IGraphicsEx gx, ref Rectangle pRect, bool printing);
		bool CanActivate( int nGallery, int nSeries );
		void Activate( int nGallery, bool bActivate, int nSeries, IDualData chartData);
		bool ConvertData (int nGallery);
		void OverrideWizardValidation(ValidationInfo validationInfo);
	}

	public struct PaneScaleInfo
	{
		public int seriesCount;
		public int depth;
		public int sideBySide;
		public Rectangle bounds;
	}


	public struct PercLabelInfo
	{
		public StringBuilder m_sb;
		public string m_sFormat;
		public ILabelCollection  m_pLabel;
		public int m_nLabelCount;
		public Size m_szSizeLabel;
	}

	public interface IScrollBarContainer
	{
		void UpdateScrollPosition(EmbeddedScrollBar scrollBar);
	}

	[Flags]
	public enum MultiFlag : long
	{
		CylSides			= 0x0000000002 ,
		MarkerShape			= 0x0000000004 ,
		MarkerSize			= 0x0000000008 ,
		Picture				= 0x0000000010 ,
		Volume				= 0x0000000020 ,
		BorderWidth			= 0x0000000040 ,
		BorderStyle			= 0x0000000080 ,
		BorderColor			= 0x0000000100 ,
		PointLabelAlignment	= 0x0000000200 ,
		PointLabelAngle		= 0x0000000400 ,
		FillMode			= 0x0000000800 ,
		BorderEffect		= 0x0000001000 ,
		Color				= 0x0000002000 ,
		BkColor				= 0x0000004000 ,
		Link				= 0x0000008000 ,
		MarkerStep			= 0x0000010000 ,
		Stacked				= 0x0000020000 ,
		AxisY				= 0x0000040000 ,
		Gallery				= 0x0000080000 ,
		Pattern				= 0x0000100000 ,
		Visible				= 0x0000200000 ,	
		Border				= 0x0000400000 ,
		PointLabels			= 0x0000800000 ,
		SeparateSlice		= 0x0001000000 ,
		PointLabelTextColor	= 0x0002000000 ,
		PointLabelBackColor	= 0x0004000000 ,
		PointLabelBorderColor= 0x0008000000 ,
		PointLabelBorderWidth= 0x0010000000 ,
		PointLabelFont		= 0x0020000000 ,
		Tag					= 0x0040000000 ,
		Text				= 0x0080000000 ,
		AxisX				= 0x0100000000 ,
		LineCap				= 0x0200000000 ,
		MarkerFont			= 0x0400000000 ,
		InternalBorder		= 0x1000000000 ,
		SeriesOrder			= 0x2000000000
	}

	[Flags]
	public enum UsedMargins
	{
		Left = 0x01,
		Top = 0x02,
		Right = 0x04,
		Bottom = 0x8
	}

	[Flags]
	public enum LicenseTypes
	{
		Invalid = 0x01,		//no valid extensions
		Trial = 0x02,		//trial not expired
		Local = 0x04,		//local extension (as compiled)
		Expired = 0x08		//trial expired
	}

	public interface ILegendItem : ILegendBoxItem
	{
		PointAttributes Attributes{ get; }
	}

	public interface ILegendItemCollection : ILegendBoxItemCollection
	{
		bool ShowInLegend { get; }
		int CountVisible();
		bool DrawLine(PaintMarkBase pms);
		void BeforeLoop(PaintMarkBase pms, bool inverted, bool currentViewOnly, ref bool continousMarker);
		bool NextItem(PaintMarkBase pms, bool includeHidden, out string keyText, out string legendText, out ILegendBoxItem item, out int itemIndex );
		void AfterLoop(PaintMarkBase pms);
		bool GetHighlightArgs( Chart chart, int item, Internal.Highlight.HighlightEventArgs args);
		Size GetTextExtent(IGraphicsEx gx, Font font, out bool freshSize, out Size sizeKey);
		bool HasKeyLegends { get; }
		ILabelCollection Labels { get;  }
	}
}
