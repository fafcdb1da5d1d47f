/*
 * Holds the settings of one chart series and tracks which gallery type paints it. Each series
 * caches a resolved gallery type, its extension and a gallery index, and when a series has none of
 * its own, reads fall back to the fallback attributes. The series index and original position
 * start at -1 and are fixed by the ambient constructor or the first SetIndex call. SetAmbient then
 * turns a stored gallery and stored axis positions into live objects of the chart. Property
 * setters store a value and then call Reparent with flags that say which layout, data or paint
 * stages to redo.
 */
using System;
using System.Globalization;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;
using System.ComponentModel;

namespace DravoTec.WinForms
{
    [TypeConverter(typeof(InstanceDescriptorConverter))]
    public class SeriesAttributes : PointAttributes, IRequiresIndex, IRequiresAmbient, ICollectionOwner, IDisposable, ILegendBoxItem, IPersistable
    {
        /// <summary>
        /// Owning collection, set through ICollectionOwner; Text changes are forwarded to it, and
        /// BringToFront and SendToBack reorder it.
        /// </summary>
        ConditionalAttributesCollection2 attributes;
        /// <summary>
        /// Resolved gallery type of this series; null means the fallback attributes supply the
        /// type, extension and index.
        /// </summary>
        IGalleryType galleryType;
        IGalleryTypeEx galleryTypeEx;
        /// <summary>
        /// Index paired with galleryType, -1 when no gallery is resolved.
        /// </summary>
        int galleryIndex;
        /// <summary>
        /// Position of the series when first placed; ToString numbers unnamed series from it, and
        /// SetIndex never overwrites a value other than -1.
        /// </summary>
        int originalPosition;

        /// <summary >
        /// Initializes a new instance of the SeriesAttributes class
        /// using the default settings.
        /// </summary>
        public SeriesAttributes()
            : base()
        {
            // -1 marks both the position and the gallery index as not yet known, so the first
            // SetIndex call can fill in the position.
            originalPosition = -1;
            this.galleryIndex = -1;
        }


        protected internal SeriesAttributes(IAmbient ambient, int index)
            : base(ambient)
        {
            this.galleryIndex = -1;
            // An ambient-created series starts with its series index and its original position
            // equal, so series 2 shows as "Series #3" until it gets a name.
            this.Series = index;
            this.originalPosition = index;
        }

#region IRequiresAmbient

        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            // The ambient must be set first, because ApplyGallery reads FallBackAttributes to
            // resolve the gallery type.
            SetAmbient(ambient);
            // A gallery stored before an ambient existed has no resolved type yet, so it is
            // applied now; the gallery value is also passed as its own index.
            Object fromObject = base.GetAttribute(AttributeCode.Gallery, false);
            if (fromObject != null)
                ApplyGallery((Gallery) fromObject, (int) fromObject, null, null);

            Chart c = ambient as Chart;
            // An axis may be stored as a Point of indexes instead of an axis object; here it is
            // swapped for the matching axis of the chart, using X as the pane index and Y as the
            // axis index within that pane.
            Object axisY = base.GetAttribute(AttributeCode.AxisY, false);
            if (axisY is Point)
            {
                Point pt = (Point)axisY;
                SetAttribute(AttributeCode.AxisY, c.Panes[pt.X].Axes[pt.Y]);
            }
            Object axisX = base.GetAttribute(AttributeCode.AxisX, false);
            if (axisX is Point)
            {
                Point pt = (Point)axisX;
				
                // For the X axis only the Y part of the stored Point is used, as an index into the
                // chart's AxesX.
                SetAttribute(AttributeCode.AxisX, c.AxesX[pt.Y]);
            }
        }
		
		void IRequiresIndex.SetIndex(int index)
		{
			// Each value is only taken when still -1, so the first index given sticks and later
			// reindexing leaves it alone.
			if(originalPosition == -1)
				originalPosition = index;
			if(Series == -1)
				Series = index;
        }
		
		void ICollectionOwner.SetCollection(ConditionalAttributesCollection2 container)
		{
			attributes = container;
		}

#endregion IRequiresAmbient

