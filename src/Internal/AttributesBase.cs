/*
 * Holds the drawing attributes (fill, colors, borders, lines, markers, point labels, axes,
 * gallery) as public fields, and the constructor sets their defaults. Callers can use the fields
 * directly or go through GetAttribute and SetAttribute. Those two methods map each AttributeCode
 * to a field, to a field of a nested struct, or to a bit in flags. SetAttribute also records each
 * written code by OR-ing the code's MultiFlag, found through AttributeCodeToMultiFlag, into
 * multiMaskSet. Clone makes a copy that drops source and multiMask but keeps multiMaskSet and
 * every other field.
 */
namespace DravoTec.WinForms.Internal
{
    using DravoTec.WinForms;
    using System;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Drawing.Drawing2D;

    public sealed class AttributesBase
    {
        /// <summary>
        /// Bit set read through IsFlag and changed through SetFlag. GetAttribute and SetAttribute
        /// expose NoBorders and HideSeries inverted, so true for Border_Visible or Visible means
        /// the bit is clear.
        /// </summary>
        public AttributesFlags flags;
        public short volume;
        public BorderEffect borderEffect;
        public BarShape barShape;
        public System.Drawing.Image image;
        public DravoTec.WinForms.FillMode fillMode;
        public Color color;
        public Color alternateColor;
        public HatchStyle pattern;
        public DravoTec.WinForms.Link link;
        public short sliceSeparation;
        /// <summary>
        /// LineInfo is a struct, so border and line are stored inline. The constructor sets their
        /// width directly without allocating, and Clone copies them by value.
        /// </summary>
        public LineInfo border;
        public LineInfo line;
        public short markerSize;
        public MarkerShape markerShape;
        /// <summary>
        /// Struct held by value, so Clone copies its fields. The Font reference inside it stays
        /// shared between the original and the copy.
        /// </summary>
        public PointLabelAttributesBase pointLabels;
        public AxisX axisX;
        public AxisY axisY;
        public string text;
        public Stacked stacked;
        public Gallery gallery;
        public short markerStep;
        public Font markerFont;
        public int seriesIndex;
        public int pointIndex;
        public object source;
        /// <summary>
        /// Clone clears this to zero; nothing else in this class reads or writes it.
        /// </summary>
        public MultiFlag multiMask;
        /// <summary>
        /// Collects the MultiFlag of every code that SetAttribute accepts. Nothing here clears it,
        /// and Clone carries it over.
        /// </summary>
        public MultiFlag multiMaskSet;
        /// <summary>
        /// GetReqSeries passes galleryIndex to this; it must be assigned before that call or a
        /// NullReferenceException results.
        /// </summary>
        public IGalleryType galleryType;
        public IGalleryTypeEx galleryTypeEx;
        public int galleryIndex;
        public GalleryProp typeProp;
        /// <summary>
        /// These constants equal the values the constructor assigns to markerShape and
        /// borderEffect.
        /// </summary>
        public const MarkerShape MarkerShapeDefault = DravoTec.WinForms.MarkerShape.Marble;
        public const BorderEffect BorderEffectDefault = DravoTec.WinForms.BorderEffect.Dark;
        /// <summary>
        /// Indexed by the integer value of an AttributeCode, so entry order must follow the
        /// AttributeCode declaration order. Several MultiFlag values sit at more than one index, so
        /// different codes can set the same flag.
        /// </summary>
        private static MultiFlag[] multiFlagTable = new MultiFlag[] { MultiFlag.CylSides, MultiFlag.MarkerShape, MultiFlag.MarkerSize, MultiFlag.Picture, 
            MultiFlag.Volume, MultiFlag.BorderWidth, MultiFlag.BorderStyle, MultiFlag.BorderWidth, MultiFlag.BorderStyle, MultiFlag.BorderColor, 
            MultiFlag.PointLabelAlignment, MultiFlag.PointLabelAngle, MultiFlag.FillMode, MultiFlag.BorderEffect, MultiFlag.Color, MultiFlag.BkColor, 
            MultiFlag.Link, MultiFlag.MarkerStep, MultiFlag.Stacked, MultiFlag.AxisY, MultiFlag.AxisX, 
            MultiFlag.Gallery, MultiFlag.Pattern, MultiFlag.Visible, MultiFlag.Border, MultiFlag.PointLabels, 
            MultiFlag.SeparateSlice, MultiFlag.PointLabelTextColor, MultiFlag.PointLabelBackColor, MultiFlag.PointLabelBorderColor, MultiFlag.PointLabelBorderWidth, 
            MultiFlag.PointLabelFont, MultiFlag.Tag, MultiFlag.Text, MultiFlag.LineCap, MultiFlag.LineCap, 
            MultiFlag.InternalBorder, MultiFlag.MarkerFont, MultiFlag.PointLabelAlignment, MultiFlag.PointLabelAlignment, MultiFlag.PointLabels, 
            MultiFlag.PointLabels, MultiFlag.Border, (MultiFlag) 0L
         };

