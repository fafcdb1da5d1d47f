using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	public partial class Chart : Control, IDeserializationCallback, IFrameClient,
		IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost,
		IPersistable, ISerializable, ISupportInitialize, IChartComponent
	{
		#region Methods
		internal static PointAttributes GetPointAttributes(Gallery gallery, object dataSource)
		{
			switch(gallery)
			{
				case Gallery.Lines:
					if (linePointStyle == null)
					{
						linePointStyle = new PointAttributes();
						linePointStyle.Line.Width = 2;
						linePointStyle.MarkerSize = 4;
					}
					return linePointStyle;

				case Gallery.Bar:
					if (barPointStyle == null)
					{
						barPointStyle = new PointAttributes();
					}
					return barPointStyle;

				case Gallery.Area:
				case Gallery.Scatter:
					return null;

				case Gallery.Pie:
					bool canHighlightSeries = false;
					// let highlight manager decide whether we select a series or point
					IHighlightManager highlightManager = dataSource as IHighlightManager;
					if (highlightManager != null)
						canHighlightSeries = highlightManager.CanHighlight(HighlightType.Series, new SeriesPointInfo())
							!= Highlightable.No;

					if (canHighlightSeries)
					{
						if (borderedPointStyle == null)
						{
							borderedPointStyle = new PointAttributes();
							borderedPointStyle.Border.Width = 2;
						}
						return borderedPointStyle;
					}

					if (areaPointStyle == null)
					{
						areaPointStyle = new PointAttributes();
						areaPointStyle.Border.BetweenSegments = true;
						areaPointStyle.Border.Width = 2;
					}
					return areaPointStyle;

				default:
					return null;
			}
		}
		
		internal void HighlightObject(IUIObject uiel)
		{
			IHighlightManager highlightManager = highlightAttributes;
			if (!highlightAttributes.Enabled) return;
			highlightManager.ShowHighlightedObject(uiel, MouseButtons.Right);
			highlightActive = true;
			highlightManager.Lock(+1);
			commandDispatcher.isCommandPending = true;
		}

		internal void ReleaseHighlight(bool clear)
		{
			if( highlightActive )
			{
				highlightActive = false;
				IHighlightManager highlightManager = highlightAttributes;
				highlightManager.Lock(-1);
				if( clear )
					highlightManager.ClearHighlight(null);
			}
		}

		private IGraphicsEx CreateGraphicsEx()
		{
			return new DravoTec.WinForms.Internal.GraphicsEx(CreateGraphics());
		}

		private Color DefaultPageColor
		{
			get
			{
				try
				{
					if (Parent != null)
						return Parent.BackColor;
				}
				catch(SecurityException)
				{
					// do nothing
				}
				return System.Drawing.Color.White;
			}
		}

		#region IContainerX Members
		void IAmbientDisplay.ShowContextMenu(Point point, IUIObject uiel, bool constructOnly)
		{
			chartSurface.ShowContextMenu(point, uiel, constructOnly);
		}

		void IAmbient.SetFocus()
		{
			Focus();
		}

		void IDataAmbient.InvalidatePoint(int index, GalleryProp altProp, bool redrawPalette, bool doPoint, int valueIndex)
		{
			chartSurface.InvalidateSeriesMarkers(index, altProp, redrawPalette, doPoint, valueIndex);
			if (ChartCommands.IsBarVisible(dataGrid))
				dataGrid.Repaint();
		}

		void IDataAmbient.ScrollPlotArea(int step, bool horizontal, bool view2D)
		{
			chartSurface.InvalidateAxisRegion(step, horizontal, view2D);
		}

		PropertyDescriptorCollection IDataAmbient.CurrentDataSourceColumns
		{
			get
			{
				if (DataSource == null)
				{
					return null;
				}
				IDataProvider dataProvider = DataSourceSettings.GetDataProvider();
				if(dataProvider == null)
				{
					return new PropertyDescriptorCollection(new PropertyDescriptor[0]);
				}
				return dataProvider.GetItemProperties();
			}
		}

		PropertyDescriptorCollection IDataAmbient.GetDataSourceColumns(object dataSource)
		{
			IDataProvider dataProvider = DataSourceSettings.DetectDataProvider(dataSource, this);
			if (dataProvider == null)
			{
				return null;
			}
			return dataProvider.GetItemProperties();
		}
		#endregion

		#region IAdornmentHost Members
		void IAdornmentHost.OnAdornmentDirty(bool flush, bool bMeasure)
		{
			if (flush)
				ApplyRepaintFlags(bMeasure ? (RepaintFlags.Layout | RepaintFlags.NCViews) : RepaintFlags.Layout);
			else
				ApplyRepaintFlags(RepaintFlags.Adornments | RepaintFlags.SNViews | RepaintFlags.Redraw);
		}

		void IAdornmentHost.RecalcLayout(bool bMeasure)
		{
			ApplyRepaintFlags(bMeasure ? (RepaintFlags.Layout | RepaintFlags.NCViews) : RepaintFlags.Layout);
		}
		#endregion

		#region IContainerX
		Graphics IContainerX.CreateGraphics()
		{
			if(chartSurface != null) return chartSurface.CreateGraphics();
			return null;
		}

		void IContainerX.Invalidate(Rectangle r)
		{
			if ((flags & ChartStateFlags.Suspended) != 0)
				return;

			if(!r.IsEmpty)
			{
				chartSurface.Invalidate(r);
			}
			else
			{
				chartSurface.Invalidate();
			}
			engine.m_pendingUpdates |= RepaintFlags.Redraw;
		}

		object IContainerX.Window
		{
			get
			{
				return chartSurface;
			}
		}
		#endregion

		#region IFrameClient Members
		void IFrameClient.LayoutClient(BarLayoutEventArgs lo, LayoutClientState state)
		{
			switch(state)
			{
				default:
					break;

				case LayoutClientState.Layout:
					chartSurface.SetBounds(lo.m_rect.X, lo.m_rect.Y, lo.m_rect.Width, lo.m_rect.Height);
					ApplyRepaintFlags(RepaintFlags.SNViews | RepaintFlags.Recalc);
					break;

				case LayoutClientState.PreLayout:
					ApplyRepaintFlags(RepaintFlags.All);
					break;

				case LayoutClientState.PreLayoutPaint:
				{
					ApplyRepaintFlags(RepaintFlags.Recalc);
					PaintArea(lo.m_gx, ((lo.m_flags & LayoutFlag.Print) != 0), ref lo.m_rect);
					break;
				}

				case LayoutClientState.LayoutPaint:
					ApplyRepaintFlags(RepaintFlags.Recalc);
					break;
			}
		}
		#endregion

		#region IChartComponent Members
		void IChartComponent.OnMouseDown(HitTestEventArgs e)
		{
			OnMouseDown(e);
		}

		void IChartComponent.OnMouseUp(HitTestEventArgs e)
		{
			OnMouseUp(e);
		}

		void IChartComponent.OnMouseMove(HitTestEventArgs e)
		{
			OnMouseMove(e);
		}

		void IChartComponent.OnMouseClick(HitTestEventArgs e)
		{
			OnMouseClick(e);
		}

		void IChartComponent.OnMouseDoubleClick(HitTestEventArgs e)
		{
			OnMouseDoubleClick(e);
		}
		#endregion

		#endregion

		#region Events
		#region Not overridden
		/// <summary>
		/// Allows a custom effect when the mouse-pointer enters the control.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected internal void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
		}

		/// <summary>
		/// Allows a custom effect when the mouse-pointer leaves the control.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected internal void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
		}
		#endregion

		#region Overridden
		/// <summary>
		/// Fires when the <see cref="T:Chart"/> receives the input focus.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnGotFocus(System.EventArgs e)
		{
			if ((extensions != null) && extensions.Call(ExtensionHook.Control, IKeyboardXMethod.SetFocus, new object[] { true }))
			{
				return;
			}
			base.OnGotFocus(e);
		}

		/// <summary>
		/// Fires when the <see cref="T:Chart"/> looses the input focus.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnLostFocus(System.EventArgs e)
		{
			if ((extensions != null) && extensions.Call(ExtensionHook.Control, IKeyboardXMethod.SetFocus, new object[] { false }))
			{
				return;
			}
			base.OnLostFocus(e);
		}

		/// <summary>
		/// Fires when the mouse wheel has been moved.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnMouseWheel(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			int nNew = AxisX.ScrollPosition;
			if (!engine.m_bHorizontal)
			{
				nNew -= e.Delta/120;
			}
			else
			{
				nNew += e.Delta/120;
			}
			AxisX.ScrollPosition = Math.Min(nNew, AxisX.ScrollSize);
			OnUserScroll(new AxisEventArgs(AxisX));
		}

		/// <summary>
		/// Allows an effect when a key is pressed.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			if (extensions != null && extensions.Call(ExtensionHook.Control, IKeyboardXMethod.KeyDown, new object[] { e }))
			{
				return;
			}

			base.OnKeyDown(e);

			int scrollPosDelta = 0;
			int vertDelta = 0;

			if (e.Handled)
				return;

			// give precedence to highlighting
			if (highlightAttributes.IsHighlighting)
			{
				highlightAttributes.HandleKey(true, e, chartSurface);
				return;
			}

			switch (e.KeyCode)
			{
				case Keys.Prior:
					// page up
					scrollPosDelta = 0 - (int)(engine.m_nNumMark / AxisX.CurrentStep);
					break;
				case Keys.Next:
					// page down
					scrollPosDelta = (int)(engine.m_nNumMark / AxisX.CurrentStep);
					break;
				case Keys.End:
					scrollPosDelta = AxisX.ScrollSize - AxisX.ScrollPosition;
					break;
				case Keys.Home:
					scrollPosDelta = 0 - AxisX.ScrollPosition;
					break;
				case Keys.Left:
					scrollPosDelta = -1;
					break;
				case Keys.Up:
					vertDelta = 1;
					break;
				case Keys.Right:
					scrollPosDelta = 1;
					break;
				case Keys.Down:
					vertDelta = -1;
					break;
				default:
					break;
			}
			if (engine.m_bHorizontal)
			{
				AdornmentPainter.Swap(ref scrollPosDelta, ref vertDelta);
			}
			if (scrollPosDelta != 0)
			{
				AxisX.ScrollPosition += scrollPosDelta;
				OnUserScroll(new AxisEventArgs(AxisX));
			}
			if (vertDelta != 0)
			{
				AxisY.ScrollPosition += vertDelta;
				OnUserScroll(new AxisEventArgs(AxisY));
			}
		}

		/// <summary>
		/// Allows an effect when a key is released.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			if(extensions!=null && extensions.Call(ExtensionHook.Control,IKeyboardXMethod.KeyUp,new object[] { e }))
			{
				return ;
			}
			base.OnKeyUp(e);

			// give precedence to highlighting
			if (highlightAttributes.IsHighlighting)
			{
				highlightAttributes.HandleKey(false, e, chartSurface);
			}
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			if (personalizeAttributes.AutoSave && this.Dirty && !Disposing)
			{
				personalizeAttributes.Save();
			}
			base.OnHandleDestroyed(e);
		}

		#region Our protected methods
		/// <summary>
		/// Fires when the chart is re-sized.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnResize(System.EventArgs e)
		{
			frame.HasSize = true;
			base.OnResize(e);
			ApplyRepaintFlags(RepaintFlags.Layout);
		}

		/// <summary>
		/// Fires when the chart is re-painted.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			if (IsSerializing)
				return;

			IGraphicsEx gx = new DravoTec.WinForms.Internal.GraphicsEx(e.Graphics);
			Rectangle rect = ClientRectangle;
			if ((engine.m_pendingUpdates & RepaintFlags.Layout) != 0)
			{
				RecalcLayoutFor(gx, (engine.m_pendingUpdates & (RepaintFlags.Layout | RepaintFlags.NCViews)) == (RepaintFlags.Layout | RepaintFlags.NCViews));
			}
			frame.Paint(gx, ref rect, PaintBar.Control1);
		}

		private void OnParentBackColorChanged(object sender, EventArgs e)
		{
			// we MUST trigger a repaint since in case the back color
			// of the parent container is changed by the user somewhere
			// like from Form_Load, we may get our initial backcolor
			// changed from a transparent to an opaque value that yields
			// a completely different layout calculation, (we must make
			// room for axes, for instance)
			this.Invalidate();
		}

		/// <summary>
		/// Used internally. Fires when the chart changes its parent.
		/// </summary>
		/// <param name="e">Event arguments.</param>
		protected override void OnParentChanged(System.EventArgs e)
		{
			base.OnParentChanged (e);
			try
			{
			if (Parent == null)
			{
				if( parentControl != null )
				{
					parentControl.BackColorChanged -= backColorChangedHandler;
					parentControl = null;
				}
			}
			else
			{
				if( backColorChangedHandler == null )
					backColorChangedHandler = new EventHandler(this.OnParentBackColorChanged);
				Parent.BackColorChanged += backColorChangedHandler;
				parentControl = Parent;
			}
			this.Invalidate();
			}
			catch(SecurityException)
			{
				// do nothing
			}
		}

		#endregion
		#endregion
		#endregion
		
		internal void ApplyPersonalization()
		{
			if (DesignMode)
				return;

			if ((flags & ChartStateFlags.RestoreApplied) != 0)
				return;

			if ( !personalizeAttributes.CanRestore && personalizeAttributes.EnableRestore )
			{
				personalizeAttributes.SetAsDefault();
			}
			flags |= ChartStateFlags.RestoreApplied;	// done
		}

		internal void ClearTransientFlags()
		{
			flags &= ~ChartStateFlags.Transient;
		}

		public override string ToString()
		{
			return Name;
		}

		#region Exports and images
		#region ExportImageSize
		/// <summary>
		/// Gets or sets the size of the next exported image.
		/// </summary>
		/// <value>The size of the export image.</value>
		[
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Drawing.Size ExportImageSize
		{
			get { return exportSize; }
			set { exportSize = value; }
		}
		#endregion

		#region Export
		/// <summary>
		/// Exports a chart to a stream, also see <see cref="ExportImageSize"/>.
		/// </summary>
		/// <param name="format">Target format of the export.</param>
		/// <param name="stream">Stream where the output will be written.</param>
		public void Export(FileFormat format, Stream stream)
		{
			ExportTo(format, stream);
		}

		/// <summary>
		/// Exports a chart to the clipboard, also see <see cref="ExportImageSize"/>.
		/// </summary>
		/// <param name="format">Target format of the export.</param>
        /// <example>
        /// The following example exports a Chart to the Clipboard in two different formats. Replace Chart1 with the name of your Chart.
        /// Replace the data arrays with your data.
        /// This method is called when a BUTTON CONTROL is CLICKED.
        /// CODE:
        /// // export to clipboard
        /// Chart1.Export(FileFormat.Text);
        /// Chart1.Export(FileFormat.Metafile);
        /// // to paste the images we need a viewer such as the paint application 
        /// // press Ctrl-V to paste twice, the first paste will be in text mode, the second in image mode
        /// </example>
		public void Export(FileFormat format)
		{
			switch (format) 
			{
				case FileFormat.Text:
				{
					MemoryStream ms = new MemoryStream();
					char[] chars;

					ExportToText(ms, new UnicodeEncoding(false, false));
					chars = System.Text.Encoding.Unicode.GetChars(ms.ToArray());
					StringBuilder sb;
					sb = new StringBuilder(chars.Length);
					sb.Append(chars);
					Clipboard.SetDataObject(new DataObject(DataFormats.UnicodeText, sb.ToString()), true);
					ms.Close();
					break;
				}
				case FileFormat.Bitmap:
				{
					Bitmap bitmap;
					bitmap = this.ExportBitmap(null);
					Clipboard.SetDataObject(new DataObject(DataFormats.Bitmap, bitmap), true);
					break;
				}

				case FileFormat.Metafile:
				{
					Metafile mf;
					mf = this.ExportMetafile(null);
					AdornmentPainter.SetClipboardData(this, 14, mf.GetHenhmetafile());
					break;
				}

				default:
				{
					// in this scenario, do not localize the message
					throw new InvalidEnumArgumentException(string.Format(
						Culture,
						"Format not supported for the Clipboard ({0})", 
						format.ToString()));
				}
			}
		} 
		#endregion
        #endregion

		/// <summary>
		/// Allows the chart to correctly calculate the point where the
		/// user performed the mouse click.
		/// </summary>
		/// <param name="absoluteLocation">when true, the (x,y) parameters are relative to this control and the child at that point is located</param>
		/// <param name="x">Horizontal position</param>
		/// <param name="y">Vertical position</param>
		public HitTestEventArgs HitTest(int x, int y, bool absoluteLocation)
		{
			Control c = null;

			if (absoluteLocation)
			{
				System.Drawing.Point pt = new System.Drawing.Point(x, y);
				try
				{
					c = GetChildAtPoint(pt);
				}
				catch (SecurityException)
				{
					// quiet
				}
				if (c != null) 
				{
					x -= c.Left;
					y -= c.Top;
				}
			}
			else
			{
				c = chartSurface;
			}

			System.Windows.Forms.MouseEventArgs mouseArgs = new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, x, y, 0);
			DockBarHost host = c as DockBarHost;
			IHitTest ht;
			if (host != null)
				ht = host.GetDockableBar();
			else
				ht = chartSurface;

			IHitTestElement he = ht.HitTest(x, y);
			return new HitTestEventArgs(mouseArgs, c, he);
		}

		/// <summary>
		/// Allows the chart to correctly calculate the point where the
		/// user performed the mouse click.
		/// </summary>
		/// <param name="x">Horizontal position</param>
		/// <param name="y">Vertical position</param>
        public HitTestEventArgs HitTest(int x, int y)
		{
			return HitTest(x, y, false);
		}

		/// <summary>
		/// Forces a size update for a <c>Chart</c>.
		/// </summary>
		public void UpdateSizeNow()
		{
			PaintAll();
		}
	}
}