        protected override void Dispose()
        {
            // The finally block makes base.Dispose run even if disposing the gallery type throws.
            try
            {
                AdornmentPainter.DisposeObject(galleryType);
                galleryType = null;
                this.galleryTypeEx = null;
            }
            finally
            {
                base.Dispose();
            }
        }

        void IDisposable.Dispose()
        {
            Dispose();
        }

        // Persistable
        void IPersistable.Serialize(bool saving, IPersistBase stream)
        {
            // The original position is written or read first, then the remaining attributes;
            // Series is passed as the third argument.
            stream.Serialize("OriginalPosition", ref this.originalPosition, Series);
            SerializeAttributes(saving, stream);
        }

#region Attributes

        /// <summary >
        /// Returns the <see cref="IGalleryType"/> associated with the series.
        /// </summary>
        /// <remarks >
        /// <para >
        /// If the <see cref="Gallery"/> has not been set for the series, the gallery type
        /// of the fallback attributes is returned.
        /// </para >
        /// </remarks>
        internal IGalleryType GalleryType
        {
            get
            {
                // A series with no gallery of its own reports the fallback type, so reads never
                // need a null check here once the fallback has one.
                if (galleryType != null)
                    return galleryType;
                return FallBackAttributes.galleryType;
            }
        }

        internal IGalleryTypeEx GalleryTypeEx
        {
            get
            {
                // The check is on galleryType, not galleryTypeEx, so the two are always taken from
                // the same source even when the extension is null.
                if (galleryType != null)
                    return this.galleryTypeEx;
                return FallBackAttributes.galleryTypeEx;
            }
        }

        internal GalleryProp TypeProp
        {
            get
            {
                // Combines the effective gallery type with the effective index, so both come from
                // the series or both from the fallback.
                return GalleryType.GetProperties(GalleryIndex);
            }
        }

        /// <summary >
        /// Returns the minimum number of series required to paint the gallery.
        /// </summary>
        internal int RequiredSeries
        {
            get
            {
                return GalleryType.GetNumSeries(GalleryIndex);
            }
        }

        internal int GetPaintSeriesCount()
        {
            // A gallery may declare how many series it paints; when that attribute is not an int,
            // the required series count is used. For example, a type whose NumSeriesPaint is 1
            // returns 1 even if RequiredSeries is 2.
            Object numSeriesPaint = GalleryType.GetAttr(GalleryIndex, GalleryAttribute.NumSeriesPaint, null, null);
            if (numSeriesPaint is int)
                return (int) numSeriesPaint;
            else
                return RequiredSeries;
        }

        /// <summary >
        /// Returns the zero-based index of the current <see cref="Gallery"/>.
        /// </summary>
        internal int GalleryIndex
        {
            get
            {
                // Same fallback rule as GalleryType, so the index always matches the type it is
                // used with.
                if (galleryType != null)
                    return this.galleryIndex;
                return FallBackAttributes.galleryIndex;
            }
        }

        internal  void ApplyGallery(Gallery gallery, int galleryIndex, IGalleryType galleryType, IGalleryTypeEx galleryTypeEx)  
        {
            // Callers that know only the gallery pass null; the type and extension are then
            // resolved through the global attributes behind FallBackAttributes.
            if (galleryType == null)
            {
                GlobalAttributes globalAttributes = (GlobalAttributes) FallBackAttributes.source;
                globalAttributes.ResolveGalleryType(gallery, out galleryType, out galleryTypeEx);
            }

            // The cached type, extension and index are only replaced when SetAttribute reports
            // true; otherwise the previous ones stay.
            if (SetAttribute(AttributeCode.Gallery, gallery))
            {
                this.galleryTypeEx = galleryTypeEx;
                this.galleryType = galleryType;
                this.galleryIndex = galleryIndex;
            }
        }

        internal bool ValidateGallery
        {
            get
            {
                IContainerX container = Ambient as IContainerX;
                // Gallery checks are asked for only in design mode and only when the container
                // turns on ValidateSeriesGallery.
                return Ambient.DesignMode && container.ValidateSeriesGallery;
            }
        }

#endregion Attributes

#region Attribute overrides