        /// <summary>
        /// Sets the defaults GetAttribute reports before anything is written: 0x4b gives a volume
        /// of 75, line width is 2 and border width 1, point labels use Center alignment and Far
        /// line alignment, fill is solid and both colors are empty.
        /// </summary>
        public AttributesBase()
        {
            this.flags = AttributesFlags.None;
            this.volume = 0x4b;
            this.line.width = 2;
            this.border.width = 1;
            this.pointLabels = new PointLabelAttributesBase();
            this.pointLabels.alignment = StringAlignment.Center;
            this.pointLabels.lineAlignment = StringAlignment.Far;
            this.fillMode = DravoTec.WinForms.FillMode.Solid;
            this.color = Color.Empty;
            this.alternateColor = Color.Empty;
            this.gallery = DravoTec.WinForms.Gallery.Lines;
            this.stacked = DravoTec.WinForms.Stacked.No;
            this.markerStep = 1;
            this.markerShape = DravoTec.WinForms.MarkerShape.Marble;
            this.markerSize = 3;
            this.borderEffect = DravoTec.WinForms.BorderEffect.Dark;
            this.text = string.Empty;
            this.barShape = DravoTec.WinForms.BarShape.Rectangle;
            // -1 is not one of HatchStyle's named values, so pattern starts outside the range of
            // real hatch styles.
            this.pattern = (HatchStyle) (-1);
        }

        /// <summary>
        /// MemberwiseClone copies every field. Value fields and the border, line and pointLabels
        /// structs become independent, while reference-typed fields such as image and the fonts
        /// stay shared with the original.
        /// </summary>
        public AttributesBase Clone()
        {
            AttributesBase temp1 = (AttributesBase) base.MemberwiseClone();
            // The copy starts with no source and an empty multiMask; multiMaskSet comes over
            // unchanged.
            temp1.source = null;
            temp1.multiMask = (MultiFlag) 0L;
            return temp1;
        }

        /// <summary>
        /// True when any bit of flag is set, so a combined mask passes even if only one of its bits
        /// is on.
        /// </summary>
        public bool IsFlag(AttributesFlags flag)
        {
            return ((this.flags & flag) != ((AttributesFlags) 0));
        }

        /// <summary>
        /// Clears every bit of flag when set is false and sets them all when true; other bits are
        /// left as they are.
        /// </summary>
        public void SetFlag(AttributesFlags flag, bool set)
        {
            if (!set)
            {
                this.flags &= ~flag;
            }
            else
            {
                this.flags |= flag;
            }
        }

        /// <summary>
        /// Asks the assigned gallery type how many series the current galleryIndex needs.
        /// </summary>
        public int GetReqSeries()
        {
            return this.galleryType.GetNumSeries(this.galleryIndex);
        }

