using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Class that implements a strongly typed collection for <see cref="AxisY">AxisY</see> items.
	/// </summary>
	public sealed class AxisYCollection : AxisCollection, IRequiresAmbient
	{
		private Pane pcOwner;

		internal AxisYCollection(DravoTec.WinForms.Internal.IAmbient ambient, Pane pcOwner) : base(ambient)
		{
			this.pcOwner = pcOwner;
			// Any item added while the base constructor ran saw a null pcOwner, since the field is
			// assigned only after it. This loop gives those items the real pane.
			foreach (AxisY axisy in this)
				axisy.SetPane(this.pcOwner);
		}

		/// <summary>
		/// This re-implements the interface so that each axis gets its pane again after the base
		/// pushes the new ambient to every item.
		/// </summary>
		void IRequiresAmbient.SetAmbient(DravoTec.WinForms.Internal.IAmbient ambient)
		{
			base.SetAmbient(ambient);
			foreach (AxisY axisY in this)
				axisY.SetPane(pcOwner);
		}

		/// <summary>
		/// Gets/Sets individual <see cref="AxisY">AxisY</see> objects.
		/// </summary>
		/// <param name="index">An integer indicating the item's position in the collection.</param>
		public new AxisY this[int index]
		{
			get { return (AxisY)base[index]; }
			set { ReplaceAt(index, value); }
		}

		/// <summary>
		/// Creates and returns a new <see cref="AxisY">AxisY</see> instance.
		/// </summary>
		/// <returns>A new <see cref="AxisY">AxisY</see> instance.</returns>
		override protected object NewItem()
		{
			return new AxisY();
		}

		/// <internalonly/>
		override protected Axis NewMainAxis() 
		{
			return new AxisY(true);
		}

		override protected void PrepareItemBeforeAdding(object item, int index)
		{
			((AxisY)item).SetPane(pcOwner);
			base.PrepareItemBeforeAdding(item, index);
		}

		/// <summary>
		/// This method adds an array of <see cref="AxisY">AxisY</see> objects to the collection.
		/// </summary>
		/// <param name="items">An array of <see cref="AxisY">AxisY</see> objects.</param>
		public void AddRange(AxisY[] items)
		{
			int count = items.Length;
			for (int loop = 0; loop < count; loop++) 
			{
				AxisY element = items[loop];
				Add(element);
			}
		}

		/// <summary>
		/// This method adds an <see cref="AxisY">AxisY</see> object to the collection.
		/// </summary>
		/// <param name="item">An <see cref="AxisY">AxisY</see> object.</param>
		public void Add(AxisY item)
		{
			base.Add(item);
		}

		/// <summary>
		/// This method insert an <see cref="AxisY">AxisY</see> object at a specified location in the collection.
		/// </summary>
		/// <param name="index">An integer defining the location in the collection where the object is to be added.</param>
		/// <param name="item">An <see cref="AxisY">AxisY</see> object.</param>
		public void Insert(int index, AxisY item)
		{
			// Index 0 is moved to 1, as in AxisXCollection. The base Insert already repaints with
			// the collection's flags.
			if (index == 0)
				index = 1;
			base.Insert(index, item);
		}

		public void CopyTo(AxisY[] items, int item)
		{
			base.CopyTo(items, item);
		}

		/// <summary>
		/// Removes the specified <see cref="AxisY">AxisY</see> object from the collection.
		/// </summary>
		/// <param name="item">The <see cref="AxisY">AxisY</see> object to remove.</param>
		public void Remove(AxisY item)
		{
			if (item.Index != 0)
				base.Remove(item);
		}
	}
}
