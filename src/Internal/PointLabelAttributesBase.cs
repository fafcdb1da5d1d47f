/*
 * Label settings for chart points, held by value inside AttributesBase. That constructor sets
 * alignment and lineAlignment to the same Center and Far values this struct uses as serialization
 * defaults.
 */
namespace DravoTec.WinForms.Internal
{
    using DravoTec.WinForms;
    using System.Drawing;

    public struct PointLabelAttributesBase : IPersistable
    {
        public bool visible;
        public short angle;
        public StringAlignment alignment;
        public StringAlignment lineAlignment;
        public Font font;
        public Color textColor;
        public Color backColor;
        public Color borderColor;
        public short borderWidth;
        public Point offset;
        public string format;
        public bool richText;
        public void Serialize(bool saving, IPersistBase pers)
        {
            // FileContents is a flag set, and only groups whose bit is on are read or written. A
            // save limited to colors and styles therefore leaves out Visible, Format, Offset and
            // the other general fields.
            FileContents fileContents = (FileContents) pers.FileContents;
            if ((fileContents & FileContents.General) != ((FileContents) 0))
            {
                pers.Serialize("Visible", ref this.visible, false);
                pers.Serialize("Angle", ref this.angle, (short) 0);
                pers.Serialize("Format", ref this.format);
                // Enum fields use the overload that returns the value, which is cast back and
                // stored.
                this.alignment = (StringAlignment) pers.Serialize("Alignment", this.alignment, StringAlignment.Center);
                this.lineAlignment = (StringAlignment) pers.Serialize("LineAlignment", this.lineAlignment, StringAlignment.Far);
                pers.Serialize("Offset", ref this.offset);
                pers.Serialize("RichText", ref this.richText, false);
            }
            if ((fileContents & FileContents.ColorsAndStyles) != ((FileContents) 0))
            {
                pers.Serialize("TextColor", ref this.textColor);
                pers.Serialize("BackColor", ref this.backColor);
                pers.Serialize("BorderColor", ref this.borderColor);
                pers.Serialize("BorderWidth", ref this.borderWidth, (short) 1);
            }
            if ((fileContents & FileContents.Fonts) != ((FileContents) 0))
            {
                // Font is persisted only when the Fonts bit is on, separate from the colors and
                // styles group.
                pers.Serialize("Font", ref this.font);
            }
        }
    }
}
