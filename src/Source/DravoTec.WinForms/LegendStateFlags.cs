namespace DravoTec.WinForms
{
	internal enum LegendStateFlags
	{
		Flag1 = 1,
		Flag2 = 2,
		a = Flag1,
		b = Flag2
	}
}
