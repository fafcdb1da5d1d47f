/*
 * A WinForms chart control that hosts a ChartSurface child and routes every repaint request
 * through ApplyRepaintFlags. ApplyRepaintFlags merges the request into pending state, then
 * invalidates the surface, the control itself or the docked bars (legend box, data grid, tool bar,
 * menu bar) according to the bits set. Binary serialization, the Template property and designer
 * persistence all round-trip through Export and Import. The ShouldSerialize and Reset methods tell
 * the designer which properties to write. BeginInit and EndInit keep a nesting counter that
 * IsInitializingFromDesignerOutput reads.
 */
using DravoTec.WinForms.Internal;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

namespace DravoTec.WinForms
{
	public partial class Chart : Control, IDeserializationCallback, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, ISerializable, ISupportInitialize, IChartComponent
	{
		/// <summary>
		/// Bit masks for ApplyRepaintFlags; DesignRepaintFlag (0xF0000) covers four bits and
		/// includes DesignLayoutRepaintFlag (0x20000).
		/// </summary>
		private const RepaintFlags ResizeRepaintFlag = (RepaintFlags) 0x10;
		private const RepaintFlags PlotRepaintFlag = (RepaintFlags) 0x20;
		private const RepaintFlags DataGridRepaintFlag = (RepaintFlags) 0x100;
		private const RepaintFlags LegendRepaintFlag = (RepaintFlags) 0x200;
		private const RepaintFlags ToolBarRepaintFlag = (RepaintFlags) 0x400;
		private const RepaintFlags MenuBarRepaintFlag = (RepaintFlags) 0x800;
		private const RepaintFlags LayoutRepaintFlag = (RepaintFlags) 0x1000;
		private const RepaintFlags ControlRepaintFlag = (RepaintFlags) 0x2000;
		private const RepaintFlags DesignLayoutRepaintFlag = (RepaintFlags) 0x20000;
		private const RepaintFlags DesignRepaintFlag = (RepaintFlags) 0xF0000;
		private const RepaintFlags BarsRepaintFlag = (RepaintFlags) 0x100000;
		private const RepaintFlags DeferredRepaintFlag = (RepaintFlags) 0x4000000;

		/// <summary>
		/// WinForms only
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeConditionalAttributes()
		{
			// A collection that exists but is empty is not written.
			if (this.conditionalAttributes != null)
			{
				return this.conditionalAttributes.Count != 0;
			}
			return false;
		}
		/// <summary>
		/// WinForms only
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeCommands()
		{
			return this.commands != null;
		}
		/// <summary>
		/// WinForms only
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializePanes()
		{
			// A single pane is not persisted; only extra panes are.
			return this.panes.Count > 1;
		}
		/// <summary>
		/// WinForms only
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeLegendBox()
		{
			return this.legendBox != null;
		}
		/// <summary>
		/// WinForms only
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeDataGrid()
		{
			return this.dataGrid != null;
		}
		/// <summary>
		/// WinForms only
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeToolBar()
		{
			return this.toolBar != null;
		}
		/// <summary>
		/// WinForms only
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeMenuBar()
		{
			return this.menuBar != null;
		}
		/// <summary>
		/// WinForms only
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializePlotAreaMargin()
		{
			return !this.marginSettings.Auto;
		}
		/// <summary>
		/// WinForms only
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetPlotAreaMargin()
		{
			this.marginSettings.Reset();
		}
		/// <summary>
		/// WinForms only
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeExtensions()
		{
			 return this.extensions != null;
		}
		/// <summary>
		/// WinForms only
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeGallery()
		{
			return this.globalAttributes.ShouldSerializeGallery();
		}
		/// <summary>
		/// WinForms only
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeGalleryAttributes()
		{
			Gallery gallery = this.globalAttributes.Gallery;
			// Attributes are written only when they exist, implement the internal IPersistable,
			// and the gallery value is at most 20.
			if (this.GalleryAttributes == null)
			{
				return false;
			}
			if (!(this.GalleryAttributes is DravoTec.WinForms.Internal.IPersistable))
			{
				return false;
			}
			return (int) gallery <= 20;
		}
		/// <summary>
		/// WinForms only
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializePalette()
		{
			return DravoTec.WinForms.Internal.Palette.IsCustomPalette(Palette);
		}

