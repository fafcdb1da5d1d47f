/*
 * Marker shapes, numbered from None at 0 to Many at 12.
 */
namespace DravoTec.WinForms
{
	public enum MarkerShape
	{
		None,
		Rect,
		Circle,
		Triangle,
		Diamond,
		Marble,
		HorizontalLine,
		VerticalLine,
		Cross,
		InvertedTriangle,
		X,
		Picture,
		Many
	}
}