        /// <summary>
        /// Returns the matching field boxed as object, so a short field comes back as a boxed short
        /// and must be unboxed as short. Tag always yields null and DelayedMultiMask a boxed int 0.
        /// Codes without a case throw ArgumentException carrying the ErrAttrCode resource message.
        /// </summary>
        public object GetAttribute(AttributeCode attributeCode)
        {
            switch (attributeCode)
            {
                case AttributeCode.Gallery:
                    return this.gallery;

                case AttributeCode.Picture:
                    return this.image;

                case AttributeCode.Text:
                    return this.text;

                case AttributeCode.Tag:
                    return null;

                case AttributeCode.PointLabels_Visible:
                    return this.pointLabels.visible;

                case AttributeCode.Color:
                    return this.color;

                case AttributeCode.PointLabels_BackColor:
                    return this.pointLabels.backColor;

                case AttributeCode.AlternateColor:
                    return this.alternateColor;

                case AttributeCode.Pattern:
                    return this.pattern;

                case AttributeCode.FillMode:
                    return this.fillMode;

                case AttributeCode.PointLabels_Angle:
                    return this.pointLabels.angle;

                case AttributeCode.PointLabels_TextColor:
                    return this.pointLabels.textColor;

                case AttributeCode.PointLabels_BorderColor:
                    return this.pointLabels.borderColor;

                case AttributeCode.PointLabels_BorderWidth:
                    return this.pointLabels.borderWidth;

                case AttributeCode.Border_Effect:
                    return this.borderEffect;

                case AttributeCode.PointLabels_Offset:
                    return this.pointLabels.offset;

                case AttributeCode.PointLabels_Format:
                    return this.pointLabels.format;

                // Inverted: true means NoBorders is clear.
                case AttributeCode.Border_Visible:
                    return !this.IsFlag(AttributesFlags.NoBorders);

                case AttributeCode.Stacked:
                    return this.stacked;

                case AttributeCode.MarkerStep:
                    return this.markerStep;

                case AttributeCode.PointLabels_LineAlignment:
                    return this.pointLabels.lineAlignment;

                case AttributeCode.PointLabels_Alignment:
                    return this.pointLabels.alignment;

                case AttributeCode.Line_Width:
                    return this.line.width;

                case AttributeCode.SeparateSlice:
                    return this.sliceSeparation;

                case AttributeCode.Volume:
                    return this.volume;

                case AttributeCode.Link:
                    return this.link;

                case AttributeCode.BarShape:
                    return this.barShape;

                case AttributeCode.Border_UseForLines:
                    return this.IsFlag(AttributesFlags.UseBorderForLines);

                case AttributeCode.PointLabels_RichText:
                    return this.pointLabels.richText;

                case AttributeCode.AxisX:
                    return this.axisX;

                case AttributeCode.AxisY:
                    return this.axisY;

                case AttributeCode.Border_Color:
                    return this.border.color;

                case AttributeCode.Border_Width:
                    return this.border.width;

                case AttributeCode.Border_Style:
                    return this.border.dashStyle;

                case AttributeCode.Border_BetweenSegments:
                    return this.IsFlag(AttributesFlags.InternalBorder);

                case AttributeCode.Line_StartCap:
                    return this.line.startCap;

                case AttributeCode.Line_EndCap:
                    return this.line.endCap;

                case AttributeCode.PointLabels_Font:
                    return this.pointLabels.font;

                case AttributeCode.Line_Style:
                    return this.line.dashStyle;

                case AttributeCode.MarkerFont:
                    return this.markerFont;

                case AttributeCode.MarkerShape:
                    return this.markerShape;

                case AttributeCode.MarkerSize:
                    return this.markerSize;

                // Inverted: true means HideSeries is clear.
                case AttributeCode.Visible:
                    return !this.IsFlag(AttributesFlags.HideSeries);

                case AttributeCode.DelayedMultiMask:
                    return 0;
            }
            throw new ArgumentException(Chart.GetResourceString("ErrAttrCode"));
        }

