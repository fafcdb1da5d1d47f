using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Xml.Serialization;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.Highlight;
namespace DravoTec.WinForms
{
	public abstract partial class Axis : AxisSectionBase, IPersistable, ILegendItemCollection, IScrollBarContainer, IUIObjPaint, IUIObjectTrack, IHighlightObject, IRequiresAmbient, IRequiresIndex, IDisposable
	{
		/// <summary>
		/// Specifies the 'Max' value - is a member 'Max'
		/// </summary>
		[
		EldevexDescription("Axis.Max"),
		TypeConverter(typeof( MinMaxConverter )),
		RefreshProperties(RefreshProperties.All),
		NotifyParentProperty(true)
		]
		public double Max
		{
			get {return maxValue;}
			set 
			{
				maxValue = value;
				if (IsValidValue(value)) 
				{
					maxValue = value;
					axisStyles &= ~AxisStyles.AutoScale;
				} 
				else 
				{
					maxValue = Double.MinValue;
					axisStyles |= AxisStyles.AutoScale;
				}
				if (Ambient != null && Ambient.DesignMode)
					Repaint(RepaintFlags.DesignerRefresh);
				RepaintLabels();
			}
		}
		/// <summary>
		/// Specifies the 'Visible' value - is a member 'Hide'
		/// </summary>
		[
		NotifyParentProperty(true),
		EldevexDescription("Axis.Visible"),
		System.ComponentModel.DefaultValue(true)
		]
		public bool Visible
		{
			get { return (axisStyles & AxisStyles.Hide) == 0; }
			set  
			{
				SetStyle(AxisStyles.Hide, !value);
				Repaint(repaintFlags | RepaintFlags.ScaleInfo); 
			}
		}
		
