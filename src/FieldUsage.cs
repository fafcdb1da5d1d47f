/*
 * Roles a data field can take. KeyLabel is 4 and FromValue is 5, so their values do not follow
 * their written order.
 */
namespace DravoTec.WinForms
{
	public enum FieldUsage
	{
		Default,
		Label,
		Value,
		XValue,
		FromValue = 5,
		KeyLabel = 4,
		ColumnHeading = 6,
		RowHeading = 7,
		NotUsed = 8
	}
}
