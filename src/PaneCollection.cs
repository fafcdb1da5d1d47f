using System;
using System.Collections;
using System.Drawing;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Class that implements a strongly typed collection for <see cref="Pane">Pane</see> items.
	/// </summary>
	public sealed class PaneCollection : RequiresAmbientCollection, IListPersist
	{
		const int SplitterSize = 3;

		/// <summary>
		/// Creates the collection with the main pane (the one of the main Y axis).
		/// </summary>
		internal PaneCollection(IAmbient ambient) : base(ambient, true, RepaintFlags.PanesInfo)
		{
			base.Add(new Pane(ambient));
		}

		/// <summary>
		/// Creates and returns a new <see cref="Pane">Pane</see> instance.
		/// </summary>
		override protected object NewItem()
		{
			return new Pane();
		}

		/// <summary>
		/// Gets/Sets individual <see cref="Pane">Pane</see> objects.
		/// </summary>
		/// <param name="index">An integer indicating the item's position in the collection.</param>
		public new Pane this[int index]
		{
			get { return (Pane)base[index]; }
			set { base[index] = value; Repaint(RepaintFlags.PanesInfo); }
		}

		/// <summary>
		/// This method adds a <see cref="Pane">Pane</see> object to the collection.
		/// </summary>
		/// <param name="item">A <see cref="Pane">Pane</see> object.</param>
		public void Add(Pane item)
		{
			base.Add(item);
		}

		/// <summary>
		/// This method inserts a <see cref="Pane">Pane</see> object at a specified location in the collection.
		/// </summary>
		public void Insert(int index, Pane item)
		{
			base.Insert(index, item);
		}

		/// <summary>
		/// Removes the specified <see cref="Pane">Pane</see> object from the collection.
		/// </summary>
		public void Remove(Pane item)
		{
			base.Remove(item);
		}

		/// <summary>
		/// Returns an enumerator over the panes.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return ((IEnumerable)this).GetEnumerator();
		}

		#region IListPersist

		int IListPersist.GetIndexes(out string[] names)
		{
			names = new string[] { "index" };
			return 1;
		}

		void IListPersist.SetItem(int[] indexes, object item)
		{
			int i = indexes[0];
			if (i < Count)
				base[i] = item;
			else
				base.Add(item);
		}

		void IListPersist.EnumeratedItemToIndex(object item, out int[] indexes, out object next)
		{
			indexes = new int[1];
			next = item;
			if (item != null)
				indexes[0] = ((Pane)item).Index;
		}

		object IListPersist.ItemFromIndex(int[] indexes)
		{
			int i = indexes[0];
			while (i >= Count)
				base.Add(NewItem());
			return base[i];
		}

		#endregion

		#region Layout

		/// <summary>
		/// Lays the panes out over the plot area of <paramref name="scaleInfo"/>: every visible pane takes the size of its
		/// title (or separator) and a share of the rest by its <see cref="Pane.Proportion"/>, the first pane at the max end
		/// of the Y axes (top, or right when horizontal). Then lays out the Y axes of each pane over its share and the X axes
		/// over the whole plot area, and fills the pane information the painter reads. A lone pane without a title, or a
		/// chart without axes, keeps the whole plot area.
		/// </summary>
		internal void Layout(ScaleInfoBase scaleInfo, IGraphicsEx gx, AxisXCollection axesX)
		{
			Rectangle plot = scaleInfo.m_rcChart;
			bool hasAxes = (scaleInfo.m_dwTypeProp & GalleryProp.Axis) != 0;
			bool layout = hasAxes && (Count > 1 || (this[0].ShouldSerializeTitle() && !string.IsNullOrEmpty(this[0].Title.Text)));
			int sizeTitles = 0;
			double proportions = 0;
			foreach (Pane pane in this)
			{
				pane.ResetOffsets();
				if (!layout || !pane.Visible)
					continue;
				pane.UpdateTitleDock(scaleInfo);
				sizeTitles += pane.MeasureHeight(gx, scaleInfo.m_bHorizontal);
				proportions += pane.Proportion;
			}
			if (proportions > 0)
			{
				int size = Math.Max((scaleInfo.m_bHorizontal ? plot.Width : plot.Height) - sizeTitles, 0);
				// the titles before a pane add to its offset from the max end, the titles after it to its offset from the min end
				int offsetFromMin = 0;
				int offsetFromMax = sizeTitles;
				double following = proportions;	// proportion of this pane and the panes after it
				foreach (Pane pane in this)
				{
					if (!pane.Visible)
						continue;
					pane.ComputeOffsets(size, following, proportions, ref offsetFromMin, ref offsetFromMax);
					following -= pane.Proportion;
				}
			}

			if (scaleInfo.m_paneInfo == null || scaleInfo.m_paneInfo.Length != Count)
				scaleInfo.m_paneInfo = new PaneScaleInfo[Count];
			for (int i = 0; i < Count; i++)
			{
				scaleInfo.m_paneInfo[i].bounds = this[i].GetInnerBounds(scaleInfo);
				scaleInfo.m_paneInfo[i].seriesCount = scaleInfo.m_visibleSeriesCount;
				scaleInfo.m_paneInfo[i].depth = scaleInfo.m_nDepth;
				scaleInfo.m_paneInfo[i].sideBySide = scaleInfo.m_nSideBySide;
			}

			if (hasAxes)
			{
				foreach (Pane pane in this)
					pane.PaintAllAxes(scaleInfo, gx, plot.Width, plot.Height);
				axesX.CalcXRange(scaleInfo, gx, plot.Width, plot.Height);
			}
		}

		#endregion

		#region Painting and hit test

		/// <summary>
		/// Paints the background of every pane.
		/// </summary>
		internal void PaintBackgrounds(SeriesMarkPainter painter, IAdornment background, bool insideMargins)
		{
			foreach (Pane pane in this)
				pane.PaintBackground(painter, background, insideMargins);
		}

		/// <summary>
		/// Resolves what the axes of every pane paint (<paramref name="flags"/>) and returns what is left to paint.
		/// </summary>
		internal AxisPaint ResolveAxisPaint(SeriesMarkPainter painter, Rectangle[] margins, AxisPaint flags)
		{
			AxisPaint result = AxisPaint.None;
			foreach (Pane pane in this)
				result |= pane.ResolveAxisPaint(painter, margins, flags);
			return result;
		}

		/// <summary>
		/// The pane element (an axis, a pane or a pane title) at (<paramref name="x"/>, <paramref name="y"/>), or null.
		/// </summary>
		internal IUIObject HitTest(SeriesMarkPainter painter, Rectangle[] margins, int x, int y, bool alsoBorder)
		{
			foreach (Pane pane in this)
			{
				IUIObject hit = pane.HitTest(painter, margins, x, y, alsoBorder);
				if (hit != null)
					return hit;
			}
			return null;
		}

		/// <summary>
		/// The splitter between two panes at (<paramref name="x"/>, <paramref name="y"/>), or null.
		/// </summary>
		internal ChartPane SplitterAt(int x, int y)
		{
			IAmbient ambient = Ambient;
			if (ambient == null || Count < 2)
				return null;
			ScaleInfoBase scaleInfo = ambient.ScaleInfo;
			for (int i = 0; i < Count - 1; i++)
			{
				Rectangle splitter = GetSplitterBounds(scaleInfo, i);
				if (!splitter.IsEmpty && splitter.Contains(x, y))
					return new ChartPane(this, i, scaleInfo);
			}
			return null;
		}

		/// <summary>
		/// The area between pane <paramref name="index"/> and the next pane.
		/// </summary>
		internal Rectangle GetSplitterBounds(ScaleInfoBase scaleInfo, int index)
		{
			Rectangle first = this[index].GetInnerBounds(scaleInfo);
			Rectangle second = this[index + 1].GetInnerBounds(scaleInfo);
			if (first.IsEmpty || second.IsEmpty)
				return Rectangle.Empty;
			Rectangle splitter;
			if (scaleInfo.m_bHorizontal)
			{
				splitter = Rectangle.FromLTRB(Math.Min(first.Right, second.Right), Math.Min(first.Top, second.Top),
					Math.Max(first.Left, second.Left), Math.Max(first.Bottom, second.Bottom));
				splitter.Inflate(SplitterSize, 0);
			}
			else
			{
				splitter = Rectangle.FromLTRB(Math.Min(first.Left, second.Left), Math.Min(first.Bottom, second.Bottom),
					Math.Max(first.Right, second.Right), Math.Max(first.Top, second.Top));
				splitter.Inflate(0, SplitterSize);
			}
			return splitter;
		}

		#endregion
	}
}
