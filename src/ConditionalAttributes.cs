using System;
using System.ComponentModel;
using System.Drawing;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Represents a set of PointAttributes active in a range of data values, which overrides the
	/// main set of attributes within this range.
	/// </summary>
    /// <seealso cref="Condition"/>
	[TypeConverter(typeof(InstanceDescriptorConverter))]
	public class ConditionalAttributes : PointAttributes, IPersistable, IInvalidatable, ILegendItem, IRequiresIndex, ICollectionOwner {

		ConditionalAttributesCollection2 _owner;
		int _serId;
		int _index;

		Condition _cond;

		///<overloads>Constructs a new instance of the <see cref="ConditionalAttributes"/> object.</overloads>
		/// <summary>
		/// Constructs a new instance of the <see cref="ConditionalAttributes"/> class.
		/// </summary>
		public ConditionalAttributes() {
			_serId = -1;
		}

		/// <summary>
		/// Constructs a new instance of the <see cref="ConditionalAttributes"/> class
		/// with the specified value range and color.
		/// </summary>
		public ConditionalAttributes(double from, double to, Color color) : this() {
			_cond = new Condition(from, to);
			Color = color;
		}

		void IPersistable.Serialize(bool saving, IPersistBase sb) {
			SerializeAttributes(saving, sb);
			sb.Serialize("Series", ref _serId, -1);
			_cond = (Condition)sb.Serialize("Condition", _cond, "Condition", ObjFlags.Nothing);
			if(!saving && _cond != null) {
				_cond.owner = this;
			}
		}

		void ICollectionOwner.SetCollection(ConditionalAttributesCollection2 owner) {
			_owner = owner;
		}

		void IInvalidatable.Invalidate() {
			if(Ambient != null && Ambient.DesignMode) {
				Recalculate();
			}
			base.Dirty(RepaintFlags.Data);
		}

		PointAttributes ILegendItem.Attributes { get { return this; } }

		void IRequiresIndex.SetIndex(int index) {
			_index = index;
		}

		private void Recalculate() {
			if(_owner != null) {
				((ConditionalAttributesCollection)_owner).Recalculate();
			}
		}

		/// <summary>
		/// Sets a specific attribute stored within the object.
		/// </summary>
		/// <param name="attributeCode">An <see cref="AttributeCode"/> value representing
		/// an attribute to set.</param>
		/// <param name="attributeValue">The new value of the attribute.</param>
		/// <returns>The result of setting the attribute on the base attributes.</returns>
		protected internal override bool SetAttribute(AttributeCode attributeCode, object attributeValue) {
			if(attributeCode == AttributeCode.Text && _owner != null) {
				_owner.UpdateText(_index, (string)attributeValue);
			}
			return base.SetAttribute(attributeCode, attributeValue);
		}

		internal bool MatchesData(IData data, int serId, int pointIndex) {
			if(_cond != null && (_serId == -1 || _serId == serId)) {
				if(_cond.MatchesData(data, serId, pointIndex)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Gets the condition that can be tested for every point of every series.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[EldevexDescription("ConditionalAttributes.Condition")]
		public Condition Condition {
			get {
				if(_cond == null) {
					_cond = new Condition(this);
				}
				return _cond;
			}
		}

		/// <summary>
		/// Specifies whether the attributes apply to a specific series or to all series.
		/// </summary>
		[TypeConverter(typeof(SeriesIndexConverter))]
		[DefaultValue(-1)]
		[EldevexDescription("ConditionalAttributes.Series")]
		[NotifyParentProperty(true)]
		public int Series {
			get {
				return _serId;
			}
			set {
				_serId = value;
                base.Series = value;
                Recalculate();
			}
		}

		/// <summary>
		/// Provides the textual description for an object as a required designer encoding.
		/// </summary>
		/// <returns>Type name and object name.</returns>
		public override string ToString() {
			return Text;
		}
	}
}
