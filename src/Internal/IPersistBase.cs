using System;
using System.Drawing;
using System.Globalization;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// A persister: the same calls write the values (writers) or read them back into the
	/// references (readers). Implemented by the binary, XML, registry and default persisters.
	/// </summary>
	public interface IPersistBase : IDisposable
	{
		PersFlags Flags { get; set; }
		int FileContents { get; set; }
		int FileVersion { get; set; }
		CultureInfo Culture { get; set; }
		EventHandler CreateObjectDelegate { get; set; }

		bool Start(object target, string name, PersFlags flags);
		bool CanSerialize(string name);
		bool OpenElement(string name);
		void CloseElement();

		bool Serialize(string name, ref bool value, bool defaultValue);
		bool Serialize(string name, ref int value, int defaultValue);
		bool Serialize(string name, ref short value, short defaultValue);
		bool Serialize(string name, ref double value, double defaultValue);
		bool Serialize(string name, ref float value, float defaultValue);
		bool Serialize(string name, ref string value);
		bool Serialize(string name, ref Color value);
		bool Serialize(string name, ref Point value);
		bool Serialize(string name, ref Image value);
		bool Serialize(string name, ref Font value);
		Enum Serialize(string name, Enum value, Enum defaultValue);

		// Serialize(name, value) and Serialize(name, value, typeName) are this call with the defaults
		object Serialize(string name, object value, string typeName = null, ObjFlags flags = ObjFlags.None);
	}
}
