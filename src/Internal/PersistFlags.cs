namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Names of <see cref="PersFlags"/> bits (the flags of <see cref="IPersistBase.Flags"/>).
	/// </summary>
	public static class PersistFlags
	{
		/// <summary>Text (XML) persister: bit flags are persisted one by one by name.</summary>
		public const PersFlags StyleSheet = PersFlags.Running;
		public const PersFlags Programmatic = PersFlags.Running;
		public const PersFlags Compact = PersFlags.Running;
	}
}
