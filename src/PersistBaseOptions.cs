using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Names of <see cref="PersFlags"/> bits (the flags of <see cref="IPersistBase.Flags"/>).
	/// </summary>
	public static class PersistBaseOptions
	{
		public const PersFlags None = PersFlags.None;
		/// <summary>Text (XML) persister: bit flags are persisted one by one by name.</summary>
		public const PersFlags BinarySerializable = PersFlags.Running;
	}
}
