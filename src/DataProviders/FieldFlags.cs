/*
 * Internal field role bits that can be combined: Key, Value, Label and Index2.
 */
using System;

namespace DravoTec.WinForms.DataProviders
{
	[System.Flags]
	internal enum FieldFlags
	{
		Key = 1,
		Value = 2,
		Label = 4,
		Index2 = 8
	}
}
