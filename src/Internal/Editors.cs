using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Collections.Generic;
using System.Globalization;

namespace DravoTec.WinForms.Internal {

	#region AxisSelectionConverter

	/// <summary>
	/// Provides a custom <see cref="TypeConverter"/> for <see cref="Axis"/> instances.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AxisSelectionConverter : System.ComponentModel.ReferenceConverter {
		/// <summary>
		/// Initializes a new instance of the <see cref="AxisSelectionConverter"/> class using
		/// the specified type as the data type for this reference converter.
		/// </summary>
		/// <param name="type">A <see cref="Type"/> that represents the
		/// type of the reference object to convert.</param>
		public AxisSelectionConverter(Type type) : base(type) { }

		/// <summary>
		/// Gets a value indicating whether this converter can
		/// convert an instance of a type to the given destination type
		/// using the context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format
		/// context.</param>
		/// <param name="destinationType">A <see cref="Type"/> that represents the type you wish
		/// to convert to.</param>
		/// <returns><c>true</c> if this converter can perform the conversion; otherwise, <c>false</c>.</returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType) {

			if (destinationType == typeof(string)) {
				return true;
			}
			else if (destinationType == typeof(InstanceDescriptor)) {
				return true;
			}
			else {
				return base.CanConvertTo(context, destinationType);
			}
		}

		/// <summary>
		/// Converts the given value object to the specified destination type using the context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
		/// <param name="value">The <see cref="object"/> to convert.</param>
		/// <param name="destinationType">The <see cref="Type"/> to convert the value parameter to.</param>
		/// <returns>Returns the converted value.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {

			if (destinationType == typeof(string)) {
				return value.ToString();
			}
			else if (destinationType == typeof(InstanceDescriptor)) {
				Type t = value.GetType();
				ConstructorInfo ci = t.GetConstructor(new Type[] { typeof(int) });
				InstanceDescriptor idesc = new InstanceDescriptor(ci, new object[] { ((Axis)value).Index });
				return idesc;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Gets a value indicating whether this converter can convert an instance of a type from the specified context,
		/// using the specified context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context</param>
		/// <param name="sourceType">A <see cref="Type"/> that represents the type you wish to convert from.</param>
		/// <returns><c>true</c> if this converter can perform the conversion; otherwise <c>false</c>.</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType) {
			if (sourceType == typeof(string)) {
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Converts the given value object to the specified object using the context and current culture.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
		/// <param name="value">The <see cref="object"/> to convert.</param>
		/// <returns>The converted <see cref="object"/> or a null reference, if the context is a null reference.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
			string s = value as string;
			if (s != null) {
				if (context != null) {
					SeriesAttributes attrs = (SeriesAttributes)context.Instance;
					Chart chart = (Chart)attrs.Ambient;
					if (s.StartsWith("Main")) {
						return attrs.Pane.AxisY;
					} else {
						return chart.AxisY2;
					}
				} else {
					AxisY yAxis = new AxisY();
					((IRequiresIndex)yAxis).SetIndex(s.StartsWith("Main") ? 0 : 1);
					return yAxis;
				}
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Gets a collection of standard values for the data type this validator is designed for.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format
		/// context.</param>
		/// <returns>
		/// A <see cref="StandardValuesCollection"/> that holds a standard set of valid values,
		/// or a null reference (<b>Nothing</b> in Visual Basic) if the data type does not support a standard
		/// set of values.
		/// </returns>
		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
			SeriesAttributes attrs = (SeriesAttributes)context.Instance;
			Chart chart = (Chart)attrs.Ambient;
			ICollection retval = null;
			if (attrs.Pane.Index != 0) {
				retval = new AxisY[] { attrs.Pane.AxisY };
			} else {
				retval = new AxisY[] { chart.AxisY, chart.AxisY2 };
			}
			return new StandardValuesCollection(retval);
		}

		/// <summary>
		/// Gets a value indicating whether the collection of standard values returned from
		/// <see cref="GetStandardValues"/> is an exclusive list.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that specifies the context.</param>
		/// <returns><c>true</c> if the collection is an exclusive list; otherwise, <c>false</c>.</returns>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
			return true;
		}
	}
	#endregion

	#region PanesSelectionConverter

	/// <summary>
	/// Provides a custom <see cref="TypeConverter"/> for <see cref="Pane"/> instances.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class PanesSelectionConverter : System.ComponentModel.ReferenceConverter {
		/// <summary>
		/// Initializes a new instance of the <see cref="PanesSelectionConverter"/> class using
		/// the specified type as the data type for this reference converter.
		/// </summary>
		/// <param name="type">A <see cref="Type"/> that represents the
		/// type of the reference object to convert.</param>
		public PanesSelectionConverter(Type type) : base(type) { }

		/// <summary>
		/// Gets a value indicating whether this converter can
		/// convert an instance of a type to the given destination type
		/// using the context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format
		/// context.</param>
		/// <param name="destinationType">A <see cref="Type"/> that represents the type you wish
		/// to convert to.</param>
		/// <returns><c>true</c> if this converter can perform the conversion; otherwise, <c>false</c>.</returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType) {

			if (destinationType == typeof(string)) {
				return true;
			}
			else if (destinationType == typeof(InstanceDescriptor)) {
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Converts the given value object to the specified destination type using the context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
		/// <param name="value">The <see cref="object"/> to convert.</param>
		/// <param name="destinationType">The <see cref="Type"/> to convert the value parameter to.</param>
		/// <returns>Returns the converted value.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
			if (destinationType == typeof(string)) {
				return value.ToString();
			}
			else if (destinationType == typeof(InstanceDescriptor)) {
				Type t = value.GetType();
				ConstructorInfo ci = t.GetConstructor(new Type[] { typeof(int) });
				InstanceDescriptor idesc = new InstanceDescriptor(ci, new object[] { ((Pane)value).Index });
				return idesc;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Gets a value indicating whether this converter can convert an instance of a type from the specified context,
		/// using the specified context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context</param>
		/// <param name="sourceType">A <see cref="Type"/> that represents the type you wish to convert from.</param>
		/// <returns><c>true</c> if this converter can perform the conversion; otherwise <c>false</c>.</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType) {
			if (sourceType == typeof(string)) {
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Converts the given value object to the specified object using the context and current culture.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
		/// <param name="value">The <see cref="object"/> to convert.</param>
		/// <returns>The converted <see cref="object"/> or a null reference, if the context is a null reference.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
			string s = value as string;
			if (s != null) {
				int tag;
				int index = s.IndexOf('#');
				tag = int.Parse(s.Substring(index + 1), CultureInfo.CurrentCulture);
				if (context != null) {
					Pane pane;
					SeriesAttributes attrs = (SeriesAttributes)context.Instance;
					Chart chart = (Chart)attrs.Ambient;
					pane = chart.Panes[tag - 1];
					return pane;
				} else {
					Pane pane = new Pane();
					((IRequiresIndex)pane).SetIndex(tag - 1);
					return pane;
				}
			}
			return base.ConvertFrom(context, culture, value);
		}

		/// <summary>
		/// Gets a collection of standard values for the data type this validator is designed for.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format
		/// context.</param>
		/// <returns>
		/// A <see cref="StandardValuesCollection"/> that holds a standard set of valid values,
		/// or a null reference (<b>Nothing</b> in Visual Basic) if the data type does not support a standard
		/// set of values.
		/// </returns>
		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
			SeriesAttributes attrs = (SeriesAttributes)context.Instance;
			Chart chart = (Chart)attrs.Ambient;
			return new StandardValuesCollection(chart.Panes);
		}

		/// <summary>
		/// Gets a value indicating whether the collection of standard values returned from
		/// <see cref="GetStandardValues"/> is an exclusive list.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that specifies the context.</param>
		/// <returns><c>true</c> if the collection is an exclusive list; otherwise, <c>false</c>.</returns>
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
			return true;
		}
	}
	#endregion

	#region MinMaxConverter
	/// <summary>
	/// Provides a custom <see cref="TypeConverter"/> for axis minimum and maximum values.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public sealed class MinMaxConverter : System.ComponentModel.DoubleConverter {
		/// <summary>
		/// Converts the given value object to the specified destination type using the context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
		/// <param name="value">The <see cref="object"/> to convert.</param>
		/// <param name="destinationType">The <see cref="Type"/> to convert the value parameter to.</param>
		/// <returns>Returns the converted value.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType) {
			double minMax;
			bool verifyContext;
			if (destinationType == typeof(string)) {
				if (context != null) {
					Axis axis = (Axis)context.Instance;
					verifyContext = axis.AutoScale;
					if (verifyContext) {
						return "Auto";
					}
				}
				minMax = (double)value;
				if (minMax == double.MinValue || minMax == double.MaxValue) {
					return "Auto";
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Gets a value indicating whether this converter can convert an instance of a type from the specified context,
		/// using the specified context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context</param>
		/// <param name="sourceType">A <see cref="Type"/> that represents the type you wish to convert from.</param>
		/// <returns><c>true</c> if this converter can perform the conversion; otherwise <c>false</c>.</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType) {

			if (sourceType == typeof(string)) {
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Converts the given value object to the specified object using the context and current culture.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
		/// <param name="value">The <see cref="object"/> to convert.</param>
		/// <returns>The converted <see cref="object"/> or a null reference, if the context is a null reference.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
			string s = value as string;
			if (s != null) {
				if (s == "Auto" || s.Length == 0) {
					return double.MaxValue;
				}
			}
			return base.ConvertFrom(context, culture, value);
		}
	}
	#endregion

	#region SeriesIndexConverter
	/// <summary>
	/// Provides a custom <see cref="TypeConverter"/> for series index 
	/// property in panes.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public sealed class SeriesIndexConverter : System.ComponentModel.Int32Converter {
		/// <summary>
		/// Converts the given value object to the specified destination type using the context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
		/// <param name="value">The <see cref="object"/> to convert.</param>
		/// <param name="destinationType">The <see cref="Type"/> to convert the value parameter to.</param>
		/// <returns>Returns the converted value.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType) {
			int tmp;

			if (destinationType == typeof(string)) {
				tmp = (int) value;
				if (tmp < 0) return "All";
				return tmp.ToString(culture);
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Gets a value indicating whether this converter can convert an instance of a type from the specified context,
		/// using the specified context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context</param>
		/// <param name="sourceType">A <see cref="Type"/> that represents the type you wish to convert from.</param>
		/// <returns><c>true</c> if this converter can perform the conversion; otherwise <c>false</c>.</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType) {

			if (sourceType == typeof(string)) {
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Converts the given value object to the specified object using the context and current culture.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
		/// <param name="value">The <see cref="object"/> to convert.</param>
		/// <returns>The converted <see cref="object"/> or a null reference, if the context is a null reference.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
			string s = value as string;
			if (s != null) {
				if (s == "All" || s.Length == 0) {
					return -1;
				}
			}
			return base.ConvertFrom(context, culture, value);
		}
	}
	#endregion

	#region ColorArrayConverter

	/// <summary>
	/// Provides a custom <see cref="TypeConverter"/> for <see cref="Color"/> arrays.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ColorArrayConverter : System.ComponentModel.ReferenceConverter {
		/// <summary>
		/// Initializes a new instance of the <see cref="ColorArrayConverter"/> class using
		/// the specified type as the data type for this reference converter.
		/// </summary>
		/// <param name="type">A <see cref="Type"/> that represents the
		/// type of the reference object to convert.</param>
		public ColorArrayConverter(Type type) : base(type) { }

		/// <summary>
		/// Gets a value indicating whether this converter can
		/// convert an instance of a type to the given destination type
		/// using the context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format
		/// context.</param>
		/// <param name="destinationType">A <see cref="Type"/> that represents the type you wish
		/// to convert to.</param>
		/// <returns><c>true</c> if this converter can perform the conversion; otherwise, <c>false</c>.</returns>
		public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType) {

			if (destinationType == typeof(string)) {
				return true;
			}
			else if (destinationType == typeof(InstanceDescriptor)) {
				return typeof(Color[]).GetConstructor(new Type[] { typeof(Color[]) }) != null;
			}
			return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Converts the given value object to the specified destination type using the context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
		/// <param name="value">The <see cref="object"/> to convert.</param>
		/// <param name="destinationType">The <see cref="Type"/> to convert the value parameter to.</param>
		/// <returns>Returns the converted value.</returns>
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
			if (destinationType == typeof(string)) {
				Color[] colors = value as Color[];
				StringBuilder sb = new StringBuilder();
				if (colors != null) {
					foreach (Color c in colors) {
						sb.AppendFormat("#{0:X2}{1:X2}{2:X2},", c.R, c.G, c.B);
					}
				}
				if (sb.Length > 0) {
					sb.Length -= 1; // remove last char
				}
				return sb.ToString();
			}
			else if (destinationType == typeof(InstanceDescriptor)) {
				Type t = value.GetType();
				ConstructorInfo ci = t.GetConstructor(new Type[] { typeof(Color[]) });
				InstanceDescriptor idesc = new InstanceDescriptor(ci, new object[] { value });
				return idesc;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		/// <summary>
		/// Gets a value indicating whether this converter can convert an instance of a type from the specified context,
		/// using the specified context.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context</param>
		/// <param name="sourceType">A <see cref="Type"/> that represents the type you wish to convert from.</param>
		/// <returns><c>true</c> if this converter can perform the conversion; otherwise <c>false</c>.</returns>
		public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType) {
			if (sourceType == typeof(string)) {
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		/// <summary>
		/// Converts the given value object to the specified object using the context and current culture.
		/// </summary>
		/// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
		/// <param name="culture">The <see cref="CultureInfo"/> to use as the current culture.</param>
		/// <param name="value">The <see cref="object"/> to convert.</param>
		/// <returns>The converted <see cref="object"/> or a null reference, if the context is a null reference.</returns>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
			string s = value as string;
			if (s != null) {
				Color[] c;
				string[] split = s.Split(',');
				c = new Color[split.Length];
				int i = 0;
				foreach (string tmpS in split) {
					c[i++] = DravoTec.WinForms.AdornmentPainter.RGBColor(tmpS);
				}
				return c;
			}
			return base.ConvertFrom(context, culture, value);
		}
	}
	#endregion

	#region CollectionItemsConverter

	internal class CollectionItemsConverter : System.ComponentModel.ExpandableObjectConverter {
		public override object
		ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value,
				  System.Type destinationType) {

			if (destinationType == typeof(string)) {
				if (value == null) {
					return "[NULL]";
				}
				return ((System.Collections.ICollection)value).Count +
					" Items";
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override PropertyDescriptorCollection
		GetProperties(ITypeDescriptorContext context, object value,
					  Attribute[] attributes) {

			List<PropertyDescriptor> items = new List<PropertyDescriptor>();
			int index = 0;

			ICollection collection = (ICollection)value;

			foreach (object o in collection) {
				items.Add(new ItemPropertyDescriptor(o, index));
				index++;
			}

			return new PropertyDescriptorCollection(items.ToArray());
		}

		public override bool
		GetPropertiesSupported(ITypeDescriptorContext context) {

			if (context == null || context.Instance == null || context.PropertyDescriptor == null) {
				return false;
			}
			try {
				object val = context.PropertyDescriptor.GetValue(context.Instance);
				if (val == null) {
					return false;
				}
				var c = (ICollection)val;
				return c.Count > 0;
			} catch (Exception) {
				return false;
			}
		}
	}


	internal class ItemPropertyDescriptor : System.ComponentModel.PropertyDescriptor {
		private bool changed;
		private object item;
		private int index;

		public
	ItemPropertyDescriptor(object item, int index)
			: base(item.ToString(), null) {
			this.index = index;
			this.item = item;

			PropertyDescriptorCollection col =
				TypeDescriptor.GetProperties(this.item);
			foreach (PropertyDescriptor pd in col) {
				pd.AddValueChanged(this.item, OnItemValueChanged);
			}
		}


		public override object
		GetValue(object component) {
			return item;
		}

		private void
		OnItemValueChanged(object sender, EventArgs e) {
			OnValueChanged(item, EventArgs.Empty);
			changed = true;
		}


		public override bool
		ShouldSerializeValue(object component) {
			return changed;
		}


		public override string
		DisplayName {
			get {
				return string.Format(System.Globalization.CultureInfo.CurrentCulture,
					"[{0}]", index);
			}
		}

		public override Type
		PropertyType {
			get {
				return item.GetType();
			}
		}

		public override void
		SetValue(object component, object value) {
			item = value;
		}

		public override bool
		CanResetValue(object component) {
			return false;
		}

		public override Type
		ComponentType {
			get {
				return item.GetType();
			}
		}

		public override bool
		IsReadOnly {
			get {
				return false;
			}
		}

		public override TypeConverter
		Converter {
			get {
				return TypeDescriptor.GetConverter(PropertyType);
			}
		}

		public override void
		ResetValue(object component) {
			return;
		}


		protected override void
		FillAttributes(IList attributeList) {
			base.FillAttributes(attributeList);
			attributeList.Add(new NotifyParentPropertyAttribute(true));
		}
	}



	#endregion
	#region CommandVirtualList
	/// <devdoc>
	///    <para>Enumerates the indices of a list of items.</para>
	/// </devdoc>
	public sealed class CommandVirtualList : System.Collections.IEnumerator {
		internal CommandVirtualList(int count) {
			this.count = count;
			position = -1;
		}

		/// <internalonly/>
		object System.Collections.IEnumerator.Current {
			get { return position; }
		}
		private int Current {
			get { return position; }
		}

		/// <internalonly/>
		bool System.Collections.IEnumerator.MoveNext() {
			if (position < count - 1) {
				position++;
				return true;
			}

			return false;
		}

		/// <internalonly/>
		void System.Collections.IEnumerator.Reset() {
			position = -1;
		}

		private int count;
		private int position;
	}
	#endregion
}
