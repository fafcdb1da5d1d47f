using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	[Serializable]
	[LicenseProvider(typeof(ChartLicenseProvider))]
	public partial class Chart
	{
		#region Fields
		// licence and state
		private ChartLicense licenseInfo;
		private ChartStateFlags flags;
		private int initDepth;
		private AllowChanges allowChangeFlags = AllowChanges.Default;
		private ChartStyles chartStyles = ChartStyles.Default;
		private SmoothFlags smoothFlags = SmoothFlags.Smooth | SmoothFlags.SmoothingMode | SmoothFlags.PixelOffsetMode;
		private FileContents fileContentsMask = FileContents.Template;
		private int codePage;
		private bool isLoading;
		private string templateName;

		// layout and painting
		private ScaleInfoBase engine;
		private DockableFrame frame;
		private ChartSurface chartSurface;
		private IAdornment adornment;
		private Margins marginSettings;
		private Attributes3D attributes3D;
		private AxesStyle axesStyleSetting = AxesStyle.FlatFrame;
		private Font chartFont;
		private Size exportSize;
		private Color pageColorValue;
		private AmbientColor backColorAmbient = new AmbientColor(ElementColor.Background);
		private AmbientColor plotAreaColorAmbient = new AmbientColor(ElementColor.PlotAreaColor);
		private AmbientColor foreColorAmbient = new AmbientColor(ElementColor.Text);
		private AmbientCulture ambientCulture;
		private Control parentControl;
		private EventHandler backColorChangedHandler;

		// data and attributes
		private DataValues dataValues;
		private DataValues activeDataValues;
		private RandomData randomData;
		private DataSourceSettings dataSourceSettings;
		private GlobalAttributes globalAttributes;
		private SeriesAttributesCollection seriesAttributes;
		private PointAttributesCollection pointAttributes;
		private ConditionalAttributesCollection conditionalAttributes;
		private PointAttributes attributeOverrides;
		private HighlightAttributes highlightAttributes;
		private bool highlightActive;
		private PersonalizeAttributes personalizeAttributes;
		private DravoTec.WinForms.Internal.Palette activePalette;
		private string[] paletteNames;

		// object model parts
		private PaneCollection panes;
		private AxisXCollection axisXCollection;
		private TitleCollection titles;
		private LegendBox legendBox;
		private DataGrid dataGrid;
		private ToolBar toolBar;
		private ToolBar menuBar;
		private CommandCollection commands;
		private ChartCommandHandler commandDispatcher;
		private ExtensionCollection extensions;
		private Printer printer;

		// strings
		private ResourceSet stringResources;
		private Hashtable messageTexts;

		// shared by all charts
		private static PointAttributes linePointStyle;
		private static PointAttributes barPointStyle;
		private static PointAttributes borderedPointStyle;
		private static PointAttributes areaPointStyle;
		private static string[] defaultNames;
		private static DravoTec.WinForms.Internal.Palette defaultPaletteInstance = new DravoTec.WinForms.Internal.Palette();

		// event handlers
		private CustomPaintEventHandler customPaintHandler;
		private CustomPaintEventHandler customPaintHandlerAfter;
		private AxisLabelEventHandler axisLabelHandler;
		private PointLabelEventHandler getPointLabelHandler;
		private PaintMarkerEventHandler paintMarkerHandler;
		private PaintMarkerEventHandler paintMarkerHandler2;
		private ConditionalAttributesEventHandler conditionalAttributesHandler;
		private CommandUIEventHandler commandUIHandler;
		private CommandUIEventHandler commandUpdateHandler;
		private ChangedByUserEventHandler changedByUserHandler;
		private AxisEventHandler axisHandler;
		private EventHandler userZoomHandler;
		private UserZoomingEventHandler userZoomingHandler;
		private EventHandler attributesChangedHandler;
		private ProcessUrlEventHandler processUrlHandler;
		private HitTestEventHandler hitTestHandler;
		private HitTestEventHandler hitTestHandlerSecond;
		private HitTestEventHandler hitTestHandlerThird;
		private HitTestEventHandler hitTestHandlerFourth;
		private HitTestEventHandler hitTestHandlerFifth;
		private GetTipEventHandler getTipHandler;
		private PointLabelEventHandler dataChangedByUserHandler;
		#endregion

		/// <summary>
		/// The scale information is the root object of the persisted file.
		/// </summary>
		private ScaleInfoBase scaleEngine
		{
			get
			{
				return engine;
			}
		}
	}
}