        protected internal override bool SetAttribute(AttributeCode attributeCode, Object attributeValue)
        {
            // Text changes are passed to the owning collection before the base stores them; with
            // no collection they are only stored.
            if ((attributeCode == AttributeCode.Text) && (attributes != null))
            {
                attributes.UpdateText(Series, (String) attributeValue);	
            }
            return base.SetAttribute(attributeCode, attributeValue);
        }

        protected internal override bool RemoveAttribute(AttributeCode attributeCode)
        {
            // Removing the text sends an empty string to the collection instead of null.
            if (attributeCode == AttributeCode.Text)
            {
                if (attributes != null)
                    attributes.UpdateText(Series, String.Empty);
            }
            else if (AttributeCode.Gallery == attributeCode)
            {
                // Removing the gallery also drops the cached type, extension and index, so the
                // getters fall back to the fallback attributes again.
                this.galleryTypeEx = null;
                galleryType = null;
                this.galleryIndex = -1;
            }
            return base.RemoveAttribute(attributeCode);
        }

#endregion Attribute overrides

        /// <summary>
        /// Returns an attribute of the series; with fallback, the value inherited from
        /// the global attributes when the series does not set it.
        /// </summary>
        protected internal new virtual object GetAttribute(AttributeCode attributeCode, bool fallback)
        {
            // Declared with new and virtual so derived classes can change attribute lookup for
            // series through this method.
            return base.GetAttribute(attributeCode, fallback);
        }

        /// <summary>
        /// Resolves an attribute through the cascade series -> all series (global attributes).
        /// </summary>
        internal object GetInheritedAttribute(AttributeCode attributeCode, int series, int point, GlobalAttributes global)
        {
            // Lookup order: the series at the given index in the chart, then the global
            // attributes. For example, if series 2 has no Color of its own, its lookup returns
            // null and the global Color is returned.
            object value = null;
            Chart chart = Ambient as Chart;
            if (series >= 0 && chart != null && chart.Series != null)
            {
                SeriesAttributes seriesAttributes = chart.Series.GetItemOrNull(series);
                // The global object is skipped here so it is only consulted through its
                // Attributes, in the second step.
                if (seriesAttributes != null && seriesAttributes != global)
                    value = seriesAttributes.GetAttribute(attributeCode, false);
            }
            if (value == null && global != null)
                value = global.Attributes.GetAttribute(attributeCode);
            return value;
        }

        /// <summary>
        /// Brings the resolved gallery of the series in line with its Gallery attribute when the
        /// series is (re)inserted in a collection.
        /// </summary>
        internal void ResetInteriorAttributes()
        {
            // Only the value set on this series is read, without fallback.
            Object gallery = base.GetAttribute(AttributeCode.Gallery, false);
            if (gallery == null)
            {
                // Without a gallery of its own the cache is cleared so no stale type is left from
                // an earlier collection.
                this.galleryTypeEx = null;
                galleryType = null;
                this.galleryIndex = -1;
            }
            else if (galleryType == null && Ambient != null)
                ApplyGallery((Gallery) gallery, (int) gallery, null, null);
        }

#region Misc.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool Apply(AttributesBase attributes)
        {
            // The target's gallery is captured before the base copy so the method can tell whether
            // the copy changed it.
            Gallery before = attributes.gallery;
            bool changed = base.Apply(attributes);
            // When the gallery changed, the target also gets this series' resolved type,
            // extension, properties and index, so its gallery and cached type agree.
            if (changed && before != attributes.gallery)
			{
                attributes.galleryTypeEx = GalleryTypeEx;
                attributes.galleryType = GalleryType;
                attributes.typeProp = TypeProp;
                attributes.galleryIndex = GalleryIndex;
			}
            return changed;
        }
#endregion

