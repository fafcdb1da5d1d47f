using System.Windows.Forms;

namespace DravoTec.WinForms
{
	internal interface ICollectionOwner
	{
		void FillItems(ConditionalAttributesCollection2 sink);

		string Text
		{
			get;
			set;
		}
	}
}
