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
		private int m_count;
		private double m_nextEnd, m_previousStart;
		private AxisSection m_lastSection;
		private bool m_swap;
		private SectionAttributes m_sAn;
		private SectionAttributes m_conservedAttributes;
		private Axis m_axis;
                private bool m_clear;
                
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
			AxisSection am = (AxisSection)item;
			am.Axis = this.m_axis;
		}

		internal void ResetState(bool swap)
		{
			m_count = -1;
			m_nextEnd = m_previousStart = double.NegativeInfinity;
			m_lastSection = null;
			m_swap = swap;
                        m_clear = true;
		} // ResetState

                
		internal AxisSection ResolveSection(SeriesMarkPainter painter, Axis axis, bool major, double value, ref SectionAttributes sAn)
		{
			int m_length = Count;
			bool m_found = true;
			HighlightState gridState = HighlightState.Normal, textState = HighlightState.Normal;

			if (this.m_clear)
			{
				this.m_conservedAttributes = sAn;
				this.m_clear = false;
			} // if

			if (this.m_swap)
				value = -value;

			if (value < this.m_previousStart)
				m_found = false;
			else if (value <= this.m_nextEnd)
				return this.m_lastSection;
			else
			{
				while (value > this.m_nextEnd)
				{
					if (this.m_count >= m_length - 1)
					{
						m_found = false;
						break;
					} // if
					this.m_count++;
					this.m_lastSection = this[this.m_count];
					this.m_previousStart = this.m_swap ? -this.m_lastSection.To : this.m_lastSection.From;
					double to = this.m_swap ? -this.m_lastSection.From : this.m_lastSection.To;
					if (value < this.m_previousStart)
					{
						this.m_count--;
						m_found = false;
						break;
					} // if
					this.m_nextEnd = to;
				} // while
			} // else

			this.m_sAn.Dispose();
			sAn = this.m_conservedAttributes;

			if (!m_found || !this.m_lastSection.Visible)
			{
				painter.m_gx.CurrentObject = axis;
				return null;
			} // if

			this.m_lastSection.GetHighlightStates(painter, out gridState, out textState);
			painter.m_gx.CurrentObject = this.m_lastSection;
			this.m_sAn = default(SectionAttributes);

			if (major)
			{
				FontStyle fontStyle = this.m_lastSection.FontStyle;
				if (fontStyle != sAn.font.Style)
					this.m_sAn.font = sAn.font = new Font(sAn.font.Name, sAn.font.Size, fontStyle);
				Color color = this.m_lastSection.TextColor;
				if (!color.IsEmpty)
				{
					Color ch = painter.GetHighlightedColor(color, textState);
					this.m_sAn.textDraw = sAn.textDraw = new DrawText(sAn.textDraw, ch);
				} // if text
			} // if major

			GridLine grid = major ? this.m_lastSection.Grids.Major : this.m_lastSection.Grids.Minor;
			sAn.showGrid = grid.Visible;
			if (sAn.showGrid)
				this.m_sAn.penGrid = sAn.penGrid = grid.CreatePen(Color.Empty);

			TickMark tickMark = major ? this.m_lastSection.Grids.Major.TickMark : this.m_lastSection.Grids.Minor.TickMark;
			if (tickMark != TickMark.None)
				sAn.tickMark = tickMark;

			if (this.m_lastSection.Grids.ShouldSerializeInterlacedColor())
			{
				sAn.colorInterlaced = painter.GetHighlightedColor(this.m_lastSection.Grids.InterlacedColor, gridState);
				sAn.interlaced = this.m_lastSection.Grids.Interlaced;
			} // if

			this.m_lastSection.FallBackUIObject = (IUIObject)axis;
			return this.m_lastSection;
		} // ResolveSection

		internal void RestoreAttributes(ref SectionAttributes attributes)
		{
                    this.m_sAn.Dispose(); 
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
			internal set
			{
				this.m_axis = value;
				foreach (AxisSection am in this)
					am.Axis = value;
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
			if (painter.m_currentSeries != painter.m_lastSeries)
			{
				painter.m_currentSeries += painter.m_seriesSign;
				index = painter.m_currentSeries;
				AxisSection sec = this[painter.m_currentSeries];
				painter.m_attributesThis.markerShape = MarkerShape.Rect;
				painter.m_attributesThis.color = sec.BackColor;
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
