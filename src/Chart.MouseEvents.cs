using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.UI;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security;
using System.Windows.Forms;

namespace DravoTec.WinForms
{
	public partial class Chart : System.Windows.Forms.Control,
		IDeserializationCallback, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, ISerializable, ISupportInitialize, IChartComponent {
		private static object syncLock = new object();

		private class ChartState {
			public MultiFlag flags;
			public SeriesAttributesCollection seriesAttributes;
			public PointAttributesCollection pointAttributes;
			public ILabelCollection seriesLabels;
			public ILabelCollection pointLabels;
		}

		#region external methods
		/// <summary>
		/// Fired when the user opens an url adornment or hot spot.
		/// </summary>
		public event ProcessUrlEventHandler ProcessUrl {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				processUrlHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				processUrlHandler -= value;
			}
		}
		/// <summary>
		/// Fired when users click the left mouse button.
		/// </summary>
		public event HitTestEventHandler MouseClick {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				hitTestHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				hitTestHandler -= value;
			}
		}

		/// <summary>
		/// Fired when users double-click the left mouse button.
		/// </summary>
		public event HitTestEventHandler MouseDoubleClick {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				hitTestHandlerSecond += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				hitTestHandlerSecond -= value;
			}
		}

		/// <summary>
		/// Fired when users press any mouse button.
		/// </summary>
		public event HitTestEventHandler MouseDown {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				hitTestHandlerThird += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				hitTestHandlerThird -= value;
			}
        }

        /// <summary>
        /// Fired when users release any mouse button.
        /// </summary>
        public event HitTestEventHandler MouseUp {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				hitTestHandlerFourth += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				hitTestHandlerFourth -= value;
			}
		}

		/// <summary>
		/// Fired when users move the mouse.
		/// </summary>
		public event HitTestEventHandler MouseMove {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				hitTestHandlerFifth += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				hitTestHandlerFifth -= value;
			}
		}

		/// <summary>
		/// Fired when the chart is supposed to show a tool tip for a point or a legend item.
		/// </summary>
		public event GetTipEventHandler GetTip {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				getTipHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				getTipHandler -= value;
			}
		}

		/// <summary>
		/// Fired when the internal chart model has changed either programmatically
		/// or by the user with the mouse or keyboard. If X or IniY data values change in the result
		/// of the user actions, they are assumed unchanged for the purpose of this event.
		/// </summary>
		public event PointLabelEventHandler DataChangedByUser {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				dataChangedByUserHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				dataChangedByUserHandler -= value;
			}
		}

		/// <summary>
		/// Fired when series, points or legend items enter and exit the highlighted state.
		/// </summary>
		public event HighlightingEventHandler Highlighting {
			add {
				highlightAttributes.Highlighting += value;
			}
			remove {
				highlightAttributes.Highlighting -= value;
			}
		}
		#endregion

		#region public methods

		/// <summary>
		/// Shows the <see cref="DravoTec.WinForms.Chart"/> designing/editing pages in Visual Studio.
		/// </summary>
		/// <returns>True if the dialog was invoked successfully, false otherwise.</returns>
		/// <param name="context">The edited object. This object must implement
		/// either the <see cref="DravoTec.WinForms.Internal.IUIObject"/> or <see cref="System.ComponentModel.ICustomTypeDescriptor"/>
		/// interface.</param>
		/// <param name="pageNumber">
		/// The page number to show. Use -1 to show a full tabbed dialog.
		/// </param>
		public bool ShowPropertiesDialog(object context, int pageNumber) {
			return SettingsDialog.ShowSettingsDialog(chartSurface, this, context as IUIObject, pageNumber, GetResourceSetFor("UI.PropertyFrame", typeof(ResourceSetOptimized)));
		}

		/// <summary>
		/// Sets the input focus to the chart.
		/// </summary>
		/// <returns>True if the focus was set, false otherwise.</returns>
		public new bool Focus() {
			try {
				return base.Focus();
			} catch(SecurityException) {
			}
			return false;
		}

		/// <summary>
		/// Forces the chart to recalculate and repaint itself.
		/// </summary>
		public override void Refresh() {
			ApplyRepaintFlags(RepaintFlags.Data | RepaintFlags.Layout | RepaintFlags.Scale);
			base.Refresh();
		}
		#endregion

		#region overriden methods
		/// <summary>
		/// Releases the resources used by the chart.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				DisposeComponents();
			}
			if(parentControl != null) {
				parentControl.BackColorChanged -= backColorChangedHandler;
				parentControl = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Repaints the chart when the font changes.
		/// </summary>
		protected override void OnFontChanged(EventArgs e) {
			ApplyRepaintFlags(RepaintFlags.Font);
		}
		#endregion

		#region internal methods
		protected internal void OnProcessUrl(IUIObject uiObject) {
			if(processUrlHandler != null && AllowEvents) {
				processUrlHandler(this, new ProcessUrlEventArgs(uiObject));
			}
		}

		protected internal void OnMouseClick(HitTestEventArgs args) {
			if(hitTestHandler != null && AllowEvents) {
				hitTestHandler(this, args);
			}
		}

		protected internal void OnMouseDoubleClick(HitTestEventArgs args) {
			if(hitTestHandlerSecond != null && AllowEvents) {
				hitTestHandlerSecond(this, args);
			}
		}

		protected internal void OnMouseDown(HitTestEventArgs args) {
			if(hitTestHandlerThird != null && AllowEvents) {
				hitTestHandlerThird(this, args);
			}
		}

		protected internal void OnMouseUp(HitTestEventArgs args) {
			if(hitTestHandlerFourth != null && AllowEvents) {
				hitTestHandlerFourth(this, args);
			}
		}

		protected internal void OnMouseMove(HitTestEventArgs args) {
			if(hitTestHandlerFifth != null && AllowEvents) {
				hitTestHandlerFifth(this, args);
			}
		}

		protected internal void OnDataChangedByUser(PointLabelEventArgs e) {
			if(dataChangedByUserHandler != null && AllowEvents) {
				dataChangedByUserHandler(this, e);
			}
		}

		protected internal void OnGetTip(GetTipEventArgs e) {
			if(getTipHandler != null && AllowEvents) {
				getTipHandler(this, e);
			}
		}
		#endregion

		#region overriden properties
		/// <summary>
		/// Not supported by the chart; use the Titles property instead.
		/// </summary>
		[Bindable(false)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string Text {
			get {
				return string.Empty;
			}
			set {
				throw new NotSupportedException("Use Titles property instead.");
			}
		}

		/// <summary>
		/// Gets the image displayed in the background of the <see cref="DravoTec.WinForms.Chart"/> element.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Image BackgroundImage {
			get {
				return null;
			}
			set {
				throw new NotSupportedException("Use Background property to set an ImageBackground object.");
			}
		}

		/// <summary>
		/// Gets the image layout as defined in the <see cref="ImageLayout"/> enumeration.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override ImageLayout BackgroundImageLayout {
			get {
				return ImageLayout.None;
			}
			set {
				throw new NotSupportedException("Use Background property to set an ImageBackground object.");
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the <see cref="DravoTec.WinForms.Chart"/> automatically resizes
		/// itself based on its content.
		/// </summary>
		/// <remarks>Ignored by the <see cref="DravoTec.WinForms.Chart"/> element, always behaves as it had this property set.</remarks>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool AutoSize {
			get {
				return true;
			}
			set {
			}
		}

		/// <summary>
		/// Gets or sets the shortcut menu for the Chart.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override ContextMenuStrip ContextMenuStrip {
			get {
				return null;
			}
			set {
				throw new NotSupportedException("Use Commands property instead.");
			}
		}
		#endregion
	}

}
