/*
 * Holds an axis value format (a format kind, a decimal count and an optional custom pattern) and
 * uses it to turn doubles into text and text back into doubles. The customFormat field always
 * holds the active pattern: UpdateFormat replaces it with a default built from the kind and
 * decimals unless the HasCustomFormat flag is set. The public setters call UpdateFormat(true),
 * which asks the ambient to repaint, while Serialize restores state and calls UpdateFormat(false)
 * without notifying. Date kinds are converted between DateTime and double through LayoutHelper,
 * and every call takes the culture that ambientCulture resolves against the ambient.
 */
using System;
using System.Globalization;
using C = System.ComponentModel;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Determines the formatting of an axis and how values are interpreted.
	/// </summary>
	[C.TypeConverter(typeof(C.ExpandableObjectConverter))]
	public sealed class ValueFormat : DravoTec.WinForms.Internal.IPersistable, IRequiresAmbient
	{
		private IAmbient ambient;
		/// <summary>
		/// Only the HasCustomFormat bit is used; it tells whether customFormat was set by the user
		/// or derived by GetDefaultFormat.
		/// </summary>
		private FormatFlags flags;
		private AxisFormat axisFormat;
		private string customFormat;
		private int decimals;
		/// <summary>
		/// Index of the first ';' in a user pattern, or -1; FormatDateTime uses only the text
		/// before it.
		/// </summary>
		int separatorIndex;
		AmbientCulture ambientCulture;
		RepaintFlags affectedMargins;

		/// <summary>
		/// Constructs a new ValueFormat instance with properties set to their default values.
		/// </summary>
		public ValueFormat() {
			// Runs before any field is set, so axisFormat None and decimals 0 give the default
			// pattern "f0"; ambient is still null, so no repaint is requested.
			UpdateFormat(false);
			separatorIndex = -1;
			ambientCulture = new AmbientCulture();
		}

		internal ValueFormat(IAmbient ambient): this() {
			this.ambient = ambient;
		}

		void IPersistable.Serialize(bool write, IPersistBase data) {
			this.axisFormat = (AxisFormat)data.Serialize("Format", this.axisFormat, AxisFormat.None);
			data.Serialize("Decimals", ref this.decimals, 0);
			// With no user pattern, null is written so the derived default is not stored as if it
			// were custom.
			if (write && (flags & FormatFlags.HasCustomFormat) == 0) {
				string noFormat = null;
				data.Serialize("CustomFormat", ref noFormat);
			} else {
				// On read, the custom state is cleared first, so a missing or empty value leaves
				// the pattern to be derived again.
				if (!write) {
					this.customFormat = null;
					this.separatorIndex = -1;
					flags &= ~FormatFlags.HasCustomFormat;
				}
				data.Serialize("CustomFormat", ref this.customFormat);
				if (!write && !string.IsNullOrEmpty(this.customFormat)) {
					flags |= FormatFlags.HasCustomFormat;
					separatorIndex = this.customFormat.IndexOf(';');
				}
			}
			ambientCulture.Serialize("Culture", write, data);
			// Rebuilds the default pattern when the read produced no custom one.
			if (!write)
				UpdateFormat(false);
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient) {
			this.ambient = ambient;
		}

		internal RepaintFlags AffectedMargins {
			get { return affectedMargins; }
			set { affectedMargins = value; }
		}


		internal char FirstFormatChar() {
			return (string.IsNullOrEmpty(this.customFormat)) ? '_' : customFormat[0];
		}

		internal void UpdateFormat(bool notify) {
			bool custom = (flags & FormatFlags.HasCustomFormat) != 0;
			// The first character is taken before the pattern is replaced. Switching None to
			// Number changes 'f' to 'N' and adds ReloadAxisScale; changing Decimals from 2 to 3
			// keeps 'N', so only the lighter repaint flags are sent.
			char origChar = FirstFormatChar();
			if (!custom)
				this.customFormat = this.GetDefaultFormat();
			if (notify && ambient != null) {
				RepaintFlags repaint = affectedMargins | RepaintFlags.Aspect | RepaintFlags.DesignerNotify;
				if (custom || FirstFormatChar() != origChar)
					repaint |= RepaintFlags.ReloadAxisScale;
				ambient.Repaint(repaint);
			}
		}

		private string GetDefaultFormat() {
			switch (this.axisFormat) {
			// For example, decimals 2 gives "f2", and Number with decimals 2 gives "N2".
			case AxisFormat.None:			return "f" + this.decimals;
			case AxisFormat.Number:			return "N" + this.decimals;
			case AxisFormat.Currency:			return "C" + this.decimals;
			case AxisFormat.Scientific:		return "E" + this.decimals;
			case AxisFormat.Percentage:		return "P" + this.decimals;
			case AxisFormat.Date:			return "d";
			case AxisFormat.LongDate:			return "D";
			case AxisFormat.Time:			return "T";
			case AxisFormat.DateTime:			return "G";
			default:							return "f" + this.decimals;
			}
		}

		string FormatValue(double d, CultureInfo current) {
			switch (this.axisFormat) {
			case AxisFormat.Percentage:
				// The culture is cloned so the pattern change does not touch the caller's culture,
				// and the clone can be written. Pattern 1 places the percent sign directly after
				// the number.
				current = (CultureInfo)current.Clone();
				current.NumberFormat.PercentPositivePattern = 1; break;
			case AxisFormat.Date:
			case AxisFormat.LongDate:
			case AxisFormat.Time:
			case AxisFormat.DateTime:
				// For date kinds the double is turned into a DateTime, and the text comes from
				// FormatDateTime instead of the numeric pattern.
				return FormatDateTime(LayoutHelper.DoubleToDateTime(d), current);
			}
			// A pattern with ';' sections is passed whole here, so double.ToString applies its own
			// section rules.
			return d.ToString(this.customFormat, current);
		}

		double ParseValue(string s, CultureInfo current) {
			double div = 1;
			NumberStyles style = NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign | NumberStyles.AllowParentheses | NumberStyles.AllowDecimalPoint;
			switch (this.axisFormat) {
			case AxisFormat.Scientific: style |= NumberStyles.AllowExponent; break;
			case AxisFormat.Percentage:
				// Everything from '%' onward is cut off and the result is divided by 100, so "12.5
				// %" becomes "12.5 ", which parses to 12.5 and returns 0.125.
				int matchPercent = s.IndexOf('%');
				if (matchPercent >= 0)
					s = s.Substring(0, matchPercent);
				style |= NumberStyles.AllowTrailingWhite | NumberStyles.AllowThousands;
				div = 100;
				break;
			case AxisFormat.Number:
				style |= NumberStyles.AllowThousands; break;
			case AxisFormat.Currency:
				style |= NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol; break;
			case AxisFormat.Date:
			case AxisFormat.LongDate:
			case AxisFormat.Time:
			case AxisFormat.DateTime:
				return LayoutHelper.DateTimeToDouble(DateTime.Parse(s, current));
			}
			return double.Parse(s, style, current) / div;
		}

		/// <internalonly/>
		/// <exclude/>
		internal ValueFormat Clone() {
			// A shallow copy: the clone shares the ambient and the ambientCulture instance with
			// this object.
			return (ValueFormat)this.MemberwiseClone();
		}

		internal string FormatWithDefaultPattern(double d) {
			string oldCustom = this.customFormat;
			int oldCustomSc = this.separatorIndex;
			// The default pattern is put in place for one call and the previous pattern and
			// separator index are then restored, so the custom state stays as it was after a
			// normal return.
			this.customFormat = this.GetDefaultFormat();
			this.separatorIndex = -1;
			string s= this.FormatNumber(d);
			this.customFormat = oldCustom;
			this.separatorIndex = oldCustomSc;
			return s;
		}

		/// <include file='Gen.doc.xml' path='doc/method[@name="ToString"]/*' />
		public override string ToString() {
			return axisFormat.ToString();
		}

		/// <include file='Form.doc.xml' path='types/type[@name="ValueFormat"]/prop[@name="CustomFormat"]/*' />
		[DravoTec.WinForms.Internal.EldevexDescription("ValueFormat.CustomFormat")]
		[C.NotifyParentProperty(true)]
		[C.DefaultValue("")]
		public string CustomFormat {
			// Returns "" when the pattern was derived, so the designer sees the default value.
			get { return ((flags & FormatFlags.HasCustomFormat) != 0) ? customFormat : ""; }
			set {
				customFormat = value;
				if (!string.IsNullOrEmpty(customFormat)) {
					flags |= FormatFlags.HasCustomFormat;
					separatorIndex = customFormat.IndexOf(';');
				} else {
					flags &= ~FormatFlags.HasCustomFormat;
					separatorIndex = -1;
				}
				UpdateFormat(true);
			}
		}

		/// <include file='Form.doc.xml' path='types/type[@name="ValueFormat"]/prop[@name="Format"]/*' />
		[DravoTec.WinForms.Internal.EldevexDescription("ValueFormat.Format")]
		[C.NotifyParentProperty(true)]
		[C.DefaultValue(AxisFormat.None)]
		public AxisFormat Format {
			get { return this.axisFormat; }
			set {
				this.axisFormat = value;
				this.UpdateFormat(true);
			}
		}

		/// <include file='Form.doc.xml' path='types/type[@name="ValueFormat"]/prop[@name="Decimals"]/*' />
		[DravoTec.WinForms.Internal.EldevexDescription("ValueFormat.Decimals")]
		[C.NotifyParentProperty(true)]
		[C.DefaultValue(0)]
		public int Decimals {
			get { return this.decimals; }
			set {
				this.decimals = value;
				this.UpdateFormat(true);
			}
		}

		/// <include file='Formatting.doc.xml' path='types/class[@name="ValueFormat"]/method[@name="FormatNumber"]/*' />
		public string FormatNumber(double d) {
			return this.FormatValue(d, this.Culture);
		}

		/// <include file='Formatting.doc.xml' path='types/class[@name="ValueFormat"]/method[@name="FormatDateTime"]/*' />
		public string FormatDateTime(DateTime dt) {
			return this.FormatDateTime(dt, this.Culture);
		}

		/// <include file='Formatting.doc.xml' path='types/class[@name="ValueFormat"]/method[@name="FormatDateTime"]/*' />
		public string FormatDateTime(DateTime dt, IFormatProvider format) {
			// The check is > 0, so a pattern that begins with ';' is used whole.
			if (this.separatorIndex > 0)
				return dt.ToString(this.customFormat.Substring(0, this.separatorIndex), format);
			return dt.ToString(this.customFormat, format);
		}

		/// <include file='Serialize.doc.xml' path='doc/method[@name="Parse"]/*' />
		public double Parse(string s) {
			return this.ParseValue(s, this.Culture);
		}

		/// <include file='Gen.doc.xml' path='doc/prop[@name="Culture"]/*' />
		[C.DesignerSerializationVisibility(C.DesignerSerializationVisibility.Hidden)]
		[C.Browsable(false)]
		public CultureInfo Culture {
			// The culture is resolved through the ambient on each access, not cached here.
			get { return ambientCulture.Get(ambient); }
			set { ambientCulture.Set(value); }
		}

		/// <include file='Gen.doc.xml' path='doc/prop[@name="IsDateTime"]/*' />
		[C.Browsable(false)]
		public bool IsDateTime {
			// Depends on the enum order, since Date and every member after it count as date or
			// time.
			get { return ((int)this.axisFormat >= (int)AxisFormat.Date); }
		}

		/// <include file='Gen.doc.xml' path='doc/prop[@name="IsDate"]/*' />
		[C.Browsable(false)]
		public bool IsDate {
			get { return (this.axisFormat == AxisFormat.Date || this.axisFormat == AxisFormat.LongDate); }
		}

		/// <include file='Gen.doc.xml' path='doc/prop[@name="IsTime"]/*' />
		[C.Browsable(false)]
		public bool IsTime {
			get { return (this.axisFormat == AxisFormat.DateTime || this.axisFormat == AxisFormat.Time); }
		}

		/// <include file='Gen.doc.xml' path='doc/prop[@name="IsPercentage"]/*' />
		[C.Browsable(false)]
		public bool IsPercentage {
			get { return (this.axisFormat == AxisFormat.Percentage); }
		}

		[Flags]
		private enum FormatFlags {
			HasCustomFormat = 0x1
		}
	}

}
