using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	public partial class Chart
	{
		#region Object model
		/// <summary>
		/// Gets the attributes shared by all the series of the chart.
		/// </summary>
		[Category("Attributes"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public GlobalAttributes AllSeries
		{
			get
			{
				return this.globalAttributes;
			}
		}

		/// <summary>
		/// Gets the collection of X axes (the main X axis is the first one).
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AxisXCollection AxesX
		{
			get
			{
				return this.axisXCollection;
			}
		}

		/// <summary>
		/// Gets the main X axis.
		/// </summary>
		[Category("Axes"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AxisX AxisX
		{
			get
			{
				return this.axisXCollection[0];
			}
		}

		/// <summary>
		/// Gets the main Y axis (the first Y axis of the main pane).
		/// </summary>
		[Category("Axes"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AxisY AxisY
		{
			get
			{
				return this.panes[0].AxisY;
			}
		}

		/// <summary>
		/// Gets the secondary Y axis of the main pane; it is created the first time it is asked for.
		/// </summary>
		[Category("Axes"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public AxisY AxisY2
		{
			get
			{
				AxisYCollection axes = this.panes[0].Axes;
				if (axes.Count < 2)
					axes.Add(new AxisY());
				return axes[1];
			}
		}

		/// <summary>
		/// Gets the panes of the chart.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PaneCollection Panes
		{
			get
			{
				return this.panes;
			}
		}

		/// <summary>
		/// Gets the values of the chart.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DataValues Data
		{
			get
			{
				return this.dataValues;
			}
		}

		/// <summary>
		/// Gets the per-series attributes.
		/// </summary>
		[Category("Attributes"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SeriesAttributesCollection Series
		{
			get
			{
				if (this.seriesAttributes == null)
					this.seriesAttributes = new SeriesAttributesCollection(this);
				// the attributes follow a data that grew (Data.Series) before the next commit or paint
				if (this.seriesAttributes.Count < this.activeDataValues.Series)
					this.seriesAttributes.SyncWithData(this.activeDataValues);
				return this.seriesAttributes;
			}
		}

		/// <summary>
		/// Gets the per-point attributes.
		/// </summary>
		[Category("Attributes"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PointAttributesCollection Points
		{
			get
			{
				if (this.pointAttributes == null)
					this.pointAttributes = new PointAttributesCollection(this);
				return this.pointAttributes;
			}
		}

		/// <summary>
		/// Gets the conditional attributes.
		/// </summary>
		[Category("Attributes"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ConditionalAttributesCollection ConditionalAttributes
		{
			get
			{
				if (this.conditionalAttributes == null)
				{
					this.conditionalAttributes = new ConditionalAttributesCollection(this, this.Points);
					((IAmbient)this).ReloadLegendBox();
				}
				return this.conditionalAttributes;
			}
		}

		/// <summary>
		/// Gets the 3D settings of the chart.
		/// </summary>
		[Category("3D"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Attributes3D View3D
		{
			get
			{
				return this.attributes3D;
			}
		}

		/// <summary>
		/// Gets the titles of the chart.
		/// </summary>
		[Category("Titles"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TitleCollection Titles
		{
			get
			{
				if (this.titles == null)
				{
					this.titles = new TitleCollection(this);
					AmbientUtils.SetFrameAmbient(this.titles, this);
				}
				return this.titles;
			}
		}

		/// <summary>
		/// Gets the legend box; it is created and docked the first time it is asked for.
		/// </summary>
		[Category("Tools"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public LegendBox LegendBox
		{
			get
			{
				if (this.legendBox == null)
				{
					this.legendBox = new LegendBox(this);
					this.AddDockableBar(this.legendBox);
				}
				return this.legendBox;
			}
		}

		/// <summary>
		/// Gets the data grid; it is created and docked the first time it is asked for.
		/// </summary>
		[Category("Tools"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataGrid DataGrid
		{
			get
			{
				if (this.dataGrid == null)
				{
					this.dataGrid = new DataGrid(this);
					this.AddDockableBar(this.dataGrid);
				}
				return this.dataGrid;
			}
		}

		/// <summary>
		/// Gets the tool bar; it is created and docked the first time it is asked for.
		/// </summary>
		[Category("Tools"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ToolBar ToolBar
		{
			get
			{
				if (this.toolBar == null)
					this.toolBar = this.CreateToolBar(false);
				return this.toolBar;
			}
		}

		/// <summary>
		/// Gets the menu bar; it is created and docked the first time it is asked for.
		/// </summary>
		[Category("Tools"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ToolBar MenuBar
		{
			get
			{
				if (this.menuBar == null)
					this.menuBar = this.CreateToolBar(true);
				return this.menuBar;
			}
		}

		private ToolBar CreateToolBar(bool menuBar)
		{
			ToolBar bar = new ToolBar(this);
			if (menuBar)
				bar.Dock = DockArea.Top;
			ChartCommands.ConfigureToolBar(this.Commands, bar, menuBar, this.InteractiveImage);
			this.AddDockableBar(bar);
			return bar;
		}

		/// <summary>
		/// Gets the commands of the tool bar, the menu bar and the context menus.
		/// </summary>
		[Category("Tools"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CommandCollection Commands
		{
			get
			{
				this.EnsureCommandCollection(false, false, false);
				return this.commands;
			}
		}

		/// <summary>
		/// Gets the settings of the highlighting of series, points and legend items.
		/// </summary>
		[Category("Behavior"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public HighlightAttributes Highlight
		{
			get
			{
				return this.highlightAttributes;
			}
		}

		/// <summary>
		/// Gets the settings of the personalization (user settings saved and restored).
		/// </summary>
		[Category("Behavior"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PersonalizeAttributes Personalize
		{
			get
			{
				return this.personalizeAttributes;
			}
		}

		/// <summary>
		/// Gets the printing settings and commands of the chart.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Printer Printer
		{
			get
			{
				if (this.printer == null)
					this.printer = new Printer(this);
				return this.printer;
			}
		}

		/// <summary>
		/// Gets the settings of the random data shown when the chart has no data.
		/// </summary>
		[Category("Data"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public RandomData RandomData
		{
			get
			{
				if (this.randomData == null)
					this.randomData = new RandomData(this.dataValues);
				return this.randomData;
			}
		}

		/// <summary>
		/// Gets the real time settings of the data.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public RealTimeSettings RealTime
		{
			get
			{
				return this.dataValues.RealTime;
			}
		}

		/// <summary>
		/// Gets the extensions of the chart.
		/// </summary>
		[Category("Extensions"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ExtensionCollection Extensions
		{
			get
			{
				if (this.extensions == null)
				{
					this.extensions = new ExtensionCollection();
					this.extensions.AttachTo(this);
				}
				return this.extensions;
			}
		}

		/// <summary>
		/// Gets or sets the data source the chart reads its values from.
		/// </summary>
		[Category("Data"), AttributeProvider(typeof(IListSource)), DefaultValue(null), RefreshProperties(RefreshProperties.Repaint)]
		public object DataSource
		{
			get
			{
				if (this.dataSourceSettings == null)
					return null;
				return this.dataSourceSettings.DataSource;
			}
			set
			{
				this.DataSourceSettings.DataSource = value;
			}
		}

		/// <summary>
		/// Gets the settings that map the data source to the chart values.
		/// </summary>
		[Category("Data"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DataSourceSettings DataSourceSettings
		{
			get
			{
				if (this.dataSourceSettings == null)
					this.dataSourceSettings = new DataSourceSettings(this);
				return this.dataSourceSettings;
			}
		}

		/// <summary>
		/// Gets the dockable frame that holds the bars and the plot area.
		/// </summary>
		internal IFrame Frame
		{
			get
			{
				return this.frame;
			}
		}

		internal ScaleInfoBase ScaleInfo
		{
			get
			{
				return this.engine;
			}
		}

		internal GlobalAttributes GlobalAttributes
		{
			get
			{
				return this.globalAttributes;
			}
		}

		internal ChartLicense License
		{
			get
			{
				return this.licenseInfo;
			}
		}
		#endregion

		#region Appearance
		/// <summary>
		/// Gets or sets the name of the palette used to color the chart.
		/// </summary>
		[Category("Appearance"), DefaultValue(DravoTec.WinForms.Internal.Palette.DefaultPaletteName)]
		public string Palette
		{
			get
			{
				return this.activePalette.Name;
			}
			set
			{
				if (value == null || value.Length == 0)
					value = DravoTec.WinForms.Internal.Palette.DefaultPaletteName;
				this.activePalette = new DravoTec.WinForms.Internal.Palette(value);
				this.ApplyRepaintFlags(RepaintFlags.Palette);
			}
		}

		/// <summary>
		/// Gets or sets the style of the axes frame.
		/// </summary>
		[Category("Appearance"), DefaultValue(AxesStyle.FlatFrame)]
		public AxesStyle AxesStyle
		{
			get
			{
				return this.axesStyleSetting;
			}
			set
			{
				this.axesStyleSetting = value;
				this.ApplyRepaintFlags(RepaintFlags.AxesStyle | RepaintFlags.Layout);
			}
		}

		/// <summary>
		/// Gets or sets the background color of the plot area.
		/// </summary>
		[Category("Appearance")]
		public Color PlotAreaColor
		{
			get
			{
				return this.plotAreaColorAmbient.Get(this);
			}
			set
			{
				this.plotAreaColorAmbient.Set(value);
				this.ApplyRepaintFlags(RepaintFlags.Background | RepaintFlags.InvalidateControl);
			}
		}

		/// <summary>
		/// Gets or sets the color of the page (the area outside the border).
		/// </summary>
		[Category("Appearance")]
		public Color PageColor
		{
			get
			{
				return this.pageColorValue.IsEmpty ? this.DefaultPageColor : this.pageColorValue;
			}
			set
			{
				this.pageColorValue = value;
				this.ApplyRepaintFlags(RepaintFlags.Background | RepaintFlags.InvalidateControl);
			}
		}

		/// <summary>
		/// Gets or sets the back color of the chart.
		/// </summary>
		public override Color BackColor
		{
			get
			{
				return this.backColorAmbient.Get(this);
			}
			set
			{
				if (value != this.backColorAmbient.Get(this))
					this.backColorAmbient.Set(value);
				if (value.A == 255)
					base.BackColor = value;
				this.ApplyRepaintFlags(RepaintFlags.Background | RepaintFlags.InvalidateControl);
			}
		}

		/// <summary>
		/// Gets or sets the fore color of the chart.
		/// </summary>
		public override Color ForeColor
		{
			get
			{
				return this.foreColorAmbient.Get(this);
			}
			set
			{
				this.foreColorAmbient.Set(value);
				this.ApplyRepaintFlags(RepaintFlags.InvalidateControl | RepaintFlags.Layout);
			}
		}

		/// <summary>
		/// Gets or sets the margins around the plot area (in logical units).
		/// </summary>
		[Category("Appearance"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Margins PlotAreaMargin
		{
			get
			{
				return this.marginSettings;
			}
		}

		/// <summary>
		/// Gets or sets the border of the chart.
		/// </summary>
		[Category("Appearance"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public IAdornment Border
		{
			get
			{
				return this.frame.Border;
			}
			set
			{
				this.SetBorder(value);
				((IAdornmentHost)this).OnAdornmentDirty(true, true);
			}
		}

		/// <summary>
		/// Gets or sets the background of the chart.
		/// </summary>
		[Category("Appearance"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public IAdornment Background
		{
			get
			{
				return this.frame.Background;
			}
			set
			{
				this.SetBackground(value);
			}
		}

		/// <summary>
		/// Gets or sets the background of the plot area.
		/// </summary>
		[Category("Appearance"), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public IAdornment PlotAreaBackground
		{
			get
			{
				return this.adornment;
			}
			set
			{
				this.adornment = value;
				this.AttachAdornment(value);
				this.ApplyRepaintFlags(RepaintFlags.Background | RepaintFlags.InvalidateControl);
			}
		}
		#endregion

		#region Behavior
		/// <summary>
		/// Gets the culture used to format the values and labels of the chart.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public CultureInfo Culture
		{
			get
			{
				return this.ambientCulture.Get(null);
			}
			set
			{
				this.ambientCulture.Set(value);
				// the UI strings are read again in the new culture
				if (this.stringResources != null)
				{
					this.stringResources.Close();
					this.stringResources = null;
				}
				this.ApplyRepaintFlags(RepaintFlags.Layout | RepaintFlags.Labels);
			}
		}

		/// <summary>
		/// Gets or sets whether the user zooms the plot area by dragging a rectangle.
		/// </summary>
		[Category("Behavior"), DefaultValue(false)]
		public bool Zoom
		{
			get
			{
				return this.isLoading;
			}
			set
			{
				if (this.isLoading == value)
					return;
				this.isLoading = value;
				if (!value)
				{
					foreach (Axis axis in this.GetAllAxes(true))
						axis.ZoomOff();
				}
				// Specific: the Zoom command shows the new state
				this.ApplyRepaintFlags(RepaintFlags.Layout | RepaintFlags.Scale | RepaintFlags.Specific);
			}
		}

		/// <summary>
		/// Gets or sets whether tool tips are shown for points and legend items.
		/// </summary>
		[Category("Behavior"), DefaultValue(true)]
		public bool ToolTips
		{
			get
			{
				return this.HasChartStyle(ChartStyles.ToolTips);
			}
			set
			{
				this.SetChartStyle(ChartStyles.ToolTips, value);
			}
		}

		/// <summary>
		/// Gets or sets the format of the tool tips (see <see cref="GetInfoString"/> codes: %v, %s, %l, ...).
		/// </summary>
		[Category("Behavior"), DefaultValue(null)]
		public string ToolTipFormat
		{
			get
			{
				return this.templateName;
			}
			set
			{
				this.templateName = value;
			}
		}

		/// <summary>
		/// Gets or sets whether crosshairs follow the mouse over the plot area.
		/// </summary>
		[Category("Behavior"), DefaultValue(false)]
		public bool Crosshairs
		{
			get
			{
				return this.HasChartStyle(ChartStyles.Crosshairs);
			}
			set
			{
				this.SetChartStyle(ChartStyles.Crosshairs, value);
			}
		}

		/// <summary>
		/// Gets or sets whether the chart shows context menus.
		/// </summary>
		[Category("Behavior"), DefaultValue(true)]
		public bool ContextMenus
		{
			get
			{
				return this.HasChartStyle(ChartStyles.MenusOnDemand);
			}
			set
			{
				this.SetChartStyle(ChartStyles.MenusOnDemand, value);
			}
		}

		/// <summary>
		/// Gets or sets what the user is allowed to change.
		/// </summary>
		[Category("Behavior"), DefaultValue(AllowChanges.Default)]
		public AllowChanges AllowChanges
		{
			get
			{
				return this.allowChangeFlags;
			}
			set
			{
				this.allowChangeFlags = value;
			}
		}

		/// <summary>
		/// The value that marks a hidden (missing) data value.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Advanced)]
		public double Hidden
		{
			get
			{
				return DataValues.Hidden;
			}
		}

		/// <summary>
		/// Gets whether the chart was changed since it was created or loaded.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Dirty
		{
			get
			{
				return (this.flags & ChartStateFlags.Transient) != 0;
			}
		}

		private void SetChartStyle(ChartStyles style, bool value)
		{
			if (value)
				this.ExtraStyle = this.chartStyles | style;
			else
				this.ExtraStyle = this.chartStyles & ~style;
		}
		#endregion
	}
}
