/*
 * Holds one cell's display attributes: background, text and border colors, border width and font
 * style, each of which may be left unset. Each property setter stores its value and then asks the
 * attached ambient, if there is one, for an annotation-recalculation repaint. MergeFrom copies
 * onto this instance only the values another instance has set.
 */
using System;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public class CellAttributes : MarshalByRefObject, IRequiresAmbient, IPersistable
	{
		#region constants
		/// <summary>
		/// Marks a font style as unset. It is the starting value, the default used when persisting,
		/// and the value MergeFrom skips.
		/// </summary>
		private const FontStyle fslinkedAttribute = (FontStyle)(-1);
		#endregion

		#region fields
		private IAmbient ambient;
		private Color backColor, textColor, borderColor;
		private FontStyle fontStyle;
		private int borderWidth;
		#endregion


		#region constructors
		public CellAttributes()
		{
			this.fontStyle = fslinkedAttribute;
			// A border width of -1 means unset. Colors count as unset while they equal
			// Color.Empty.
			this.borderWidth = -1;
		}
		public CellAttributes(IAmbient ambient):this()
		{
			this.ambient = ambient;
		}
		#endregion

		#region interface IRequiresAmbient
		void IRequiresAmbient.SetAmbient(IAmbient value) 
		{
			this.ambient = value;
		}
		#endregion

		#region interface IPersistable
		void IPersistable.Serialize(bool writing, IPersistBase stream)
		{
			stream.Serialize("BackColor", ref this.backColor);
			stream.Serialize("TextColor", ref this.textColor);
			stream.Serialize("BorderColor", ref this.borderColor);
			stream.Serialize("BorderWidth", ref this.borderWidth, -1);
			// The font style is passed as a boxed Enum with the unset marker as its default, and
			// the returned value is stored back.
			this.fontStyle = (FontStyle)stream.Serialize("FontStyle", (Enum)this.fontStyle, (Enum)fslinkedAttribute);
		}
		#endregion

		#region methods
		/// <summary>
		/// Overwrites a field only when the source field is set. Example: this instance has a Red
		/// background, and the source has no background and a Blue text color, so the result has a
		/// Red background and Blue text.
		/// </summary>
		internal bool MergeFrom(CellAttributes value)
		{
			if (value != null)
			{
				if (value.backColor != Color.Empty)
					this.backColor = value.backColor;
				if (value.textColor != Color.Empty)
					this.textColor = value.textColor;
				if (value.borderColor != Color.Empty)
					this.borderColor = value.borderColor;
				// Only positive widths are copied, so a source width of 0 never overrides this
				// one.
				if (value.borderWidth > 0)
					this.borderWidth = value.borderWidth;
				if (value.fontStyle != fslinkedAttribute)
					this.fontStyle = value.fontStyle;
				// Returns true for any non-null source, even one that has no values set.
				return true;
			}
			return false;
		}
		#endregion


		#region interface
		public Color BackColor
		{
			get
			{
				return this.backColor;
			}
			set
			{
				this.backColor = value;
				DoChanged();
			}
		}
		public Color TextColor
		{
			get
			{
				return this.textColor;
			}
			set
			{
				this.textColor = value;
				DoChanged();
			}
		}
		public Color BorderColor
		{
			get
			{
				return this.borderColor;
			}
			set
			{
				this.borderColor = value;
				DoChanged();
			}
		}
		public FontStyle FontStyle
		{
			get
			{
				return this.fontStyle;
			}
			set
			{
				this.fontStyle = value;
				DoChanged();
			}
		}
		public int BorderWidth
		{
			get
			{
				return this.borderWidth;
			}
			set
			{
				this.borderWidth = value;
				DoChanged();
			}
		}
		#endregion


		#region aux
		private void DoChanged()
		{
			if (this.ambient != null)
				this.ambient.Repaint(RepaintFlags.AnnotationCalc);
		}
		#endregion
	}
}
