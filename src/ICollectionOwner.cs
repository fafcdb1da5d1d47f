/*
 * Internal owner contract that takes a text-update sink and exposes a Text property.
 */
using System.Windows.Forms;

namespace DravoTec.WinForms
{
	internal interface ICollectionOwner
	{
		void SetCollection(ConditionalAttributesCollection2 sink);

		string Text
		{
			get;
			set;
		}
	}
}
