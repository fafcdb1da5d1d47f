using System;
using System.ComponentModel;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Represents the range of values for a conditional attributes set.
	/// </summary>

	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Condition : MarshalByRefObject, IPersistable {
		private double _from;
		private double _to;
		private bool _fromOpen;
		private bool _toOpen;
		private bool _inverse;
		private bool _active;
		private DataElement _dataElement;

		internal IInvalidatable owner;

		///<overloads>Constructs a new instance of the <see cref="Condition"/> object.</overloads>
		/// <summary>
		/// Constructs a new instance of the <see cref="Condition"/> class.
		/// </summary>
		public Condition() : this(double.NegativeInfinity, double.PositiveInfinity) {
		}
		internal Condition(double from, double to) {
			_from = from;
			_to = to;
			_active = true;
			_dataElement = DataElement.YValue;
		}
		internal Condition(IInvalidatable owner) : this() {
			this.owner = owner;
		}

		void IPersistable.Serialize(bool saving, IPersistBase sb) {
			sb.Serialize("From", ref _from, double.NegativeInfinity);
			sb.Serialize("To", ref _to, double.PositiveInfinity);
			sb.Serialize("FromOpen", ref _fromOpen, false);
			sb.Serialize("ToOpen", ref _toOpen, false);
			sb.Serialize("Inverse", ref _inverse, false);
			sb.Serialize("Active", ref _active, true);
			_dataElement = (DataElement)sb.Serialize("DataElement", _dataElement, DataElement.YValue);
		}

		/// <summary>
		/// Provides the textual description for an object as a required designer encoding.
		/// </summary>
		/// <returns>Type name.</returns>
		public override string ToString() {
			return "Condition";
		}

		/// <summary>
		/// Defines the condition beginning. The corresponding data element
		/// defined by DataElement must be greater or equal (or greater if
		/// FromOpen is set) than the value specified.
		/// </summary>
		[DefaultValue(double.NegativeInfinity)]
		[EldevexDescription("Condition.From")]
		[NotifyParentProperty(true)]
		public double From {
			get {
				return _from;
			}
			set {
				_from = value;
				Changed();
			}
		}

		/// <summary>
		/// Indicates whether the condition has an open lower boundary
		/// or a closed one. Data values equal to the From property
		/// would pass the condition test if FromOpen was false.
		/// </summary>
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		[EldevexDescription("Condition.FromOpen")]
		public bool FromOpen {
			get {
				return _fromOpen;
			}
			set {
				_fromOpen = value;
				Changed();
			}
		}

		/// <summary>
		/// Defines the condition end. The corresponding data element
		/// defined by DataElement must be less or equal (or just less,
		/// if ToOpen is set) than the value specified.
		/// </summary>
		[NotifyParentProperty(true)]
		[EldevexDescription("Condition.To")]
		[DefaultValue(double.PositiveInfinity)]
		public double To {
			get {
				return _to;
			}
			set {
				_to = value;
				Changed();
			}
		}

		/// <summary>
		/// Indicates whether the condition has an open upper boundary
		/// or a closed one.. Data values equal to the To property
		/// would pass the condition test if ToOpen was false.
		/// </summary>
		[EldevexDescription("Condition.ToOpen")]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool ToOpen {
			get {
				return _toOpen;
			}
			set {
				_toOpen = value;
				Changed();
			}
		}

		/// <summary>
		/// Specifies whether the condition should be inverted (the result of
		/// the condition logical expression is negated).
		/// </summary>
		[DefaultValue(false)]
		[EldevexDescription("Condition.Inverse")]
		[NotifyParentProperty(true)]
		public bool Inverse {
			get {
				return _inverse;
			}
			set {
				_inverse = value;
				Changed();
			}
		}

		/// <summary>
		/// Indicates whether the condition is currently enabled.
		/// </summary>
		[NotifyParentProperty(true)]
		[EldevexDescription("Condition.Active")]
		[DefaultValue(true)]
		public bool Active {
			get {
				return _active;
			}
			set {
				_active = value;
				Changed();
			}
		}

		/// <summary>
		/// Specifies which data array the condition tests.
		/// </summary>
		[NotifyParentProperty(true)]
		[EldevexDescription("Condition.DataElement")]
		[DefaultValue(DataElement.YValue)]
		public DataElement DataElement {
			get {
				return _dataElement;
			}
			set {
				_dataElement = value;
				Changed();
			}
		}

		/// <summary>
		/// Tests value against the condition specified.
		/// </summary>
		/// <param name="value">Value to test</param>
		/// <returns>true if value matches the condition, false otherwise</returns>
		public bool Evaluate(double value) {
			bool b = value >= _from;
			if(_fromOpen) {
				b = value > _from;
			}
			bool inRange = value <= _to;
			if(_toOpen) {
				inRange = value < _to;
			}
			if(_inverse) {
				if(!b) {
					return true;
				}
				return !inRange;
			}
			if(b) {
				return inRange;
			}
			return false;
		}

		private void Changed() {
			if(owner != null) {
				owner.Invalidate();
			}
		}

		internal bool MatchesData(IData data, int seriesIndex, int pointIndex) {
			if(!_active) {
				return false;
			}
			double value = double.NaN;
			IDataArray arr;
			switch(_dataElement) {
				case DataElement.YValue:
					arr = data.Y;
					break;
				case DataElement.XValue:
					arr = data.X;
					value = pointIndex + 1;
					break;
				case DataElement.IniValue:
				default:
					arr = data.YFrom;
					break;
			}
			if(arr.HasData) {
				return Evaluate(arr[seriesIndex, pointIndex]);
			}
			if(double.IsNaN(value)) {
				return false;
			}
			return Evaluate(value);
		}
	}
}
