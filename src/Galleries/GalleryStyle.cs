/*
 * Internal gallery style bits. Alternate (0x29) combines Plain, Textured and Flat.
 */
using System.Windows.Forms;

namespace DravoTec.WinForms.Galleries
{
	internal enum GalleryStyle
	{
		Plain = 1,
		Outlined = 2,
		Shaded = 4,
		Textured = 8,
		Glossy = 0x10,
		Flat = 0x20,
		Alternate = 0x29
	}
}
