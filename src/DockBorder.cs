namespace DravoTec.WinForms
{
	/// <summary>
	/// How the border adornment is applied to a docked bar.
	/// </summary>
	public enum DockBorder
	{
		None = 0,
		Internal = 1,	// the bar draws the adornment around itself
		External = 2,	// the adornment is drawn around the contents, outside the bar client
		Flat = 3,
		Bottom = 4
	}
}
