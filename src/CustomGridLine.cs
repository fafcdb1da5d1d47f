/*
 * Models one user-defined grid line on a chart axis: a numeric position, an optional label, the
 * styling of that label and a set of style flags. Property setters store the value and then ask
 * the ambient host to repaint; setters that touch the label, font or label flags use the broader
 * RepaintFull request. The ambient host supplies inherited font and colors, the owning collection
 * and the index through the interface methods, and IPersistable.Serialize reads or writes groups
 * of settings according to the requested file contents. When the chart draws, DrawGridLine is
 * called per axis pass: it paints the line, then places and draws or hit-tests the label.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms {

	[TypeConverter(typeof(DravoTec.WinForms.Internal.InstanceDescriptorConverter))]
	public class CustomGridLine : Line, IRequiresAmbient, IRequiresIndex, ICollectionOwner, IPersistable, IUIObject, IDisposable, IHighlightObject, ILegendBoxItem
	{
		/// <summary>
		/// Bit flags that drive visibility, placement and label content; ShowText, ShowLine and
		/// OutsideText are views over single bits of this field rather than separate state.
		/// </summary>
		CustomGridLineStyles extraStyle = CustomGridLineStyles.None;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
	    public Axis Axis { get; internal set; }

		[DefaultValue(0.0)]
		[NotifyParentProperty(true)]
		public double Value {
			get {
				return _value; 
			}
			set { 
				_value = value;
				Repaint();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
        public CustomGridLineStyles ExtraStyle {
			get {
				return extraStyle;
			}
			set {
				extraStyle = value;
				RepaintFull();
			}
		}

        /// <summary>
        /// Reading falls back to the ambient host's grid text color until a color is set
        /// explicitly, which is what ShouldSerializeTextColor checks.
        /// </summary>
        [NotifyParentProperty(true)]
        public Color TextColor {
			set {
				textColor.Set(value);
				Repaint();
			}
			get {
                return textColor.Get(Ambient);
			}
		}

		[DefaultValue("")]
		[NotifyParentProperty(true)]
		public string Text {
			get {
				return _text;
			}
			// The owning collection is told about the new text before the field changes, using the
			// index given through IRequiresIndex; with no collection only the field is updated.
			set {
                if (collection != null)
                    collection.UpdateText(index, value);
				_text = value;
                RepaintFull();
			}
		}

		[NotifyParentProperty(true)]
		[DefaultValue(StringAlignment.Near)]
		public StringAlignment Alignment {
			get {
				return alignment;
			}
			set {
				alignment = value;
                RepaintFull();
			}
		}

		[DefaultValue(StringAlignment.Near)]
		[NotifyParentProperty(true)]
		public StringAlignment LineAlignment {
			get {
				return lineAlignment;
			}
			set {
				lineAlignment = value;
				Repaint();
			}
		}

		[NotifyParentProperty(true)]
		public Font Font {
			get { 
				return font.Get(Ambient);
			}
			set { 
				font.Set(value);
				RepaintFull();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ConditionalHighlightAttributes Highlight
		{
			get
			{
                return highlight;
			}
		}

		[DefaultValue(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ShowText {
			get {
                return (extraStyle & CustomGridLineStyles.HideText) == 0;
			}
			set {
                if (value) {
                    extraStyle &= ~CustomGridLineStyles.HideText;
                }
                else {
                    extraStyle |= CustomGridLineStyles.HideText;
                }
                RepaintFull();
			}
		}

        [DefaultValue(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowLine
        {
            get
            {
                return (extraStyle & CustomGridLineStyles.HideLine) == 0;
            }
            set
            {
                if (value)
                {
                    extraStyle &= ~CustomGridLineStyles.HideLine;
                }
                else
                {
                    extraStyle |= CustomGridLineStyles.HideLine;
                }
                Repaint();
            }
        }

        [DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool OutsideText {
			get {
                return (extraStyle & CustomGridLineStyles.OutsideText) != 0;
			}
			set {
                if (value) {
                  	extraStyle |= CustomGridLineStyles.OutsideText;
                }
                else {
                    extraStyle &= ~CustomGridLineStyles.OutsideText;
                }
                RepaintFull();
			}
		}
        
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Link Link
        {
            // Created on first access with the current ambient, so GetValue(UIValue.Link) can
            // still return null if this getter was never read.
            get
            {
                if (link == null)
                {
                    link = new Link(this, Ambient, false); 
                }
                return link;
            }
        }

        /// <summary>
        /// Font and TextColor are written by the designer only when set explicitly, not when
        /// inherited from the ambient host.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFont()
		{
			return !font.IsFromAmbient;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeTextColor() {
            return !textColor.IsFromAmbient;
		}

		public CustomGridLine() : base(ElementColor.GridLine)			
		{
			textColor = new AmbientColor(ElementColor.GridText);
			highlight = new ConditionalHighlightAttributes();
		}

		public CustomGridLine(double value, string text) : this()
		{
			_value = value;
			this._text = text;
		}

        #region IDisposable Members

        void IDisposable.Dispose()
        {
            font.Dispose();
        }

        #endregion IDisposable Members

        #region IRequiresAmbient Members

        /// <summary>
        /// A link created before the ambient was known is re-initialised with the new host, which
        /// is cast to ILinkHost and so must implement it.
        /// </summary>
        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            SetAmbient(ambient);

            if (link != null)
                link.Init((IUIObject)this, (ILinkHost)ambient);
        }

        #endregion IRequiresAmbient Members

        #region ICollectionOwner Members

        void ICollectionOwner.SetCollection(ConditionalAttributesCollection2 collection)
        {
            this.collection = collection;
        }

        #endregion ICollectionOwner Members

		#region IRequiresIndex Members
		void IRequiresIndex.SetIndex(int index)
		{
			this.index = index;
		}
		#endregion

		#region IPersistable Members

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			// Each block below runs only when its content group is requested, so a partial load
			// leaves the other settings untouched.
			FileContents contents = (FileContents) persist.FileContents;

			if ((contents & FileContents.Scale) != 0){
				persist.Serialize("Value", ref _value, 0.0);
			}

			if ((contents & (FileContents.Text | FileContents.CustomGridlinesText)) != 0) {
				persist.Serialize("Text", ref _text);
			}

			if ((contents & FileContents.General) != 0) {
                extraStyle = (CustomGridLineStyles)persist.Serialize("Flags", extraStyle,
                    CustomGridLineStyles.None);

				// For style sheets the three named boolean styles are applied on top of the flags
				// just read; the unchecked block covers the casts between the enum and uint.
				if ((persist.Flags & PersistFlags.StyleSheet) != 0) {
					unchecked {
                        uint flags = (uint)extraStyle;
						flags = AdornmentPainter.ApplyStyle(persist, "ShowText", flags, 
							(uint)CustomGridLineStyles.HideText, true, false);
						flags = AdornmentPainter.ApplyStyle(persist, "ShowLine", flags, 
							(uint)CustomGridLineStyles.HideLine, true, false);
						flags = AdornmentPainter.ApplyStyle(persist, "OutsideText", flags, 
							(uint)CustomGridLineStyles.OutsideText, false, true);
						extraStyle = (CustomGridLineStyles) flags;
					}
				}

				alignment = (StringAlignment)persist.Serialize("Alignment",
					alignment, StringAlignment.Near);

				lineAlignment = (StringAlignment)persist.Serialize("LineAlignment",
					lineAlignment, StringAlignment.Near);

				link = Link.Load(persist, link);

                highlight = (ConditionalHighlightAttributes)persist.Serialize("Highlight", highlight, 
                    "ConditionalHighlightAttributes", 0);
			}

			if ((contents & FileContents.Fonts) != 0){
				font.Serialize("Font", persist);
			}

			if ((contents & FileContents.ColorsAndStyles) != 0) {
				textColor.Serialize("TextColor", persist);

				Serialize(persist);
			}
		}
		#endregion
        #region IUIObject Members

        /// <summary>
        /// With ShowValue set, the axis-formatted value is appended after an "=" separator; for
        /// example text "Limit" and value 5 give "Limit=" followed by the formatted 5, and empty
        /// text gives only the number. A null axis returns just the text.
        /// </summary>
        internal string	GetLabelText(Axis axis)
        {
			if ((extraStyle & CustomGridLineStyles.ShowValue) != 0) {
				System.Text.StringBuilder sb = new System.Text.StringBuilder(_text);
				if (axis != null) {
					if (sb.Length != 0)
						sb.Append("=");
					sb.Append(axis.GetValueFormat().FormatNumber(_value));
				}
				return sb.ToString();
			} 
			
			return _text;
		}

		/// <summary>
		/// Called once per drawing pass; bBack tells whether this is the back pass, which decides
		/// whether the line is painted at all.
		/// </summary>
		internal void DrawGridLine(SeriesMarkPainter painter, Axis axis, bool bBack)
		{
			if ((extraStyle & CustomGridLineStyles.Hide) != 0) {
				return;
			}

			IGraphicsEx gx = painter.m_gx;
			ScaleInfoBase scaleInfo = painter.m_scaleInfo;

            gx.CurrentObject = this;

			bool bHoriz = axis.IsHorizontal(scaleInfo);
            HighlightState state = HighlightState.Normal;
            if (painter.IsHighlightActive())
                state = painter.m_highlightManager.GetState(HighlightType.CustomGridLine, this);

            int phys = -1;
			bool bDrawLine;
			// Front pass: draw unless BackOnly is set. Back pass: draw when BackOnly is set or the
			// chart is 3D. So a BackOnly line in a flat chart is drawn only in the back pass.
			if (!bBack) {
				bDrawLine = (extraStyle & CustomGridLineStyles.BackOnly) == 0;
			} else {
				bDrawLine = (extraStyle & CustomGridLineStyles.BackOnly) != 0 ||
					painter.IsFlag(AttributesFlags.Show3D);
			}

			if (bDrawLine) {
				// Returns the physical coordinate of the line; -1 means nothing was placed and the
				// label is skipped below.
				phys = painter.PaintGridLine(bBack, _value, axis, bHoriz, this,
							(extraStyle & CustomGridLineStyles.HideLine) == 0,
	                        state);
			}

            // Texts
			if (!painter.m_rotatedView && (extraStyle & CustomGridLineStyles.HideText) == 0) { // never on rotated chart

				// The label needs the line's physical position, so it is shown only when
				// PaintGridLine was called and gave a position.
				bool doShow = phys != -1;

				if (doShow) {
					Font textFont = this.Font;
					Color color;
                    // Monochrome charts force black; the ColorText flag reuses the line color;
                    // otherwise TextColor is used, and with highlighting active the chosen color
                    // is adjusted for the current highlight state.
                    if (painter.IsHighlightActive())
                        color = painter.GetHighlightedColor(painter.IsStyle(ChartStyles.Monochrome) ? Color.Black : ((extraStyle & CustomGridLineStyles.ColorText) != 0) ? Color : TextColor, state);
					else
                        color = painter.IsStyle(ChartStyles.Monochrome) ? Color.Black : ((extraStyle & CustomGridLineStyles.ColorText) != 0) ? Color : TextColor;
                
                    // Labels on a horizontal axis are drawn rotated (angle 900), running along the
                    // vertical grid line.
                    int angle = bHoriz ? 900 : 0;

					StringAlignment textAlignment = alignment;
					Rectangle rcPhys;

					// Outside placement moves the label into a margin rectangle and flips its
					// alignment so it sits against the plot edge; the margin chosen matches the
					// flag GetRepaintFlags reports for the same alignment and orientation.
					if ((extraStyle & CustomGridLineStyles.OutsideText) == 0 || alignment == StringAlignment.Center) {
                		rcPhys = scaleInfo.m_rcChart;
                    }
					else {
						Rectangle[] rects = scaleInfo.GetMarginsArray();
						if (alignment == StringAlignment.Far) {
							textAlignment = StringAlignment.Near;
							if (bHoriz) {
								rcPhys = rects[1];
							} else {
								rcPhys = rects[2];
							}
						} else {
							textAlignment = StringAlignment.Far;
							if (bHoriz) {
								rcPhys = rects[3];
							} else {
								rcPhys = rects[0];
							}
						}
					}

					DrawText text = new DrawText(color, textAlignment, this.lineAlignment, DrawTextStyles.SingleLine, angle, true);

					string labelText = GetLabelText(axis);
					SizeF size = gx.MeasureString(labelText, textFont);
					Size textSize = size.ToSize();
					int padding = scaleInfo.LogicalToPhysical(2);

					// Builds a band centred on the line, twice the text height across: with phys
					// 200 and height 14 the band spans 186 to 214. It is then shrunk by two
					// logical units at each end along the line.
					if (bHoriz) {
						rcPhys.X = phys - textSize.Height;
						rcPhys.Width = textSize.Height * 2;
						rcPhys.Inflate(0, -padding);
					} else {
						rcPhys.Y = phys - textSize.Height;
						rcPhys.Height = textSize.Height * 2;
						rcPhys.Inflate(- padding, 0);
					}

					// In detection mode the label area is filled with the painter's fill brush
					// instead of drawing text; for rotated labels the size is rotated and the two
					// alignments are swapped to match.
					if (painter.m_bDetecting) {
						if (bHoriz) {
							AdornmentPainter.RotateSize(ref textSize);
						}
						Rectangle r = AdornmentPainter.RectTranslate(ref rcPhys, ref textSize,
    				        bHoriz ? this.lineAlignment : textAlignment,
    				        bHoriz ? textAlignment : this.lineAlignment,
							bHoriz, false);
						gx.FillRectangle(painter.m_brushFill, r);
					} else {
						if (bHoriz) {
							AdornmentPainter.RotateRect(ref rcPhys);
						}
						text.DrawString(gx, textFont, labelText, ref rcPhys);
					}
					// Cleared so later drawing is not attributed to this grid line.
					text.Dispose();
				}
            }
			gx.CurrentObject = null;
		}
		#endregion IUIObject Members

        /// <summary>
        /// Requests a fuller repaint than Repaint; does nothing until an ambient host is attached.
        /// </summary>
        void RepaintFull()
        {
            if (Ambient != null)
                Ambient.Repaint(RepaintFlags.Control | RepaintFlags.Lock | RepaintFlags.Free);
        }

		/// <summary>
		/// Returns a margin flag only when the label is shown outside, is not centred and is not
		/// hidden; otherwise zero. Far maps to the top or right margin, Near to the bottom or left,
		/// depending on axis orientation.
		/// </summary>
		internal RepaintFlags GetRepaintFlags(ScaleInfoBase scaleInfo, Axis axis)
		{
			RepaintFlags margins = 0;

			if ((extraStyle & CustomGridLineStyles.OutsideText) != 0) {
				if (alignment != StringAlignment.Center) {
					if ((extraStyle & CustomGridLineStyles.HideText) == 0) {
						bool bHoriz = axis.IsHorizontal(scaleInfo);
						if (alignment == StringAlignment.Far) {
							margins = bHoriz ? RepaintFlags.MarginTop : RepaintFlags.MarginRight;
						} else {
							margins = bHoriz ? RepaintFlags.MarginBottom : RepaintFlags.MarginLeft;
						}
					}
				}
			}
			return margins;
		}

		#region IHitTestElement
		HitType IHitTestElement.HitType {
            get {
                return HitType.GridLine;
            }
        }

        object IHitTestElement.ContextData {
			get {
				return null; // do not provide any context by default
			}
        }

        #endregion
        #region IUIObject Members

        /// <summary>
        /// Syncs the check state of the ShowText command with the current flag before returning the
        /// mask of the four commands this object supports.
        /// </summary>
        int	 IUIObject.GetCommandMenu()
		{
            Ambient.GetCommand(CommandId.ShowText).Checked = ShowText;
            return (int)(CommandMask.Font | CommandMask.Color | 
                    CommandMask.TextColor | CommandMask.ShowText);
		}

        void IUIObject.OnCommandEvent(object sender, DravoTec.WinForms.Internal.CommandsEventArgs e, ref bool rebuild)
		{
			CommandId id = (CommandId)e.nID;
            switch (id)
            {
                case CommandId.Font:
					Font = AdornmentPainter.SelectFont(Font, ref rebuild);
					break;
				// Palette choices replace only the RGB part; the current alpha is kept.
				case CommandId.TextColor:
                    Color colorT = TextColor;
					TextColor = Color.FromArgb(colorT.A, 
						Ambient.GetPaletteColor(e.nID2));
					break;
                case CommandId.ShowText:
					ShowText = !ShowText;
					break;
                case CommandId.Color:
                    Color colorC = Color;
					Color = Color.FromArgb(colorC.A, 
						Ambient.GetPaletteColor(e.nID2));
					break;
                // Unhandled commands set bContinue so they can be processed further.
                default:
                    e.bContinue = true;
                    break;
            }
		}
        
        
        string IUIObject.GetString(UIString id) 
		{
            switch (id)
            {
                case UIString.Description: {
                    return GetLabelText(null);
                }
                // Builds an identifier from 'G', the index and the axis name, e.g. index 2 on an
                // axis named "X" gives "G,2,X"; without an axis there is no name.
                case UIString.Name: {
                    if (Axis != null) {
                        string name = ((IUIObject)Axis).GetString(UIString.Name);
                        return String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", 'G', index, name);
                    }
                    return null;
                }
            }
            return null;
        }

        object IUIObject.GetValue(UIValue type) 
        {
            switch (type)
            {
                // Both color queries report the line color.
                case UIValue.Color:
                case UIValue.BackColor:
                    return Color;
                case UIValue.Link:
                    return link;
                case UIValue.TextColor:
                    return TextColor;
            }
			return null;
        }

        bool IUIObject.MouseTrack(int x, int y) {
            return false;
        }

        #endregion

        #region IHighlightObject Members

        /// <summary>
        /// Every grid line takes part in highlighting; the resolver attached here does the actual
        /// matching.
        /// </summary>
        bool IHighlightObject.IsHighlight(Chart chart, object contextData, HighlightEventArgs args)
        {
            args.Resolver = new CustomGridLineResolver(chart, this);
            return true;
        }

        #endregion

        /// <summary>
        /// Falls back to "Constant" plus the value, formatted in the current culture, when there is
        /// no text.
        /// </summary>
        public override string   ToString() {
            if (!String.IsNullOrEmpty(_text)) {
                return _text;
            }
            return String.Format(System.Globalization.CultureInfo.CurrentCulture, "Constant {0}", this._value);
        }

        #region private
        DravoTec.WinForms.Internal.AmbientColor textColor;
		double			_value = 0;
		string			_text = String.Empty;
		AmbientFont		font;
		StringAlignment	alignment = StringAlignment.Near;
		StringAlignment	lineAlignment = StringAlignment.Near;

		Link	        link;

        ConditionalHighlightAttributes highlight;
        /// <summary>
        /// Owning collection and this line's position in it, both set through the interface calls
        /// above and used when Text changes.
        /// </summary>
        ConditionalAttributesCollection2 collection;
        int index;
        #endregion
	}
}
