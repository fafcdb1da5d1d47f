namespace DravoTec.WinForms {
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.ComponentModel;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using DravoTec.WinForms.Adornments;
    using DravoTec.WinForms.Internal;

    public partial class Chart: Control, IDeserializationCallback, IFrameClient, IAdornmentHost, IContainerX, IDualData, IDataAmbient, IPaintDCHost, IPersistable, ISerializable, ISupportInitialize, IChartComponent {

		bool IContainerX.ValidateSeriesGallery {
			get { return (flags & ChartStateFlags.NoGalleryValidation) == 0; }
			set {
				if (value) {
					this.flags &= ~ChartStateFlags.NoGalleryValidation;
				}
				else {
					this.flags |= ChartStateFlags.NoGalleryValidation;
				}
			}
		}

		IUIObject IPaintDCHost.BuildUIObject(object obj) {
			SeriesPointIndex index;
			return
				((index = obj as SeriesPointIndex) != null && index.series >= 0 && index.point >= 0) ?
					new PointTrackObject(this, index.series, index.point, !index.inBetween, index.inBetween) : (obj as IUIObject);
		}

		DravoTec.WinForms.Internal.AttributesBase IContainerX.GetAttributesBase(int series, int point, object pointAttributes) {
			if (globalAttributes == null)
				return null;
			AttributesBase attributes = globalAttributes.Attributes.Clone();
			if (attributes != null && series != -1 && point != -1) {
				bool byPoint = (globalAttributes.TypeProp & GalleryProp.OneSeries) != 0 || attributes.IsFlag(AttributesFlags.EachBar);
				int index = byPoint ? point : series;
				attributes.pattern = (HatchStyle)index;
				attributes.color = ((IAmbient)this).GetDefaultSeriesColor(index);
				attributes.alternateColor = AdornmentPainter.ModifyColor(BorderEffect.Opposite, attributes.color);
				this.Series.ApplyAttributes(series, attributes);
				this.Points.SetDefaults(series, point, attributes);
				if (attributeOverrides != null)
					attributeOverrides.Apply(attributes);
			}
			PointAttributes extra = (PointAttributes)pointAttributes;
			if (extra != null && attributes != null)
				extra.Apply(attributes);
			return attributes;
		}

		string[] IContainerX.PaletteNames {
			get { 
				InitializePalettes();
				return this.paletteNames;
			}
			set {
				this.paletteNames = value;
			}
		}

		void IContainerX.SetDirty() {
			this.RaiseUserChanged();
		}

		DravoTec.WinForms.Internal.LicenseTypes IContainerX.CheckExtension(string extension, out string message) {
			message = null;
			string license = licenseInfo.GetExtraField(extension);
			if (license == null || license.Length == 0) {
				message = String.Format(Culture, "Invalid {0} License", extension);
				return DravoTec.WinForms.Internal.LicenseTypes.Invalid;
			}
			try {
				switch (license[0]) {
					case 'L': 
						Reset(false, true, true); 
						return default(DravoTec.WinForms.Internal.LicenseTypes);
					case 'I': case 'P': case 'R': case 'S': case 'W': 
						return default(DravoTec.WinForms.Internal.LicenseTypes);
					case 'B': case 'T': 
						int start = 2; 
						int end = license.IndexOf(',', start); 
						int startDay = Int32.Parse(license.Substring(start, end - start), CultureInfo.InvariantCulture); 
						start = end + 1; 
						end = license.IndexOf(',', start); 
						if (end == -1)
							end = license.Length;
						int days = Int32.Parse(license.Substring(start, end - start), CultureInfo.InvariantCulture); 
						double firstDay = startDay + 37622d; 
						double today = DateTime.Now.ToOADate(); 
						if (today >= firstDay && today <= firstDay + days) {
							return DravoTec.WinForms.Internal.LicenseTypes.Trial;
						}
						message = String.Format(Culture, "{0} License has expired", extension);
						return DravoTec.WinForms.Internal.LicenseTypes.Invalid | DravoTec.WinForms.Internal.LicenseTypes.Trial | DravoTec.WinForms.Internal.LicenseTypes.Expired;
					default: 
						return DravoTec.WinForms.Internal.LicenseTypes.Invalid;
				}
			} catch(ArgumentOutOfRangeException ) {
				return DravoTec.WinForms.Internal.LicenseTypes.Invalid;
			} catch (FormatException ) {
				return DravoTec.WinForms.Internal.LicenseTypes.Invalid;
			}
		}

		public event CustomPaintEventHandler PrePaint {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				this.customPaintHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.customPaintHandler -= value;
			}
		}

		public event CustomPaintEventHandler PostPaint {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				this.customPaintHandlerAfter += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.customPaintHandlerAfter -= value;
			}
		}

		public event AxisLabelEventHandler GetAxisLabel {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				this.axisLabelHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.axisLabelHandler -= value;
			}
		}

		public event PointLabelEventHandler GetPointLabel {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				this.getPointLabelHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.getPointLabelHandler -= value;
			}
		}

		public event PaintMarkerEventHandler PrePaintMarker {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				this.paintMarkerHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.paintMarkerHandler -= value;
			}
		}

		public event PaintMarkerEventHandler PaintMarker {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				this.paintMarkerHandler2 += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.paintMarkerHandler2 -= value;
			}
		}

		public event ConditionalAttributesEventHandler ConditionalAttributesCallback {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				this.conditionalAttributesHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.conditionalAttributesHandler -= value;
			}
		}

		public event CommandUIEventHandler InternalCommand {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				this.commandUIHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.commandUIHandler -= value;
			}
		}

		public event CommandUIEventHandler UserCommand {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				this.commandUpdateHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.commandUpdateHandler -= value;
			}
		}

		public event ChangedByUserEventHandler ChangedByUser {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				this.changedByUserHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.changedByUserHandler -= value;
			}
		}

		public event AxisEventHandler UserScroll {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				this.axisHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.axisHandler -= value;
			}
		}

		public event EventHandler UserZoom {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				this.userZoomHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.userZoomHandler -= value;
			}
		}

		public event UserZoomingEventHandler UserZooming {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				this.userZoomingHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.userZoomingHandler -= value;
			}
		}

		protected internal void OnPrePaint(CustomPaintEventArgs e) {
			if (customPaintHandler != null && AllowEvents)
				customPaintHandler(this, e);
		}

		protected internal void OnPostPaint(CustomPaintEventArgs e) {
			if (customPaintHandlerAfter != null && AllowEvents)
				customPaintHandlerAfter(this, e);
		}

		protected internal void OnGetAxisLabel(AxisLabelEventArgs e) {
			if (axisLabelHandler != null && AllowEvents)
				axisLabelHandler(this, e);
		}

		protected internal void OnGetPointLabel(PointLabelEventArgs e) {
			if (getPointLabelHandler != null && AllowEvents)
				getPointLabelHandler(this, e);
		}

		protected internal void OnPrePaintMarker(PaintMarkerEventArgs e) {
			if (paintMarkerHandler != null && AllowEvents)
				paintMarkerHandler(this, e);
		}

		protected internal void OnPaintMarker(PaintMarkerEventArgs e) {
			if (paintMarkerHandler2 != null && AllowEvents)
				paintMarkerHandler2(this, e);
		}

		protected internal void OnUserScroll(AxisEventArgs e) {
			if (axisHandler != null && AllowEvents)
				axisHandler(this, e);
		}

		protected internal void OnUserZoom(EventArgs e) {
			if (userZoomHandler != null && AllowEvents)
				userZoomHandler(this, e);
		}

		protected internal void OnUserZooming(UserZoomingEventArgs e) {
			if (userZoomingHandler != null && AllowEvents)
				userZoomingHandler(this, e);
		}

		protected internal void OnInternalCommand(CommandUIEventArgs e) {
			if (commandUIHandler != null && AllowEvents)
				commandUIHandler(this, e);
		}

		protected internal void OnUserCommand(CommandUIEventArgs e) {
			if (commandUpdateHandler != null && AllowEvents)
				commandUpdateHandler(this, e);
		}

		protected internal void OnChangedByUser(ChangedByUserEventArgs e) {
			if (changedByUserHandler != null && AllowEvents)
				changedByUserHandler(this, e);
		}

		protected internal void OnConditionalAttributes(ConditionalAttributesEventArgs e) {
			if (conditionalAttributesHandler != null && AllowEvents)
				conditionalAttributesHandler(this, e);
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public event EventHandler AttributesChanged {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				this.attributesChangedHandler += value;
			}
            [MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.attributesChangedHandler -= value;
			}
		}

		protected internal void OnAttributesChanged(EventArgs e) {
			if (attributesChangedHandler != null && AllowEvents)
				attributesChangedHandler(this, e);
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public bool ShouldSerializeBackColor() {
            return !backColorAmbient.IsFromAmbient;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public bool ShouldSerializeForeColor() {
            return !foreColorAmbient.IsFromAmbient;
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public bool ShouldSerializePlotAreaColor()
        {
            return !plotAreaColorAmbient.IsFromAmbient;
        }
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void ResetPlotAreaColor() {
            this.PlotAreaColor = Color.Empty;
        }

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public bool ShouldSerializeBorder() {
            if (this.frame.Border is ImageBorder)
            {
                ImageBorder iborder;
                iborder = (ImageBorder)this.frame.Border;
                if (iborder.Type == ImageBorderType.Unknown)
                {
                    return iborder.ShouldSerializeColor();
                }
                else
                    return true;
            }
            return true;
        }
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void ResetBorder() {
            ((IAdornmentHost)this).OnAdornmentDirty(true, true);
            this.ApplyDefaultBorder();
        }
		
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackground() {
            if (this.frame.Background is GradientBackground) {
                GradientBackground gradientBackground;
                gradientBackground = (GradientBackground)this.frame.Background;
                if (gradientBackground!=null && gradientBackground.Type != GradientType.Horizontal)
                    return true;
                if (gradientBackground != null && gradientBackground.ShouldSerializeColorFrom())
                    return true;
                return gradientBackground.ShouldSerializeColorTo();
            }
            return true;
        }
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void ResetBackground() {
            ((IAdornmentHost)this).OnAdornmentDirty(true, true);
            this.ApplyDefaultBackground();
        }
		
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public bool ShouldSerializePageColor() {
            return !this.pageColorValue.IsEmpty;
        }
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public void ResetPageColor() {
            this.PageColor = Color.Empty;
        }
		
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public bool ShouldSerializeSeries() {
			if (this.HasMultiSelection())
				return (this.InternalFlag & ChartStateFlags.SeriesNotPersisted) == 0;
			return false;
        }
		
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public bool ShouldSerializePoint() {
            return this.pointAttributes != null && this.pointAttributes.Count > 0;
        }
		
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public bool ShouldSerializeTitles() {
            return this.titles != null && this.titles.Count > 0;
        }
    }
}
