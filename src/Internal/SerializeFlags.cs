namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Names of <see cref="PersFlags"/> bits (the flags of <see cref="IPersistBase.Flags"/>).
	/// </summary>
	public static class SerializeFlags
	{
		/// <summary>Text (XML) persister: bit flags are persisted one by one by name.</summary>
		public const PersFlags Level0 = PersFlags.Running;
		/// <summary>The persisted data is a copy of a live layout: sizes are restored too.</summary>
		public const PersFlags DupStorage = (PersFlags)0x4000;
	}
}
