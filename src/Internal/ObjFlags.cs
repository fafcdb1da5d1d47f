using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// How an object is persisted by <see cref="IPersistBase.Serialize(string, object, string, ObjFlags)"/>.
	/// </summary>
	[Flags]
	public enum ObjFlags
	{
		None = 0,
		none = None,
		Nothing = None,
		/// <summary>No element: the members are persisted with the name as prefix.</summary>
		Prefixed = 1,
		CopyValues = 2,
		/// <summary>The object is a collection: its items are persisted.</summary>
		Collection = 4,
		collection = Collection,
		KeepInstance = 8,
		Existing = KeepInstance,
		/// <summary>No element: the members are persisted inside the current one.</summary>
		NoElement = 16,
		/// <summary>The object is an array: its items are persisted with their index.</summary>
		Array = 32,
		inline = Array,
		// 64: type with assembly, 128: no type, 0x200: typed items (XmlPersistWriter)
		BindReadonly = 0x100,
		/// <summary>The flags passed on to the items of a collection.</summary>
		Propagate = BindReadonly,
		ByReference = 0x400,
		UntypedItems = 0x800,
		/// <summary>A member owned by the ambient: persisted with its items when it is a collection.</summary>
		Ambient = 0x1000 | Collection,
		Shared = 0x2000,
		/// <summary>A read-only member: read into the instance it has.</summary>
		ReadOnly = 0x4000 | KeepInstance,
		DeserializeWithInit = 0x8000,
		GetNonDepAsLink = 0x10000,
		NoCreate = 0x20000,
		NoNull = 0x40000,
		NoWrapper = 0x80000,
		Dynamic = 0x100000,
		Forced = 0x200000,
		ObjectProperty = 0x400000,
		Optional = 0x800000,
		Interface = 0x1000000,
		MemberData = 0x2000000,
		WarnEmpty = 0x4000000,
		CustomCreate = 0x8000000,
		BrushArray = 0x10000000,
		PenArray = 0x20000000,
		/// <summary>The caller gave the type name: the type is not written with its assembly.</summary>
		saveBaseAssemblyName = 0x40000000,
		Casting = saveBaseAssemblyName,
	}
}
