namespace DravoTec.WinForms.Internal.Highlight
{
	/// <summary>
	/// Describes all highlighting events.
	/// </summary>
    public enum HighlightEvent
	{
		/// <summary>
		/// Highlight URL clicked.
		/// </summary>
        Url,
		/// <summary>
		/// Highlight URL pointed at.
		/// </summary>
        UrlStatus
	}
}
