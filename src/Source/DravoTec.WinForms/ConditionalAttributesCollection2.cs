namespace DravoTec.WinForms
{
	internal interface ConditionalAttributesCollection2
	{
		void AddItem(int index, string text);
	}
}
