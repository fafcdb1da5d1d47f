using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// A collection of CustomLegendItem objects.
	/// </summary>
	public sealed class CustomLegendItemCollection : PointAttributesAwareCollection, ILegendItemCollection
	{
		/// <summary>
		/// Creates a new <see cref="CustomLegendItemCollection"/>.
		/// </summary>
		public CustomLegendItemCollection() : this(null)
		{
		}

		internal CustomLegendItemCollection(IAmbient ambient) :
			base(ambient, RepaintFlags.CustomLegendItems | RepaintFlags.Layout)
		{
		}

		bool ILegendItemCollection.DrawLine(PaintMarkBase paintMark)
		{
			CustomLegendItem item = this[paintMark.m_currentSeries];
			if (item == null)
				return false;
			return item.ShowLine;
		}

		/// <summary>
		/// Gets the CustomLegendItem at the specified index.
		/// </summary>
		public new CustomLegendItem this[int index]
		{
			get	{return (CustomLegendItem)base[index];}
		}

		/// <summary>
		/// Returns a new CustomLegendItem for the collection.
		/// </summary>
		/// <returns>The new CustomLegendItem.</returns>
		protected override object NewItem()
		{
			return new CustomLegendItem(Ambient);
		}

		/// <summary>
		/// Copies a section of the collection to the specified array.
		/// </summary>
		/// <param name="items">Copy destination, cannot be null.</param>
		/// <param name="index">Zero-based index in items values are copied to. Must be greater than or equal to zero.</param>
		public void CopyTo(CustomLegendItem[] items, int index)
		{
			base.CopyTo(items, index);
		}

		/// <summary>
		/// Adds a CustomLegendItem to the collection.
		/// </summary>
		/// <param name="item">The CustomLegendItem object to add to the collection.</param>
		public void Add(CustomLegendItem item)
		{
			base.Add(item);
		}

		/// <summary>
		/// Inserts a CustomLegendItem in the collection at the specified position.
		/// </summary>
		/// <param name="index">The zero-based index of the CustomLegendItem.</param>
		/// <param name="item">The CustomLegendItem to insert.</param>
		public void Insert(int index, CustomLegendItem item)
		{
			base.Insert(index, item);
		}

		/// <summary>
		/// Returns the index of the specified CustomLegendItem in the collection.
		/// </summary>
		/// <param name="item">The CustomLegendItem to locate in the collection.</param>
		/// <returns>The index of the specified object.</returns>
		public int IndexOf(CustomLegendItem item)
		{
			return base.IndexOf(item);
		}

		/// <summary>
		/// Determines whether the specified CustomLegendItem is in the collection.
		/// </summary>
		/// <param name="item">The CustomLegendItem to locate in the collection.</param>
		/// <returns>True if the item was found, otherwise false.</returns>
		public bool Contains(CustomLegendItem item)
		{
			return base.Contains(item);
		}

		/// <summary>
		/// Removes the specified CustomLegendItem from the collection.
		/// </summary>
		/// <param name="item">The CustomLegendItem to remove.</param>
		public void Remove(CustomLegendItem item)
		{
			base.Remove(item);
		}
	}

	/// <summary>
	/// Used to link Series to specific legend item appearance.
	/// </summary>
	public sealed class CustomLegendItem : MarshalByRefObject, IRequiresAmbient, IRequiresIndex, IPersistable, IDisposable, ILegendItem, ICollectionOwner
	{
		#region Fields and Properties

		private const HatchStyle NoPattern = (HatchStyle)(-1);

		private ConditionalAttributesCollection2 owner;
		private PointAttributes attributes;
		private int index;
		private bool showLine;

		/// <summary>
		/// Internal accessor for attributes.
		/// </summary>
		PointAttributes ILegendItem.Attributes	{get {return attributes;}}

		private void UpdateVisuals()
		{
			attributes.InternalModified(RepaintFlags.Paint | RepaintFlags.Layout);
		}

		/// <summary>
		/// Sets/Retrieves the Color property.
		/// </summary>
		public Color Color
		{
			get	{return attributes.Color;}
			set	{attributes.Color = value;}
		}

		/// <summary>
		/// Sets/Retrieves the MarkerShape property.
		/// </summary>
		public MarkerShape MarkerShape
		{
			get	{return attributes.MarkerShape;}
			set	{attributes.MarkerShape = value;}
		}

		/// <summary>
		/// Sets/Retrieves the Border property.
		/// </summary>
		public BorderAttributes Border
		{
			get	{return attributes.Border;}
		}

		/// <summary>
		/// Sets/Retrieves the Text property.
		/// </summary>
		public string Text
		{
			get	{return attributes.Text;}
			set
			{
				if (owner != null)
					owner.UpdateText(index, value);
				attributes.Text = value;
			}
		}
		
		/// <summary>
		/// Sets/Retrieves the Picture property.
		/// </summary>
		public Image Picture
		{
			get	{return attributes.Picture;}
			set	
			{
				attributes.Picture = value;
				attributes.MarkerShape = MarkerShape.Picture;
			}
		}

		/// <summary>
		/// Sets/Retrieves the AlternateColor property.
		/// </summary>
		public Color AlternateColor
		{
			get	{return attributes.AlternateColor;}
			set	{attributes.AlternateColor = value;}
		}

		/// <summary>
		/// Sets/Retrieves the Pattern property.
		/// </summary>
		public HatchStyle Pattern
		{
			get	{return attributes.Pattern;}
			set
			{
				attributes.Pattern = value;
				attributes.FillMode = value == NoPattern ? FillMode.Solid : FillMode.Pattern;
			}
		}

		/// <summary>
		/// Retrieves the Link property.
		/// </summary>
		public Link Link
		{
			get {return attributes.Link;}
		}

		/// <summary>
		/// Sets/Gets wheter the Symbol should draw a line across it at the center height.
		/// </summary>
		public bool ShowLine
		{
			get	{return showLine;}
			set
			{
				showLine = value;
				UpdateVisuals();
			}
		}

		/// <summary>
		/// The PointAttributes object.
		/// </summary>
		public PointAttributes Attributes
		{
			get {return attributes;}
			set 
			{
				attributes = value;
				UpdateVisuals();
			}
		}
		#endregion Fields and Properties

		#region Constructors

		/// <summary>
		/// Create a new CustomLegendItem object.
		/// </summary>
		public CustomLegendItem() : this(null) {}

		internal CustomLegendItem(IAmbient ambient)
		{
			attributes = new PointAttributes(ambient);
		}
		#endregion Constructors

		#region Owner methods

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			AmbientUtils.SetAmbient(attributes, ambient);
		}

		void IRequiresIndex.SetIndex(int index)
		{
			this.index = index;
		}

		void ICollectionOwner.SetCollection(ConditionalAttributesCollection2 owner)
		{
			this.owner = owner;
		}

		#endregion Owner methods

		#region IPersistable methods

		void IPersistable.Serialize(bool storing, IPersistBase persister)
		{
			((IPersistable)attributes).Serialize(storing, persister);
			if (persister.FileVersion >= 7)
				persister.Serialize("ShowLine", ref showLine, false);
		}

		#endregion IPersistable methods

		#region Cleanup Code

		void IDisposable.Dispose()
		{
			((IDisposable)attributes).Dispose();
		}

		#endregion Cleanup Code
	}
}
