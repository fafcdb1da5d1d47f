/*
 * File formats, from binary and XML to bitmap and metafile.
 */
namespace DravoTec.WinForms
{
	public enum FileFormat
	{
		Binary,
		BinaryTemplate,
		Xml,
		Text,
		Bitmap,
		Metafile
	}
}
