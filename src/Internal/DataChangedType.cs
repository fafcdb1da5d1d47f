/*
 * Scope of a data change: a column, a row or a full change.
 */
using DravoTec.WinForms.Adornments;

namespace DravoTec.WinForms.Internal
{
	public enum DataChangedType
	{
		ColumnChange,
		RowChange,
		FullChange
	}
}
