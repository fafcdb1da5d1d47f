/*
 * Models one value range on an axis, From to To, which has its own background color, text, font
 * style and visibility, and can be saved, loaded, drawn, highlighted and used from the UI. A
 * collection gives the section its position through IRequiresIndex and itself through
 * ICollectionOwner, and the Text setter reports changes back to that collection. Drawing goes
 * through DrawHighlight, which also sets the owning axis as the fallback UI object. GetCommandMenu
 * and GetString then call into that fallback, and OnCommandEvent passes unhandled commands on to
 * it.
 */
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Represents an area inside an <see cref="Axis">Axis</see> object with its own format properties.
	/// </summary>
	[TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class AxisSection : AxisSectionBase, IPersistable, IRequiresAmbient, IUIObject, IHighlightObject, IRequiresIndex, ICollectionOwner, ILegendBoxItem
	{
		/// <summary>
		/// The collection that holds this section, set through ICollectionOwner; the Text setter
		/// tells it about new text at mpIndex.
		/// </summary>
		private ConditionalAttributesCollection2 mpSectionOwner;
		private FontStyle mpFontStyle;
		/// <summary>
		/// The two infinite defaults make a new section span the whole axis until From or To is
		/// bounded.
		/// </summary>
		private double mpDblFrom;
		private double mpDblTo;
		/// <summary>
		/// Resolves to the ambient AxisSectionBack color until a color is set explicitly;
		/// ShouldSerializeBackColor reads IsFromAmbient from it.
		/// </summary>
		private AmbientColor mpColorBackColor;
		private int m_iSeries;
		private int m_iPoint;
		private IUIObject mpFallBackUIObject;
		/// <summary>
		/// Position in the owning collection, assigned through SetIndex; used in the location
		/// string and in UpdateText.
		/// </summary>
		private int mpIndex;
		private bool mpBVisible;
		private string mpString;
		private Axis mpOwner;

		/// <summary>
		/// Picks which highlight resolver IsHighlight builds.
		/// </summary>
		internal bool bDynamicData;
		// set by the axis when the section was hit over the axis labels instead of the plot area:
		// there the axis, not the section, is highlighted
		internal bool suppressHighlight;

		/// <internalonly/>
		public AxisSection() : base(null)
		{
			mpFontStyle = FontStyle.Regular;
			mpDblFrom = double.NegativeInfinity;
			mpDblTo = double.PositiveInfinity;
			this.m_iSeries = this.m_iPoint = -3;
			this.mpColorBackColor = new DravoTec.WinForms.Internal.AmbientColor(ElementColor.AxisSectionBack);
			this.mpBVisible = true;
		}

		/// <summary>
		/// Creates an <see cref="AxisSection">AxisSection</see> object.
		/// </summary>
		/// <param name="from">The starting value of the section.</param>
		/// <param name="to">The final value of the section.</param>
		/// <param name="backColor">The color of the section.</param>
		public AxisSection(double from, double to, Color backColor) : this()
		{
			mpDblFrom = from;
			mpDblTo = to;
			// The color goes through Set on the ambient-backed value instead of replacing that
			// object.
			this.mpColorBackColor.Set(backColor);
		}

		/// <summary>
		/// One method both reads and writes, because every value goes by ref or by return. Visible
		/// and Text are always handled. Range, color and font are handled only when their
		/// FileContents flag is present. For example, content with only ColorsAndStyles leaves From
		/// and To as they are. The defaults passed in match the constructor defaults.
		/// </summary>
		void IPersistable.Serialize(bool saving, IPersistBase pb)
		{
			FileContents file = (FileContents)pb.FileContents;
			SerializeSectionBase(pb);
			pb.Serialize("Visible", ref this.mpBVisible, true);
			pb.Serialize("Text", ref this.mpString);
			if ((file & FileContents.Scale) != 0)
			{
				pb.Serialize("From", ref mpDblFrom, Double.NegativeInfinity);
				pb.Serialize("To", ref this.mpDblTo, double.PositiveInfinity);
			}
			if ((file & FileContents.ColorsAndStyles) != 0)
			{
				this.mpColorBackColor.Serialize("BackColor", pb);
			}

			if ((file & FileContents.Fonts) != 0)
				mpFontStyle = (FontStyle)pb.Serialize("FontStyle", mpFontStyle, FontStyle.Regular);
		}

		void IRequiresIndex.SetIndex(int index)
		{
			mpIndex = index;
		}

		internal IUIObject FallBackUIObject
		{
			set { mpFallBackUIObject = value; }
		}

		void ICollectionOwner.SetCollection(ConditionalAttributesCollection2 ownerObject)
		{
			mpSectionOwner = ownerObject;
		}

		HitType IHitTestElement.HitType
		{
			get
			{
				return HitType.AxisBackSection;
			}
		}

		Object IHitTestElement.ContextData
		{
			// The value the owning axis recorded at the last hit, so Axis must be assigned.
			get { return mpOwner.LastHitValue; }
		}

		int IUIObject.GetCommandMenu()
		{
			// Has the fallback build its menu first, then updates the grid command's check mark to
			// match the major grid's visibility.
			mpFallBackUIObject.GetCommandMenu();
			Ambient.GetCommand(CommandId.AxisGrid).Checked = Grids.Major.Visible;
			return (35);
		}

		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs ceArgs, ref bool repaintNeeded)
		{
			// When HandleCommand leaves bContinue set, the command goes to the fallback once, with
			// bContinue cleared beforehand.
			HandleCommand(sender, ceArgs);
			if (ceArgs.bContinue && mpFallBackUIObject != null) 
			{
				ceArgs.bContinue = false;
				mpFallBackUIObject.OnCommandEvent(sender, ceArgs, ref repaintNeeded);
			}
		}

		string IUIObject.GetString(UIString flags)
		{
			switch (flags) 
			{
				case UIString.Name:
					return ToString();
				case UIString.Location:
				{
					// Prefixes 'S' and this section's index to the fallback's location; with index
					// 2 and a fallback location L, the result is "S,2,L".
					return String.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", new Object[] { 'S', mpIndex, mpFallBackUIObject.GetString(UIString.Location) });
				}
			}
			return mpFallBackUIObject.GetString(flags);
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}

		bool IHighlightObject.IsHighlight(Chart chart, Object value, HighlightEventArgs args)
		{
			if (suppressHighlight)
				return false;
			// For static data, or with no owning axis, the section itself is resolved. For dynamic
			// data, values greater than the hit value are highlighted, so value must be a boxed
			// double.
			if (!bDynamicData || mpOwner == null)
				args.Resolver = new AxisSectionResolver(chart, mpOwner, this);
			else
				args.Resolver = new AxisValueResolver(chart, mpOwner, (double) value, HighlightCondition.GreaterThan, true);
			args.Mode |= HighlightModes.Immediate;
			return true;
		}
	
		internal bool GetHighlightStates(SeriesMarkPainter gXOwner, out HighlightState sectionState, out HighlightState textState)
		{
			// When highlighting is inactive, both states are Normal and false is returned;
			// otherwise the section and its text are queried with the same test.
			if (gXOwner.IsHighlightActive())
				{
				AxisSectionTest test = new AxisSectionTest(mpOwner, this);
				sectionState = gXOwner.m_highlightManager.GetState(HighlightType.AxisSection, test);
				textState = gXOwner.m_highlightManager.GetState(HighlightType.AxisSectionText, test);
				return true;
				}
			else 
				{
				sectionState = HighlightState.Normal;
				textState = HighlightState.Normal;
				return false;
				}
		}

		internal void DrawHighlight(SeriesMarkPainter scOwner, Axis axisOwner, HighlightState state)
		{
			// Invisible or transparent sections draw nothing at all.
			if (!mpBVisible)
				return;
			Color colorBack = this.BackColor;
			if (colorBack == Color.Transparent)
				return;
			Brush brush = null;
			// Tags drawing with this section for the duration of the draw; it is reset to null at
			// the end.
			scOwner.m_gx.CurrentObject = this;
			mpFallBackUIObject = axisOwner;
			if (scOwner.IsStyle(ChartStyles.Monochrome))
				{
				// Monochrome style replaces the color with LightGray before the highlight
				// adjustment is applied.
				colorBack = Color.LightGray;
				}
			colorBack = scOwner.GetHighlightedColor(colorBack, state);
			brush = new SolidBrush(colorBack);
			scOwner.DrawAxisSection(brush, colorBack, mpDblFrom, mpDblTo, axisOwner);
			brush.Dispose();
			scOwner.m_gx.CurrentObject = null;
		}

		/// <internalonly/>
		override public string ToString()
		{
			// Returns Text if it is set, otherwise the range in the current culture, such as "From
			// 0 To 10".
			return (String.IsNullOrEmpty(mpString) ? String.Format(CultureInfo.CurrentCulture, "From {0} To {1}", mpDblFrom, mpDblTo): mpString);
		}

		/// <summary>
		/// Gets/Sets the <see cref="Axis">Axis</see> owner for this <see cref="AxisSection"></see>.
		/// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Axis Axis
		{
			get { return mpOwner; }
			internal set { mpOwner = value; }
		}

		/// <summary>
		/// Gets/Sets the starting value of the axis section.
		/// </summary>
		[DefaultValue(Double.NegativeInfinity), EldevexDescription("AxisSection.From")]
		[NotifyParentProperty(true)]
		public double From
		{
			get { return mpDblFrom; }
			// The public format setters each call Repaint after storing the value.
			set { mpDblFrom = value; Repaint(); }
		}

		/// <summary>
		/// Gets/Sets the final value of the axis section.
		/// </summary>
		[NotifyParentProperty(true)]
		[DefaultValue(double.PositiveInfinity), EldevexDescription("AxisSection.To")]
		public double To
		{
			get { return this.mpDblTo; }
			set { this.mpDblTo = value; Repaint(); }
		}

		/// <summary>
		/// Gets/Sets the axis section text font style.
		/// </summary>
		[NotifyParentProperty(true)]
		[DefaultValue(FontStyle.Regular), EldevexDescription("AxisSection.FontStyle")]
		public FontStyle FontStyle
		{
			get { return mpFontStyle; }
			set { mpFontStyle = value; Repaint(); }
		}

		/// <summary>
		/// Gets/Sets the color of the axis section.
		/// </summary>
		[EldevexDescription("AxisSection.BackColor")]
		[NotifyParentProperty(true)]
		public Color BackColor
		{
			// Resolved through the ambient when no explicit color has been set.
			get { return this.mpColorBackColor.Get(Ambient); }
			set { mpColorBackColor.Set(value); Repaint(); }
		}

		/// <summary>
		/// Gets or sets a bool value that determines if this section is visible.
		/// </summary>
		[EldevexDescription("AxisSection.Visible")]
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool Visible
		{
			get { return this.mpBVisible; }
			set { this.mpBVisible = value; Repaint(); }
		}

		/// <summary>
		/// Gets or sets the text associated with this section.
		/// </summary>
		[NotifyParentProperty(true)]
		[EldevexDescription("AxisSection.Text")]
		public string Text
		{
			get { return this.mpString; }
			set 
			{ 
				if (mpSectionOwner != null) 
				{
					// The owning collection is told before the new text is stored.
					mpSectionOwner.UpdateText(mpIndex, value);
				}
				mpString = value; 
				Repaint(); 
			}
		}

		/// <internalonly/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int Series
		{
			get { return this.m_iSeries; }
			// Series and Point do not repaint and are not written by Serialize.
			set { this.m_iSeries = value; }
		}

		/// <internalonly/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public int Point
		{
			get { return this.m_iPoint; }
			set { this.m_iPoint = value; }
		}

		/// <internalonly/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ShouldSerializeBackColor()
		{
			// The color is persisted only when it does not come from the ambient.
			return !this.mpColorBackColor.IsFromAmbient;
		}
	}
}
