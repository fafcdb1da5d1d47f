/*
 * Implements a chart title that lays out and paints its text in a margin strip on one docked side
 * of the chart, and lets the user edit that text in place. The host first supplies an ambient
 * through one of the two SetAmbient methods. Layout calls LayoutRepaint so the title's measured
 * height is taken out of the available rectangle, then DrawElement picks the title's rectangle,
 * fills the background and draws the text. DrawElement records that rectangle so BeginEdit can
 * place a TextBox over it; the box's LostFocus and KeyDown handlers write the text back and remove
 * the box. Serialize reads or writes only the sections the serializer's FileContents bits ask for.
 */
namespace DravoTec.WinForms
{
	using DravoTec.WinForms.Internal;

	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Globalization;
	using System.Windows.Forms;

	[DefaultProperty("Text")]
	public class Title
		: MarshalByRefObject
		, IRequiresAmbient, IRequiresFrameAmbient, IPersistable, IUIObject, IRequiresIndex , IDisposable
	{
		/// <summary>
		/// Both defaults are logical units; MeasureSizeInternal converts them with
		/// LogicalToPhysical, adding separation to the height and indentation to the width.
		/// </summary>
		private const int DefaultSeparation = 2;
		private const int DefaultIndent = 0;
		/// <summary>
		/// Set only through IRequiresAmbient.SetAmbient; a frame-only host leaves it null, and
		/// GetCommandMenu and BeginEdit then do nothing.
		/// </summary>
		IAmbient m_ambient;
		IFrameAmbient m_ambientFrame;
		/// <summary>
		/// When set, GetString nests this title's Id under the owner's Id instead of using
		/// m_indexForLinks.
		/// </summary>
		IUIObject m_owner;
		private string m_text;
		private AmbientColor m_ambientTextColor;
		private AmbientColor m_ambientBackColor;
		private StringAlignment m_alignment;
		/// <summary>
		/// The default alignments feed Serialize and the ShouldSerialize methods, so only values
		/// that differ from them are persisted.
		/// </summary>
		private StringAlignment m_alignmentDefault;
		private StringAlignment m_lineAlignment;
		private StringAlignment m_lineAlignmentDefault;
		private DockArea m_dock;
		private AmbientFont m_ambientFont;
		private TitleFlags m_flags;
		private int m_sep;
		private int m_indent;
		private Link m_link;
		/// <summary>
		/// Last rectangle painted by DrawElement in a non-detecting pass; ShowEditBox places the
		/// edit box from it.
		/// </summary>
		private Rectangle m_position;
		/// <summary>
		/// Stays -1 until SetIndex is called, and is then used in the "T,index" Id string.
		/// </summary>
		private int m_indexForLinks;
		private EventHandler m_onLostFocusHandler;
		private KeyEventHandler m_onKeyDownHandler;
		/// <summary>
		/// Marks that an edit session changed the text, so that OnLostFocus calls AfterUserChange
		/// once and then clears it.
		/// </summary>
		private bool m_bMonitorLostFocus;

		public Title()
		{
			m_ambientTextColor = new AmbientColor(ElementColor.TitleForeground);
			m_ambientBackColor = new AmbientColor(ElementColor.TitleBackground);
			m_ambientFont = new AmbientFont();
			m_dock = DockArea.Top;
			m_alignment = m_alignmentDefault = StringAlignment.Center;
			m_lineAlignment = m_lineAlignmentDefault = StringAlignment.Center;
			m_flags = TitleFlags.PlotAreaOnly;
			m_sep = DefaultSeparation;
			m_indent = DefaultIndent;
			m_indexForLinks = -1;
		}

		/// <summary>
		/// Only the font wrapper is released; the color wrappers are not disposed here.
		/// </summary>
		void IDisposable.Dispose()
		{
			m_ambientFont.Dispose();
		}

		/// <summary>
		/// The same object also serves as the frame ambient, and as the host of any existing link,
		/// which is re-initialised. UpdateMargin then asks for a new layout of this dock side.
		/// </summary>
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			m_ambient = ambient;
			m_ambientFrame = ambient;
			if (m_link != null)
				m_link.Init(this, (ILinkHost)ambient);
			UpdateMargin();
		}

