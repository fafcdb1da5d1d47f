using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public partial class Chart
	{
		private const int FirstGalleryCommand = 29480;
		private const int FirstCommand = 29440;

		#region Construction and disposal
		/// <summary>
		/// Makes sure the string table of the chart can be read (also before the licence check,
		/// whose failure messages come from it).
		/// </summary>
		private void EnsureResources()
		{
			try
			{
				this.EnsureResourceSet();
			}
			catch (System.Resources.MissingManifestResourceException)
			{
				// no localized strings: GetLocalizedString falls back to the key
			}
		}

		/// <summary>
		/// Creates the parts of the chart: scale information, data, axes, panes, attributes,
		/// the dockable frame and the default border and background.
		/// </summary>
		private void InitializeDefaults()
		{
			this.flags |= ChartStateFlags.Suspended;
			this.engine = new ScaleInfoBase(this);
			this.activePalette = new DravoTec.WinForms.Internal.Palette(DravoTec.WinForms.Internal.Palette.DefaultPaletteName);
			this.highlightAttributes = new HighlightAttributes(this);
			this.marginSettings = new Margins(this);
			this.attributes3D = new Attributes3D(this);
			this.engine.m_engine3D = new Renderer3D(this.attributes3D);
			this.dataValues = this.activeDataValues = new DataValues(this);
			this.engine.m_data = this.activeDataValues;
			this.axisXCollection = new AxisXCollection(this);
			this.panes = new PaneCollection(this);
			this.globalAttributes = new GlobalAttributes(this);
			IGalleryType galleryType;
			IGalleryTypeEx galleryTypeEx;
			this.globalAttributes.ResolveGalleryType(Gallery.Lines, out galleryType, out galleryTypeEx);
			this.globalAttributes.ApplyGalleryType(Gallery.Lines, (int)Gallery.Lines, galleryType, galleryTypeEx, false);
			this.personalizeAttributes = new PersonalizeAttributes(this);
			this.frame = new DockableFrame(this);
			this.ApplyDefaultBorder();
			this.ApplyDefaultBackground();
			this.exportSize = Size.Empty;
			this.engine.m_bHorizontal = this.globalAttributes.ComputeHorizontal();
			this.flags &= ~ChartStateFlags.Suspended;
		}

		/// <summary>
		/// Creates the child window that paints the plot area and joins it to the frame.
		/// </summary>
		private void InitializeControl()
		{
			this.InitializeChildren();
			this.ApplyDoubleBuffer();
			this.ApplyRepaintFlags(RepaintFlags.All);
		}

		/// <summary>
		/// Releases the parts of the chart.
		/// </summary>
		private void DisposeComponents()
		{
			this.flags |= ChartStateFlags.SuspendedFlag;
			this.ReleaseState(ChartActions.All);
			if (this.highlightAttributes != null)
				((IDisposable)this.highlightAttributes).Dispose();
			if (this.globalAttributes != null)
				((IDisposable)this.globalAttributes).Dispose();
			if (this.frame != null)
				this.frame.Dispose();
			if (this.stringResources != null)
			{
				this.stringResources.Close();
				this.stringResources = null;
			}
			AdornmentPainter.DisposeObject(ref this.chartFont, true);
		}

		/// <summary>
		/// Resets the chart: its data, its attributes and its tools.
		/// </summary>
		internal void Reset(bool data, bool attributes, bool tools)
		{
			ChartActions actions = 0;
			if (data)
				actions |= ChartActions.DataUpdate;
			if (attributes)
				actions |= ChartActions.ExtensionUpdate | ChartActions.AxisUpdate | ChartActions.LegendUpdate | ChartActions.PaletteUpdate | ChartActions.GalleryUpdate;
			if (tools)
				actions |= ChartActions.SeriesUpdate | ChartActions.ToolBarUpdate | ChartActions.ConditionalUpdate | ChartActions.PointUpdate;
			this.ReleaseState(actions);
			this.ApplyRepaintFlags(RepaintFlags.All);
		}
		#endregion

		#region Commands
		internal void EnsureCommandCollection(bool createDispatcher, bool reinitialize, bool skipExtensions)
		{
			if (this.commands == null)
			{
				this.commands = new CommandCollection();
				reinitialize = true;
				createDispatcher = true;
			}
			if (reinitialize)
				ChartCommands.SetupCommandsBar(this, createDispatcher, skipExtensions);
			else if (createDispatcher)
				this.EnsureCommandDispatcher(true);
		}

		/// <summary>
		/// Creates the handler of the chart commands; with <paramref name="rebind"/> an existing
		/// handler is attached again to the current command collection.
		/// </summary>
		internal void EnsureCommandDispatcher(bool rebind)
		{
			if (this.commandDispatcher != null && !rebind)
				return;
			if (this.commandDispatcher == null)
				this.commandDispatcher = new ChartCommandHandler();
			this.commandDispatcher.Initialize(this);
		}
		#endregion

		#region Resources and strings
		/// <summary>
		/// Manifest name of a resource of the chart assembly (without the ".resources" of resource sets):
		/// <c>DravoTec.WinForms.</c><paramref name="name"/>, or else the embedded resource whose
		/// name ends with "." + <paramref name="name"/>.
		/// </summary>
		internal static string ResourceKey(string name)
		{
			const string ResourcesExtension = ".resources";
			string key = typeof(Chart).Namespace + "." + name;
			string[] names = typeof(Chart).Assembly.GetManifestResourceNames();
			if (Array.IndexOf(names, key) >= 0 || Array.IndexOf(names, key + ResourcesExtension) >= 0)
				return key;
			string suffix = "." + name;
			foreach (string manifestName in names)
			{
				string baseName = manifestName.EndsWith(ResourcesExtension, StringComparison.Ordinal)
					? manifestName.Substring(0, manifestName.Length - ResourcesExtension.Length)
					: manifestName;
				if (baseName.EndsWith(suffix, StringComparison.Ordinal))
					return baseName;
			}
			return key;
		}

		/// <summary>
		/// Reads an embedded resource of the chart assembly: images (png, bmp, gif, jpg, ico) are returned as
		/// <see cref="Image"/>, anything else as the bytes of the resource.
		/// </summary>
		/// <param name="name">File name of the resource, with its extension.</param>
		/// <param name="quiet">When true, a missing resource gives null; otherwise it throws.</param>
		internal static object GetResourceObject(string name, bool quiet)
		{
			Stream stream = typeof(Chart).Assembly.GetManifestResourceStream(ResourceKey(name));
			if (stream == null)
			{
				if (quiet)
					return null;
				throw new System.Resources.MissingManifestResourceException(ResourceKey(name));
			}
			using (stream)
			{
				MemoryStream copy = new MemoryStream();
				byte[] buffer = new byte[4096];
				int read;
				while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
					copy.Write(buffer, 0, read);
				copy.Position = 0;
				string extension = Path.GetExtension(name).ToLowerInvariant();
				switch (extension)
				{
					case ".png":
					case ".bmp":
					case ".gif":
					case ".jpg":
						return new Bitmap(copy);
					case ".ico":
						return new Icon(copy).ToBitmap();
					default:
						return copy.ToArray();
				}
			}
		}

		/// <summary>
		/// Overrides a string of the string table (messages, masks) for this chart.
		/// </summary>
		internal void SetMessageText(string key, string text)
		{
			if (this.messageTexts == null)
				this.messageTexts = new Hashtable();
			if (text == null)
				this.messageTexts.Remove(key);
			else
				this.messageTexts[key] = text;
			if (this.messageTexts.Count == 0)
				this.messageTexts = null;
		}
		#endregion

		#region Layout and painting
		/// <summary>
		/// Adds a dockable bar (legend box, data grid, tool bar) to the frame of the chart.
		/// </summary>
		internal void AddDockableBar(IDockableBar bar)
		{
			AmbientUtils.SetAmbient(bar, this);
			this.frame.Add(bar, this.IsDesignMode);
			this.frame.PostAdd(bar);
		}

		/// <summary>
		/// Paints the chart (axes, series, titles) with the scale computed by the last <see cref="UpdateScaleInfo"/>.
		/// </summary>
		internal void BeginPaintBar(PaintBar paintBar, IGraphicsEx gx)
		{
			int numMark;
			SeriesMarkPainter painter = new SeriesMarkPainter(this, gx);
			// the painter paints the background of the bar (and of the panes) as the bar asks
			painter.m_wPaintBar = paintBar;
			painter.PaintMarks(this.frame, paintBar, out numMark);
			this.engine.m_pendingUpdates &= ~(RepaintFlags.Redraw | RepaintFlags.Paint);
		}

		/// <summary>
		/// Computes the scale for a paint of the plot area into <paramref name="bounds"/> (print, export).
		/// </summary>
		private void PaintArea(IGraphicsEx gx, bool printing, ref Rectangle bounds)
		{
			this.UpdateScaleInfo(gx, printing, bounds);
		}

		/// <summary>
		/// Does the pending layout and paints at once (the hit test of every mouse move asks for it,
		/// so nothing is laid out or invalidated again when nothing is pending).
		/// </summary>
		private void PaintAll()
		{
			if (!IsHandleCreated)
				return;
			if ((this.engine.m_pendingUpdates & RepaintFlags.Layout) != 0)
			{
				IGraphicsEx gx = this.CreateGraphicsEx();
				this.RecalcLayoutFor(gx, true);
				gx.Dispose();
			}
			this.Update();
			this.chartSurface.Update();
		}

		/// <summary>
		/// Stores what must be recalculated or repainted; it is done on the next paint.
		/// </summary>
		internal void RequestRepaint(RepaintFlags flags)
		{
			this.engine.m_pendingUpdates |= flags;
			// galleries, specific, 3D and axes changes update the checked and enabled states of the commands
			if ((flags & DesignRepaintFlag) != 0 && this.commandDispatcher != null)
				this.commandDispatcher.UpdateCommandStates(flags);
		}

		internal void BeginUpdate()
		{
			this.flags |= ChartStateFlags.Suspended;
		}

		internal void EndUpdate()
		{
			this.flags &= ~ChartStateFlags.Suspended;
			// while suspended the changes were only stored: the legend, the data grid and a pending layout are redone too
			this.ApplyRepaintFlags(RepaintFlags.InvalidateControl | RepaintFlags.InvalidatePlotArea | RepaintFlags.Legend | RepaintFlags.DataGrid
				| (this.engine.m_pendingUpdates & RepaintFlags.Layout));
		}

		/// <summary>
		/// Zooms the X axis so that it shows 100/<paramref name="percentage"/> of its values, starting at the current position.
		/// </summary>
		internal void ZoomToPercentage(int percentage)
		{
			if (percentage <= 0)
				return;
			AxisX axis = this.AxisX;
			// the whole scale of the axis; the start is the first value in view (ScrollPosition counts steps, not values)
			double min = Math.Min(axis.ValidatedMin, axis.ValidatedMax);
			double max = Math.Max(axis.ValidatedMin, axis.ValidatedMax);
			double extent = (max - min) * 100d / percentage;
			double start, end;
			axis.GetScrollView(out start, out end);
			if (start < min || start + extent > max)
				start = min;
			this.Zoom = true;
			axis.Zoom(start, start + extent);
			this.OnUserZoom(EventArgs.Empty);
		}

		/// <summary>
		/// Computes the scale information for a paint of the whole chart area <paramref name="rectFull"/>:
		/// the data, the series and points shown, the axes ranges and the plot area left by the axes.
		/// </summary>
		internal void UpdateScaleInfo(IGraphicsEx gx, bool printing, Rectangle rectFull)
		{
			ScaleInfoBase scale = this.engine;
			if (printing)
			{
				scale.m_flags |= ScaleFlags.Print;
				scale.m_dpi = (int)gx.Graphics.DpiX;
			}
			else
			{
				scale.m_flags &= ~ScaleFlags.Print;
				scale.m_dpi = ScaleInfoBase.ScreenDpi;
			}

			this.PrepareRandomDataIfNeeded();
			this.RecalculateScaleIfNeeded();

			DataValues data = this.activeDataValues;
			scale.m_data = data;
			scale.m_dataRaw = this.dataValues;
			scale.m_dwTypeProp = this.globalAttributes.TypeProp;
			scale.m_bHorizontal = this.globalAttributes.ComputeHorizontal();
			scale.m_bUseXData = data.X.HasData;
			scale.m_rotatedView = this.attributes3D.Enabled && this.attributes3D.Rotated;
			// series stacked on their own (Series[i].Stacked) pile up in groups instead of all together
			scale.m_multiStacked = this.globalAttributes.HasMultiFlag(MultiFlag.Stacked);
			scale.m_seriesCount = data.Series;
			scale.m_pointCount = data.Points;
			scale.m_visibleSeriesCount = 0;
			for (int i = 0; i < scale.m_seriesCount; i++)
			{
				if (((IAmbient)this).IsSeriesVisible(i))
					scale.m_visibleSeriesCount++;
			}
			// a gallery that paints its series in groups (high, low, close...) needs at least one group,
			// as RefreshGallery asks when the gallery is chosen; otherwise the painter shows a message
			if (scale.m_seriesCount != 0 && !this.globalAttributes.HasMultiFlag(MultiFlag.Gallery)
				&& this.globalAttributes.RequiredSeries > scale.m_seriesCount)
				scale.m_flags |= ScaleFlags.InvalidGallery;
			else
				scale.m_flags &= ~ScaleFlags.InvalidGallery;
			// the 3D view reaches the painters through the flags of the attributes and the 3D engine of the scale
			AttributesBase attributes = this.globalAttributes.Attributes;
			attributes.SetFlag(AttributesFlags.Show3D, this.attributes3D.Enabled);
			attributes.SetFlag(AttributesFlags.Cluster, this.attributes3D.Cluster);
			// clustered 3D series stand one behind the other, otherwise (not stacked) they stand side by side
			int series = Math.Max(scale.m_visibleSeriesCount, 1);
			bool cluster = attributes.IsFlag(AttributesFlags.Show3D) && attributes.IsFlag(AttributesFlags.Cluster);
			// stacked series, and those of a gallery that does not set them side by side (Bar.Overlap), share one slot
			bool stacked = ((scale.m_dwTypeProp & GalleryProp.Stacked) != 0 && attributes.stacked != Stacked.No)
				|| (scale.m_dwTypeProp & GalleryProp.SideBySide) == 0;
			scale.m_nDepth = cluster ? series : 1;
			scale.m_nSideBySide = cluster || stacked ? 1 : series;
			scale.m_firstSeries = 0;
			scale.m_lastSeries = scale.m_seriesCount - 1;
			scale.ScrollDataTo(scale.m_nScrollPos);
			// the points in view are those the X axis shows (as its last layout left it); the painters count
			// the first and last points painted from the scroll position
			scale.SetVisiblePoints(this.AxisX);
			scale.m_firstPoint = 0;
			scale.m_lastPoint = scale.m_pointCount - 1;
			if (scale.m_paintFlags == null || scale.m_paintFlags.Length < scale.m_seriesCount)
				scale.m_paintFlags = new PaintMarkFlags[scale.m_seriesCount];

			// without a rectangle (a property asking for the scale) the plot area of the last layout stays
			if (rectFull.IsEmpty)
				return;

			// the plot area is what the margins (or the axes) leave
			scale.PrepareLayout();
			scale.SetBounds(rectFull, rectFull);
			Rectangle plot = rectFull;
			bool hasAxes = (scale.m_dwTypeProp & GalleryProp.Axis) != 0;
			if (!this.marginSettings.Auto)
			{
				plot = Rectangle.FromLTRB(
					rectFull.Left + scale.LogicalToPhysical(this.marginSettings.Left),
					rectFull.Top + scale.LogicalToPhysical(this.marginSettings.Top),
					rectFull.Right - scale.LogicalToPhysical(this.marginSettings.Right),
					rectFull.Bottom - scale.LogicalToPhysical(this.marginSettings.Bottom));
			}
			else if (this.ShouldSerializeTitles())
			{
				// the titles are painted in the margins: they take their room from the edges first
				this.titles.MeasureTitles(gx, RepaintFlags.BarAll, ref plot);
			}
			if (this.marginSettings.Auto && hasAxes)
			{
				// a small gap keeps the labels at the ends of the axes inside the chart
				int gap = scale.LogicalToPhysical(8);
				plot.Inflate(-gap, -gap);
				foreach (Axis axis in this.GetAllAxes(true))
					axis.PaintAxis(scale, gx, ref plot, RepaintFlags.All);
			}
			// the series of a 3D chart take the depth of a point each; seen obliquely, the back of the
			// plot area shifts right and up, and its front leaves room for that
			scale.m_zMax = 0;
			scale.m_zDesp = 0;
			scale.m_zWall = 0;
			if (hasAxes && this.attributes3D.Enabled && (scale.m_dwTypeProp & GalleryProp.No3D) == 0)
			{
				int slot = scale.m_nNumMark > 0 ? (scale.m_bHorizontal ? plot.Height : plot.Width) / scale.m_nNumMark : 0;
				scale.m_zMax = ChartHelpers.MulDiv(slot * scale.m_nDepth, this.attributes3D.Depth, 100);
				// the walls stand where their inner faces are seen: the side wall on the left while the back of the
				// chart goes right (oblique view, AngleY below 180), else on the right; seen from behind (AngleY
				// between 90 and 270) the back wall stands at the near end of the depth
				bool rotated = this.attributes3D.Rotated;
				int angleY = this.attributes3D.AngleY;
				scale.m_x3DSig = rotated && angleY > 180 ? 1 : -1;
				scale.m_zSig = rotated && angleY > 90 && angleY < 270 ? -1 : 1;
				// the back wall (grid lines, sections) stands at the far end of the depth
				scale.m_zWall = scale.m_zSig > 0 ? scale.m_zMax : 0;
				if (!this.attributes3D.Rotated)
				{
					scale.m_zDesp = (int)(scale.m_zMax * Renderer3D.ObliqueFactorX);
					plot.Width -= scale.m_zDesp;
					plot.Y += scale.m_zDesp;
					plot.Height -= scale.m_zDesp;
				}
			}
			if (plot.Width < 0)
				plot.Width = 0;
			if (plot.Height < 0)
				plot.Height = 0;
			scale.SetBounds(rectFull, plot);
			// the side wall (and the Y line of the Math axes style) stands on the edge of the plot area on its side
			scale.m_xWall = scale.m_x3DSig > 0 ? plot.Right : plot.Left;

			// the panes share the plot area and lay their axes out; the X axis may scroll the data to its view
			this.panes.Layout(scale, gx, this.axisXCollection);
			scale.SetVisiblePoints(this.AxisX);

			// each pane makes room for its own visible series
			int[] paneSeries = new int[scale.m_paneInfo.Length];
			for (int i = 0; i < scale.m_seriesCount; i++)
			{
				if (((IAmbient)this).IsSeriesVisible(i))
				{
					Pane pane = (this.GetSeriesAttributes(i).AxisY ?? this.AxisY).Pane;
					paneSeries[(pane != null) ? pane.Index : 0]++;
				}
			}
			for (int i = 0; i < paneSeries.Length; i++)
			{
				int count = Math.Max(paneSeries[i], 1);
				scale.m_paneInfo[i].seriesCount = paneSeries[i];
				scale.m_paneInfo[i].depth = cluster ? count : 1;
				scale.m_paneInfo[i].sideBySide = cluster || stacked ? 1 : count;
			}
			scale.m_pendingUpdates &= ~(RepaintFlags.Recalc | RepaintFlags.ScaleInfo);
		}
		#endregion

		#region Chart state and series
		/// <summary>
		/// Gets the attributes of a series: its own ones or, when it has none, those shared by all series.
		/// </summary>
		internal SeriesAttributes GetSeriesAttributes(int series)
		{
			if (this.seriesAttributes != null)
			{
				SeriesAttributes attributes = this.seriesAttributes.GetItemOrNull(series);
				if (attributes != null)
					return attributes;
			}
			return this.globalAttributes.GetSeriesAttributes(series);
		}

		/// <summary>
		/// True when the series have attributes of their own.
		/// </summary>
		internal bool HasSeriesAttributes()
		{
			return this.seriesAttributes != null;
		}

		/// <summary>
		/// Applies the licence state again after the licence reminder was closed.
		/// </summary>
		internal void bo()
		{
			this.ApplyRepaintFlags(RepaintFlags.Layout | RepaintFlags.InvalidateControl);
		}

		/// <summary>
		/// Gets the group of series a series paints with (the series a gallery needs together,
		/// e.g. high, low and close), as the first series and the number of series.
		/// </summary>
		internal void GetSeriesRange(int series, out int firstSeries, out int count)
		{
			SeriesAttributes attributes = this.GetSeriesAttributes(series);
			object required = attributes.GalleryType == null ? null :
				attributes.GalleryType.GetAttr((int)attributes.Gallery, GalleryAttribute.NumSeriesPaint, null, null);
			count = required != null ? (int)required : attributes.RequiredSeries;
			if (count <= 0)
				count = 1;
			if (this.globalAttributes.HasMultiFlag(MultiFlag.Gallery))
			{
				firstSeries = series;
				while (firstSeries > 0 && this.GetSeriesAttributes(firstSeries - 1).Gallery == attributes.Gallery && series - firstSeries + 1 < count)
					firstSeries--;
			}
			else
				firstSeries = series / count * count;
		}

		internal bool HasChartStyle(ChartStyles style)
		{
			return (this.chartStyles & style) != 0;
		}

		internal bool IsChangeAllowed(AllowChanges change)
		{
			// All (a bit of its own) allows every change
			return (this.allowChangeFlags & (change | AllowChanges.All)) != 0;
		}

		internal void SetChartFont(Font font)
		{
			if (font == null)
			{
				this.ResetFont();
				return;
			}
			if (this.chartFont != font)
				AdornmentPainter.DisposeObject(ref this.chartFont, true);
			this.chartFont = font;
			this.flags |= ChartStateFlags.CustomFont;
			this.ApplyRepaintFlags(RepaintFlags.Font | RepaintFlags.Layout);
		}

		internal void SetChartStyles(ChartStyles styles)
		{
			this.chartStyles = styles;
			if ((styles & ChartStyles.NoTextSmoothing) != 0)
				this.smoothFlags &= ~SmoothFlags.Text;
			else
				this.smoothFlags |= SmoothFlags.Text;
		}

		/// <summary>
		/// Changes the gallery of a series (-1: of all series). <paramref name="gallery"/> is a
		/// <see cref="Gallery"/> value, or the id of a gallery command (the built-in galleries and the
		/// galleries the extensions add).
		/// </summary>
		internal void SetSeriesGallery(int series, int gallery)
		{
			IGalleryType galleryType = null;
			int subType = 0;
			if (gallery > FirstGalleryCommand && gallery <= FirstGalleryCommand + (int)Gallery.Gantt)
				gallery -= FirstGalleryCommand;
			else if (gallery >= FirstCommand)
				galleryType = this.Extensions.FindGalleryCommand(gallery, out subType);
			else if (gallery > (int)Gallery.Gantt)
				galleryType = this.Extensions.GetGalleryType(gallery, out subType);

			if (series < 0)
			{
				if (galleryType != null)
					this.GalleryAttributes = galleryType;
				else
					this.Gallery = (Gallery)gallery;
			}
			else
			{
				SeriesAttributes attributes = this.Series[series];
				if (galleryType != null)
					attributes.ApplyGallery((Gallery)this.Extensions.GetGalleryIndex(galleryType), subType, galleryType, galleryType as IGalleryTypeEx);
				else
					attributes.Gallery = (Gallery)gallery;
			}
			this.ApplyRepaintFlags(RepaintFlags.GalleryType | RepaintFlags.Legend | RepaintFlags.Layout);
		}
		#endregion
	}
}
