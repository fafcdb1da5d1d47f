using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.ComponentModel;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	///	Collection of Additional lines
	/// </summary>
	public sealed class CustomGridLineCollection : LabelAwareCollection, IRequiresAmbient, ILegendItemCollection
	{
		private Axis m_Axis;

		/// <summary>
		/// Constructor
		/// </summary>
		public CustomGridLineCollection() : this(null, null)
		{
		}

		internal CustomGridLineCollection(IAmbient ambient, Axis axis
		) : base(ambient, true, RepaintFlags.LegendVisibility | RepaintFlags.AxisCustomGridLine)
		{
			m_Axis = axis;
		}

		/// <summary>
		/// <see cref="LabelAwareCollection.NewItem"/>
		/// </summary>
		/// <returns></returns>
		protected override object NewItem()
		{
			return new CustomGridLine();
		}

		#region IRequiresAmbient Members

		void IRequiresAmbient.SetAmbient(IAmbient sender)
		{
			SetAmbient(sender);
		}

		#endregion

		internal void ApplyToAll(SeriesMarkPainter painter, Axis owner, bool inPlane)
		{
			foreach (CustomGridLine grid in this)
				grid.DrawGridLine(painter, owner, inPlane);
		}

		internal void MeasureLabelBounds(
			ScaleInfoBase scaleInfo,
			Axis axis,
			RepaintFlags repaint,
			ref Rectangle bound,
			IGraphicsEx gx)
		{
			foreach (CustomGridLine grid in this)
			{
				if (grid == null)
					continue;

				RepaintFlags used = grid.GetRepaintFlags(scaleInfo, axis);
				if ((repaint & used) == 0)
					continue;

				Rectangle textBound = new Rectangle(0, 0, 0, 0);
				Size size = gx.MeasureString(grid.GetLabelText(axis), grid.Font).ToSize();
				LayoutHelper.AutoAdjustLabelBounds(ref textBound, used, size.Width + 4);
				bound.X = Math.Max(bound.X, textBound.X);
				bound.Y = Math.Max(bound.Y, textBound.Y);
				bound.Width = Math.Max(bound.Width, textBound.Width);
				bound.Height = Math.Max(bound.Height, textBound.Height);
			}
		}

		internal IUIObject FindHitObject(SeriesMarkPainter painter, Axis axis, bool inPlane)
		{
			foreach (CustomGridLine grid in this)
			{
				grid.DrawGridLine(painter, axis, inPlane);
				if (painter.DetectCheck())
					return grid;
			}
			return null;
		}

		/// <summary>
		/// <see cref="LabelAwareCollection.PrepareItemBeforeAdding(object, int)"/>
		/// </summary>
		/// <param name="item"></param>
		/// <param name="index"></param>
		protected override void PrepareItemBeforeAdding(object item, int index)
		{
			base.PrepareItemBeforeAdding(item, index);
			CustomGridLine cg = (CustomGridLine)item;
			// track the parent axis
			cg.Axis = m_Axis;
		}

		/// <summary>
		/// Provides access to the collection elements via array syntax
		/// </summary>
		public new CustomGridLine this[int index]
		{
			get { return (CustomGridLine)base[index]; }
		}

		/// <summary>
		///  Sets the axis
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Axis Axis
		{
			get { return m_Axis; }
			internal set
			{
				m_Axis = value;
				foreach (CustomGridLine cg in this)
					cg.Axis = value;
			}
		}

		/// <summary>
		/// Appends the specified array of custom grid lines to the collection
		/// </summary>
		/// <param name="items"></param>
		public new void AddRange(CustomGridLine[] items)
		{
			base.AddRange(items);
		}
		/// <summary>
		/// Appends a custom grid line to the collection
		/// </summary>
		/// <param name="constLine"></param>
		public void Add(CustomGridLine constLine)
		{
			base.Add(constLine);
		}

		/// <summary>
		/// Inserts an element at a specified position in the collection
		/// </summary>
		/// <param name="index"></param>
		/// <param name="item"></param>
		public void Insert(int index, string item)
		{
			base.Insert(index, item);
		}

		/// <summary>
		/// Copies the contents of the collection beginning at the specified index of the 
		/// target array
		/// </summary>
		/// <param name="items"></param>
		/// <param name="index"></param>
		public void CopyTo(CustomGridLine[] items, int index)
		{
			base.CopyTo(items, index);
		}

		/// <summary>
		/// Removes the first occurence of a specific custom grid line from the collection
		/// </summary>
		/// <param name="item"></param>
		public void Remove(CustomGridLine item)
		{
			base.Remove(item);
		}

		#region ILegendItemCollection Members

		bool ILegendItemCollection.ShowInLegend
		{
			get {return Count != 0;}
		}

		int ILegendItemCollection.CountVisible()
		{
			return ((ILabelCollection)this).CountNotEmpty;
		}

		bool ILegendItemCollection.HasKeyLegends
		{
			get { return false; }
		}

		bool ILegendItemCollection.DrawLine(PaintMarkBase chart)
		{
			return true;
		}

		void ILegendItemCollection.BeforeLoop(PaintMarkBase pmb, bool vert, bool left, ref bool plottedOnly)
		{
			pmb.m_firstSeries = 0;
			pmb.m_lastSeries = Count - 1;
			if (vert)
				LayoutHelper.Swap(ref pmb.m_firstSeries, ref pmb.m_lastSeries);

			pmb.m_seriesSign = vert ? -1 : 1;
			pmb.m_currentSeries = pmb.m_firstSeries - pmb.m_seriesSign;
		}

		void ILegendItemCollection.AfterLoop(PaintMarkBase pmb)
		{
		}

		bool ILegendItemCollection.NextItem(PaintMarkBase pmb, bool rjcustom, out string text, out string childText, out ILegendBoxItem item, out int legendItemIndex)
		{
			text = childText = null;
			item = null;
			legendItemIndex = -1;

			if (pmb.m_currentSeries == pmb.m_lastSeries)
				return false;

			pmb.m_currentSeries += pmb.m_seriesSign;
			legendItemIndex = pmb.m_currentSeries;
			var legendItem = this[pmb.m_currentSeries];

			pmb.m_attributesThis.markerShape = MarkerShape.None;
			pmb.m_attributesThis.color = legendItem.Color;
			pmb.m_attributesThis.line.width = (short)legendItem.Width;
			pmb.m_attributesThis.line.dashStyle = legendItem.Style;
			
			pmb.m_dwTypeProp |= GalleryProp.NeedPen | GalleryProp.Marker;

			if (pmb.m_modeHighlight != Internal.Highlight.HighlightModes.None)
			{
				ConditionalHighlightAttributes ha = legendItem.Highlight;
				pmb.DimOrHighlight(ha.Series, ha.Point, false);
			}

			pmb.CreateGDIObjects(false);

			childText = legendItem.Text;
			item = legendItem;
			
			return true;
		}

		Size ILegendItemCollection.GetTextExtent(IGraphicsEx gex, Font font, out bool left, out Size sizeKey)
		{
			sizeKey = Size.Empty;
			return ((ILabelCollection)this).GetTextExtent(gex, font, false, out left);
		}

		bool ILegendItemCollection.GetHighlightArgs(Chart chart, int index, Internal.Highlight.HighlightEventArgs hea)
		{
			CustomGridLine legendItem = this[index];
			return ((Internal.Highlight.IHighlightObject)legendItem).IsHighlight(chart, null, hea);
		}

		ILabelCollection ILegendItemCollection.Labels
		{
			get { return this; }
		}

		#endregion
	}

	/// <summary>
	///  Conditional highlight attributes
	/// </summary>
	public sealed class ConditionalHighlightAttributes : IPersistable
	{
		int m_Series;
		int m_Point;
		HighlightCondition m_Condition;

		/// <summary>
		/// Constructor
		/// </summary>
		public ConditionalHighlightAttributes()
		{
			m_Series = m_Point= -3;
			m_Condition = HighlightCondition.GreaterThan;
		}

		#region IPersistable Members

		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			persist.Serialize("Series", ref m_Series, -3);
			persist.Serialize("Point", ref m_Point, -3);
			m_Condition = (HighlightCondition)persist.Serialize("Condition", m_Condition, HighlightCondition.None);
		}

		#endregion

		/// <summary>
		/// Sets or gets the series index
		/// </summary>
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Series
		{
			get { return m_Series; }
			set { m_Series = value; }
		}

		/// <summary>
		/// Sets or gets the point index
		/// </summary>
		[Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Point
		{
			get { return m_Point; }
			set { m_Point = value; }
		}

		/// <summary>
		/// Sets or gets the condition type
		/// </summary>
		[Browsable(false)]
		public HighlightCondition Condition
		{
			get { return m_Condition; }
			set { m_Condition = value; }
		}
	};
}
