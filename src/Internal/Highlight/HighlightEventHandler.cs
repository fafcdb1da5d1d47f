namespace DravoTec.WinForms.Internal.Highlight
{
	/// <summary>
	/// Represents the method that will handle the Highlighted event of a <see cref="IHighlightManager"/>.
	/// </summary>
    public delegate void HighlightEventHandler(object sender, HighlightEventArgs e);
}
