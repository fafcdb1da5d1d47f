namespace DravoTec.WinForms
{
    using System;
    using DravoTec.WinForms.Internal;
    using System.Drawing;

    /// <summary>
    /// A collection which maintains strings, one for each data point in a series.
    /// </summary>
    public sealed class LabelCollection : LabelAwareCollection, IRequiresAmbient, ILabelCollection
    {
        bool useData;
        /// <summary>
        /// Constructs a LabelCollection.
        /// </summary>
        public LabelCollection() : this(null)
        {
        }
        /// <summary>
        /// Constructs a LabelCollection, backed by an ambient.
        /// </summary>
        /// <param name="ambient">An IAmbient object which defines an environment for elements such as colors and fonts.</param>
        internal LabelCollection(IAmbient ambient) : base(ambient, false, (RepaintFlags) 1052719)
        {
        }
        void IRequiresAmbient.SetAmbient(IAmbient ambient)
        {
            this.Ambient = ambient;
            ambient.ReloadLegendBox();
        }
        /// <summary>
        /// Returns a new empty string.
        /// </summary>
        protected override object NewItem()
        {
            return string.Empty;
        }
        /// <summary>
        /// Gets or Sets a value indicating whether to use the underlying data for supplying labels.
        /// </summary>
        internal bool UseData
        {
            get
            {
                return this.useData;
            }
            set
            {
                this.useData = value;
            }
        }
        void EnsureCount(int index)
        {
            int required;
            required = index + 1;
            int count = base.Count;
            while (count < required)
            {
                this.Add(string.Empty);
                count++;
            }
        }
        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        /// <returns>The element at the specified index.</returns>
        /// <param name="index">The zero-based index of the element to get or set.</param>
        public string this[int index]
        {
            get
            {
                if ((index >= 0) && (index < base.Count))
                {
                    if ((this.Ambient != null) && this.useData)
                    {
                        index = this.Ambient.ScaleInfo.m_data.GetPointIndex(index);
                    }
                    return (string) base[index];
                }
                return string.Empty;
            }
            set
            {
                if (index >= 0)
                {
                    if (this.useData && (this.Ambient != null))
                    {
                        IData data = this.Ambient.ScaleInfo.m_data;
                        index = data.GetPointIndexFromOffset(index);
                    }
                }
                else
                {
                    index = -(index + 1);
                    if (this.useData && (this.Ambient != null))
                    {
                        index = this.Ambient.ScaleInfo.m_data.GetPointIndex(index);
                    }
                }
                this.EnsureCount(index);
                this.UpdateText(index, value);
                base[index] = value;
            }
        }
        string ILabelCollection.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = value;
            }
        }
        void ILabelCollection.Clear()
        {
            base.ClearCount();
            base.Clear();
        }
        /// <summary>
        /// Performs an item validation before the item is added to the collection.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="index"></param>
        protected override void PrepareItemBeforeAdding(object item, int index)
        {
        }
        /// <summary>
        /// Adds a string to the collection.
        /// </summary>
        /// <param name="item"></param>
        public void Add(string item)
        { 
            base.Add(item);
        }
        /// <summary>
        /// Adds an array of strings to the collection.
        /// </summary>
        /// <param name="items"></param>
        public void AddRange(string[] items)
        {
            base.AddRange(items);
        }
        /// <summary>
        /// Inserts a string at the specified index.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        public void Insert(int index, string item)
        {
            base.Insert(index, item);
        }
        /// <summary>
        /// Copies the entire collection to another array starting at the specified index.
        /// </summary>
        /// <param name="items"></param>
        /// <param name="index"></param>
        public void CopyTo(string[] items, int index)
        {
            base.CopyTo(items, index);
        }
    }

    // NULL implementation of the ILabelCollection
    internal sealed class EmptyLabelCollection : ILabelCollection
    {
        int ILabelCollection.Count
        { 
            get
            { 
            	return 0; 
            }
        }
        int ILabelCollection.CountNotEmpty
        { 
            get
            { 
            	return 0; 
            }
        }
        Size ILabelCollection.GetTextExtent(IGraphicsEx graphics, Font font, bool option, out bool changed)
        {
            changed = false;
            return System.Drawing.Size.Empty;
        }
        private static ILabelCollection instance;
        internal static ILabelCollection GetInstance()
        {
            if (instance == null)
            {
                instance = new EmptyLabelCollection();
            }
            return instance;
        }
        bool ILabelCollection.IsEmpty
        {
            get
            { 
            	return true; 
            }
        }
        string ILabelCollection.this[int index]
        {
            get
            { 
            	return string.Empty; 
            }
            set
            { 
            }
        }
        void ILabelCollection.Clear()
        { 
        }
    }
}
