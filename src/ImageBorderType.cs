namespace DravoTec.WinForms
{
	/// <summary>
	/// Look of an <see cref="DravoTec.WinForms.Adornments.ImageBorder"/>.
	/// </summary>
	public enum ImageBorderType
	{
		Unknown = 0,	// plain line in the border color
		DravoTec6 = 1	// embossed frame, 6 pixels wide
	}
}
