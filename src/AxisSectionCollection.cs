/*
 * Keeps the axis sections of one axis and answers, while an axis is painted, which section a tick
 * value falls in, and what font, text color, grid pen, tick mark and interlace settings that tick
 * should use. A painting pass calls ResetState first and then ResolveSection for each value. The
 * values must come in ascending order, because a cursor over the sections only moves forward.
 * ResolveSection saves the caller's first attributes, and RestoreAttributes disposes the objects
 * it created and hands those saved attributes back. The collection also feeds the legend box,
 * walking its sections through the painter's series counters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DravoTec.WinForms
{
	public class AxisSectionCollection : LabelAwareCollection, IRequiresAmbient, ILegendItemCollection
	{
		/// <summary>
		/// Cursor for ResolveSection: the index of the section last reached, the start of that
		/// section and the end of the last section that matched. Values are already negated when
		/// m_swap is set.
		/// </summary>
		private int m_sectionIndex;
		private double m_nextEnd, m_previousStart;
		private AxisSection m_lastSection;
		/// <summary>
		/// When true, values and section bounds are negated, so a reversed axis still walks the
		/// sections in ascending order.
		/// </summary>
		private bool m_swap;
		/// <summary>
		/// Font, text-draw and pen objects made for the current section; they are disposed before
		/// the next section is applied.
		/// </summary>
		private SectionAttributes m_createdAttributes;
		/// <summary>
		/// The caller's attributes as they were at the first ResolveSection call after ResetState;
		/// every resolve starts again from these.
		/// </summary>
		private SectionAttributes m_conservedAttributes;
		private Axis m_axis;
                private bool m_saveAttributes;
                
                /// <summary>
                /// Builds a collection with no ambient and no axis; sections added to it get a null
                /// Axis.
                /// </summary>
                public AxisSectionCollection() 
                    :this(null,(Axis)null)
                {
                    
                }

		internal AxisSectionCollection(IAmbient ambient, Axis axis):
			base(ambient, true, RepaintFlags.LegendBox)
		{
			this.m_axis = axis;
		}
                /// <summary>
                /// Creates a new item to be added.
                /// </summary>
                /// <returns>The object reference.</returns>
		protected override object NewItem()
		{
			return new AxisSection();
		}

		protected override void PrepareItemBeforeAdding(object item, int index)
		{
			base.PrepareItemBeforeAdding(item, index);
			AxisSection section = (AxisSection)item;
			// Each section added learns its owning axis here; the Axis setter keeps this in step
			// later on.
			section.Axis = this.m_axis;
		}

		/// <summary>
		/// Must run before each pass. Index -1 and negative infinity make the first value start the
		/// scan from the first section.
		/// </summary>
		internal void ResetState(bool swap)
		{
			m_sectionIndex = -1;
			m_nextEnd = m_previousStart = double.NegativeInfinity;
			m_lastSection = null;
			m_swap = swap;
                        m_saveAttributes = true;
		} // ResetState

                
		internal AxisSection ResolveSection(SeriesMarkPainter painter, Axis axis, bool major, double value, ref SectionAttributes attributes)
		{
			int count = Count;
			bool found = true;
			HighlightState gridState = HighlightState.Normal, textState = HighlightState.Normal;

			// Only the first call of a pass captures the incoming attributes, so later calls can't
			// save attributes that a section has already changed.
			if (this.m_saveAttributes)
			{
				this.m_conservedAttributes = attributes;
				this.m_saveAttributes = false;
			} // if

			if (this.m_swap)
				value = -value;

			// A value below the current section's start lies in a gap the cursor has already
			// passed. A value up to m_nextEnd reuses the last section and leaves the attributes as
			// they were set for it.
			if (value < this.m_previousStart)
				found = false;
			else if (value <= this.m_nextEnd)
				return this.m_lastSection;
			else
			{
				// Example with sections [0,10] and [20,30]: the value 5 reaches section 0 and sets
				// m_nextEnd to 10. The value 15 looks at section 1, finds 15 < 20, steps the index
				// back and returns null. The value 25 reaches section 1 again and matches.
				while (value > this.m_nextEnd)
				{
					if (this.m_sectionIndex >= count - 1)
					{
						found = false;
						break;
					} // if
					this.m_sectionIndex++;
					this.m_lastSection = this[this.m_sectionIndex];
					// With swap, section [0,10] turns into [-10,0], which fits the negated value.
					this.m_previousStart = this.m_swap ? -this.m_lastSection.To : this.m_lastSection.From;
					double to = this.m_swap ? -this.m_lastSection.From : this.m_lastSection.To;
					// The value falls in the gap before this section. Stepping back lets a later
					// value enter this section again, while m_previousStart now makes values in
					// the gap fail fast.
					if (value < this.m_previousStart)
					{
						this.m_sectionIndex--;
						found = false;
						break;
					} // if
					this.m_nextEnd = to;
				} // while
			} // else

			// Objects made for the previous section are freed, and the caller's saved attributes
			// are put back before any new override.
			this.m_createdAttributes.Dispose();
			attributes = this.m_conservedAttributes;

			// An unmatched or hidden section draws with the axis's own attributes, and the axis
			// becomes the current object.
			if (!found || !this.m_lastSection.Visible)
			{
				painter.m_gx.CurrentObject = axis;
				return null;
			} // if

			this.m_lastSection.GetHighlightStates(painter, out gridState, out textState);
			painter.m_gx.CurrentObject = this.m_lastSection;
			// Starts an empty record, so the next resolve disposes only what this call creates.
			this.m_createdAttributes = default(SectionAttributes);

			if (major)
			{
				FontStyle fontStyle = this.m_lastSection.FontStyle;
				// The font is rebuilt only when the section's style differs; name and size stay
				// the same.
				if (fontStyle != attributes.font.Style)
					this.m_createdAttributes.font = attributes.font = new Font(attributes.font.Name, attributes.font.Size, fontStyle);
				Color color = this.m_lastSection.TextColor;
				// An empty section text color keeps the axis text color; otherwise the color is
				// adjusted for the highlight state.
				if (!color.IsEmpty)
				{
					Color highlightedColor = painter.GetHighlightedColor(color, textState);
					this.m_createdAttributes.textDraw = attributes.textDraw = new DrawText(attributes.textDraw, highlightedColor);
				} // if text
			} // if major

			GridLine grid = major ? this.m_lastSection.Grids.Major : this.m_lastSection.Grids.Minor;
			// The grid's visibility always comes from the section, but a pen is made only when the
			// grid is visible.
			attributes.showGrid = grid.Visible;
			if (attributes.showGrid)
				this.m_createdAttributes.penGrid = attributes.penGrid = grid.CreatePen(Color.Empty);

			TickMark tickMark = major ? this.m_lastSection.Grids.Major.TickMark : this.m_lastSection.Grids.Minor.TickMark;
			// TickMark.None means the section does not override the axis tick mark.
			if (tickMark != TickMark.None)
				attributes.tickMark = tickMark;

			// The interlace settings are overridden only when the section's interlaced color would
			// be serialized.
			if (this.m_lastSection.Grids.ShouldSerializeInterlacedColor())
			{
				attributes.colorInterlaced = painter.GetHighlightedColor(this.m_lastSection.Grids.InterlacedColor, gridState);
				attributes.interlaced = this.m_lastSection.Grids.Interlaced;
			} // if

			this.m_lastSection.FallBackUIObject = (IUIObject)axis;
			return this.m_lastSection;
		} // ResolveSection

		/// <summary>
		/// Call this after a pass to free the section's objects and give the caller back its
		/// original attributes.
		/// </summary>
		internal void RestoreAttributes(ref SectionAttributes attributes)
		{
                    this.m_createdAttributes.Dispose(); 
        	    attributes = this.m_conservedAttributes;
		} // RestoreAttributes

		[
		EditorBrowsable(EditorBrowsableState.Never),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public Axis Axis
		{
			get { return this.m_axis; }
			// Setting the axis passes it on to every section already in the collection.
			internal set
			{
				this.m_axis = value;
				foreach (AxisSection section in this)
					section.Axis = value;
			} // set Axis
		} // Axis

		public new AxisSection this[int index]
		{
			get { return (AxisSection)base[index]; }
		}

		public void AddRange(AxisSection[] items)
		{
			base.AddRange(items);
		}

		public void Add(AxisSection axisSection)
		{
			base.Add(axisSection);
		}

		public void Insert(int index, AxisSection axisSection)
		{
			base.Insert(index, axisSection);
		}

		public void CopyTo(AxisSection[] items, int index)
		{
			base.CopyTo(items, index);
		}

		public void Remove(AxisSection item)
		{
			base.Remove(item);
		}

		bool ILegendItemCollection.ShowInLegend
		{
			get { return Count != 0; }
		} // ShowInLegend

		/// <summary>
		/// Sections with null or empty text are not counted.
		/// </summary>
		int ILegendItemCollection.CountVisible()
		{
			return ((ILabelCollection)this).CountNotEmpty;
		} // CountVisible

		bool ILegendItemCollection.HasKeyLegends
		{
			get { return false; }
		} // HasKeyLegends

		bool ILegendItemCollection.DrawLine(PaintMarkBase painter)
		{
			return false;
		} // DrawLine

		/// <summary>
		/// Sets up the loop for NextItem. With 3 sections and reverse, first=2, last=0, sign=-1 and
		/// current=3, so items come as 2, 1, 0. With no sections, current already equals last, so
		/// NextItem yields nothing.
		/// </summary>
		void ILegendItemCollection.BeforeLoop(PaintMarkBase painter, bool reverse, bool vertical, ref bool skip)
		{
			painter.m_firstSeries = 0;
			painter.m_lastSeries = Count - 1;
			if (reverse)
			{
				LayoutHelper.Swap(ref painter.m_firstSeries, ref painter.m_lastSeries);
			} // if reverse
			painter.m_seriesSign = reverse ? -1 : 1;
			painter.m_currentSeries = painter.m_firstSeries - painter.m_seriesSign;
		} // BeforeLoop

		void ILegendItemCollection.AfterLoop(PaintMarkBase painter)
		{} // AfterLoop

		bool ILegendItemCollection.NextItem(PaintMarkBase painter, bool reverse, out string key, out string text, out ILegendBoxItem item, out int index)
		{
			key = null; text = null; item = null;
			index = -1;
			// Moves one step per call until the last index has been returned. It fills the
			// painter's attributes for a borderless rectangle marker in the section's color.
			if (painter.m_currentSeries != painter.m_lastSeries)
			{
				painter.m_currentSeries += painter.m_seriesSign;
				index = painter.m_currentSeries;
				AxisSection sec = this[painter.m_currentSeries];
				painter.m_attributesThis.markerShape = MarkerShape.Rect;
				painter.m_attributesThis.color = sec.BackColor;
				// A fully transparent back color falls back to the section's text color.
				if (painter.m_attributesThis.color.A == 0)
					painter.m_attributesThis.color = sec.TextColor;
				painter.m_attributesThis.flags |= AttributesFlags.NoBorders;
				if (painter.m_modeHighlight != Internal.Highlight.HighlightModes.None)
					painter.DimOrHighlight(sec.Series, sec.Point, false);
				painter.CreateGDIObjects(false);
				text = sec.Text;
				item = sec;
				return true;				
			} // if
			return false;
		} // NextItem

		Size ILegendItemCollection.GetTextExtent(IGraphicsEx gx, Font font, out bool measured, out Size keyExtent)
		{
			// Sections have no key column, so keyExtent is empty, and the label size is measured
			// without caching.
			keyExtent = Size.Empty;
			return ((ILabelCollection)this).GetTextExtent(gx, font, false, out measured);
		} // GetTextExtent

		bool ILegendItemCollection.GetHighlightArgs(Chart chart, int index, HighlightEventArgs args)
		{
			AxisSection sec = this[index];
			return ((IHighlightObject)sec).IsHighlight(chart, null, args);
		} // GetHighlightArgs
                
                ILabelCollection ILegendItemCollection.Labels { get { return this; } }
	} // AxisSectionCollection
} // DravoTec.WinForms
