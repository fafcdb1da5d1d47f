/*
 * Holds the colors, font style and flags used to paint a highlight on a data grid, persists them
 * through IPersistable, and copies them into a HighlightPaintContext for drawing. Colors are
 * AmbientColor values resolved against the ambient the base class receives, so a getter can return
 * a different color once the ambient is set. ApplyStyle creates a brush, a pen and sometimes a
 * font, which the context then owns and releases in its Dispose, so each context should be
 * disposed after painting.
 */
using System;
using System.Drawing;
using DravoTec.WinForms.Internal;
namespace DravoTec.WinForms
{
    public sealed class HighlightDataGridAttributes : HighlightLegendAttributes, IPersistable
    {
        /// <summary>
        /// Bit flags stored in m_Flags; the two bits are independent and are read and written
        /// through the Immediate and DimText properties.
        /// </summary>
        [Flags]
        internal enum DataGridFlags
        {
            Immediate2 = 1,
            DimText2 = 2
        }
        private AmbientColor m_Color;
        private AmbientColor m_BorderColor;
        private AmbientColor m_TextColor;
        /// <summary>
        /// Reset does not set this field, so it starts at the enum default FontStyle.Regular, which
        /// ApplyStyle treats as keeping the context's own font.
        /// </summary>
        private FontStyle m_FontStyle;
        private HighlightDataGridAttributes.DataGridFlags m_Flags;
        private DataGridHighlightStyle m_DataCells;
        /// <summary>
        /// Runs the base parameterless constructor, which does not reset the legend flags, so the
        /// inherited Enabled starts false here while the grid defaults below are still applied.
        /// </summary>
        public HighlightDataGridAttributes()
        {
            this.Reset();
        }
        internal HighlightDataGridAttributes(HighlightTarget target) : base(target)
        {
            this.Reset();
        }
        /// <summary>
        /// Defaults are Immediate on, DimText off, marker cells and ambient-element colors; the
        /// same defaults appear as the third arguments in Serialize.
        /// </summary>
        private void Reset()
        {
            this.m_Flags = HighlightDataGridAttributes.DataGridFlags.Immediate2;
            this.m_DataCells = DataGridHighlightStyle.Marker;
            this.m_TextColor = new AmbientColor(ElementColor.NeutralGray);
            this.m_Color = new AmbientColor(ElementColor.ScrollBar);
            this.m_BorderColor = new AmbientColor(ElementColor.Ink);
        }
        /// <summary>
        /// Base flags go first, then this class's values; each enum field is assigned back from the
        /// writer's result, given the current value and the same default that Reset uses.
        /// </summary>
        void IPersistable.Serialize(bool saving, IPersistBase writer)
        {
            base.SerializeState(writer);
            this.m_Flags = (HighlightDataGridAttributes.DataGridFlags)writer.Serialize("GridFlags", (Enum)this.m_Flags, (Enum)HighlightDataGridAttributes.DataGridFlags.Immediate2);
            this.m_DataCells = (DataGridHighlightStyle)writer.Serialize("DataCells", (Enum)this.m_DataCells, (Enum)DataGridHighlightStyle.Marker);
            this.m_Color.Serialize("Color", writer);
            this.m_BorderColor.Serialize("BorderColor", writer);
            this.m_TextColor.Serialize("TextColor", writer);
            this.m_FontStyle = (FontStyle)writer.Serialize("FontStyle", (Enum)this.m_FontStyle, (Enum)FontStyle.Regular);
        }
        public Color Color
        {
            get
            {
                return this.m_Color.Get(this.Ambient);
            }
            set
            {
                this.m_Color.Set(value);
            }
        }
        public Color BorderColor
        {
            get
            {
                return this.m_BorderColor.Get(this.Ambient);
            }
            set
            {
                this.m_BorderColor.Set(value);
            }
        }
        public Color TextColor
        {
            get
            {
                return this.m_TextColor.Get(this.Ambient);
            }
            set
            {
                this.m_TextColor.Set(value);
            }
        }
        public FontStyle FontStyle
        {
            get
            {
                return this.m_FontStyle;
            }
            set
            {
                this.m_FontStyle = value;
            }
        }
        public bool Immediate
        {
            get
            {
                // Example: with m_Flags = 3 both bits are set, so Immediate and DimText are both
                // true; setting Immediate false clears only the Immediate2 bit, leaving 2.
                return (this.m_Flags & HighlightDataGridAttributes.DataGridFlags.Immediate2) != (HighlightDataGridAttributes.DataGridFlags)0;
            }
            set
            {
                if (value)
                {
                    this.m_Flags |= HighlightDataGridAttributes.DataGridFlags.Immediate2;
                    return;
                }
                this.m_Flags &= ~HighlightDataGridAttributes.DataGridFlags.Immediate2;
            }
        }
        public bool DimText
        {
            get
            {
                return (this.m_Flags & HighlightDataGridAttributes.DataGridFlags.DimText2) != (HighlightDataGridAttributes.DataGridFlags)0;
            }
            set
            {
                if (value)
                {
                    this.m_Flags |= HighlightDataGridAttributes.DataGridFlags.DimText2;
                    return;
                }
                this.m_Flags &= ~HighlightDataGridAttributes.DataGridFlags.DimText2;
            }
        }
        public DataGridHighlightStyle DataCells
        {
            get
            {
                return this.m_DataCells;
            }
            set
            {
                this.m_DataCells = value;
            }
        }
        /// <summary>
        /// Needs attr.Font set beforehand when FontStyle is not Regular, since the new font is
        /// derived from it. A Transparent text color is turned into Color.Empty. HasFont marks the
        /// font as created here, so Dispose frees it and not the caller's font.
        /// </summary>
        internal void ApplyStyle(HighlightPaintContext attr)
        {
            attr.Brush = new SolidBrush(this.Color);
            attr.Pen = new Pen(this.BorderColor);
            attr.TextColor = this.TextColor;
            if (attr.TextColor == Color.Transparent)
            {
                attr.TextColor = Color.Empty;
            }
            if (this.m_FontStyle != FontStyle.Regular)
            {
                attr.Font = new Font(attr.Font, this.m_FontStyle);
                attr.HasFont = true;
            }
            attr.DimText = this.DimText;
        }
    }
    /// <summary>
    /// Carries the drawing objects for one highlight paint; Dispose releases the brush and pen when
    /// they are set, and the font only when HasFont says it was created for this context.
    /// </summary>
    internal sealed class HighlightPaintContext : IDisposable
    {
        public Brush Brush;
        public Pen Pen;
        public Font Font;
        public Color TextColor;
        public bool HasFont;
        public DravoTec.WinForms.Internal.Highlight.IHighlightManager Manager;
        public bool DimText;
        public HighlightPaintContext(DravoTec.WinForms.Internal.Highlight.IHighlightManager _mgr)
        {
            this.Manager = _mgr;
            // Text is dimmed unless ApplyStyle copies a false DimText from the attributes.
            this.DimText = true;
        }
        public void Dispose()
        {
            if (this.HasFont)
            {
                this.Font.Dispose();
            }
            if (this.Brush != null)
            {
                this.Brush.Dispose();
            }
            if (this.Pen != null)
            {
                this.Pen.Dispose();
            }
        }
    }
}
