namespace DravoTec.WinForms
{
	/// <summary>
	/// Purpose of an IAdornment.RecalcLayout call (its flags argument).
	/// </summary>
	public enum Painting
	{
		Screen = 0,
		Print = 1,
		Layout = 2
	}
}
