using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	public partial class Chart
	{
		#region IAmbient Members
		bool IAmbient.DesignMode
		{
			get
			{
				return this.IsDesignMode;
			}
		}

		Color IAmbient.GetDefaultSeriesColor(int index)
		{
			return this.GetDefaultSeriesColor(index);
		}

		/// <summary>
		/// Gets the palette color of a series that has no color of its own.
		/// </summary>
		internal Color GetDefaultSeriesColor(int index)
		{
			return this.activePalette.GetSeriesColor(index);
		}

		Color IAmbient.GetPaletteColor(int index)
		{
			Color[] colors = this.activePalette.Colors;
			if (colors == null || colors.Length == 0 || index < 0)
				return Color.Empty;
			return colors[index % colors.Length];
		}

		bool IAmbient.RightToLeft
		{
			get
			{
				return this.RightToLeft == RightToLeft.Yes;
			}
		}

		string IAmbient.GetStringFromTable(string key)
		{
			return this.GetLocalizedString(key);
		}

		/// <summary>
		/// Looks a string up in the string table of the chart (see <see cref="SetMessageText"/>)
		/// and then in the resources.
		/// </summary>
		internal string GetStringFromTable(string key)
		{
			return this.GetLocalizedString(key);
		}

		bool IAmbient.HasEvent
		{
			get
			{
				return this.AllowEvents;
			}
		}

		bool IAmbient.HasExtensions
		{
			get
			{
				return this.extensions != null && this.extensions.Count != 0;
			}
		}

		ICommand IAmbient.GetCommand(CommandId command)
		{
			return this.Commands[command];
		}

		IHighlightManager IAmbient.HighlightManager
		{
			get
			{
				return this.highlightAttributes;
			}
		}

		ScaleInfoBase IAmbient.ScaleInfo
		{
			get
			{
				return this.engine;
			}
		}

		AttributesBase IAmbient.GlobalAttributes
		{
			get
			{
				return this.globalAttributes == null ? null : this.globalAttributes.Attributes;
			}
		}

		bool IAmbient.IsSeriesVisible(int seriesIndex)
		{
			return this.GetSeriesAttributes(seriesIndex).Visible;
		}

		bool IAmbient.IsSeriesStacked(int seriesIndex)
		{
			SeriesAttributes series = this.GetSeriesAttributes(seriesIndex);
			return series.Stacked && (series.TypeProp & GalleryProp.Stacked) != 0;
		}

		void IAmbient.GetSeriesAxes(int seriesIndex, out AxisX axisX, out AxisY axisY)
		{
			SeriesAttributes series = this.GetSeriesAttributes(seriesIndex);
			axisX = series.AxisX ?? this.AxisX;
			axisY = series.AxisY ?? this.AxisY;
		}

		ILegendItemCollection[] IAmbient.LegendBoxItems
		{
			get
			{
				ArrayList lists = new ArrayList();
				lists.Add(this.Series);
				if (this.conditionalAttributes != null)
					lists.Add(this.conditionalAttributes);
				foreach (Axis axis in this.GetAllAxes(true))
				{
					lists.Add(axis);
					// sections and custom grid lines with a text show in the legend too
					lists.Add(axis.Sections);
					lists.Add(axis.CustomGridLines);
				}
				if (this.legendBox != null)
				{
					ILegendItemCollection custom = this.legendBox.CustomItems as ILegendItemCollection;
					if (custom != null)
						lists.Add(custom);
				}
				// a gallery that makes its own legend items (the colour bands of a surface)
				ILegendItemCollection galleryItems = this.globalAttributes.Attributes.galleryType as ILegendItemCollection;
				if (galleryItems != null)
					lists.Add(galleryItems);
				ILegendItemCollection[] result = new ILegendItemCollection[lists.Count];
				lists.CopyTo(result);
				return result;
			}
		}

		void IAmbient.RemoveSeriesAttributes(int series)
		{
			if (this.seriesAttributes != null && series >= 0 && series < this.seriesAttributes.Count)
				this.seriesAttributes.RemoveAt(series);
		}

		void IAmbient.ReplaceAxis(Axis axisOld, Axis axisNew)
		{
			if (this.globalAttributes == null)
				return;
			AttributesBase attributes = this.globalAttributes.Attributes;
			if (attributes.axisX == axisOld)
				attributes.axisX = axisNew as AxisX;
			if (attributes.axisY == axisOld)
				attributes.axisY = axisNew as AxisY;
			if (this.seriesAttributes != null)
			{
				foreach (SeriesAttributes series in this.seriesAttributes)
				{
					if (series.AxisX == axisOld)
						series.AxisX = axisNew as AxisX;
					if (series.AxisY == axisOld)
						series.AxisY = axisNew as AxisY;
				}
			}
			this.ApplyRepaintFlags(RepaintFlags.Axes | RepaintFlags.Layout);
		}

		void IAmbient.PrepareGraphics(IGraphicsEx gx)
		{
			this.PrepareGraphics(gx);
		}

		/// <summary>
		/// Applies the smoothing settings of the chart to the graphics it paints with.
		/// </summary>
		internal void PrepareGraphics(IGraphicsEx gx)
		{
			if (gx == null)
				return;
			SmoothFlags smooth = this.smoothFlags;
			if (this.HasChartStyle(ChartStyles.NoTextSmoothing))
				smooth &= ~SmoothFlags.Text;
			gx.Smooth = smooth;
		}

		void IAmbient.Repaint(RepaintFlags flags)
		{
			this.ApplyRepaintFlags(flags);
		}

		void IAmbient.ReloadLegendBox()
		{
			if (this.legendBox != null)
				((IDockableBar)this.legendBox).BarEvent(BarEvent.ChangeClient, true);
			this.ApplyRepaintFlags(RepaintFlags.Legend | RepaintFlags.LegendItems);
		}

		void IAmbient.UpdateScaleInfo(IGraphicsEx gx, bool printing, Rectangle rectFull)
		{
			this.UpdateScaleInfo(gx, printing, rectFull);
		}

		void IAmbient.AfterUserChange()
		{
			this.flags |= ChartStateFlags.Flag32;
			this.RaiseUserChanged();
		}
		#endregion

		#region IAmbientDisplay and IFrameAmbient Members
		Font IAmbientDisplay.AmbientFont
		{
			get
			{
				return this.Font;
			}
		}

		Color IAmbientDisplay.GetElementColor(ElementColor index)
		{
			// the colours set on the chart itself stand for their elements in all its parts
			if (index == ElementColor.Background && !this.backColorAmbient.IsFromAmbient)
				return this.BackColor;
			if (index == ElementColor.PlotAreaColor && !this.plotAreaColorAmbient.IsFromAmbient)
				return this.PlotAreaColor;
			if (index == ElementColor.Text && !this.foreColorAmbient.IsFromAmbient)
				return this.ForeColor;
			return this.activePalette.GetElementColor(index);
		}

		int IAmbientDisplay.LogicalToPhysical(int value)
		{
			return this.engine.LogicalToPhysical(value);
		}

		void IAmbientDisplay.RecalcLayout()
		{
			this.ApplyRepaintFlags(RepaintFlags.Layout);
		}

		void IAmbientDisplay.Repaint()
		{
			this.ApplyRepaintFlags(RepaintFlags.InvalidateControl | RepaintFlags.InvalidatePlotArea);
		}

		bool IFrameAmbient.IsSerializing
		{
			get
			{
				return this.IsSerializing;
			}
		}

		void IFrameAmbient.GetMargins(ref Size size, ref Size sizeBrowser)
		{
			// size: room between the control and the plot area on the near (left, top) side,
			// sizeBrowser: the same on the far (right, bottom) side
			RECT control = this.engine.m_rcControl;
			RECT chart = this.engine.m_rcChart;
			size = new Size(Math.Max(chart.left - control.left, 0), Math.Max(chart.top - control.top, 0));
			sizeBrowser = new Size(Math.Max(control.right - chart.right, 0), Math.Max(control.bottom - chart.bottom, 0));
		}

		void IFrameAmbient.UpdateMargin(RepaintFlags flags)
		{
			this.ApplyRepaintFlags(flags | RepaintFlags.Layout);
		}
		#endregion

		#region ILinkHost Members
		bool ILinkHost.HasUrls
		{
			get
			{
				return (this.flags & ChartStateFlags.Flag33554432) != 0;
			}
			set
			{
				if (value)
					this.flags |= ChartStateFlags.Flag33554432;
				else
					this.flags &= ~ChartStateFlags.Flag33554432;
			}
		}

		string ILinkHost.ExpandMacros(string text, IUIObject uiObject)
		{
			PointTrackObject point = uiObject as PointTrackObject;
			if (point == null || text == null || text.IndexOf('%') < 0)
				return text;
			return this.BuildInfoString(text, HitType.Point, point.SeriesIndex(), point.PointIndex(), GetInfoStringFlag.Url, null);
		}

		int ILinkHost.GetExtensionIndex(object extension)
		{
			if (this.extensions == null)
				return -1;
			return this.extensions.IndexOf(extension);
		}
		#endregion

		#region IChartComponent Members
		void IChartComponent.OnDoubleClick(HitTestEventArgs e)
		{
			OnMouseDoubleClick(e);
		}

		void IChartComponent.OnMouseLeave(HitTestEventArgs e)
		{
			OnMouseLeave(EventArgs.Empty);
		}
		#endregion

		#region IFrameClient Members
		void IFrameClient.GetAdornmentInfo(ref AdornmentInfo info)
		{
			info.host = this;
			info.clrBack = this.IgnoreBackground ? Color.Transparent : this.BackColor;
			info.clrExternal = this.PageColor;
			info.adornmentBack = this.frame == null ? null : this.frame.Background;
			info.bNoBack = this.IgnoreBackground;
		}

		void IFrameClient.PaintClient(PaintBar paint, IGraphicsEx gx, ref Rectangle r)
		{
			if (r.Width <= 0 || r.Height <= 0)
				return;
			if ((this.engine.m_pendingUpdates & RepaintFlags.Recalc) != 0)
				this.UpdateScaleInfo(gx, (paint & PaintBar.Print) != 0, r);
			this.BeginPaintBar(paint | PaintBar.Markers | PaintBar.Render, gx);
		}
		#endregion

		#region IContainerX Members
		Font IContainerX.DefaultFont()
		{
			return this.Font;
		}

		Color[] IContainerX.GetPaletteColors()
		{
			return this.activePalette.Colors;
		}

		bool IContainerX.SolveAttach(AttachOperation operation, ref int x, ref int y, ref double dx, ref double dy)
		{
			// in a horizontal chart the X axis runs up the plot area and the Y axis across it
			Axis axisX = this.AxisX;
			Axis axisY = this.AxisY;
			if (this.engine.m_pointCount == 0 && !this.engine.m_bUseXData)
				return false;
			if (operation == AttachOperation.PhysicalToLogical)
			{
				dx = axisX.PixelToValue(this.engine.m_bHorizontal ? y : x);
				dy = axisY.PixelToValue(this.engine.m_bHorizontal ? x : y);
			}
			else
			{
				int px = axisX.ValueToPixel(dx);
				int py = axisY.ValueToPixel(dy);
				x = this.engine.m_bHorizontal ? py : px;
				y = this.engine.m_bHorizontal ? px : py;
			}
			return true;
		}

		void IContainerX.AddBar(IDockableBar bar, bool known)
		{
			if (!known)
				this.AddDockableBar(bar);
			else
				this.frame.PostAdd(bar);
		}

		void IContainerX.RemoveBar(IDockableBar bar)
		{
			this.frame.RemoveBar(bar);
			if (bar == this.legendBox)
				this.legendBox = null;
			else if (bar == this.dataGrid)
				this.dataGrid = null;
			else if (bar == this.toolBar)
				this.toolBar = null;
			else if (bar == this.menuBar)
				this.menuBar = null;
		}

		ContainerFlags IContainerX.Flags
		{
			get
			{
				return this.IsDesignMode ? ContainerFlags.Designer : ContainerFlags.Runtime;
			}
		}

		IPersistBase IContainerX.CreateBinaryReader(Stream stream)
		{
			return new BinaryPersistReader(stream);
		}

		IPersistBase IContainerX.CreateBinaryWriter(Stream stream)
		{
			return new BinaryPersister(stream);
		}

		ILicense IContainerX.License
		{
			get
			{
				return this.licenseInfo;
			}
		}

		IFrame IContainerX.Frame
		{
			get
			{
				return this.frame;
			}
		}

		IGalleryType IContainerX.GetGalleryObj(Gallery gallery)
		{
			return this.globalAttributes.GetGalleryType(gallery);
		}

		Rectangle IContainerX.PlotArea
		{
			get
			{
				return (Rectangle)this.engine.m_rcChart;
			}
		}
		#endregion

		#region IDataAmbient Members
		bool IDataAmbient.FitNewValue(Axis axis, int series, int point, double value)
		{
			if (axis == null || !axis.AutoScale)
				return false;
			return axis.ExpandRange(value);
		}

		void IDataAmbient.DataChanged(IData data)
		{
			if (data == this.activeDataValues && this.conditionalAttributes != null)
				this.conditionalAttributes.Recalculate();
			this.ApplyRepaintFlags(RepaintFlags.Data | RepaintFlags.DataGrid | RepaintFlags.InvalidatePlotArea);
		}

		void IDataAmbient.DataSizeChanged(IData data)
		{
			if (data == this.activeDataValues && this.seriesAttributes != null)
				this.seriesAttributes.SyncWithData(data);
			this.ApplyRepaintFlags(RepaintFlags.Data | RepaintFlags.Axes | RepaintFlags.Legend | RepaintFlags.DataGrid | RepaintFlags.Layout);
		}

		void IDataAmbient.AdjustAxesScale()
		{
			foreach (Axis axis in this.GetAllAxes(true))
			{
				if (axis.AutoScale)
					axis.AdjustScale();
			}
		}

		void IDataAmbient.ResetAxesScale()
		{
			foreach (Axis axis in this.GetAllAxes(true))
			{
				if (axis.AutoScale)
					axis.ResetScale();
			}
		}

		SeriesAttributesCollection IDataAmbient.GetSeriesAttributes(IData data)
		{
			return this.Series;
		}

		ILabelCollection IDataAmbient.GetValuesLegend(IData data, bool keys)
		{
			return keys ? this.AxisX.KeyLabels : this.AxisX.Labels;
		}

		void IDataAmbient.SetData(DataValues data)
		{
			// the data shown: the compacted values, or the raw values again (the raw values stay the chart's Data)
			this.activeDataValues = data;
			this.engine.m_data = data;
			if (this.seriesAttributes != null)
				this.seriesAttributes.SyncWithData(data);
			this.ApplyRepaintFlags(RepaintFlags.Data | RepaintFlags.Axes | RepaintFlags.Legend | RepaintFlags.DataGrid | RepaintFlags.Layout);
		}

		void IDataAmbient.ChangeDataSourceAtDesignTime()
		{
			if (!this.IsDesignMode)
				return;
			((IDataEx)this.dataValues).Clear();
			this.dataValues.RequestRandomize(RandomFlags.Invalidate);
			this.RaiseUserChanged();
		}

		void IDataAmbient.ReadFromDataProvider(IDataProvider dataProvider)
		{
			DataSourceSettings settings = this.DataSourceSettings;
			IDataProvider bound = settings.DataProvider;
			((IAssignDataProvider)settings).DataProvider = dataProvider;
			try
			{
				settings.ReadData();
			}
			finally
			{
				((IAssignDataProvider)settings).DataProvider = bound;
			}
		}
		#endregion

		#region IDualData Members
		IDataEx IDualData.Data
		{
			get
			{
				return this.activeDataValues;
			}
		}

		IDataEx IDualData.RawData
		{
			get
			{
				return this.dataValues;
			}
		}

		bool IDualData.DualData
		{
			get
			{
				return this.activeDataValues != this.dataValues;
			}
			set
			{
				if (!value)
					this.activeDataValues = this.dataValues;
				else if (this.dataValues.Compacted)
					this.activeDataValues = (DataValues)((IDataEx)this.dataValues).CompactedData;
				this.ApplyRepaintFlags(RepaintFlags.Data | RepaintFlags.Axes | RepaintFlags.Layout);
			}
		}

		bool IDualData.RecalculateScaleIfNeeded()
		{
			return this.RecalculateScaleIfNeeded();
		}

		void IDualData.PrepareRandomDataIfNeeded()
		{
			this.PrepareRandomDataIfNeeded();
		}

		private bool RecalculateScaleIfNeeded()
		{
			if ((this.engine.m_pendingUpdates & (RepaintFlags.Recalculate | RepaintFlags.Scale | RepaintFlags.ScaleInfo)) == 0)
				return false;
			this.activeDataValues.RecalculateScale();
			this.engine.m_pendingUpdates &= ~(RepaintFlags.Recalculate | RepaintFlags.Scale | RepaintFlags.ScaleInfo);
			return true;
		}

		private void PrepareRandomDataIfNeeded()
		{
			// InitializeData syncs the series attributes with the data: they must exist
			if (this.seriesAttributes == null && !this.IsInitializingFromDesignerOutput && !this.IsSerializing)
				this.seriesAttributes = this.Series;
			this.InitializeData();
		}
		#endregion
	}
}