		/// <summary>
		/// Clearing m_ambient turns off in-place editing and the command menu for frame-only hosts,
		/// while drawing and measuring still use the frame.
		/// </summary>
		void IRequiresFrameAmbient.SetAmbient(IFrameAmbient frameAmbient)
		{
			m_ambient = null;
			m_ambientFrame = frameAmbient;
			UpdateMargin();
		}

		void IPersistable.Serialize(bool bSerializing, IPersistBase serializer)
		{
			// Each bit selects one section, so a partial load or save touches only those fields.
			FileContents serializerCaps = (FileContents)serializer.FileContents;

			if ((serializerCaps & FileContents.General) != 0)
			{
				m_dock = (DockArea)(object)serializer.Serialize("Dock", m_dock, DefaultDock);
				m_alignment = (StringAlignment)(object)serializer.Serialize("Alignment", m_alignment, m_alignmentDefault);
				m_lineAlignment = (StringAlignment)(object)serializer.Serialize("LineAlignment", m_lineAlignment, m_lineAlignmentDefault);
				m_link = DravoTec.WinForms.Link.Load(serializer, m_link);

				// In running mode the flags are stored as separate named booleans; otherwise they
				// are stored as one Flags value.
				if ((serializer.Flags & PersFlags.Running) != 0)
				{
					m_flags = (TitleFlags)AdornmentPainter.SerializeFlag(serializer, "PlotAreaOnly", (uint)m_flags, (uint)TitleFlags.PlotAreaOnly, true, true);
					m_flags = (TitleFlags)AdornmentPainter.SerializeFlag(serializer, "RichText", (uint)m_flags, (uint)TitleFlags.RichText, false, true);
				}
				else
					m_flags = (TitleFlags)(object)serializer.Serialize("Flags", m_flags, TitleFlags.PlotAreaOnly);

				serializer.Serialize("Indentation", ref m_indent, DefaultIndent);
				serializer.Serialize("Separation", ref m_sep, DefaultSeparation);
			}

			// The text goes with either the full text section or the titles-only text section.
			if ((serializerCaps & (FileContents.Text | FileContents.TitlesText)) != 0)
				serializer.Serialize("Text", ref m_text);

			if ((serializerCaps & FileContents.ColorsAndStyles) != 0)
			{
				m_ambientTextColor.Serialize("TextColor", serializer);
				m_ambientBackColor.Serialize("BackColor", serializer);
			}

			if ((serializerCaps & FileContents.Fonts) != 0)
				m_ambientFont.Serialize("Font", serializer);
		}

		void IRequiresIndex.SetIndex(int index)
		{
			m_indexForLinks = index;
		}

		#region IUIObject Members

		HitType IHitTestElement.HitType
		{
			get { return HitType.Title; }
		}

		object IHitTestElement.ContextData
		{
			get { return null; }
		}

