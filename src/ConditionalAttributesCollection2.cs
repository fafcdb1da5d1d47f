/*
 * Internal callback contract that updates the text stored at an index.
 */
namespace DravoTec.WinForms
{
	internal interface ConditionalAttributesCollection2
	{
		void UpdateText(int index, string text);
	}
}
