using System;
using System.Drawing;
using System.Globalization;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class AxisTests
	{
		[Fact]
		public void ValueFormatFormatsAndParsesByItsAxisFormat()
		{
			var format = new ValueFormat();
			format.Culture = CultureInfo.InvariantCulture;
			format.Format = AxisFormat.Number;
			format.Decimals = 2;
			Assert.Equal("1,234.50", format.FormatNumber(1234.5));
			Assert.Equal(1234.5, format.Parse("1,234.50"));
			format.Format = AxisFormat.Percentage;
			format.Decimals = 0;
			Assert.Equal("25%", format.FormatNumber(0.25));
			Assert.Equal(0.25, format.Parse("25 %"));
			format.Format = AxisFormat.Date;
			Assert.True(format.IsDateTime);
			double day = format.Parse("03/15/2020");
			Assert.Equal(new DateTime(2020, 3, 15), DateTime.FromOADate(day));
			Assert.Equal("03/15/2020", format.FormatNumber(day));
		}

		[Fact]
		public void CustomFormatWinsOverTheAxisFormatUntilCleared()
		{
			var format = new ValueFormat();
			format.Culture = CultureInfo.InvariantCulture;
			format.CustomFormat = "0.0 'kg'";
			format.Format = AxisFormat.Currency;
			format.Decimals = 2;
			Assert.Equal("2.5 kg", format.FormatNumber(2.5));
			format.CustomFormat = "MMM yyyy;MMM";
			Assert.Equal("Mar 2020", format.FormatDateTime(new DateTime(2020, 3, 15)));
			format.CustomFormat = "";
			Assert.Equal("¤2.50", format.FormatNumber(2.5));
		}

		[Fact]
		public void LabelScaleRoundsTheRangeOutToTidyValues()
		{
			var axis = new AxisY();
			axis.ForceZero = false;
			var scale = new LabelScale(axis, null, 0);
			double min = 13, max = 97;
			scale.ClearRange(ref min, ref max);
			Assert.Equal(10, min);
			Assert.Equal(100, max);
			axis.ForceZero = true;
			min = 13; max = 97;
			scale.ClearRange(ref min, ref max);
			Assert.Equal(0, min);
			axis.ForceZero = false;
			axis.LogBase = 10;
			min = 3; max = 970;
			scale.ClearRange(ref min, ref max);
			Assert.Equal(1, min, 9);
			Assert.Equal(1000, max, 9);
		}

		[Fact]
		public void DateScaleStepsByCalendarMonths()
		{
			var axis = new AxisX();
			axis.LabelsFormat.Format = AxisFormat.Date;
			var scale = new DateScale(axis, null, 0);
			double step = 40, minor = 0;
			scale.ComputeMajorStep(300, ref step, ref minor);
			Assert.Equal(60, step);
			step = 800;
			scale.ComputeMajorStep(3000, ref step, ref minor);
			Assert.Equal(3 * 365, step);
			bool center = false;
			double jan10 = new DateTime(2021, 1, 10).ToOADate();
			double offset = scale.NextTickPosition(jan10, jan10, 30, ref center);
			Assert.Equal(new DateTime(2021, 1, 31), DateTime.FromOADate(jan10 + offset));
			bool aligned, fixedStep;
			double position = 0;
			double next = scale.ResolveTickOffset(new DateTime(2021, 1, 31).ToOADate(), double.MaxValue, out aligned, out fixedStep, ref position);
			Assert.Equal(28, next);
		}

		[Fact]
		public void SteppedScaleFollowsTheCustomSteps()
		{
			var scale = new SteppedScale(new AxisY(), new double[] { 1, 9, 15 });
			bool center = false;
			Assert.Equal(5, scale.NextTickPosition(5, 0, 1, ref center));
			bool aligned, fixedStep;
			double position = 0;
			Assert.Equal(15, scale.ResolveTickOffset(10, 100, out aligned, out fixedStep, ref position));
			Assert.Equal(1, scale.ResolveTickOffset(25, 100, out aligned, out fixedStep, ref position));
		}

		[Fact]
		public void LaidOutAxisMapsValuesToPixelsAndBack()
		{
			var ambient = new TestAmbient(new Rectangle(0, 0, 200, 100));
			var axis = ambient.LaidOut<AxisY>(0, 100, 10);
			Assert.Equal(100, axis.ValueToPixel(0));
			Assert.Equal(25, axis.ValueToPixel(75));
			Assert.Equal(75, axis.PixelToValue(25), 6);
			Assert.Equal(50, axis.DistanceToPixel(50));

			axis.LogBase = 10;
			axis.Min = 1;
			axis.Max = 10000;
			axis.LayoutAxis(ambient.ScaleInfo, null, 200, 100, 0, 0);
			Assert.Equal(50, axis.ValueToPixel(100));
			Assert.Equal(1000, axis.PixelToValue(25), 6);
		}

		[Fact]
		public void ZoomShowsPartOfTheScaleRoundedToMinorStepsUntilZoomOff()
		{
			var ambient = new TestAmbient(new Rectangle(0, 0, 200, 100));
			var axis = new AxisY();
			AmbientUtils.SetAmbient(axis, ambient);
			axis.Min = 0;
			axis.Max = 100;
			axis.Step = 10;
			axis.MinorStep = 10;
			axis.LayoutAxis(ambient.ScaleInfo, null, 200, 100, 0, 0);
			double min, max;
			axis.Zoom(22, 47);
			axis.GetScrollView(out min, out max);
			Assert.Equal(20, min);
			Assert.Equal(50, max);
			axis.Zoom(-50, 30);
			axis.GetScrollView(out min, out max);
			Assert.Equal(0, min);
			Assert.Equal(30, max);
			axis.Zoom(200, 300);
			axis.GetScrollView(out min, out max);
			Assert.Equal(0, min);
			Assert.True(axis.Zoomed);
			ambient.Repainted = 0;
			axis.ZoomOff();
			Assert.False(axis.Zoomed);
			Assert.Equal(RepaintFlags.Zoom, ambient.Repainted & RepaintFlags.Zoom);
		}

		[Fact]
		public void ZoomedXAxisScrollsTheDataAndSetsThePointsInView()
		{
			var ambient = new TestAmbient(new Rectangle(0, 0, 200, 100));
			ScaleInfoBase scale = ambient.ScaleInfo;
			scale.m_data = new DataValues(null);
			scale.m_pointCount = 10;
			AxisX axis = new AxisXCollection(ambient)[0];
			axis.Step = 1;
			axis.LayoutAxis(scale, null, 200, 100, 0, 0);
			scale.SetVisiblePoints(axis);
			Assert.Equal(10, scale.m_nNumMark);
			Assert.Equal(20, scale.m_xyDist);
			// more points before the next layout: an axis showing its whole scale does not limit them
			scale.m_pointCount = 12;
			scale.SetVisiblePoints(axis);
			Assert.Equal(12, scale.m_nNumMark);
			// points 3 to 6 in view: the data scrolls to the third point, four points share the plot width
			axis.Zoom(3, 6);
			axis.LayoutAxis(scale, null, 200, 100, 0, 0);
			scale.SetVisiblePoints(axis);
			Assert.Equal(2, scale.m_nScrollPos);
			Assert.Equal(4, scale.m_nNumMark);
			Assert.Equal(50, scale.m_xyDist);
		}

		[Fact]
		public void AxisCollectionsKeepTheirMainAxisFirst()
		{
			var axes = new AxisXCollection(null);
			AxisX main = axes[0];
			var second = new AxisX();
			var third = new AxisX();
			axes.Add(second);
			axes.Insert(0, third);
			Assert.Same(main, axes[0]);
			Assert.Same(third, axes[1]);
			Assert.Equal(2, second.Index);
			axes.RemoveAt(0);
			axes.Remove(main);
			Assert.Equal(3, axes.Count);
			axes.Remove(third);
			Assert.Equal(1, second.Index);
			axes.Clear();
			Assert.Equal(1, axes.Count);
			Assert.Same(main, axes[0]);

			var panes = new PaneCollection(null);
			var pane = new Pane();
			panes.Add(pane);
			Assert.Same(pane, pane.AxisY.Pane);
			var extraY = new AxisY();
			pane.Axes.Add(extraY);
			Assert.Same(pane, extraY.Pane);
			Assert.Equal(2, panes.Count);
		}

		[Fact]
		public void PanesShareThePlotAreaByProportionAndMapTheirAxesIntoTheirOwnPart()
		{
			// 430 pixels high: two separators of 15 and 400 shared 1:3
			var ambient = new TestAmbient(new Rectangle(10, 20, 200, 430));
			ScaleInfoBase scale = ambient.ScaleInfo;
			scale.m_dwTypeProp = GalleryProp.Axis;
			scale.m_data = new DataValues(null);
			var panes = new PaneCollection(ambient);
			var second = new Pane();
			panes.Add(second);
			second.Proportion = 3;
			Pane first = panes[0];
			first.AxisY.Min = 0;
			first.AxisY.Max = 10;
			first.AxisY.Step = 1;
			second.AxisY.Min = 0;
			second.AxisY.Max = 30;
			second.AxisY.Step = 5;

			panes.Layout(scale, null, new AxisXCollection(ambient));
			Assert.Equal(new Rectangle(10, 35, 200, 100), first.BoundingRectangle);
			Assert.Equal(new Rectangle(10, 150, 200, 300), second.BoundingRectangle);
			Assert.Equal(second.BoundingRectangle, scale.m_paneInfo[1].bounds);
			Rectangle splitter = panes.GetSplitterBounds(scale, 0);
			Assert.True(splitter.Top <= 135 && splitter.Bottom >= 150);
			Assert.Equal(135, first.AxisY.ValueToPixel(0));
			Assert.Equal(35, first.AxisY.ValueToPixel(10));
			Assert.Equal(450, second.AxisY.ValueToPixel(0));
			Assert.Equal(150, second.AxisY.ValueToPixel(30));
		}

		[Fact]
		public void SectionsAndCustomGridLinesJoinTheirAxisAndTheLegend()
		{
			var axis = new AxisY();
			var low = new AxisSection(0, 10, Color.Red);
			low.Text = "Low";
			var middle = new AxisSection(10, 20, Color.Yellow);
			axis.Sections.Add(low);
			axis.Sections.Add(middle);
			ILegendItemCollection sections = axis.Sections;
			Assert.Same(axis, middle.Axis);
			Assert.True(sections.ShowInLegend);
			Assert.Equal(1, sections.CountVisible());
			middle.Text = "Middle";
			Assert.Equal(2, sections.CountVisible());

			ILegendItemCollection lines = axis.CustomGridLines;
			Assert.False(lines.ShowInLegend);
			var target = new CustomGridLine(50, "Target");
			axis.CustomGridLines.Add(target);
			axis.CustomGridLines.Add(new CustomGridLine(60, ""));
			Assert.Same(axis, target.Axis);
			Assert.True(lines.ShowInLegend);
			Assert.Equal(1, lines.CountVisible());
		}

		internal sealed class TestAmbient : IAmbient
		{
			readonly ScaleInfoBase scaleInfo = new ScaleInfoBase(null);
			public RepaintFlags Repainted;

			public TestAmbient(Rectangle plot)
			{
				scaleInfo.SetBounds(plot, plot);
			}

			public ScaleInfoBase ScaleInfo { get { return scaleInfo; } }

			/// <summary>An axis of this ambient with the scale given, laid out over the plot area.</summary>
			internal T LaidOut<T>(double min, double max, double step) where T : Axis, new()
			{
				var axis = new T();
				AmbientUtils.SetAmbient(axis, this);
				axis.Min = min;
				axis.Max = max;
				axis.Step = step;
				Rectangle plot = (Rectangle)scaleInfo.m_rcChart;
				axis.LayoutAxis(scaleInfo, null, plot.Width, plot.Height, 0, 0);
				return axis;
			}
			public void Repaint(RepaintFlags flags) { Repainted |= flags; }
			public CultureInfo Culture { get { return CultureInfo.InvariantCulture; } }
			public Font AmbientFont { get { return SystemFonts.DefaultFont; } }
			public bool DesignMode { get { return false; } }
			public Color GetDefaultSeriesColor(int index) { return Color.Empty; }
			public Color GetPaletteColor(int index) { return Color.Empty; }
			public bool RightToLeft { get { return false; } }
			public string GetStringFromTable(string key) { return null; }
			public bool HasEvent { get { return false; } }
			public bool HasExtensions { get { return false; } }
			public ICommand GetCommand(CommandId command) { return null; }
			public IHighlightManager HighlightManager { get; } = new HighlightAttributes();
			public AttributesBase GlobalAttributes { get { return null; } }
			public bool IsSeriesVisible(int seriesIndex) { return true; }
			public bool IsSeriesStacked(int seriesIndex) { return false; }
			public void GetSeriesAxes(int seriesIndex, out AxisX axisX, out AxisY axisY) { axisX = null; axisY = null; }
			public ILegendItemCollection[] LegendBoxItems { get; set; } = new ILegendItemCollection[0];
			public void RemoveSeriesAttributes(int series) { }
			public void ReplaceAxis(Axis axisOld, Axis axisNew) { }
			public bool ShowPropertiesDialog(object context, int pageNumber) { return false; }
			public void PrepareGraphics(IGraphicsEx gx) { }
			public void SetFocus() { }
			public void ReloadLegendBox() { }
			public void UpdateScaleInfo(IGraphicsEx gx, bool printing, Rectangle rectFull) { }
			public void AfterUserChange() { }
			public bool IsSerializing { get { return false; } }
			public void GetMargins(ref Size size, ref Size sizeBrowser) { }
			public void UpdateMargin(RepaintFlags flags) { }
			public Color GetElementColor(ElementColor index) { return Color.Black; }
			public int LogicalToPhysical(int value) { return value; }
			public void RecalcLayout() { }
			public void Repaint() { }
			public void ShowContextMenu(Point point, IUIObject uiel, bool constructOnly) { }
			public bool HasUrls { get; set; }
			public string ResolveUrl(string url) { return url; }
			public string GetCrossPostUrl(string url, string target) { return url; }
			public string GetPostBackUrl(string argument, bool validate) { return argument; }
			public string ExpandMacros(string text, IUIObject owner) { return text.Replace("%s", owner.ToString()); }
			public int GetExtensionIndex(object extension) { return -1; }
		}
	}
}