		int IUIObject.GetCommandMenu()
		{
			if (m_ambient != null)
			{
				// Rich-text titles cannot be edited in the box, which works on plain strings.
				// Without an ambient, -1 means no menu.
				m_ambient.GetCommand(CommandId.EditTitle).Enabled = !RichText;
				return 36;
			}
			return -1;
		}

		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool bDirty)
		{
			CommandId id = (CommandId)e.nID;

			if (id == CommandId.EditTitle)
			{
				// Clears bDirty because the change is reported later, through AfterUserChange in
				// OnLostFocus.
				bDirty = false;
				BeginEdit();
				return;
			}

			if (id == CommandId.Font)
			{
				Font = AdornmentPainter.EditFont(Font, ref bDirty);
				return;
			}

			if (id == CommandId.TextColor)
			{
				Color clr = TextColor;
				// Keeps the current alpha and takes the RGB from the palette entry chosen by nID2.
				TextColor = AdornmentPainter.ApplyAlpha(clr.A, m_ambient.GetPaletteColor(e.nID2));
				return;
			}

			// Unhandled commands set bContinue so the caller can pass them on to other handlers.
			e.bContinue = true;
		}

		string IUIObject.GetString(UIString nID)
		{
			switch (nID)
			{
				case UIString.Text:
					if (!RichText)
						return m_text;
					return DrawText.RichTextToPlainText(m_text);

				case UIString.Id:
					// Example: with no owner and index 3 this gives "T,3"; with an owner whose Id
					// is "T,1" it gives "t,0,T,1".
					if (m_owner == null)
						return String.Format(CultureInfo.InvariantCulture, "{0},{1}", 'T', m_indexForLinks);
					return String.Format(CultureInfo.InvariantCulture, "{0},0,{1}", 't', m_owner.GetString(UIString.Id));
			}
			return null;
		}

		object IUIObject.GetValue(UIValue type)
		{
			switch (type)
			{
				case UIValue.Link:
					return m_link;
				case UIValue.TextColor:
				case UIValue.Color:
					return TextColor;
			}
			return null;
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}

		#endregion

		private void OnKeyDown(object text, KeyEventArgs e)
		{
			// Return commits by moving focus away, which fires OnLostFocus. Escape first puts the
			// current Text back into the box, so OnLostFocus writes back the old value.
			if (e.KeyCode == Keys.Return)
			{
				m_ambient.SetFocus();
				return;
			}

			if (e.KeyCode == Keys.Escape)
			{
				TextBox box = (TextBox)text;
				box.Text = Text;
				m_ambient.SetFocus();
			}
		}

		/// <summary>
		/// Stores the box text as the new Text. An empty box becomes null, which Draw and ToString
		/// treat as "no title".
		/// </summary>
		private void OnLostFocus(object textObj, EventArgs e)
		{
			TextBox box = (TextBox)textObj;
			string text = box.Text;

			if (!m_bMonitorLostFocus && text != Text)
				m_bMonitorLostFocus = true;

			string str = null;
			if (text.Length != 0)
				str = text;
			Text = str;

			try
			{
				// The handlers are detached before focus moves and the box is removed, so removing
				// the box cannot run this handler a second time. SecurityException is swallowed so
				// that cleanup goes on when permissions are restricted.
				box.LostFocus -= m_onLostFocusHandler;
				box.KeyDown -= m_onKeyDownHandler;
			}
			catch (System.Security.SecurityException)
			{
			}

			m_ambient.SetFocus();

			try
			{
				box.Hide();
				box.Parent.Controls.Remove(box);
			}
			catch (System.Security.SecurityException)
			{
			}

			// Also true when BeginEdit inserted placeholder text, so the change is reported even
			// if the user accepts the placeholder unchanged.
			if (m_bMonitorLostFocus)
			{
				m_ambient.AfterUserChange();
				m_bMonitorLostFocus = false;
			}
		}

		/// <summary>
		/// An empty title first gets placeholder text from the string table. c.Update then handles
		/// pending painting, because ShowEditBox reads m_position from the last paint.
		/// </summary>
		internal void BeginEdit()
		{
			if (m_ambient == null)
				return;

			Control c = (Control)((IContainerX)m_ambient).Window;
			if (string.IsNullOrEmpty(m_text))
			{
				this.Text = m_ambient.GetStringFromTable("Title");
				m_bMonitorLostFocus = true;
				c.Update();
			}
			ShowEditBox(c);
		}

		/// <summary>
		/// Horizontal titles get a box covering m_position. Vertical titles get a horizontal box
		/// with the width and height swapped. Example: a Left dock at (10,0,20,100) gives a box at
		/// x=10, top=50, size 100x20.
		/// </summary>
		private void ShowEditBox(Control panel)
		{
			bool bVertical = IsVertical;
			TextBox box = new TextBox();
			box.Text = m_text;
			box.BorderStyle = BorderStyle.FixedSingle;
			box.ForeColor = TextColor;
			Color backColor = BackColor;

			try
			{
				// Opaque back colors are used as they are. Otherwise the frame background is used,
				// because a TextBox does not accept a partly transparent back color.
				box.BackColor = backColor.A == 255 ? backColor : ((IAmbientDisplay)m_ambientFrame).GetElementColor(ElementColor.Background);
			}
			catch (System.Security.SecurityException)
			{
			}

			// Far alignment switches the box to right-to-left so the text starts from the same
			// side as it is drawn.
			box.RightToLeft = m_alignment == StringAlignment.Far ? RightToLeft.Yes : RightToLeft.Inherit;

			if (!bVertical)
			{
				box.Left = m_position.X;
				box.Top = m_position.Y;
				box.Size = new Size(m_position.Width, m_position.Height);
			}
			else
			{
				int x;
				if (m_dock == DockArea.Left)
					x = m_position.X;
				else
					x = m_position.Right - m_position.Height;
				box.Left = x;
				box.Top = (m_position.Y + m_position.Bottom) / 2;
				box.Size = new Size(m_position.Height, m_position.Width);
			}

			box.Font = Font;
			box.Parent = panel;
			box.Show();
			// The delegates are kept in fields so that OnLostFocus can remove these same
			// instances.
			m_onLostFocusHandler = new EventHandler(OnLostFocus);
			m_onKeyDownHandler = new KeyEventHandler(OnKeyDown);

			try
			{
				box.Focus();
				box.SelectAll();
				box.LostFocus += m_onLostFocusHandler;
				box.KeyDown += m_onKeyDownHandler;
			}
			catch (System.Security.SecurityException)
			{
			}
		}

		internal IUIObject Owner
		{
			get { return m_owner; }
			set { m_owner = value; }
		}

		/// <summary>
		/// With margin clipping only Hidden suppresses the title; without it, MarginOnly titles are
		/// skipped as well. A non-empty rect centres the title across its cross axis. Otherwise the
		/// title takes its thickness from the front of tabRects at its dock index and shrinks that
		/// entry, so later titles on the same side stack after it. Example: a Top entry
		/// (0,0,400,100) with height 30 gives the title (0,0,400,30) and leaves (0,30,400,70).
		/// </summary>
		internal void DrawElement(SeriesMarkPainter painter, Rectangle[] tabRects, ref Rectangle rect, bool bMarginClipping, HighlightState highlight)
		{
			TitleFlags flag;
			if (bMarginClipping)
				flag = TitleFlags.Hidden;
			else
				flag = TitleFlags.Hidden | TitleFlags.MarginOnly;

			IGraphicsEx gx = painter.m_gx;
			if ((m_flags & flag) != 0)
				return;

			Size size = MeasureSizeInternal(gx, true);
			int dockIndex = (int)m_dock;
			bool bVertical = IsVertical;
			Rectangle position;

			if (!rect.IsEmpty || tabRects == null)
			{
				if (bVertical)
					position = new Rectangle((rect.Left + rect.Right - size.Width) / 2, rect.Y, size.Width, rect.Height);
				else
					position = new Rectangle(rect.X, (rect.Top + rect.Bottom - size.Height) / 2, rect.Width, size.Height);
			}
			else
			{
				position = tabRects[dockIndex];
				switch (m_dock)
				{
					case DockArea.Left:
					case DockArea.Right:
						tabRects[dockIndex].X += size.Width;
						tabRects[dockIndex].Width -= size.Width;
						position.Width = size.Width;
						break;
					case DockArea.Top:
					case DockArea.Bottom:
						tabRects[dockIndex].Y += size.Height;
						tabRects[dockIndex].Height -= size.Height;
						position.Height = size.Height;
						break;
				}

				// Without PlotAreaOnly, the title's length along its side follows tabRects[4]
				// instead of its own dock entry.
				if ((m_flags & TitleFlags.PlotAreaOnly) == 0)
				{
					if (bVertical)
					{
						position.Y = tabRects[4].Top;
						position.Height = tabRects[4].Height;
					}
					else
					{
						position.X = tabRects[4].Left;
						position.Width = tabRects[4].Width;
					}
				}
			}

			gx.CurrentObject = this;

			// In the hit-detection pass only the area is filled with the detection brush; no text
			// is drawn and m_position is left unchanged.
			if (painter.m_bDetecting)
			{
				painter.m_gx.FillRectangle(painter.m_brushFill, position);
			}
			else
			{
				Color colorText = TextColor;
				Color colorBackground = BackColor;

				if (highlight == HighlightState.Dimmed)
				{
					colorBackground = painter.DimmedColor(colorBackground);
					colorText = painter.DimmedColor(colorText);
				}

				// Monochrome: an opaque background becomes black with white text, and a
				// transparent one keeps no fill and gets black text.
				if (painter.IsStyle(ChartStyles.Monochrome))
				{
					if (colorBackground != Color.Transparent)
					{
						colorBackground = Color.Black;
						colorText = Color.White;
					}
					else
						colorText = Color.Black;
				}

				if (colorBackground != Color.Transparent)
				{
					Brush brush = new SolidBrush(colorBackground);
					gx.FillRectangle(brush, position);
					brush.Dispose();
				}

				m_position = position;
				Draw(painter, position, bVertical, colorText);
			}

			gx.CurrentObject = null;
		}

		/// <summary>
		/// Indentation is scaled to physical units, preferring the painter's scale. Near alignment
		/// moves the start inward, Far shortens the end, and Center is unchanged. Vertical
		/// rectangles are then transposed, and the angle is chosen from the dock side, so DrawText
		/// lays out along the rotated axis.
		/// </summary>
		void Draw(SeriesMarkPainter painter, Rectangle pos, bool bVertical, Color colorText)
		{
			if (string.IsNullOrEmpty(m_text))
				return;

			int indent = m_indent;
			if (painter.m_scaleInfo != null)
				indent = painter.m_scaleInfo.LogicalToPhysical(indent);
			else if (m_ambientFrame != null)
				indent = ((IAmbientDisplay)m_ambientFrame).LogicalToPhysical(indent);

			if (bVertical)
			{
				if (m_alignment == StringAlignment.Near)
				{
					pos.Y += indent;
					pos.Height -= indent;
				}
				else if (m_alignment == StringAlignment.Far)
					pos.Height -= indent;
			}
			else
			{
				if (m_alignment == StringAlignment.Near)
				{
					pos.X += indent;
					pos.Width -= indent;
				}
				else if (m_alignment == StringAlignment.Far)
					pos.Width -= indent;
			}

			if (bVertical)
				AdornmentPainter.Transpose(ref pos);

			int angle;
			if (m_dock == DockArea.Left)
				angle = 900;
			else if (m_dock == DockArea.Right)
				angle = 2700;
			else
				angle = 0;

			DrawTextStyles styles;
			if (RichText)
				styles = DrawTextStyles.WordBreak | DrawTextStyles.RichText;
			else
				styles = DrawTextStyles.WordBreak;

			DrawText drawText = new DrawText(colorText, m_alignment, m_lineAlignment, styles, angle, true);
			drawText.DrawString(painter.m_gx, Font, m_text, ref pos);
			drawText.Dispose();
		}

		/// <summary>
		/// Returns Size.Empty for null or empty text, so such a title takes no margin. Example:
		/// text measured at 120x16 with indent 0 and separation 2 at a 1:1 scale gives 120x18, or
		/// 18x120 when transposed for a Left dock.
		/// </summary>
		Size MeasureSizeInternal(IGraphicsEx gx, bool bTranspose)
		{
			if (string.IsNullOrEmpty(m_text))
				return Size.Empty;

			Size size = gx.MeasureString(m_text, Font).ToSize();
			if (m_ambientFrame != null)
			{
				size.Width += ((IAmbientDisplay)m_ambientFrame).LogicalToPhysical(m_indent);
				size.Height += ((IAmbientDisplay)m_ambientFrame).LogicalToPhysical(m_sep);
			}

			if (bTranspose && IsVertical)
				AdornmentPainter.Transpose(ref size);

			return size;
		}

		internal int MeasureHeight(IGraphicsEx gx)
		{
			return MeasureSizeInternal(gx, false).Height;
		}

		/// <summary>
		/// Acts only when this dock side's bit is in repaints and the title is neither Hidden nor
		/// NoMargin. nMaxMargin keeps the widest untransposed width, and the height is cut from
		/// rect on that side.
		/// </summary>
		internal void LayoutRepaint(IGraphicsEx gx, RepaintFlags repaints, ref Rectangle rect, ref int nMaxMargin)
		{
			RepaintFlags repaint = ToRepaintFlags(m_dock);
			if ((repaint & repaints) == 0)
				return;

			if ((m_flags & (TitleFlags.Hidden | TitleFlags.NoMargin)) != 0)
				return;

			Size size = MeasureSizeInternal(gx, false);
			nMaxMargin = Math.Max(nMaxMargin, size.Width);
			AdornmentPainter.RemoveMargin(ref rect, repaint & repaints, size.Height);
		}

		internal static RepaintFlags ToRepaintFlags(DockArea dock)
		{
			// Maps a dock value to one bit: a dock value of 2 becomes flag 4.
			return (RepaintFlags)(1 << (int)dock);
		}

		protected void UpdateMargin()
		{
			if (m_ambientFrame != null)
				m_ambientFrame.UpdateMargin(ToRepaintFlags(m_dock));
		}

		protected void Repaint()
		{
			if (m_ambientFrame != null)
				((IAmbientDisplay)m_ambientFrame).Repaint();
		}

		internal TitleFlags Flags
		{
			get { return m_flags; }
			set { m_flags = value; }
		}

		internal StringAlignment LineAlignmentDefault
		{
			get { return m_lineAlignmentDefault; }
			set { m_lineAlignmentDefault = value; }
		}

		internal StringAlignment AlignmentDefault
		{
			get { return m_alignmentDefault; }
			set { m_alignmentDefault = value; }
		}

		/// <summary>
		/// Returns the current dock, so by default the dock being saved is also the default passed
		/// to Serialize; derived classes can override it.
		/// </summary>
		protected virtual DockArea DefaultDock
		{
			get { return m_dock; }
		}

		bool IsVertical
		{
			get
			{
				return AdornmentPainter.IsVertical(m_dock);
			}
		}

		internal DockArea Dock
		{
			get { return m_dock; }
			set
			{
				// With DockLocked set, new values are ignored without any error.
				if ((m_flags & TitleFlags.DockLocked) != 0)
					return;
				m_dock = value;
			}
		}

		public override string ToString()
		{
			if (!string.IsNullOrEmpty(m_text))
				return m_text;
			return "<empty>";
		}

		[EldevexDescription("Title.TextColor")]
		[NotifyParentProperty(true)]
		public Color TextColor
		{
			// Returns the explicitly set color, or the ambient's color through AmbientColor.Get;
			// ShouldSerializeTextColor tests the same distinction. The setter only repaints,
			// because color does not change the size.
			get { return m_ambientTextColor.Get(m_ambientFrame); }
			set
			{
				m_ambientTextColor.Set(value);
				Repaint();
			}
		}

		[DefaultValue((string)null)]
		[EldevexDescription("Title.Text")]
		[NotifyParentProperty(true)]
		public string Text
		{
			get { return m_text; }
			set
			{
				m_text = value;
				// Text, font, separation and indentation change the measured size, so their
				// setters call UpdateMargin rather than Repaint.
				UpdateMargin();
			}
		}

		[EldevexDescription("Title.BackColor")]
		[NotifyParentProperty(true)]
		public Color BackColor
		{
			get { return m_ambientBackColor.Get(m_ambientFrame); }
			set
			{
				m_ambientBackColor.Set(value);
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		[EldevexDescription("Title.Alignment")]
		public StringAlignment Alignment
		{
			get { return m_alignment; }
			set
			{
				m_alignment = value;
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		[EldevexDescription("Title.LineAlignment")]
		public StringAlignment LineAlignment
		{
			get { return m_lineAlignment; }
			set
			{
				m_lineAlignment = value;
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		[EldevexDescription("Title.Font")]
		public Font Font
		{
			get { return m_ambientFont.Get(m_ambientFrame); }
			set
			{
				m_ambientFont.Set(value);
				UpdateMargin();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public Link Link
		{
			get
			{
				// Created on first access; SetAmbient re-initialises an existing link with the new
				// host.
				if (this.m_link == null)
					this.m_link = new Link(this, (ILinkHost)m_ambient, false);
				return m_link;
			}
		}

		[DefaultValue(DefaultSeparation)]
		[EldevexDescription("Title.Separation")]
		[NotifyParentProperty(true)]
		public int Separation
		{
			get { return m_sep; }
			set
			{
				m_sep = value;
				UpdateMargin();
			}
		}

		[DefaultValue(DefaultIndent)]
		[EldevexDescription("Title.Indentation")]
		[NotifyParentProperty(true)]
		public int Indentation
		{
			get { return m_indent; }
			set
			{
				m_indent = value;
				UpdateMargin();
			}
		}

		[DefaultValue(false)]
		[EldevexDescription("Title.RichText")]
		[NotifyParentProperty(true)]
		public bool RichText
		{
			// Stored as a TitleFlags bit, so it is persisted together with the other flags.
			get { return (Flags & TitleFlags.RichText) != 0; }
			set
			{
				if (value)
					Flags |= TitleFlags.RichText;
				else
					Flags &= ~TitleFlags.RichText;
				Repaint();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColor()
		{
			// Designer hook: a color is written only when it was set explicitly rather than taken
			// from the ambient.
			return !m_ambientTextColor.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColor()
		{
			return !m_ambientBackColor.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeFont()
		{
			return !m_ambientFont.IsFromAmbient;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeAlignment()
		{
			return m_alignment != m_alignmentDefault;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeLineAlignment()
		{
			return m_lineAlignment != m_lineAlignmentDefault;
		}
	}
}