		/// <summary>
		/// Specifies the 'LabelsFormat' value
		/// </summary>
		[
		NotifyParentProperty(true),
		EldevexDescription("Axis.LabelsFormat"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public ValueFormat LabelsFormat 
		{
			get {return valueFormat;}
		}

		/// <summary>
		/// Specifies the 'Title' value - is a member 'title'
		/// </summary>
		[
		NotifyParentProperty(true),
		EldevexDescription("Axis.Title"),
		TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter)),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public Title Title
		{
			get
			{
				if (title == null) 
				{
					title = new Title();
					if (Ambient != null)
					{
						UpdateTitleDock(Ambient.ScaleInfo);
						DravoTec.WinForms.Internal.AmbientUtils.SetAmbient(title,Ambient);
						title.Owner = this;
						Repaint(RepaintFlags.RepaintGridFlags | repaintFlags);
					}
				}
				return title;
			}
			set 
			{
				title = value; 
				Repaint(RepaintFlags.ScaleInfo);
			}
		}

		/// <summary>
		/// Specifies the 'ForceZero' value - is a member 'ForceZero'
		/// </summary>
		[
		NotifyParentProperty(true),
		EldevexDescription("Axis.ForceZero"),
		System.ComponentModel.DefaultValue(true)
		]
		public bool ForceZero
		{
			get { return HasStyle(AxisStyles.ForceZero); }
			set  { SetStyle(AxisStyles.ForceZero, value); }
		}

		/// <summary>
		/// Specifies the 'Position' value - is a member 'position'
		/// </summary>
		[
		NotifyParentProperty(true),
		EldevexDescription("Axis.Position")
		]
		public AxisPosition Position
		{
			get { return position; }
			set
			{
				position = value;
				Repaint(RepaintFlags.RepaintGrid | RepaintFlags.RepaintGridBrushes | RepaintFlags.RepaintGridPen | RepaintFlags.RepaintGridShadow | RepaintFlags.ScaleInfo);
			}
		}

		/// <summary>
		/// Returns the pixel distance for a given distance.
		/// </summary>
		/// <param name="distance">Value distance to convert.</param>
		/// <returns>Converted Pixel Distance.</returns>
		[
		EditorBrowsable(EditorBrowsableState.Never)
		]
		public int DistanceToPixel(double distance)
		{
			return (int) (ToLogScale(distance) * pixelsPerUnit + 0.5) ;
		}

		/// <summary>
		/// Specifies the 'ValueToPixel' value
		/// </summary>
		public int ValueToPixel(double value)
		{
			return ValueToPixel(Ambient.ScaleInfo, value);
        }

		/// <summary>
		/// Specifies the 'PixelToValue' value
		/// </summary>
		public double PixelToValue(int pixel)
		{
			return PixelToValue(Ambient.ScaleInfo, pixel);
		}

		/// <summary>
		/// Forces the recalculation of the scale.
		/// </summary>
		public void ResetScale()
		{
			minValue = Double.MaxValue;
			maxValue = Double.MinValue;
			axisStyles |= AxisStyles.AutoScale;
			Repaint(RepaintFlags.ScaleInfo | repaintFlags);
		}

		internal protected virtual AxisFlags Flags 
		{
			get {return AxisFlags.None;}
		}

		/// <summary>
		/// Specifies the 'AdjustScale' value
		/// </summary>
		public void AdjustScale()
		{
			axisStyles |= AxisStyles.AutoScale;
			if (minValue != Double.MaxValue)
			{
				bool swap = (minValue > maxValue) || (axisStyles & AxisStyles.Inverted) != 0;
				if (swap)
					AdornmentPainter.Swap(ref minValue, ref maxValue);
				UpdateScaleData(Ambient.ScaleInfo);
				scaleData.ClearRange(ref minValue, ref maxValue);
				if (swap)
					AdornmentPainter.Swap(ref minValue, ref maxValue);
				Repaint(repaintFlags | RepaintFlags.ScaleInfo);
			}
		}

		internal protected virtual int GetDistance(int xyDist, int point) {return xyDist;}

		internal protected virtual AttributesBase ApplyAttributes(AttributesBase attributes)
		{
			return null;
		}
		/// <summary>
		/// Specifies the 'ShouldSerializeMin' value
		/// </summary>
		[
		EditorBrowsable(EditorBrowsableState.Never)
		]
		public bool ShouldSerializeMin()
		{
			return ((axisStyles & AxisStyles.AutoScale) == 0) && 
				(minValue != Double.MaxValue);
		}
		/// <summary>
		/// Specifies the 'ShouldSerializeMax' value
		/// </summary>
		[
		EditorBrowsable(EditorBrowsableState.Never)
		]
		public bool ShouldSerializeMax()
		{
			return ((axisStyles & AxisStyles.AutoScale) == 0) && 
				(maxValue != Double.MinValue);
		}
		/// <summary>
		/// Specifies the 'ShouldSerializePosition' value
		/// </summary>
		[
		EditorBrowsable(EditorBrowsableState.Never)
		]
		public bool ShouldSerializePosition()
		{
			return (IsPrimary() == ((position == AxisPosition.Near) ? false : true));
		}

		private enum LabelLayoutMode
		{
			Level0 = 0,
			Level1 = 1,
			Level2 = 2,
			Level3 = 3,
			Level4 = 4
		}
	}

