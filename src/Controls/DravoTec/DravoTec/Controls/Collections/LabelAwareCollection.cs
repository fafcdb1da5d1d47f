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
			ClearCount();
			if (ambient != null)
			{
				ambient.ReloadLegendBox();
                                
			}
		} // LabelAwareCollection
                
		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			base.SetAmbient(ambient);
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
			if (!saving)
				ClearCountAttributes();
		} // Serialize

#region ILabelCollection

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

		private void ComputeMax(IGraphicsEx gx, Font font)
		{
			m_maxExtent = new Size(0, 0);
			ILabelCollection lc = this;
			int e = Count;
			for (int i = 0; i < e; ++i)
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
		
		protected void UpdateText(int index, string text)
		{
			int count = Count;
			string at = index >= 0 ? (index < count ? ((ILabelCollection)this)[index] : string.Empty) : string.Empty;
			if (at == null)
				at = string.Empty;
			if (text == null)
				text = string.Empty;

			bool rL = false;
			if (m_countValid)
			{
				bool als = at.Length == 0;
				bool alo = text.Length == 0;
				if (als && !alo)
				{
					rL = true;
					++this.m_countNotEmpty;
				}
				else if (!als && alo)
				{
					rL = true;
					--this.m_countNotEmpty;
				}
			} // if

			if (!m_extentValid)
				rL = true;
			else
			{
				Size ex = Size.Empty;
				Size sz = Size.Empty;
				IGraphicsEx m_gx = LayoutHelper.CreateGraphics(Ambient);

				try
				{
					var v = m_gx.MeasureString(at, m_font);
					ex = v.ToSize();
					v = m_gx.MeasureString(text, m_font);
					sz = v.ToSize();
				}
				catch
				{
					m_extentValid = false;
				} // catch
				((IDisposable)m_gx).Dispose();

				if (!m_extentValid || (sz.Width <= ex.Width && ex.Width == m_maxExtent.Width))
				{
					m_extentValid = false;
					rL = true;
				}
				else
				{
					if (sz.Width > m_maxExtent.Width)
					{
						m_maxExtent.Width = sz.Width;
						this.m_widestIndex = index;
						rL = true;
					}
					if (sz.Height > m_maxExtent.Height)
					{
						m_maxExtent.Height = sz.Height;
						this.m_tallestIndex = index;
						rL = true;
					}
				} // else
			} // else

			if (Ambient != null && !Ambient.ScaleInfo.IsStyle(ChartStyles.NoLegInvalidate))
			{
				RepaintFlags kf = RepaintFlags.LegendBox | RepaintFlags.Invalidate;
				if (rL)
				{
					kf |= RepaintFlags.FullRepaint | RepaintFlags.Data;
					if (count == 0) // first item
						kf |= RepaintFlags.Layout;
				} // if
				Ambient.Repaint(kf);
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
			UpdateText(index, string.Empty);
			base.RemoveAt(index);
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
