namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// What a <see cref="CommandsEventArgs"/> asks of its handler.
	/// </summary>
	public enum CommandEventNotify
	{
		/// <summary>Execute the command (<c>nID</c>, argument or sub index in <c>nID2</c>).</summary>
		Command = 0,
		Error = Command,
		/// <summary>Query: the handler fills <c>size</c> (columns and rows of a sub command list).</summary>
		IsChecked = 1,
		Click = IsChecked,
		/// <summary>Query: the handler sets <c>nID2</c> to the number of sub commands.</summary>
		CommandSubIndex = 2,
		Count = CommandSubIndex,
	}
}
