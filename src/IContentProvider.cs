/*
 * Internal contract that returns content text for a point and reports whether any content exists.
 */
using System.Drawing;

namespace DravoTec.WinForms
{
	internal interface IContentProvider
	{
		string GetContent(Point location);

		bool HasContent();
	}
}