	/// <summary>
	/// Specifies the type of AxisX for the Chart.
	/// </summary>
	[
	TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))
	]
	public class AxisX : Axis
	{
		/// <summary>Construct a new AxisX.</summary>
		public AxisX() : this(false)
		{
		}
		internal AxisX(bool isPrivate) : base(false, isPrivate)
		{
		}

		///<summary>
		/// Provides a string description of this element.
		/// </summary>
		public override string ToString()
		{
			if (Index == 0)
				return "Main X Axis";
			else if (Index == 1)
				return "Secondary X Axis";
			else
				return String.Format(System.Globalization.CultureInfo.InvariantCulture, "X Axis #{0}", Index+1);
		}
	}
	/// <summary>
	/// Specifies the type of AxisY for the Chart.
	/// </summary>
	[
	TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))
	]
	public class AxisY : Axis
	{
		private Pane pane;
		internal AxisY(bool isPrivate) : base(true, isPrivate)
		{
		}
		/// <summary>Construct a new AxisY.</summary>
		public AxisY() : this(false)
		{
		}

		/// <summary>Construct a new AxisY with a particular index.</summary>
		public AxisY(int index) : this(false)
		{
			((IRequiresIndex)this).SetIndex( index );
		}

		
		/// <summary>
		/// Specifies the 'Pane' value - is a member 'pane'
		/// </summary>
		[
		System.ComponentModel.Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public Pane Pane { get { return pane; } }

		internal void SetPane( Pane p ) { pane = p; }

		internal override Pane GetPane()
		{
			return pane;
		}		

		///<summary>
		/// Provides a string description of this element.
		/// </summary>
		public override string ToString()
		{
			if (Index == 0)
				return "Main Y Axis";
			else if (Index == 1)
				return "Secondary Y Axis";
			else
				return String.Format(System.Globalization.CultureInfo.InvariantCulture, "Y Axis #{0}", Index+1);
		}
	}

	#region AxisCollection
	/// <summary>
	/// Specifies the type of collection of Axes.
	/// </summary>
	public abstract class AxisCollection : RequiresAmbientCollection, IListPersist
	{
		/// <summary>Creates the main axis of the collection.</summary>
		protected abstract Axis NewMainAxis();

		internal AxisCollection(IAmbient ambient)
				:base(ambient, true, RepaintFlags.RepaintGrid | RepaintFlags.RepaintGridBrushes | RepaintFlags.RepaintGridPen | RepaintFlags.RepaintGridShadow | RepaintFlags.ScaleInfo | RepaintFlags.RepaintAxis)
		{
			Axis first = NewMainAxis();
			Add(first);
		}

		int IListPersist.GetIndexes(out string[] names)
		{
			names = new string[] { "index" };
			return 1;
		}

		void IListPersist.SetItem(int[] indexes, object axis)
		{
			Add((Axis)axis);
		}

		void IListPersist.EnumeratedItemToIndex(object item, out int[] indexes, out object next)
		{
			indexes = new int[1];
			next = item;
			if (item != null)
				indexes[0] = ((Axis)item).Index;
		}

		object IListPersist.ItemFromIndex(int[] indexes)
		{
			int i = indexes[0];
			if (i >= Count)
				base.Add( NewItem() );
			return this[i];
		}

		/// <summary>Paints the axes into the specified Graphics object.</summary>
		/// <param name="info">Scale information.</param>
		/// <param name="g"><b>Graphics</b> object to use for drawing on-the-fly.</param>
		/// <param name="flags">Re-paint flags that were set by previous calls.</param>
		/// <param name="bounds">Unprocessed bounds rectangle specifying the available space.</param>
		internal void PaintAxes(ScaleInfoBase info, IGraphicsEx g, RepaintFlags flags, ref Rectangle bounds)
		{
			Rectangle rc = bounds;
			foreach (Axis axis in this)
				axis.PaintAxis(info, g, ref rc, flags);
			AdornmentPainter.CalcInnerRect(out bounds, ref rc);
		}

		internal AxisPaint GetAxisPaint(SeriesMarkPainter settings, Rectangle[] bounds, AxisPaint flags)
		{
			AxisPaint bounds2 = AxisPaint.None;
			RepaintFlags flags2 = RepaintFlags.None;
			foreach (Axis axis in this)
			{
				AxisSection section;
				bounds2 |= axis.PaintAxis(settings, bounds, ref flags2, flags, out section);
			}
			return bounds2;
		}

		internal void InitializeAxes(SeriesMarkPainter settings)
		{
			foreach (Axis axis in this)
				axis.PaintSections(settings);
		}

		internal IUIObject HitTestAxis(SeriesMarkPainter settings, Rectangle[] bounds, int mx, int my, bool forReal)
		{
			IUIObject cur = null, ret = null;
			RepaintFlags flags = RepaintFlags.None;
			foreach (Axis axis in this)
			{
				if ((cur = axis.HitTest(settings, mx, my, bounds, ref flags, forReal)) != null)
					ret = cur;
			}
			return ret;
		}

		/// <summary> Adds an axis to the collection </summary>
		/// <param name="axis">The axis to add</param>
		protected void Add(Axis axis)
		{
			if (axis.Index != 0)
				base.Add(axis);
			else
				this[0] = axis;
		}

		/// <summary>Removes an axis at the specified index.</summary>
		public override void RemoveAt(int index)
		{
			if (index != 0)
				base.RemoveAt(index);
		}

		/// <summary> Clears the collection </summary>
		public override void Clear()
		{
			object mainAxis = this[0];		// Hold onto main axis
			base.Clear();			// called base to avoid index 0 removal check
			base.Add( mainAxis );
		}

		internal void ReplaceAt(int index, Axis axis)
		{
			if (index >= Count)
				throw new System.ArgumentOutOfRangeException("index");
			else if (axis == null)
				throw new System.ArgumentNullException();
			Axis old = (Axis) this[index];

			this[index] = axis;
			axis.Position = old.Position;
			Ambient.ReplaceAxis(old, axis);
		}
	}
	#endregion
}
