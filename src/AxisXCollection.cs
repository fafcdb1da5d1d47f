namespace DravoTec.WinForms
{
	/// <summary>
	/// Class that implements a strongly typed collection for <see cref="AxisX">AxisX</see> items.
	/// </summary>
	public sealed class AxisXCollection : AxisCollection
	{
		internal AxisXCollection(DravoTec.WinForms.Internal.IAmbient ambient)
			: base(ambient)
		{
		}

		/// <summary>
		/// Gets/Sets individual <see cref="AxisX">AxisX</see> objects.
		/// </summary>
		/// <param name="index">An integer indicating the item's position in the collection.</param>
		public new AxisX this[int index]
		{
			get { return (AxisX)base[index]; }
			set { ReplaceAt(index, value); }
		}

		/// <summary>
		/// Creates and returns a new <see cref="AxisX">AxisX</see> instance.
		/// </summary>
		/// <returns>A new <see cref="AxisX">AxisX</see> instance.</returns>
		override protected object NewItem()
		{
			return new AxisX();
		}

		/// <internalonly/>
		override protected Axis NewMainAxis() 
		{
			return new AxisX(true);
		}

		/// <summary>
		/// Every axis is laid out with the same xPos and yPos, passing zero for the last two
		/// arguments.
		/// </summary>
		internal void CalcXRange(Internal.ScaleInfoBase scaleInfo, Internal.IGraphicsEx graphics, int xPos, int yPos)
		{
			foreach (Axis xAxis in this)
				xAxis.LayoutAxis(scaleInfo, graphics, xPos, yPos, 0, 0);
		}

		/// <summary>
		/// This method adds an array of <see cref="AxisX">AxisX</see> objects to the collection.
		/// </summary>
		/// <param name="items">An array of <see cref="AxisX">AxisX</see> objects.</param>
		public void AddRange(AxisX[] items)
		{
			int count = items.Length;
			for (int loop = 0; loop < count; loop++) 
			{
				AxisX element = items[loop];
				Add(element);
			}
		}

		/// <summary>
		/// This method adds an <see cref="AxisX">AxisX</see> object to the collection.
		/// </summary>
		/// <param name="item">An <see cref="AxisX">AxisX</see> object.</param>
		public void Add(AxisX item)
		{
			base.Add(item);
		}

		/// <summary>
		/// This method insert an <see cref="AxisX">AxisX</see> object at a specified location in the collection.
		/// </summary>
		/// <param name="index">An integer defining the location in the collection where the object is to be added.</param>
		/// <param name="item">An <see cref="AxisX">AxisX</see> object.</param>
		public void Insert(int index, AxisX item)
		{
			// Position 0 never receives an inserted axis. An index of 0 is moved to 1, so the item
			// already first stays first.
			if (index == 0)
				index = 1;
			base.Insert(index, item);
			// This also asks for the ambient's full repaint through IAmbientDisplay, on top of the
			// flagged repaint done inside base Insert.
			Repaint();
		}

		public void CopyTo(AxisX[] items, int item)
		{
			base.CopyTo(items, item);
		}

		/// <summary>
		/// Removes the specified <see cref="AxisX">AxisX</see> object from the collection.
		/// </summary>
		/// <param name="item">The <see cref="AxisX">AxisX</see> object to remove.</param>
		public void Remove(AxisX item)
		{
			// The axis at position 0 is never removed, and the call returns silently. A null item
			// throws NullReferenceException.
			if (item.Index != 0)
				base.Remove(item);
		}
	}
}
