/*
 * Shapes a bar can take: Rectangle, Cylinder, Cone or Pyramid.
 */
namespace DravoTec.WinForms
{
	public enum BarShape
	{
		Rectangle,
		Cylinder,
		Cone,
		Pyramid
	}
}
