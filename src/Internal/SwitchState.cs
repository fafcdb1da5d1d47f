namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Internal enum.
	/// </summary>
	internal enum SwitchState
	{
		/// <summary>
		/// Off is declared first, so it is 0 and the default value.
		/// </summary>
		Off,
		On
	}
}