		public Chart()
		{
			// Layout stays suspended while the license is validated and defaults and the control
			// are set up, so no layout runs on half-initialized state; LicenseManager.Validate
			// throws if no valid license is found, and licenseInfo is read later in
			// RecalcLayoutFor.
			this.EnsureResources();
			SuspendLayout();
			licenseInfo = (ChartLicense) System.ComponentModel.LicenseManager.Validate(typeof(Chart), this);
			this.InitializeDefaults();
			this.InitializeControl();
			ResumeLayout();
		}
		/// <summary>
		/// Deserializes a chart object.
		/// </summary>
		protected Chart(SerializationInfo info, StreamingContext context): this()
		{
			byte[] data = (byte[]) info.GetValue("Data", typeof(byte[]));
			MemoryStream stream = new MemoryStream(data, false);
			Import(FileFormat.Binary, stream);
		}
		/// <summary>
		/// Calls to this and the other NEVER-conditional trace methods are kept only when the NEVER
		/// symbol is defined.
		/// </summary>
		[Conditional("NEVER")]
		private static void TraceUiObject(IUIObject uiObject)
		{
		}
		bool AllowEvents
		{
			get
			{
				return true;
			}
		}
		private void ApplyPendingLayout()
		{
			// Galleries above 20 request a design-layout repaint before layout runs; the surface
			// is reset after layout in every case.
			if ((int) this.globalAttributes.Attributes.gallery > 20)
			{
				this.RequestRepaint(DesignLayoutRepaintFlag);
			}
			PerformLayout();
			this.chartSurface.Reset();
		}
		internal bool IsInitializingFromDesignerOutput
		{
			get
			{
				// Nonzero between BeginInit and EndInit; nested BeginInit calls raise the depth,
				// so this stays true until every EndInit has run.
				return this.initDepth != 0;
			}
		}
		/// <summary>
		/// Serializes a chart object.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		protected virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Writes the whole chart as one Binary export under the key "Data", which the
			// serialization constructor reads back.
			MemoryStream stream = new MemoryStream();
			Export(FileFormat.Binary, stream);
			byte[] data = stream.ToArray();
			info.AddValue("Data", data);
		}
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			this.GetObjectData(info, context);
		}

		[Conditional("NEVER")]
		internal static void TracePersist(IPersistBase persist, bool storing)
		{
		}

		[Conditional("NEVER")]
		internal static void TraceLinkedPersist(bool storing, IPersistBase persist, string key, ResourceKind kind)
		{
		}

		[Conditional("NEVER")]
		internal static void TraceFlag(bool value)
		{
		}
		internal bool CanRenderTo(IGraphicsEx graphics)
		{
			return true;
		}
		[Conditional("NEVER")]
		internal void TraceReset()
		{
		}
		[Conditional("NEVER")]
		internal void TraceHyperlink(ILink link)
		{
		}

		internal void RaiseUserChanged()
		{
			flags |= ChartStateFlags.Transient;
			OnChangedByUser(new ChangedByUserEventArgs());
		}

		internal string UniqueID
		{
			get
			{
				// With no name, "Chart1" is used; for example, a nameless chart on a form named
				// "Form1" yields "Form1.Chart1", and a chart named "Sales" with no parent yields
				// "Sales".
				string parentName = ((this.Parent == null) ? null : this.Parent.Name);
				string name = base.Name;
				if (string.IsNullOrEmpty(name))
				{
					name = "Chart1";
				}
				if (parentName != null)
				{
					name = parentName + '.' + name;
				}
				return name;
			}
		}
		/// <summary>
		/// Procted DefaultSize
		/// </summary>
		protected override System.Drawing.Size DefaultSize
		{
			get
			{
				return new Size(0x177, 250);
			}
		}
		/// <summary>
		/// Procted IsInputKey
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			bool isInputKey = base.IsInputKey(keyData);
			// Home, End, the arrow keys, Page Up (Prior) and Page Down (Next) count as input keys,
			// so they reach the chart's key handling instead of moving focus.
			return ((isInputKey || (keyData == Keys.Home)) || ((((keyData == Keys.End) || (keyData == Keys.Left)) || ((keyData == Keys.Right) || (keyData == Keys.Up))) || (((keyData == Keys.Down) || (keyData == Keys.Next)) || (keyData == Keys.Prior))));
		}
		protected override void OnBindingContextChanged(EventArgs e)
		{
			// Bound data sources are refreshed against the new BindingContext before the base
			// raises BindingContextChanged.
			this.DataSourceSettings.RefreshBindingContext();
			base.OnBindingContextChanged(e);
		}
		protected override void OnHandleCreated(EventArgs e)
		{
			// If the frame has no size yet, a resize pass is forced so layout has dimensions
			// before personalization or painting.
			if (!this.frame.HasSize)
			{
				OnResize(e);
			}
			if (this.personalizeAttributes.AutoLoad && this.personalizeAttributes.Enabled && !DesignMode)
			{
				// keep the designed chart for RestoreDefault, then load the user's settings
				this.ApplyPersonalization();
				this.personalizeAttributes.Load();
			}
			base.OnHandleCreated(e);
		}
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// While suspended, visibility changes are not passed on to the bars and no layout
			// runs.
			if ((this.flags & ChartStateFlags.SuspendedFlag) != 0)
			{
				return;
			}
			this.frame.SendBarEvent(BarEvent.ParentVisible, base.Visible);
			if (!base.Visible)
			{
				return;
			}
			// Layout is recalculated on becoming visible only if a layout request is still
			// pending; RecalcLayoutFor clears that bit, so a later show skips this step.
			if ((this.engine.m_pendingUpdates & LayoutRepaintFlag) == 0)
			{
				return;
			}
			IGraphicsEx graphics = this.CreateGraphicsEx();
			this.RecalcLayoutFor(graphics, false);
			graphics.Dispose();
		}
		protected override void OnEnabledChanged(EventArgs e)
		{
			// In design mode the base handler is skipped, so EnabledChanged is not raised and the
			// designer view does not change with Enabled.
			if (!IsDesignMode)
			{
				base.OnEnabledChanged(e);
			}
		}
		void IContainerX.NavigateToHyperlink(ILink link, bool newWindow)
		{
		}
		string ILinkHost.ResolveUrl(string url)
		{
			return url;
		}
		string ILinkHost.GetCrossPostUrl(string url, string target)
		{
			return null;
		}
		string ILinkHost.GetPostBackUrl(string argument, bool validate)
		{
			return null;
		}
		void ISupportInitialize.BeginInit()
		{
			this.initDepth++;
		}
		void ISupportInitialize.EndInit()
		{
			this.initDepth--;
		}
		public override System.Drawing.Font Font
		{
			get
			{
				// A font set through this property takes precedence; otherwise the inherited or
				// ambient base font is returned.
				return (this.chartFont ?? base.Font);
			}
			set
			{
				this.SetChartFont(value);
				base.Font = value;
			}
		}
		/// <summary>
		/// WinForms only
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Bindable(true)]
		public string Template
		{
			get
			{
				// Returns null when the chart is not dirty, so nothing is persisted; otherwise the
				// BinaryTemplate export is returned as Base64 text.
				if (!this.Dirty)
				{
					return null;
				}
				MemoryStream stream = new MemoryStream();
				this.Export(FileFormat.BinaryTemplate, stream);
				stream.Flush();
				byte[] buffer = stream.ToArray();
				string template = Convert.ToBase64String(buffer);
				stream.Close();
				return template;
			}
			set
			{
				// A null value is ignored; text that is not valid Base64 makes
				// Convert.FromBase64String throw FormatException before anything is imported.
				if (value == null)
				{
					return;
				}
				byte[] buffer = Convert.FromBase64String(value);
				MemoryStream stream = new MemoryStream(buffer);
				this.Import(FileFormat.BinaryTemplate, stream);
				stream.Close();
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFont()
		{
			return ((this.flags & ChartStateFlags.CustomFont) != 0);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ResetFont()
		{
			// Disposes the custom font, clears the base font so it inherits from the parent again,
			// drops the CustomFont flag that ShouldSerializeFont checks, and requests a layout
			// repaint.
			AdornmentPainter.DisposeObject(ref this.chartFont, true);
			base.Font = null;
			this.flags &= ~ChartStateFlags.CustomFont;
			this.ApplyRepaintFlags(LayoutRepaintFlag);
		}

		private void InitializeChildren()
		{
			BackColor = backColorAmbient.Get(this);
			// UserPaint, Opaque and AllPaintingInWmPaint mean the control paints itself entirely
			// in WM_PAINT with no background erase.
			SetStyle((ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer), true);
			chartSurface = new ChartSurface(this);
			Controls.Add(this.chartSurface);
		}

		private void SyncDrawWindow(bool detach)
		{
			if (this.frame != null)
			{
				// Detaching removes the frame's windows; when not detaching, the surface is added
				// back as a child control.
				frame.DeleteAll(detach, chartSurface);
			}
			if (!detach)
			{
				Controls.Add(this.chartSurface);
			}
		}

		internal void ApplyRepaintFlags(RepaintFlags repaint)
		{
			// Accumulation runs even while suspended, so requests are kept; the call takes the
			// flags by ref and may change them before the checks below.
			this.AccumulateRepaint(ref repaint);
			if ((flags & ChartStateFlags.Suspended) != 0)
			{
				return;
			}
			bool invalidatePlot = (repaint & PlotRepaintFlag) != 0;
			if ((repaint & ResizeRepaintFlag) != 0)
			{
				// With a resize, bars get SizeChanged with 1 when the plot is also invalidated,
				// else 0; for example, Resize|Legend (0x210) leaves the surface alone and sends 0
				// to the legend box only.
				int sizeChanged = invalidatePlot ? 1 : 0;
				if (this.chartSurface != null && invalidatePlot)
				{
					this.chartSurface.Invalidate(true);
				}
				if ((repaint & (BarsRepaintFlag | LegendRepaintFlag | PlotRepaintFlag)) != 0 && this.legendBox != null)
				{
					((IDockableBar) this.legendBox).BarEvent(BarEvent.SizeChanged, sizeChanged);
				}
				if ((repaint & (BarsRepaintFlag | DataGridRepaintFlag | PlotRepaintFlag)) != 0 && this.dataGrid != null)
				{
					((IDockableBar) this.dataGrid).BarEvent(BarEvent.SizeChanged, sizeChanged);
				}
			}
			else
			{
				if (invalidatePlot && this.chartSurface != null && (this.engine.m_flags & ScaleFlags.IgnoreInvalDraw) == 0)
				{
					this.chartSurface.Invalidate();
				}
				// When both Plot and Bars are set, one Repaint event goes to every bar through the
				// frame; otherwise each bar named by its own flag is repainted, e.g. Plot|Legend
				// (0x220) invalidates the surface and repaints only the legend box.
				if (invalidatePlot && (repaint & BarsRepaintFlag) != 0)
				{
					if (this.frame != null)
					{
						this.frame.SendBarEvent(BarEvent.Repaint, null);
					}
				}
				else
				{
					if ((repaint & LegendRepaintFlag) != 0 && this.legendBox != null)
					{
						this.legendBox.Repaint();
					}
					if ((repaint & DataGridRepaintFlag) != 0 && this.dataGrid != null)
					{
						this.dataGrid.Repaint();
					}
					if ((repaint & ToolBarRepaintFlag) != 0 && this.toolBar != null)
					{
						this.toolBar.Repaint();
					}
					if ((repaint & MenuBarRepaintFlag) != 0 && this.menuBar != null)
					{
						this.menuBar.Repaint();
					}
				}
				if ((repaint & ControlRepaintFlag) != 0)
				{
					Invalidate();
				}
			}
			// Layout and design requests apply in both branches, after the resize or repaint
			// handling.
			if ((repaint & LayoutRepaintFlag) != 0)
			{
				Invalidate(true);
			}
			if ((repaint & DesignRepaintFlag) != 0)
			{
				this.RequestRepaint(repaint);
			}
		}

		private void UpdateDoubleBufferStyle()
		{
			bool doubleBuffer = false;
			if ((chartStyles & ChartStyles.DoubleBuffer) != 0)
			{
				DravoTec.WinForms.Internal.IAdornment border = frame.Border;
				// Double buffering is turned on only when the DoubleBuffer style is set and there
				// is either no border or the border has flag bit 16.
				doubleBuffer = (border == null) || (((int) border.Flags & 16) != 0);
			}
			SetStyle(System.Windows.Forms.ControlStyles.OptimizedDoubleBuffer, doubleBuffer);
		}

		private void ApplyDoubleBuffer()
		{
			bool doubleBuffer = ((this.chartStyles & ChartStyles.DoubleBuffer) != 0);
			// The surface is not double-buffered when CacheImage is also set; the bars are told
			// the plain DoubleBuffer setting.
			chartSurface.SetControlStyle(ControlStyles.OptimizedDoubleBuffer, doubleBuffer && !this.HasChartStyle(ChartStyles.CacheImage));
			frame.SendBarEvent(BarEvent.SetDoubleBuffer, doubleBuffer);
			this.UpdateDoubleBufferStyle();
		}
		private bool InteractiveImage
		{
			get
			{
				return false;
			}
		}
		private void RecalcLayoutFor(IGraphicsEx graphics, bool fullLayout)
		{
			this.engine.PrepareLayout();
			// Clearing the pending layout and deferred bits first marks the request as handled,
			// which OnVisibleChanged relies on.
			this.engine.m_pendingUpdates &= ~(LayoutRepaintFlag | DeferredRepaintFlag);
			LayoutFlag lf = LayoutFlag.Interactive;
			// Interactive is always set; IgnoreBars is added when the license reports the runtime
			// flag, and FullLayout when the caller requests it.
			if (this.licenseInfo.HasRuntimeFlag())
			{
				lf |= LayoutFlag.IgnoreBars;
			}
			if (fullLayout)
			{
				lf |= LayoutFlag.FullLayout;
			}
			this.frame.RecalcLayout(graphics, lf);
		}
		private Rectangle GetDrawClientRectangle()
		{
			return this.chartSurface.ClientRectangle;
		}

		internal string GetInfoString(string text, HitType hitType, int series, int point, GetInfoStringFlag infoFlags)
		{
			return this.BuildInfoString(text, hitType, series, point, infoFlags, null);
		}

		internal bool IsDesignMode
		{
			get
			{
				return DesignMode;
			}
		}
		internal ChartSurface DrawWindow
		{
			get
			{
				return this.chartSurface;
			}
		}
		internal System.Windows.Forms.MessageBoxOptions GetMessageBoxOptions()
		{
			try
			{
				Control parent = this;
				// Walks up from the chart; the first control with an explicit Yes or No decides,
				// and Inherit moves to the parent. For example, chart and panel on Inherit inside
				// a form set to Yes gives RightAlign|RtlReading. Reaching the top, or a
				// SecurityException, gives no options.
				while (parent != null)
				{
					RightToLeft rightToLeft = parent.RightToLeft;
					if (rightToLeft == RightToLeft.Yes)
					{
						return (MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
					}
					if (rightToLeft == RightToLeft.No)
					{
						return 0;
					}
					parent = parent.Parent;
				}
			}
			catch (SecurityException)
			{
			}
			return 0;
		}

		internal void ShowMessage(string text, string caption)
		{
			// Shows an OK-only box with the Hand icon, using the right-to-left options found
			// above.
			System.Windows.Forms.MessageBox.Show(text, caption, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand, System.Windows.Forms.MessageBoxDefaultButton.Button1, this.GetMessageBoxOptions());
		}
		internal bool TryDemandUnmanagedCode()
		{
			try
			{
				// The outcome of the demand is stored in the UnmanagedCode state flag as well as
				// returned, set on success and cleared on SecurityException.
				SecurityPermission permission = new SecurityPermission(SecurityPermissionFlag.UnmanagedCode);
				permission.Demand();
				flags |= ChartStateFlags.UnmanagedCode;
				return true;
			}
			catch (SecurityException)
			{
				flags &= ~(ChartStateFlags.UnmanagedCode);
				return false;
			}
		}

	}


}
