using System;
using System.Collections;
using System.Resources;
using System.Drawing;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Collection of the attributes of each series in the chart.
	/// </summary>
	public sealed class SeriesAttributesCollection : LabelAwareCollection, IListPersist, ICollectionEditable, ILegendItemCollection, ILabelCollection
	{
		class PositionComparer: IComparer
		{
			int IComparer.Compare(object x, object y)
			{
				SeriesAttributes first = (SeriesAttributes) x;
				SeriesAttributes second = (SeriesAttributes) y;
				return first.OriginalPosition - second.OriginalPosition;
			}
		}
			
        /// <summary>
        /// Initializes a new instance of the <see cref="SeriesAttributesCollection"/> class.
        /// </summary>
		public SeriesAttributesCollection ()
			: this((IAmbient)null)
		{
		}

		/// <exclude />
		internal SeriesAttributesCollection (IAmbient ambient)
			: base (ambient, true, RepaintFlags.Attribute | RepaintFlags.Data | RepaintFlags.Legend)
		{
		}

		/// <exclude/>
		protected override object NewItem ()
		{
			return new SeriesAttributes ();
		}

		/// <exclude/>
		internal bool ApplyAttributes (int index, AttributesBase attribs)
		{
			if (index >= this.Count)
				return false;
			else
				return this[index].Apply (attribs);
		}

		/// <exclude/>
		internal SeriesAttributes GetItemOrNull (int index)
		{
			if (index < this.Count)
				return this[index];
			else
				return null;
		}

		/// <exclude/>
		internal bool RemoveAttributeFromAll (AttributeCode code)
		{
			int removed = 0;
			foreach (SeriesAttributes attributes in this)
				if (attributes.RemoveAttribute (code))
					++removed;

			return removed  == this.Count;
		}

		/// <exclude/>
		protected override void PrepareItemBeforeAdding (object item, int index)
		{
			if (index == -1)
				index = this.Count;

			base.PrepareItemBeforeAdding (item, index);

			if (item != null)
			{
				SeriesAttributes attributes = item as SeriesAttributes;
				if (attributes != null)
					attributes.ResetInteriorAttributes ();
			}
		}

		/// <exclude />
		internal void SyncWithData (IData data)
		{
			int seriesCount = data.Series, count = Count;
			if (count < seriesCount)
			{
				// appending
				while (count < seriesCount)
				{
					Add (NewItem ());
					++count;
				}
			}
			else if (count > seriesCount)
			{
				// removing
				for (int i = count - seriesCount; i > 0; --i)
					RemoveAt (seriesCount);
			}
		}
		
		/// <exclude />
		internal void ReindexAfterRemoval (int position)
		{
			RemoveAt (position);
			for (int count=Count;position < count ; ++position)
			{
				this[position].OriginalPosition -= 1;
				this[position].Series -= 1;
			}
		}

		#region IInternalCollectionEditable Members

		/// <exclude/>
		void ICollectionEditable.EndEdit ()
		{
			if (this.Ambient.DesignMode)
				((Chart) Ambient).RandomData.Series = this.Count;
		}

		#endregion

		/// <summary>
        /// Adds a number of items to the collection.
        /// </summary>
        /// <param name="array">An array of <see cref="SeriesAttributes"/> to be added to the collection.</param>
		public
		new void AddRange (SeriesAttributes[] array)
		{
			base.AddRange (array);
		}

		/// <summary>
		/// Adds a <see cref="SeriesAttributes"/> item to the collection.
		/// </summary>
		/// <param name="series">A <see cref="SeriesAttributes"/> object that represents series attributes.</param>
		public
			new void Add(SeriesAttributes series)
		{
			base.Add(series);
		}	

		/// <summary>
		/// Inserts a <see cref="SeriesAttributes"/> item to the collection.
		/// </summary>
		/// <param name="index">Position where the item is to be inserted.</param>
		/// <param name="item"><see cref="SeriesAttributes"/> object to be inserted.</param>
		public
			new void Insert(int index, SeriesAttributes item)
		{
			base.Insert (index, item);
			this.Repaint(RepaintFlags.LegendChange);
		}

		/// <summary>
		/// Removes the <see cref="SeriesAttributes"/> item at the specified position from the collection.
		/// </summary>
		/// <param name="index">Item position to be removed.</param>
		public override void RemoveAt(int index)
		{
			base.RemoveAt (index);
			this.Repaint(RepaintFlags.LegendChange);
		}

		/// <summary>
		/// Removes the first occurence of a <see cref="SeriesAttributes"/> object from the collection.
		/// </summary>
		/// <param name="item"><see cref="SeriesAttributes"/> item to be removed.</param>
		public void Remove(SeriesAttributes item)
		{
			base.Remove (item);
			this.Repaint(RepaintFlags.LegendChange);
		}

		/// <summary>
        /// Copies items from the collection.
		/// </summary>
        /// <param name="items">one-dimensional <see cref="SeriesAttributes"/> array that is the destination.</param>
        /// <param name="index">zero-based index in <paramref name="items"/> at which copying begins.</param>
		public void CopyTo(SeriesAttributes[] items, int index)
		{
			base.CopyTo (items, index);
		}

		/// <summary>
		/// Resets the series order to the original one.
		/// </summary>
		public void ResetOrder ()
		{
			this.Sort (new PositionComparer ());
			Repaint (RepaintFlags.LegendChange | RepaintFlags.Series);
		}

		/// <exclude/>
		int IListPersist.GetIndexes (out string[] names)
		{
			names = new string[1] { "index" };
			return 1;
		}

		/// <exclude/>
		void IListPersist.SetItem(int[] indexes, object item)
		{
			this.Add(item);
		}

		/// <exclude/>
		void IListPersist.EnumeratedItemToIndex(Object item, out int[] indexes, out Object value)
		{
			indexes = new int[1];
			if (item != null)
				indexes[0] = ((SeriesAttributes)item).Series;
			value = item;
		}

		/// <exclude/>
		Object IListPersist.ItemFromIndex(int[] indexes)
		{
			int index = indexes[0]; // index of object in collection
			while (index >= this.Count) 
				this.Add(new SeriesAttributes());
			return this[indexes[0]];
		}

		#region ILegendItemCollection

		bool ILegendItemCollection.ShowInLegend
		{
			get { return (Ambient.GlobalAttributes.typeProp & (GalleryProp.OneSeries | GalleryProp.CustomLegend)) == 0 && !Ambient.GlobalAttributes.IsFlag(AttributesFlags.EachBar); }
		}

		int ILegendItemCollection.CountVisible()
		{
			ScaleInfoBase scaleInfo = Ambient.ScaleInfo;
			if (!HasLegends)
				return scaleInfo.m_visibleSeriesCount;

			int notEmpty = ((ILabelCollection) this).CountNotEmpty;
			bool bHorzNotEmpty = notEmpty == Count;

			if (bHorzNotEmpty)
				return scaleInfo.m_visibleSeriesCount;

			if (scaleInfo.m_visibleSeriesCount == scaleInfo.m_seriesCount && Count == scaleInfo.m_seriesCount)
				return notEmpty;

			int visible = scaleInfo.m_visibleSeriesCount;
			for (int i = scaleInfo.m_firstSeries; i * scaleInfo.m_seriesSign <= scaleInfo.m_seriesSign * scaleInfo.m_lastSeries; i += scaleInfo.m_seriesSign)
			{
				SeriesAttributes attributes =  this[i];
				if (string.IsNullOrEmpty(attributes.Text))
					--visible;
			}

			return visible;
		}

		bool ILegendItemCollection.HasKeyLegends
		{
			get
            {
                return false;
            }
		}

		bool ILegendItemCollection.DrawLine (PaintMarkBase markBase)
		{
			return (markBase.m_dwTypeProp & GalleryProp.NeedPen) != 0 && !markBase.IsFlag (AttributesFlags.Show3D);
		}

		void ILegendItemCollection.BeforeLoop (PaintMarkBase markBase, bool bDownToUp, bool bHorizontal, ref bool bDone)
		{
			this.SyncWithData(Ambient.ScaleInfo.m_data);

			if (bHorizontal && (markBase.m_attributesThis.stacked != 0 || markBase.m_scaleInfo.m_bHorizontal))
				bDownToUp = !bDownToUp;

			if (bDownToUp)
			{
				markBase.m_firstSeries = markBase.m_scaleInfo.m_seriesCount - 1;
				markBase.m_lastSeries = 0;
				markBase.m_seriesSign = -1;
			}
			else
			{
				markBase.m_firstSeries = 0;
				markBase.m_lastSeries = markBase.m_scaleInfo.m_seriesCount - 1;
				markBase.m_seriesSign = 1;
			}

			markBase.m_currentSeries = markBase.m_firstSeries - markBase.m_seriesSign;
			markBase.m_currentPoint = -1;
		}

		void ILegendItemCollection.AfterLoop (PaintMarkBase markBase)
		{
		}

		bool ILegendItemCollection.NextItem (PaintMarkBase markBase, bool bKeyLegends, out string text, out string longHint, out ILegendBoxItem link, out int idx)
		{
			text = longHint = null;
			link = null;
			idx = -1;

			if (markBase.m_currentSeries == markBase.m_lastSeries)
				return false;

			bool lastLegend;
			longHint = GetNextLegendText (ref markBase.m_currentSeries, markBase.m_seriesSign < 0, bKeyLegends, markBase.m_lastSeries, out lastLegend);
			if (lastLegend)
				return false;

			idx = markBase.m_currentSeries;
			link = this[markBase.m_currentSeries];

			if (markBase.m_bDetecting)
				return true;

			markBase.SelectSeries (markBase.m_currentSeries);

			if ((markBase.m_dwTypeProp & GalleryProp.Marker) == 0 ||
				(markBase.IsFlag (AttributesFlags.Show3D) && markBase.m_attributesThis.gallery != Gallery.Scatter))
				markBase.m_attributesThis.markerShape = MarkerShape.Rect;

			markBase.CreateGDIObjects (false);
			return true;
		}

		private string GetNextLegendText(ref int idx, bool bInverted, bool bKeyLegends, int curLegend, out bool lastLegend)
		{
			string text;
			int next = (bInverted ? -1 : 1);

			do
			{
				lastLegend = idx == curLegend;
				if (lastLegend)
					return null;
				idx += next;
				text = this[idx].Text;
			}
			while (!bKeyLegends && !this[idx].Visible);

			if (!HasLegends)
			{
				// display the series number (OriginalPosition + 1)
				text = string.Format (Ambient.Culture, Ambient.GetStringFromTable("LegMask.Series"), this[idx].OriginalPosition + 1);
			}

			return text;
		}

		Size ILegendItemCollection.GetTextExtent(IGraphicsEx gr, Font font, out bool bHorizNotEmpty, out Size markerExtent)
		{
			markerExtent = Size.Empty;
			
			if (HasLegends)
				return ((ILabelCollection) this).GetTextExtent(gr, font, true, out bHorizNotEmpty);

			// display the series number, measured with the series count
			bHorizNotEmpty = true;
			string text;
			text = string.Format(Ambient.Culture, Ambient.GetStringFromTable("LegMask.Series"), Count);

			return gr.MeasureString(text, font).ToSize();
		}
		
		bool ILegendItemCollection.GetHighlightArgs(Chart owner, int identifier, HighlightEventArgs highlightArgs)
		{
			highlightArgs.Resolver = new SeriesPointResolver(owner, identifier, -1);
			return true;
		}

		#endregion

		#region ILabelCollection

		ILabelCollection ILegendItemCollection.Labels 
		{ 
			get { return this; } 
		}

		bool HasLegends
		{
			get { return ((ILabelCollection)this).CountNotEmpty != 0; }
		}

		void ILabelCollection.Clear ()
		{
			ClearText ();
		}

		#endregion

		/// <summary>
		/// Returns true if collection value is equal to specified object.
		/// </summary>
		/// <param name="obj">object to test</param>
		/// <returns>true if collection value is equal to obj, and false otherwise</returns>
		public override bool Equals(object obj)
		{
			if (obj == null || ! this.GetType().Equals(obj.GetType()))
				return false;

			return true;
		}

		/// <summary>
		/// Gets the hash code for this object
		/// </summary>
		/// <returns>hash code for this object</returns>
		public override int GetHashCode()
		{
			return this.GetType().GetHashCode();
		}

		/// <summary>
		/// Gets the string representation of the object
		/// </summary>
		/// <returns>string representation of this object.</returns>
		public override string ToString ()
		{
			return "Series Attributes";
		}
		
		/// <summary>
		/// Gets a <see cref="SeriesAttributes"/> for a specified series position.
		/// </summary>
        /// <value>
        /// The <see cref="SeriesAttributes"/> item at the specified position.
        /// </value>
        /// <param name="index">Position of the series where <see cref="SeriesAttributes"/> are stored.</param>
        /// <returns>The <see cref="SeriesAttributes"/> stored at the specified position.</returns>
		public new SeriesAttributes this[int index]
		{
			get
			{
				return (SeriesAttributes) base[index];
			}
		}

		/// <summary>
		/// Resets series texts to display nothing in the legend.
		/// </summary>
		/// <remarks>
		/// <para>
		/// Use <see cref="ClearText"/> to reset series 
		/// texts. This operation will remove all legend text available for 
		/// this series (See property <see cref="SeriesAttributes.Text"/>)
		/// </para>
		/// </remarks>
		public void ClearText ()
		{
			this.RemoveAttributeFromAll (AttributeCode.Text);

			ClearCount ();
		}
	}
}