        /// <summary>
        /// Each case unboxes thisValue with a direct cast, so the boxed type must match exactly.
        /// For example, a boxed int for MarkerSize throws InvalidCastException because the field is
        /// short. Tag and DelayedMultiMask store nothing but still mark multiMaskSet.
        /// </summary>
        public void SetAttribute(AttributeCode attributeCode, object thisValue)
        {
            switch (attributeCode)
            {
                case AttributeCode.Gallery:
                    this.gallery = (Gallery) thisValue;
                    break;

                case AttributeCode.Picture:
                    this.image = (System.Drawing.Image) thisValue;
                    break;

                case AttributeCode.Text:
                    this.text = (string) thisValue;
                    break;

                case AttributeCode.Tag:
                    break;

                case AttributeCode.PointLabels_Visible:
                    this.pointLabels.visible = (bool) thisValue;
                    break;

                case AttributeCode.Color:
                    this.color = (Color) thisValue;
                    break;

                case AttributeCode.PointLabels_BackColor:
                    this.pointLabels.backColor = (Color) thisValue;
                    break;

                case AttributeCode.AlternateColor:
                    this.alternateColor = (Color) thisValue;
                    break;

                case AttributeCode.Pattern:
                    // Only Pattern goes through Convert.ToInt32, so it takes any convertible
                    // number, including a boxed int or a HatchStyle value.
                    this.pattern = (HatchStyle) Convert.ToInt32(thisValue);
                    break;

                case AttributeCode.FillMode:
                    this.fillMode = (DravoTec.WinForms.FillMode) thisValue;
                    break;

                case AttributeCode.PointLabels_Angle:
                    this.pointLabels.angle = (short) thisValue;
                    break;

                case AttributeCode.PointLabels_TextColor:
                    this.pointLabels.textColor = (Color) thisValue;
                    break;

                case AttributeCode.PointLabels_BorderColor:
                    this.pointLabels.borderColor = (Color) thisValue;
                    break;

                case AttributeCode.PointLabels_BorderWidth:
                    this.pointLabels.borderWidth = (short) thisValue;
                    break;

                case AttributeCode.Border_Effect:
                    this.borderEffect = (BorderEffect) thisValue;
                    break;

                case AttributeCode.PointLabels_Offset:
                    this.pointLabels.offset = (Point) thisValue;
                    break;

                case AttributeCode.PointLabels_Format:
                    this.pointLabels.format = (string) thisValue;
                    break;

                case AttributeCode.Border_Visible:
                    // True clears NoBorders and false sets it; the Visible case does the same with
                    // HideSeries.
                    this.SetFlag(AttributesFlags.NoBorders, !((bool) thisValue));
                    break;

                case AttributeCode.Stacked:
                    this.stacked = (Stacked) thisValue;
                    break;

                case AttributeCode.MarkerStep:
                    this.markerStep = (short) thisValue;
                    break;

                case AttributeCode.PointLabels_LineAlignment:
                    this.pointLabels.lineAlignment = (StringAlignment) thisValue;
                    break;

                case AttributeCode.PointLabels_Alignment:
                    this.pointLabels.alignment = (StringAlignment) thisValue;
                    break;

                case AttributeCode.Line_Width:
                    this.line.width = (short) thisValue;
                    break;

                case AttributeCode.SeparateSlice:
                    this.sliceSeparation = (short) thisValue;
                    break;

                case AttributeCode.Volume:
                    this.volume = (short) thisValue;
                    break;

                case AttributeCode.Link:
                    this.link = (DravoTec.WinForms.Link) thisValue;
                    break;

                case AttributeCode.BarShape:
                    this.barShape = (DravoTec.WinForms.BarShape) thisValue;
                    break;

                case AttributeCode.Border_UseForLines:
                    this.SetFlag(AttributesFlags.UseBorderForLines, (bool) thisValue);
                    break;

                case AttributeCode.PointLabels_RichText:
                    this.pointLabels.richText = (bool) thisValue;
                    break;

                case AttributeCode.AxisX:
                    this.axisX = (AxisX) thisValue;
                    break;

                case AttributeCode.AxisY:
                    this.axisY = (AxisY) thisValue;
                    break;

                case AttributeCode.Border_Color:
                    this.border.color = (Color) thisValue;
                    break;

                case AttributeCode.Border_Width:
                    this.border.width = (short) thisValue;
                    break;

                case AttributeCode.Border_Style:
                    this.border.dashStyle = (DashStyle) thisValue;
                    break;

                case AttributeCode.Border_BetweenSegments:
                    this.SetFlag(AttributesFlags.InternalBorder, (bool) thisValue);
                    break;

                case AttributeCode.Line_StartCap:
                    this.line.startCap = (LineCap) thisValue;
                    break;

                case AttributeCode.Line_EndCap:
                    this.line.endCap = (LineCap) thisValue;
                    break;

                case AttributeCode.PointLabels_Font:
                    this.pointLabels.font = (Font) thisValue;
                    break;

                case AttributeCode.Line_Style:
                    this.line.dashStyle = (DashStyle) thisValue;
                    break;

                case AttributeCode.MarkerFont:
                    this.markerFont = (Font) thisValue;
                    break;

                case AttributeCode.MarkerShape:
                    this.markerShape = (MarkerShape) thisValue;
                    break;

                case AttributeCode.MarkerSize:
                    this.markerSize = (short) thisValue;
                    break;

                case AttributeCode.Visible:
                    this.SetFlag(AttributesFlags.HideSeries, !((bool) thisValue));
                    break;

                case AttributeCode.DelayedMultiMask:
                    break;

                default:
                    // Unknown codes throw here, before multiMaskSet is touched.
                    throw new ArgumentException(Chart.GetResourceString("ErrAttrCode"));
            }
            // A failed cast inside the switch also throws before this line, so only accepted codes
            // add flags to the mask.
            this.multiMaskSet |= AttributeCodeToMultiFlag(attributeCode);
        }

        /// <summary>
        /// Plain array lookup with no range check of its own; for example, a code value of 3
        /// returns multiFlagTable[3], which is MultiFlag.MarkerSize.
        /// </summary>
        public static MultiFlag AttributeCodeToMultiFlag(AttributeCode attribute)
        {
            return multiFlagTable[(int) attribute];
        }
    }
}