        public override String ToString()
        {
            String text;
            CultureInfo culture;
            String format;
            // A series not yet placed in a collection has index -1 and gets the fixed label.
            if (-1 == Series)
                return "New Series";
            text = Text;
            if (!String.IsNullOrEmpty(text))
                return text;
            // With an ambient the mask text and culture come from it; without one the built-in
            // mask is used with a null culture. For example, originalPosition 0 gives "Series #1".
            if (null != Ambient)
            {
                culture = Ambient.Culture;
                format = Ambient.GetStringFromTable("LegMask.Series");
            }
            else
            {
                culture = null;
                format = "Series #{0}";
            }
            return String.Format(culture, format, this.originalPosition+1);
        }

        /// <summary >
        /// Gets or sets the <see cref="Gallery"/> used to paint the series.
        /// </summary>
        /// <remarks >
        /// <para >
        /// A gallery determines the way data will be visualized in the chart.
        /// </para >
        /// </remarks>
        [NotifyParentProperty(true)]
        public Gallery Gallery
        {
            get
            {
                // Fallback is true, so a series with no gallery of its own returns the inherited
                // one.
                return (Gallery)GetAttribute(AttributeCode.Gallery, true);
            }
            set
            {
                // With an ambient the global attributes apply the change and resolve the type,
                // passing ValidateGallery; without one the value is only stored and is resolved
                // later in SetAmbient.
                if (Ambient != null)
                {
                    ((GlobalAttributes)FallBackAttributes.source).RefreshGallery(this, value, ValidateGallery);
                }
                else
                    SetAttribute(AttributeCode.Gallery, value);
            }
        }

#region Collection related
        /// <summary >
        /// Gets or sets the <see cref="AxisX"/> used by the series.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public AxisX AxisX
        {
            get
            {
                return (AxisX)GetAttribute(AttributeCode.AxisX, true);
            }
            set
            {
                SetAttribute(AttributeCode.AxisX, value);
                // Changing the X axis asks for the data to be parsed again and the axes
                // recalculated.
                base.Reparent(RepaintFlags.PARSEDATA | RepaintFlags.RECALCAXES);
            }
        }

        /// <summary >
        /// Gets or sets the <see cref="AxisY"/> used by the series.
        /// </summary>
        [NotifyParentProperty(true)]
        [TypeConverter(typeof(AxisSelectionConverter))]
        public AxisY AxisY
        {
            get
            {
                return (AxisY)GetAttribute(AttributeCode.AxisY, true);
            }
            set
            {
                SetAttribute(AttributeCode.AxisY, value);
                // The Y axis decides the pane, so the pane layout is redone as well as the data
                // and axes.
                base.Reparent(RepaintFlags.PANELAYOUT | RepaintFlags.PARSEDATA | RepaintFlags.RECALCAXES);
            }
        }

        /// <summary >
        /// Assigns the series to a specific <see cref="Pane"/>.
        /// </summary>
        [NotifyParentProperty(true)]
        [TypeConverter(typeof(PanesSelectionConverter))]
        public Pane Pane
        {
            get
            {
                // The pane is taken from the effective Y axis, including one inherited through
                // fallback.
                AxisY axis = (AxisY)GetAttribute(AttributeCode.AxisY, true);
                return axis.Pane;
            }
            set
            {
                // Null removes the series' own Y axis, so the series goes back to the inherited
                // axis and its pane.
                if (value == null)
                {
                    RemoveAttribute(AttributeCode.AxisY);
                    Reparent(RepaintFlags.PANELAYOUT |
                              RepaintFlags.PARSEDATA | RepaintFlags.RECALCAXES);
                    return;
                }
                // Only the series' own axis is read, so a series with an inherited axis is always
                // given the new pane's first axis.
                AxisY oldAxis = ((AxisY)GetAttribute(AttributeCode.AxisY, false));
                // If the series already uses an axis in the requested pane, nothing changes and no
                // relayout happens.
                if (oldAxis == null || oldAxis.Pane != value)
                {
                    SetAttribute(AttributeCode.AxisY, value.Axes[0]);
                    Reparent(RepaintFlags.PANELAYOUT |
                                  RepaintFlags.PARSEDATA | RepaintFlags.RECALCAXES);
                }
            }
        }

#endregion Collection related

#region Useful properties

