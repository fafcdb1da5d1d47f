/*
 * Three designer-facing attribute groups (the line between markers, the marker border and the
 * point labels) expose typed properties that all read and write through one shared PointAttributes
 * owner, keyed by an AttributeCode. Getters ask the owner with usePalette true and cast the boxed
 * result. Setters store the value and then ask the owner to repaint, with a flag that picks what
 * is redrawn. The ShouldSerializeX and ResetX methods follow the WinForms designer naming
 * convention. When the owner is a GlobalAttributes they compare against fixed defaults or fallback
 * fields. For any other owner, a value counts as set only if the owner returns non-null with
 * usePalette false.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>indicates how to draw a border.</summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class LineAttributes
	{
		/// <summary>
		/// Every property of this group reads and writes this store. It is assigned only in the
		/// constructor, so one instance stays bound to one owner for life.
		/// </summary>
		private PointAttributes owner;

		/// <summary>
		/// Internal, so only code in this assembly can create a group and bind it to an owner.
		/// </summary>
		internal LineAttributes(PointAttributes owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Getters pass true. The ShouldSerialize methods pass false and treat a null result as
		/// "this owner holds no value of its own".
		/// </summary>
		private object GetAttribute(AttributeCode code, bool usePalette)
		{
			return owner.GetAttribute(code, usePalette);
		}

		private void SetAttribute(AttributeCode code, object value)
		{
			owner.SetAttribute(code, value);
		}

		/// <summary>
		/// The owner decides what to redraw from the flags. This class only picks which flag fits
		/// each property.
		/// </summary>
		private void Repaint(RepaintFlags flags)
		{
			owner.Repaint(flags);
		}

		/// <summary> An overload of ToString</summary>
		/// <returns> Line (between markers) as a string.</returns>
		public override string ToString()
		{
			// ExpandableObjectConverter shows this fixed text on the collapsed grid row, in place
			// of a list of values.
			return "Line (Between Markers)";
		}

		/// <summary>Gets or sets the width in pixels of the line used to draw the point.</summary>
		[NotifyParentProperty(true)]
		public short Width
		{
			get
			{
				// The cast only succeeds if the stored object is a boxed short, which holds for
				// values written through the setter.
				return (short)GetAttribute(AttributeCode.Line_Width, usePalette: true);
			}
			set
			{
				// The value is stored before the repaint is requested, so the redraw sees the new
				// width.
				SetAttribute(AttributeCode.Line_Width, value);
				Repaint(RepaintFlags.MarkerBorder);
			}
		}

		/// <summary>Gets or sets the line style used to draw the point.</summary>
		[NotifyParentProperty(true)]
		public DashStyle Style
		{
			get
			{
				return (DashStyle)GetAttribute(AttributeCode.Line_Style, usePalette: true);
			}
			set
			{
				SetAttribute(AttributeCode.Line_Style, value);
				Repaint(RepaintFlags.MarkerBorder);
			}
		}

		/// <exclude />
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public LineCap StartCap
		{
			// Hidden from the property grid and never written by the designer, so it has no
			// ShouldSerialize counterpart.
			get
			{
				return (LineCap)GetAttribute(AttributeCode.Line_StartCap, usePalette: true);
			}
			set
			{
				SetAttribute(AttributeCode.Line_StartCap, value);
				Repaint(RepaintFlags.MarkerBorder);
			}
		}

		/// <exclude />
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public LineCap EndCap
		{
			get
			{
				return (LineCap)GetAttribute(AttributeCode.Line_EndCap, usePalette: true);
			}
			set
			{
				SetAttribute(AttributeCode.Line_EndCap, value);
				Repaint(RepaintFlags.MarkerBorder);
			}
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeWidth()
		{
			// For the global owner, the designer writes the width only when it differs from the
			// default of 2. For example, Width 2 gives false and nothing is written, while Width 3
			// gives true.
			if (owner is GlobalAttributes)
			{
				return Width != 2;
			}
			// For other owners, only a width stored on this owner itself is written, whatever the
			// getter would resolve.
			return GetAttribute(AttributeCode.Line_Width, usePalette: false) != null;
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeStyle()
		{
			if (owner is GlobalAttributes)
			{
				// Solid is the global default, so only other styles are written.
				return Style != DashStyle.Solid;
			}
			return GetAttribute(AttributeCode.Line_Style, usePalette: false) != null;
		}
	}

	/// <exclude />
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class BorderAttributes
	{
		private PointAttributes owner;

		internal BorderAttributes(PointAttributes owner)
		{
			this.owner = owner;
		}

		private object GetAttribute(AttributeCode code, bool usePalette)
		{
			return owner.GetAttribute(code, usePalette);
		}

		private void SetAttribute(AttributeCode code, object value)
		{
			owner.SetAttribute(code, value);
		}

		/// <summary>
		/// Used only by ResetColor, to drop this owner's own color and effect.
		/// </summary>
		private void RemoveAttribute(AttributeCode code)
		{
			owner.RemoveAttribute(code);
		}

		private void Repaint(RepaintFlags flags)
		{
			owner.Repaint(flags);
		}

		/// <summary> An overload of ToString</summary>
		/// <returns> Border (Markers) as a string.</returns>
		public override string ToString()
		{
			return "Border (Markers)";
		}

		/// <summary>Gets or sets a value indicating whether to draw a border.</summary>
		[NotifyParentProperty(true)]
		public bool Visible
		{
			get
			{
				return (bool)GetAttribute(AttributeCode.Border_Visible, usePalette: true);
			}
			set
			{
				SetAttribute(AttributeCode.Border_Visible, value);
				Repaint(RepaintFlags.MarkerBorder);
			}
		}

		/// <summary>Gets or sets the border effect used to draw the border of the data point.</summary>
		[NotifyParentProperty(true)]
		public BorderEffect Effect
		{
			get
			{
				// The cast needs a stored effect. The Color setter, by contrast, null-checks the
				// effect before casting.
				return (BorderEffect)GetAttribute(AttributeCode.Border_Effect, usePalette: true);
			}
			set
			{
				SetAttribute(AttributeCode.Border_Effect, value);
				// Effect changes use their own repaint flag. The other border properties use
				// MarkerBorder.
				Repaint(RepaintFlags.MarkerBorderEffect);
			}
		}

		/// <summary>Gets or sets the color used to draw the border of the data point.</summary>
		[NotifyParentProperty(true)]
		public Color Color
		{
			get
			{
				return (Color)GetAttribute(AttributeCode.Border_Color, usePalette: true);
			}
			set
			{
				// An explicit color cancels any effect other than None. For example, with the
				// effect Dark, None is stored first and then the color. With None, or with no
				// effect at all (null), the effect is left untouched. The null check keeps the
				// cast from failing.
				object effect = GetAttribute(AttributeCode.Border_Effect, usePalette: true);
				if (effect != null && (BorderEffect)effect != BorderEffect.None)
				{
					SetAttribute(AttributeCode.Border_Effect, BorderEffect.None);
				}
				// The color is stored after the effect, so both are in place before the single
				// repaint.
				SetAttribute(AttributeCode.Border_Color, value);
				Repaint(RepaintFlags.MarkerBorder);
			}
		}

		/// <summary>Gets or sets the border width of the data point.</summary>
		[NotifyParentProperty(true)]
		public short Width
		{
			get
			{
				return (short)GetAttribute(AttributeCode.Border_Width, usePalette: true);
			}
			set
			{
				SetAttribute(AttributeCode.Border_Width, value);
				Repaint(RepaintFlags.MarkerBorder);
			}
		}

		/// <summary>Gets or sets the border style of the data point.</summary>
		[NotifyParentProperty(true)]
		public DashStyle Style
		{
			get
			{
				return (DashStyle)GetAttribute(AttributeCode.Border_Style, usePalette: true);
			}
			set
			{
				SetAttribute(AttributeCode.Border_Style, value);
				Repaint(RepaintFlags.MarkerBorder);
			}
		}

		/// <exclude />
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool BetweenSegments
		{
			get
			{
				return (bool)GetAttribute(AttributeCode.Border_BetweenSegments, usePalette: true);
			}
			set
			{
				SetAttribute(AttributeCode.Border_BetweenSegments, value);
				// These two switches change how data is drawn, not just the marker border, so they
				// repaint Data.
				Repaint(RepaintFlags.Data);
			}
		}

		/// <exclude />
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool UseForLines
		{
			get
			{
				return (bool)GetAttribute(AttributeCode.Border_UseForLines, usePalette: true);
			}
			set
			{
				SetAttribute(AttributeCode.Border_UseForLines, value);
				Repaint(RepaintFlags.Data);
			}
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeVisible()
		{
			if (owner is GlobalAttributes)
			{
				// The global default is visible, so only a hidden border is written.
				return !Visible;
			}
			return GetAttribute(AttributeCode.Border_Visible, usePalette: false) != null;
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeEffect()
		{
			if (owner is GlobalAttributes)
			{
				// Dark is the global default effect, matching what ResetColor restores.
				return Effect != BorderEffect.Dark;
			}
			return GetAttribute(AttributeCode.Border_Effect, usePalette: false) != null;
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeColor()
		{
			if (owner is GlobalAttributes)
			{
				// The global owner keeps its color in the fallback field, where Color.Empty means
				// no color was chosen.
				return !owner.FallBackAttributes.border.color.IsEmpty;
			}
			return GetAttribute(AttributeCode.Border_Color, usePalette: false) != null;
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeWidth()
		{
			if (owner is GlobalAttributes)
			{
				// The global default border width is 1.
				return Width != 1;
			}
			return GetAttribute(AttributeCode.Border_Width, usePalette: false) != null;
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeStyle()
		{
			if (owner is GlobalAttributes)
			{
				return Style != DashStyle.Solid;
			}
			return GetAttribute(AttributeCode.Border_Style, usePalette: false) != null;
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetColor()
		{
			// Undoes both changes the Color setter can make. The global owner gets Color.Empty and
			// the Dark effect back, which are exactly the values for which ShouldSerializeColor
			// and ShouldSerializeEffect return false.
			if (owner is GlobalAttributes)
			{
				owner.FallBackAttributes.border.color = Color.Empty;
				owner.FallBackAttributes.borderEffect = BorderEffect.Dark;
			}
			else
			{
				// Both codes are removed, so neither is held by this owner any more and both
				// ShouldSerialize checks return false.
				RemoveAttribute(AttributeCode.Border_Color);
				RemoveAttribute(AttributeCode.Border_Effect);
			}
		}
	}

	/// <summary> Data point text attributes while point data presentation.
	/// </summary><exclude />
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class PointLabelAttributes
	{
		/// <summary>
		/// The shared store all label properties go through, assigned once in the constructor.
		/// </summary>
		private PointAttributes owner;

		internal PointLabelAttributes(PointAttributes owner)
		{
			this.owner = owner;
		}

		private object GetAttribute(AttributeCode code, bool usePalette)
		{
			return owner.GetAttribute(code, usePalette);
		}

		private void SetAttribute(AttributeCode code, object value)
		{
			owner.SetAttribute(code, value);
		}

		private void RemoveAttribute(AttributeCode code)
		{
			owner.RemoveAttribute(code);
		}

		private void Repaint(RepaintFlags flags)
		{
			owner.Repaint(flags);
		}

		/// <summary> An overload of ToString</summary>
		/// <returns> Point Labels as a string.</returns>
		public override string ToString()
		{
			return "Point Labels";
		}

		/// <summary>Gets or sets a value indicating whether to paint the point data label.</summary>
		[NotifyParentProperty(true)]
		public bool Visible
		{
			get
			{
				return (bool)GetAttribute(AttributeCode.PointLabels_Visible, usePalette: true);
			}
			set
			{
				owner.SetAttribute(AttributeCode.PointLabels_Visible, value);
				// Every label property repaints Data, since labels are drawn with the data.
				Repaint(RepaintFlags.Data);
			}
		}

		/// <summary>Gets or sets the alignment of the point data label along the X axis.</summary>
		[NotifyParentProperty(true)]
		public StringAlignment Alignment
		{
			get
			{
				// StringAlignment here positions the label horizontally relative to the point.
				return (StringAlignment)GetAttribute(AttributeCode.PointLabels_Alignment, usePalette: true);
			}
			set
			{
				SetAttribute(AttributeCode.PointLabels_Alignment, value);
				Repaint(RepaintFlags.Data);
			}
		}

		/// <summary>Gets or sets the alignment of the point data label along the Y axis.</summary>
		[NotifyParentProperty(true)]
		public StringAlignment LineAlignment
		{
			get
			{
				return (StringAlignment)GetAttribute(AttributeCode.PointLabels_LineAlignment, usePalette: true);
			}
			set
			{
				SetAttribute(AttributeCode.PointLabels_LineAlignment, value);
				Repaint(RepaintFlags.Data);
			}
		}

		/// <summary>Gets or sets a value indicating the drawing angle of the point data label.</summary>
		[NotifyParentProperty(true)]
		public short Angle
		{
			get
			{
				return (short)GetAttribute(AttributeCode.PointLabels_Angle, usePalette: true);
			}
			set
			{
				SetAttribute(AttributeCode.PointLabels_Angle, value);
				Repaint(RepaintFlags.Data);
			}
		}

		/// <summary>Gets or sets a value indicating the default color of the point data label text.</summary>
		[NotifyParentProperty(true)]
		public Color TextColor
		{
			get
			{
				return (Color)GetAttribute(AttributeCode.PointLabels_TextColor, usePalette: true);
			}
			set
			{
				SetAttribute(AttributeCode.PointLabels_TextColor, value);
				Repaint(RepaintFlags.Data);
			}
		}

		/// <summary>Gets or sets a value indicating the default background color of the point data label.</summary>
		[NotifyParentProperty(true)]
		public Color BackColor
		{
			get
			{
				return (Color)GetAttribute(AttributeCode.PointLabels_BackColor, usePalette: true);
			}
			set
			{
				SetAttribute(AttributeCode.PointLabels_BackColor, value);
				Repaint(RepaintFlags.Data);
			}
		}

		/// <summary>Gets or sets a value indicating the default border color of the point data label.</summary>
		[NotifyParentProperty(true)]
		public Color BorderColor
		{
			get
			{
				return (Color)GetAttribute(AttributeCode.PointLabels_BorderColor, usePalette: true);
			}
			set
			{
				SetAttribute(AttributeCode.PointLabels_BorderColor, value);
				Repaint(RepaintFlags.Data);
			}
		}

		/// <summary>Gets or sets a value indicating the default border width of the point data label.</summary>
		[NotifyParentProperty(true)]
		public short BorderWidth
		{
			get
			{
				return (short)GetAttribute(AttributeCode.PointLabels_BorderWidth, usePalette: true);
			}
			set
			{
				SetAttribute(AttributeCode.PointLabels_BorderWidth, value);
				Repaint(RepaintFlags.Data);
			}
		}

		/// <summary>Gets or sets a value indicating the default font of the point data label.</summary>
		[NotifyParentProperty(true)]
		public Font Font
		{
			get
			{
				// Font is a reference type, so a missing value casts to null instead of failing.
				// The null case falls back to the owner's ambient font. Set no font on any level,
				// for example, and the label uses AmbientFont.
				Font font = (Font)GetAttribute(AttributeCode.PointLabels_Font, usePalette: true);
				if (font == null)
				{
					font = ((IAmbientDisplay)owner.Ambient).AmbientFont;
				}
				return font;
			}
			set
			{
				// Reads with usePalette false, so only a font stored on this owner itself can be
				// disposed. The comparison is by reference: assigning the same instance again
				// keeps it alive. Any other font that is replaced gets disposed, so a caller
				// should not keep using a font after replacing it.
				object oldFont = GetAttribute(AttributeCode.PointLabels_Font, usePalette: false);
				if (oldFont != value)
				{
					AdornmentPainter.DisposeObject(oldFont);
				}
				// The new font is stored after the old one is disposed.
				SetAttribute(AttributeCode.PointLabels_Font, value);
				Repaint(RepaintFlags.Data);
			}
		}

		/// <exclude />
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Point Offset
		{
			get
			{
				return (Point)GetAttribute(AttributeCode.PointLabels_Offset, usePalette: true);
			}
			set
			{
				SetAttribute(AttributeCode.PointLabels_Offset, value);
				Repaint(RepaintFlags.Data);
			}
		}

		/// <exclude />
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Format
		{
			get
			{
				// Casting to string yields null when no format is found, where the value-type
				// getters would fail.
				return (string)GetAttribute(AttributeCode.PointLabels_Format, usePalette: true);
			}
			set
			{
				SetAttribute(AttributeCode.PointLabels_Format, value);
				Repaint(RepaintFlags.Data);
			}
		}

		/// <exclude />
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool RichText
		{
			get
			{
				return (bool)GetAttribute(AttributeCode.PointLabels_RichText, usePalette: true);
			}
			set
			{
				SetAttribute(AttributeCode.PointLabels_RichText, value);
				Repaint(RepaintFlags.Data);
			}
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeVisible()
		{
			if (owner is GlobalAttributes)
			{
				// Labels default to hidden on the global owner, so only true is written.
				return Visible;
			}
			return GetAttribute(AttributeCode.PointLabels_Visible, usePalette: false) != null;
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColor()
		{
			if (owner is GlobalAttributes)
			{
				// An empty color in the fallback field means no text color was chosen.
				return !owner.FallBackAttributes.pointLabels.textColor.IsEmpty;
			}
			return GetAttribute(AttributeCode.PointLabels_TextColor, usePalette: false) != null;
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColor()
		{
			if (owner is GlobalAttributes)
			{
				return !owner.FallBackAttributes.pointLabels.backColor.IsEmpty;
			}
			return GetAttribute(AttributeCode.PointLabels_BackColor, usePalette: false) != null;
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBorderColor()
		{
			if (owner is GlobalAttributes)
			{
				return !owner.FallBackAttributes.pointLabels.borderColor.IsEmpty;
			}
			return GetAttribute(AttributeCode.PointLabels_BorderColor, usePalette: false) != null;
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBorderWidth()
		{
			if (owner is GlobalAttributes)
			{
				// The global default border width for labels is 1.
				return BorderWidth != 1;
			}
			return GetAttribute(AttributeCode.PointLabels_BorderWidth, usePalette: false) != null;
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFont()
		{
			if (owner is GlobalAttributes)
			{
				// A null fallback font means the getter resolves to the ambient font, so nothing
				// needs writing.
				return owner.FallBackAttributes.pointLabels.font != null;
			}
			return GetAttribute(AttributeCode.PointLabels_Font, usePalette: false) != null;
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeAlignment()
		{
			if (owner is GlobalAttributes)
			{
				// The global defaults are Center horizontally and Far vertically.
				return Alignment != StringAlignment.Center;
			}
			return GetAttribute(AttributeCode.PointLabels_Alignment, usePalette: false) != null;
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeLineAlignment()
		{
			if (owner is GlobalAttributes)
			{
				return LineAlignment != StringAlignment.Far;
			}
			return GetAttribute(AttributeCode.PointLabels_LineAlignment, usePalette: false) != null;
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeAngle()
		{
			if (owner is GlobalAttributes)
			{
				return Angle != 0;
			}
			return GetAttribute(AttributeCode.PointLabels_Angle, usePalette: false) != null;
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeOffset()
		{
			if (owner is GlobalAttributes)
			{
				// Point.IsEmpty is true only for (0,0), the global default offset.
				return !Offset.IsEmpty;
			}
			return GetAttribute(AttributeCode.PointLabels_Offset, usePalette: false) != null;
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetTextColor()
		{
			if (owner is GlobalAttributes)
			{
				// The global reset clears the fallback field. Other owners drop their own value
				// instead.
				owner.FallBackAttributes.pointLabels.textColor = Color.Empty;
			}
			else
			{
				RemoveAttribute(AttributeCode.PointLabels_TextColor);
			}
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetBackColor()
		{
			if (owner is GlobalAttributes)
			{
				owner.FallBackAttributes.pointLabels.backColor = Color.Empty;
			}
			else
			{
				RemoveAttribute(AttributeCode.PointLabels_BackColor);
			}
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetBorderColor()
		{
			if (owner is GlobalAttributes)
			{
				owner.FallBackAttributes.pointLabels.borderColor = Color.Empty;
			}
			else
			{
				RemoveAttribute(AttributeCode.PointLabels_BorderColor);
			}
		}

		/// <exclude />
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetFont()
		{
			if (owner is GlobalAttributes)
			{
				// The global reset clears the reference without disposing the font, unlike the
				// Font setter.
				owner.FallBackAttributes.pointLabels.font = null;
			}
			else
			{
				RemoveAttribute(AttributeCode.PointLabels_Font);
			}
		}
	}
}
