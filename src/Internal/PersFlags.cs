using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Flags of a persister (<see cref="IPersistBase.Flags"/>).
	/// </summary>
	[Flags]
	public enum PersFlags
	{
		None = 0,
		/// <summary>The persister reads; values it does not find keep what they had.</summary>
		Reading = 1,
		/// <summary>
		/// Text (XML) persisters: set by the XML writer and the XML reader; objects then persist
		/// their bit flags one by one by name and leave out binary only data.
		/// </summary>
		Running = 2,
		// 4: full assembly names (XmlPersistWriter)
		cachedAssemblies = 8,
		BinaryFormat = 0x10,
		DesignTime = 0x20,
		Legacy = 0x40,
		Merge = 0x80,
		AutoPersist = 0x100,
		SerializeBackwardCompatible = 0x200,
		SerializeCollection = 0x400,
		Template = 0x800,
		Read = 0x1000,
		Write = 0x2000,
	}
}