        /// <summary >
        /// Specifies if the series is <see cref="DravoTec.WinForms.Stacked"/> with another series.
        /// </summary>
        [NotifyParentProperty(true)]
        public bool Stacked
        {
            get
            {
                // Any value other than Stacked.No reads as true, so a mode other than Normal also
                // reports true; setting true always stores Normal.
                Stacked b = (Stacked)GetAttribute(AttributeCode.Stacked, true);
                 return !(b == DravoTec.WinForms.Stacked.No);
            }
            set
            {
                 SetAttribute(AttributeCode.Stacked, value ? DravoTec.WinForms.Stacked.Normal : DravoTec.WinForms.Stacked.No);
                base.Reparent(RepaintFlags.CLEARTOFIT | RepaintFlags.PARSEDATA | RepaintFlags.RECALCAXES);
            }
        }

        /// <summary >
        /// Gets or sets the marker step of the series.
        /// </summary>
        [NotifyParentProperty(true)]
        public short MarkerStep
        {
            get
            {
                return (short)GetAttribute(AttributeCode.MarkerStep, true);
            }
            set
            {
                SetAttribute(AttributeCode.MarkerStep, value);
                base.Reparent(RepaintFlags.PARSEDATA);
            }
        }

        /// <summary >
        /// Specifies if the series as well as its legend entry are visible.
        /// </summary>
        /// <seealso cref="Pane.Visible"/>
        [NotifyParentProperty(true)]
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                // Visibility also depends on the pane: a hidden pane makes the series read as
                // hidden even when its own flag is true; with no pane only the flag counts.
                bool vis = (bool)GetAttribute(AttributeCode.Visible, true);
                Pane pane = this.Pane;
                return vis && (pane == null || pane.Visible);
            }
            set
            {
                SetAttribute(AttributeCode.Visible, value);
                // Showing or hiding a series touches pane layout, layout, painting, data and axes,
                // so all those stages are flagged.
                base.Reparent(RepaintFlags.PANELAYOUT | RepaintFlags.PREPAINT | RepaintFlags.RECALCLAYOUT | RepaintFlags.PARSEDATA | RepaintFlags.RECALCAXES);
            }
        }

        /// <summary >
        /// Gets or sets the color for the <see cref="SeriesAttributes"/> object.
        /// </summary>
        [NotifyParentProperty(true)]
        public override Color Color
        {
            get
            {
                return (Color)GetAttribute(AttributeCode.Color, true);
            }
            set
            {
                // An empty Color is passed to SetAttribute as null instead of as Color.Empty.
                SetAttribute(AttributeCode.Color, value.IsEmpty ? null : (object)value);
                base.Reparent(RepaintFlags.PREPAINT | RepaintFlags.PARSEDATA);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Font MarkerFont
        {
            get
            {
                return (Font)GetAttribute(AttributeCode.MarkerFont, true);
            }
            set
            {
                SetAttribute(AttributeCode.MarkerFont, value);
                base.Reparent(RepaintFlags.PARSEDATA);
            }
        }

        public void BringToFront()
        {
            // Reordering works only inside a SeriesAttributesCollection; any other owner, or none,
            // throws.
            SeriesAttributesCollection col = attributes as SeriesAttributesCollection;
            if (col == null)
                throw new InvalidOperationException(Chart.GetResourceString("ErrInvalidSeries"));
            // The series is removed first so it appears only once after it is inserted at the
            // front.
            col.Remove(this);
            col.Insert(0, this);
        }

        public void SendToBack()
        {
            SeriesAttributesCollection col = attributes as SeriesAttributesCollection;
            if (col == null)
                throw new InvalidOperationException(Chart.GetResourceString("ErrInvalidSeries"));
            // After removal the series is appended, which puts it last.
            col.Remove(this);
            col.Add(this);
        }

        /// <summary >
        /// Retrieves or sets the original position of a series in the <see cref="SeriesAttributes"/>
        /// collection. Assigning a value does not update the position in the collection.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int OriginalPosition
        {
            get
            {
                return this.originalPosition;
            }
            set
            {
                // Only the stored number changes; the series stays where it is in the collection,
                // and a refresh is requested.
                this.originalPosition = value;
                base.Reparent(RepaintFlags.REFRESH);
            }
        }


        /// <summary >
        /// Gets or sets the shape of the bars of the series.
        /// </summary>
        [NotifyParentProperty(true)]
        public BarShape BarShape
        {
            get
            {
                return (BarShape)GetAttribute(AttributeCode.BarShape, true);
            }
            set
            {
                SetAttribute(AttributeCode.BarShape, value);
                base.Reparent(RepaintFlags.PREPAINT | RepaintFlags.PARSEDATA);
            }
        }

        /// <summary >
        /// Gets or sets the percentage of the available space that bars and similar markers occupy.
        /// </summary>
        [NotifyParentProperty(true)]
        public short Volume
        {
            get
            {
                return (short)GetAttribute(AttributeCode.Volume, true);
            }
            set
            {
                SetAttribute(AttributeCode.Volume, value);
                base.Reparent(RepaintFlags.PREPAINT | RepaintFlags.PARSEDATA);
            }
        }

        PointLabelAttributes pointLabels;

        /// <summary >
        /// Gets the point labels attributes of the series.
        /// </summary>
        [NotifyParentProperty(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public PointLabelAttributes PointLabels
        {
            get
            {
                // Created on first access and then kept, so later reads return the same object.
                if (pointLabels == null)
                    pointLabels = new PointLabelAttributes(this);
                return pointLabels;
            }
        }

#endregion Useful properties

#region Misc
        /// <summary >
        /// Draws a marker on a specific <see cref="Graphics"/> surface.
        /// </summary>
        /// <param name="g">Specifies the surface where the marker is painted.</param>
        /// <param name="pt">Specifies the position of the marker.</param>
        /// <param name="item">Specifies the zero-based index of the item.</param>
        /// <param name="radius">Specifies the radius of the marker.</param>
        /// <param name="drawLine">Specifies if a line is drawn with the marker.</param>
        public void DrawMarker(Graphics g, Point pt, int item, int radius, bool drawLine)
        {
            // A new painter is built for each call and released at the end, after the series, the
            // optional point and the marker size are set.
            SeriesMarkPainter c = new SeriesMarkPainter((Ambient as Chart), false, true);
            c.m_gx = new GraphicsEx(g);
            c.InitializePaintRange(false);
            c.m_currentSeries = this.Series;
            c.SelectSeries(c.m_currentSeries);
            // An item of -1 draws the marker of the series without selecting a point.
            if (item != -1)
            {
                c.m_currentPoint = item;
                c.SelectPoint(c.m_currentSeries, item, true);
            }
            // The radius is cast to short and used as the marker size before the GDI objects are
            // created.
            c.m_attributesThis.markerSize = (short)radius;
            c.CreateGDIObjects(false);
            c.DrawSeriesMarker(pt.X, pt.Y, radius, 0, drawLine);
            c.ReleaseResources();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeStacked()
        {
            // These ShouldSerialize methods read without fallback, so they return true only for
            // values set on this series, not for inherited ones.
            return GetAttribute(AttributeCode.Stacked, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeGallery()
        {
            return GetAttribute(AttributeCode.Gallery, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeMarkerStep()
        {
            return GetAttribute(AttributeCode.MarkerStep, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeBarShape()
        {
            return GetAttribute(AttributeCode.BarShape, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeMarkerShape()
        {
            return GetAttribute(AttributeCode.MarkerShape, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeMarkerSize()
        {
            return GetAttribute(AttributeCode.MarkerSize, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializePattern()
        {
            return GetAttribute(AttributeCode.Pattern, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeFillMode()
        {
            return GetAttribute(AttributeCode.FillMode, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeVolume()
        {
            return GetAttribute(AttributeCode.Volume, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeAlternateColor()
        {
            return GetAttribute(AttributeCode.AlternateColor, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeColor()
        {
            return GetAttribute(AttributeCode.Color, false) != null;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializeAxisY()
        {
            // The Y axis and pane are written only when they are not the first one, index 0.
            return this.AxisY.Index != 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool ShouldSerializePane()
        {
            return this.Pane.Index != 0;
        }
#endregion
    }
}
