/*
 * A class attribute holding a label string; GetLabel returns it, or an empty string when the label
 * is null.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	[AttributeUsage(AttributeTargets.Class)]
	sealed class TypeLabelAttribute: Attribute
	{
		readonly string _licenseYear;

		public TypeLabelAttribute(string label)
		{
			_licenseYear = label;
		}

		public string GetLabel()
		{
			if(_licenseYear != null)
				return _licenseYear;
			return String.Empty;
		}
	}
}
