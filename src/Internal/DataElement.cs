/*
 * Which data value is meant: YValue, XValue or IniValue.
 */
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Internal
{
	public enum DataElement
	{
		YValue,
		XValue,
		IniValue
	}
}
