/*
 * Tracks the text labels of a collection's items for the legend: how many are non-empty and the
 * largest width and height among them, kept with the indexes of the widest and tallest labels.
 * Both values are cached and marked invalid separately. UpdateText changes them step by step on
 * add, remove and text changes. Each such change also asks the ambient for a repaint. A full
 * recount or remeasure happens lazily on the next CountNotEmpty or GetTextExtent read.
 */
using DravoTec.WinForms.Internal;
using System;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace DravoTec.WinForms
{
        public abstract class LabelAwareCollection : RequiresAmbientCollection, IRequiresAmbient, IPersistable, ILabelCollection, ConditionalAttributesCollection2
	{
		protected LabelAwareCollection(bool supportPosition, RepaintFlags repaintFlags):
			this(null, supportPosition, repaintFlags)
		{} // LabelAwareCollection

		protected LabelAwareCollection(IAmbient ambient, bool supportPosition, RepaintFlags repaintFlags):
			base(ambient, supportPosition, repaintFlags)
		{
			// Starts with both caches invalid and all counters at zero.
			ClearCount();
			if (ambient != null)
			{
				ambient.ReloadLegendBox();
                                
			}
		} // LabelAwareCollection
                
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			base.SetAmbient(ambient);
			// The FastLegends style drops both caches whenever an ambient is assigned.
			if (ambient.ScaleInfo.IsStyle(ChartStyles.FastLegends))
				ClearCountAttributes();
			ambient.ReloadLegendBox();
		} // SetAmbient

		void IPersistable.Serialize(bool saving, IPersistBase persistBase)
		{
			Serialize(saving);
		}

		protected void Serialize(bool saving)
		{
			// Loading may have replaced the labels, so both caches are made invalid.
			if (!saving)
				ClearCountAttributes();
		} // Serialize

#region ILabelCollection

		/// <summary>
		/// Validity flags for the cached extent and count. m_font is the font the cached extent was
		/// measured with, and UpdateText measures old and new texts with it.
		/// </summary>
		private bool  m_extentValid, m_countValid;
		private int   m_widestIndex, m_tallestIndex;
		private Size  m_maxExtent;
		private int   m_countNotEmpty;
		private Font  m_font;

		int ILabelCollection.CountNotEmpty
		{
			get
			{
				if (!m_countValid)
					CountNotEmptyItems();
				return this.m_countNotEmpty;
			} // get
		} // CountNotEmpty

		bool ILabelCollection.IsEmpty
		{
			get { return Count == 0; }
		} // IsEmpty

		void ILabelCollection.Clear()
		{
			ClearCount();
		} // Clear

		Size ILabelCollection.GetTextExtent(IGraphicsEx gx, Font font, bool cacheResult, out bool measured)
		{
			// A valid cache read with a different font, or while printing, remeasures only the
			// cached widest and tallest labels. That result is not cached.
			if (m_extentValid && (font != m_font || Ambient.ScaleInfo.IsPrinting) && gx != null)
			{
				ILabelCollection lc =this;
				var s = lc[this.m_widestIndex];
				var v = gx.MeasureString(s, font);
				var width = (int)v.Width;
				s = lc[this.m_tallestIndex];
				v = gx.MeasureString(s, font);
				var height = (int)v.Height;
				measured = true;
				return new Size(width, height);
			} // if

			measured = false;
			// An invalid cache is rebuilt by measuring every label. It is only marked valid when
			// cacheResult is true, but m_maxExtent holds the new size either way.
			if (!m_extentValid)
			{
				ComputeMax(gx, font);
				measured = true;
				if (cacheResult)
				{
					m_extentValid = true;
					m_font = font;
				} // if
			} // if
			return m_maxExtent;
		} // GetTextExtent

		string ILabelCollection.this[int index]
		{
			get
			{
				// Every item must implement ICollectionOwner; its Text is the label.
				object obj = this[index];
				ICollectionOwner lo = obj as ICollectionOwner;
				return lo.Text;
			} // get
			set
			{
				object obj = this[index];
				ICollectionOwner lo = obj as ICollectionOwner;
				lo.Text = value;
			} // set
		} // this

		private void ClearCountAttributes()
		{
			m_extentValid = false;
			m_countValid = false;
		} // ClearCountAttributes

		/// <summary>
		/// The strict comparisons keep the first label on ties. An empty collection gives 0 by 0
		/// and leaves the stored indexes unchanged.
		/// </summary>
		private void ComputeMax(IGraphicsEx gx, Font font)
		{
			m_maxExtent = new Size(0, 0);
			ILabelCollection lc = this;
			int count = Count;
			for (int i = 0; i < count; ++i)
			{
				var s = lc[i];
				var v = gx.MeasureString(s, font);
				var size = v.ToSize();

				if (size.Width > m_maxExtent.Width)
				{
					m_maxExtent.Width = size.Width;
					this.m_widestIndex = i;
				} // if

				if (size.Height > m_maxExtent.Height)
				{
					m_maxExtent.Height = size.Height;
					this.m_tallestIndex = i;
				} // if
			} // for
		} // ComputeMax

		private void CountNotEmptyItems()
		{
			m_countValid = true;
			this.m_countNotEmpty = 0;
			ILabelCollection lc = this;
			for (int i = 0; i < Count; ++i)
			{
				string s = lc[i];
				if (!string.IsNullOrEmpty(s))
					++this.m_countNotEmpty;
			}
		} // CountNotEmptyItems

		protected void ClearCount()
		{
			ClearCountAttributes();
			this.m_widestIndex = this.m_tallestIndex = 0;
			this.m_countNotEmpty = 0;
			m_maxExtent = new Size(0, 0);
		} // ClearCount
		
		/// <summary>
		/// Call this before an item's text changes. An index outside the collection counts as
		/// having empty old text, which is the case when an item is added at the end.
		/// </summary>
		protected void UpdateText(int index, string text)
		{
			int count = Count;
			string oldText = index >= 0 ? (index < count ? ((ILabelCollection)this)[index] : string.Empty) : string.Empty;
			if (oldText == null)
				oldText = string.Empty;
			if (text == null)
				text = string.Empty;

			bool relayout = false;
			// The count is only adjusted while it is valid; otherwise the next read recounts it.
			if (m_countValid)
			{
				bool wasEmpty = oldText.Length == 0;
				bool isEmpty = text.Length == 0;
				if (wasEmpty && !isEmpty)
				{
					relayout = true;
					++this.m_countNotEmpty;
				}
				else if (!wasEmpty && isEmpty)
				{
					relayout = true;
					--this.m_countNotEmpty;
				}
			} // if

			if (!m_extentValid)
				relayout = true;
			else
			{
				Size oldSize = Size.Empty;
				Size newSize = Size.Empty;
				IGraphicsEx gx = LayoutHelper.CreateGraphics(Ambient);

				try
				{
					var v = gx.MeasureString(oldText, m_font);
					oldSize = v.ToSize();
					v = gx.MeasureString(text, m_font);
					newSize = v.ToSize();
				}
				catch
				{
					// A measuring failure drops the extent cache, which forces a relayout below.
					m_extentValid = false;
				} // catch
				((IDisposable)gx).Dispose();

				// If the widest label doesn't grow, the new maximum can't be known without
				// remeasuring everything. Example: the widest label is 80 wide, and changing it to
				// a 30-wide text drops the cache. A 40-wide label growing to 90 sets the width to
				// 90 and moves the widest index.
				if (!m_extentValid || (newSize.Width <= oldSize.Width && oldSize.Width == m_maxExtent.Width))
				{
					m_extentValid = false;
					relayout = true;
				}
				else
				{
					if (newSize.Width > m_maxExtent.Width)
					{
						m_maxExtent.Width = newSize.Width;
						this.m_widestIndex = index;
						relayout = true;
					}
					if (newSize.Height > m_maxExtent.Height)
					{
						m_maxExtent.Height = newSize.Height;
						this.m_tallestIndex = index;
						relayout = true;
					}
				} // else
			} // else

			// The NoLegInvalidate style turns off these repaints. A change that affects layout
			// also repaints data, and the first item added also asks for a new layout.
			if (Ambient != null && !Ambient.ScaleInfo.IsStyle(ChartStyles.NoLegInvalidate))
			{
				RepaintFlags repaint = RepaintFlags.LegendBox | RepaintFlags.Invalidate;
				if (relayout)
				{
					repaint |= RepaintFlags.FullRepaint | RepaintFlags.Data;
					if (count == 0) // first item
						repaint |= RepaintFlags.Layout;
				} // if
				Ambient.Repaint(repaint);
			} // if
		} // UpdateText

		void ConditionalAttributesCollection2.UpdateText(int index, string text)
		{
			UpdateText(index, text);
		} // UpdateText

		protected override void PrepareItemBeforeAdding(object item, int index)
		{
			base.PrepareItemBeforeAdding(item, index);
			ICollectionOwner lo = item as ICollectionOwner;
			lo.SetCollection(this);
			UpdateText(index, lo.Text);
		}

		public override void RemoveAt(int index)
		{
			// The old text is still readable here, so the count and extent cache see the label
			// leave before the item goes.
			UpdateText(index, string.Empty);
			base.RemoveAt(index);
			// Removing at or before the widest or tallest index shifts or removes that label, so
			// the extent is measured again later.
			if (index <= this.m_widestIndex || index <= this.m_tallestIndex)
				m_extentValid = false;
		}

		public override void Clear()
		{
			base.Clear();
			ClearCount();
		}

#endregion		


	} // LabelAwareCollection
} // DravoTec.WinForms
