/*
 * Supports reading persisted chart data: it resolves type and assembly names by reflection,
 * creates instances or empty arrays for them, clears and fills collections, and rewrites namespace
 * names to the WinForms product segment. Loading an assembly by name maps three framework names
 * straight to their loaded assemblies; any other name is normalized and given the cached public
 * key token. PersistSerializer implements the persistence interface by resetting each simple value
 * to its default and visiting object graphs once, through an id cache keyed by hash code.
 * PersistBase holds the shared settings (flags, file contents, version, invariant culture,
 * creation delegate) and maps TypeCode values to types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using DravoTec.WinForms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
internal static class SerializationHelper
{
	/// <summary>
	/// Holds the token bytes after the first call to GetPublicKeyToken; null means they have not
	/// been computed yet.
	/// </summary>
	static private byte[] publicKeyToken = null;
	public static byte[] GetPublicKeyToken()
	{
		// save result in memory
		if (publicKeyToken != null)
			return publicKeyToken;
		
		// convert from HEX string to byte[]
		string textKey = "a1878e2052c08dce";
		// Each pair of hex characters gives one byte, so a 16-character string yields 8 bytes,
		// with byte i taken from characters 2i and 2i+1.
		byte[] byteKey = new byte[textKey.Length / 2];
		for (int i = 0; i < byteKey.Length; i++)
			byteKey[i] = byte.Parse(
									textKey.Substring(i * 2, 2),
									System.Globalization.NumberStyles.HexNumber,
									System.Globalization.CultureInfo.InvariantCulture);

		// save for use in the future
		publicKeyToken = byteKey;
		// Later calls return this same array instance instead of parsing again.
		return publicKeyToken;
	}
	/// <summary>
	/// Tries the assembly lookup first, then the array fallback; returns null when neither matches.
	/// </summary>
	public static System.Type ResolveType(System.Reflection.Assembly assembly, string typeName)
	{
		// check standard naming
		Type realType = assembly.GetType(typeName);
		if (realType != null)
			return realType;

		// arrays of standard .NET types prefixed with System.
		if (typeName.EndsWith("[]") && typeName.StartsWith("System."))
		{
			// Strips the 7-character "System." prefix and the 2-character "[]" suffix, e.g.
			// "System.Int32[]" (length 14) becomes Substring(7, 5) = "Int32"; only Int32 and
			// Double arrays are recognized here.
			typeName = typeName.Substring(7, typeName.Length - 9);
			switch (typeName)
			{
				case "Int32":
					return typeof(int[]);
				case "Double":
					return typeof(double[]);
			}
		}

		// unrecognized type
		return null;
	}
	/// <summary>
	/// Tries three sources in order: the caller's delegate, then a public parameterless
	/// constructor, then an empty array for array types; returns null if all fail.
	/// </summary>
	public static object CreateSerializedObject(Type type, EventHandler createDelegate, System.Reflection.Assembly assembly)
	{
		// give a priority to external creation override
		object obj;
		if (createDelegate != null)
		{
			CreateSerializedObjectEventArgs e = new CreateSerializedObjectEventArgs(type, assembly);
			// The delegate gets a null sender and may fill e.Object; if it leaves it null,
			// creation falls through to the constructor path.
			createDelegate(null, e);
			obj = e.Object;
			if (obj != null)
				return obj;
		}

		// default constructor precautions
		ConstructorInfo constructorInstance = type.GetConstructor(
					BindingFlags.Public | BindingFlags.Instance,
					null, new Type[] { }, null);
		if (null != constructorInstance)
			return constructorInstance.Invoke(BindingFlags.Default, null, new Object[] { }, null);

		// only arrays are created from here on
		string typeName = type.FullName;
		// A type with no parameterless constructor that is not an array cannot be created here.
		if (!typeName.EndsWith("[]"))
			return null;
		// Removes only the trailing "[]", e.g. "Ns.Item[]" becomes "Ns.Item".
		typeName = typeName.Substring(0, typeName.Length - 2);

		// handle primitive serializable types
		if (typeName.StartsWith("System."))
		{
			switch(typeName)
			{
				case "System.Int32":
					return new int[0];
				case "System.Double":
					return new double[0];
			}
		}

		// create the array
		Type elementType = type.Assembly.GetType(typeName);
		if (null == elementType)
			return null;
		// Arrays are created with zero length; items are added afterwards.
		return Array.CreateInstance(elementType, 0);
	}
	/// <summary>
	/// Always throws; the message comes from the "ErrSerializeClass" resource with the type's name
	/// inserted.
	/// </summary>
	static public void ThrowSerializeError(Type type)
	{
		// exception
		throw new TypeLoadException(Chart.FormatResource(
			"ErrSerializeClass", new object[] { type.ToString() }));
	}
	/// <summary>
	/// The incoming type argument is ignored and overwritten. After the first lookup, the namespace
	/// and assembly of each reference type are tried in order, and as a last resort the runtime
	/// type of proc is returned.
	/// </summary>
	public static System.Type FindGalleryType(System.Type type, object proc, System.Reflection.Assembly assembly, string shortName, string namespaceName)
	{
		Type[] classList = new Type[] {
			typeof(DravoTec.WinForms.Galleries.Bar),
			typeof(DravoTec.WinForms.Internal.IGalleryType) };
		int i = 0, maxPass = classList.Length;
		// "$" is turned into "+", the separator reflection uses for nested type names.
		shortName = shortName.Replace("$", "+");
		// Namespace and short name are joined as given, with no separator inserted.
		type = assembly.GetType(namespaceName + shortName);
		// class not found directly
		while (i < maxPass && null == type)
		{
			Type refType = classList[i++];
			assembly = refType.Assembly;
			namespaceName = refType.Namespace;
			type = assembly.GetType(namespaceName + shortName);
		}
		if (null == type && null != proc)
			type = proc.GetType();
		return type;
	}
	public static System.Reflection.Assembly LoadAssemblyByName(string assemblyName, bool keepFullName)
	{
		// work with full name
		int index = assemblyName.IndexOf(',');
		string shortName = assemblyName;
		if (index != -1)
			shortName = assemblyName.Substring(0, index);
		// These framework assemblies are taken from types already loaded, so they skip the
		// renaming and Assembly.Load below.
		switch (shortName)
		{
			case "mscorlib":
				return typeof(int).Assembly;
			case "System.Drawing":
				return typeof(System.Drawing.Color).Assembly;
			case "System.Windows.Forms":
				return typeof(System.Windows.Forms.BorderStyle).Assembly;
		}
		shortName = SerializationHelper.NormalizeChartName(shortName);
		// With keepFullName, everything from the first comma on (version, culture and so on) is
		// appended to the normalized simple name; otherwise only the simple name is kept.
		if (keepFullName && index != -1)
			assemblyName = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1}", shortName, assemblyName.Substring(index));
		else
			assemblyName = shortName;
		// create assembly
		AssemblyName an = new AssemblyName(assemblyName);
		// The token set here replaces any token parsed from the name string.
		an.SetPublicKeyToken(SerializationHelper.GetPublicKeyToken());
		return System.Reflection.Assembly.Load(an);
	}
	public static string GetAssemblyName(System.Reflection.Assembly assembly, bool fullName)
	{
		string name = assembly.FullName;
		if (fullName)
			return name;
		// Without fullName, only the text before the first comma is returned.
		int i = name.IndexOf(',');
		if (i != -1)
			name = name.Substring(0, i);
		return name;
	}
	internal static string GetProductSuffix()
	{
		return "WinForms";
	}
	public static string NormalizeTypeName(string text)
	{
		return NormalizeChartName(text);
	}
	/// <summary>
	/// Finds the first occurrence of the fixed prefix and replaces the namespace segment right
	/// after it with the product suffix, e.g. "Prefix.Other.Chart" becomes "Prefix.WinForms.Chart".
	/// Text without the prefix, or with no dot after that segment, is returned unchanged.
	/// </summary>
	internal static string NormalizeChartName(string text)
	{
		int j, i;
		string prefix = "DravoTec.";
		if ((i = text.IndexOf(prefix)) < 0)
			return text;
		i += prefix.Length;
		if ((j = text.IndexOf('.', i)) >= 0)
		{
			text = text.Remove(i, j - i);
			text = text.Insert(i, SerializationHelper.GetProductSuffix());
		}
		return text;
	}
	/// <summary>
	/// Prefers IList.Clear; otherwise looks up a public method named Clear by reflection and calls
	/// it with no arguments. Returns false when neither exists; a null obj throws at GetType.
	/// </summary>
	internal static bool TryClearCollection(object obj)
	{
		// get the value type
		System.Collections.IList list = obj as System.Collections.IList;
		if (null != list)
		{
			list.Clear();
			return true;
		}
		// try with delegation
		System.Reflection.MethodInfo clear = obj.GetType().GetMethod("Clear");
		if (null != clear)
		{
			clear.Invoke(obj, System.Reflection.BindingFlags.Default, null, new Object[] { }, null);
			return true;
		}
		return false;
	}
	/// <summary>
	/// Same strategy as TryClearCollection: IList.Add first, otherwise a reflected public Add
	/// called with item as its only argument.
	/// </summary>
	internal static bool TryAddToCollection(object collection, object item)
	{
		// get the value type
		System.Collections.IList list = collection as System.Collections.IList;
		if (null != list)
		{
			list.Add(item);
			return true;
		}
		// try with delegation
		System.Reflection.MethodInfo add = collection.GetType().GetMethod("Add");
		if (null != add)
		{
			add.Invoke(collection, System.Reflection.BindingFlags.Default, null, new Object[] { item }, null);
			return true;
		}
		return false;
	}
	/// <summary>
	/// Primitive types plus string, Color and Point count as simple; decimal and DateTime are not
	/// primitive, so they return false.
	/// </summary>
	internal static bool IsSimpleType(System.Type type)
	{
		if (type.IsPrimitive)
			return true;
		if (type == typeof(string))
			return true;
		if (type == typeof(System.Drawing.Color))
			return true;
		if (type == typeof(System.Drawing.Point))
			return true;
		return false;
	}
}
}
namespace DravoTec.WinForms
{
	/// <summary>
	/// Every typed Serialize overload writes the default into the ref value and reports success, so
	/// running it over an object resets that object's persisted state without reading or writing
	/// data.
	/// </summary>
	internal sealed class PersistSerializer : IPersistBase
	{
		DravoTec.WinForms.Internal.PersFlags flags;
		int fileContents;
		int fileVersion;
		System.Globalization.CultureInfo culture;
		ObjectIdCache objectCache;

		internal PersistSerializer(DravoTec.WinForms.Internal.PersFlags persFlags)
		{
			culture = System.Globalization.CultureInfo.InvariantCulture;
			flags = persFlags;
			objectCache = new ObjectIdCache();
		}
		public bool Serialize(string name, ref bool value, bool defaultValue)
		{
			// restore the default value
			value = defaultValue;
			return true;
		}
		#region IPersistBase Members
		bool IPersistBase.Serialize(string name, ref int value, int defaultValue)
		{
			value = defaultValue;
			return true;
		}
		bool IPersistBase.Serialize(string name, ref short value, short defaultValue)
		{
			value = defaultValue;
			return true;
		}
		bool IPersistBase.Serialize(string name, ref double value, double defaultValue)
		{
			value = defaultValue;
			return true;
		}
		bool IPersistBase.Serialize(string name, ref float value, float defaultValue)
		{
			value = defaultValue;
			return true;
		}
		/// <summary>
		/// The string is kept when AutoPersist is set and otherwise reset to null.
		/// </summary>
		public bool Serialize(string name, ref string value)
		{
			// restore to defaults unless the flag is set
			if ((flags & DravoTec.WinForms.Internal.PersFlags.AutoPersist) == 0)
				value = null;
			return true;
		}
		bool IPersistBase.Serialize(string name, ref System.Drawing.Color value)
		{
			// return to defaults
			value = System.Drawing.Color.Empty;
			return true;
		}
		bool IPersistBase.Serialize(string name, ref System.Drawing.Point value)
		{
			// return to defaults
			value = System.Drawing.Point.Empty;
			return true;
		}
		bool IPersistBase.Serialize(string name, ref System.Drawing.Font value)
		{
			// clear the font
			value = null;
			return true;
		}
		/// <summary>
		/// Unlike the other overloads, the image is left unchanged.
		/// </summary>
		bool IPersistBase.Serialize(string name, ref System.Drawing.Image value)
		{
			return true;
		}
		public System.Enum SerializeEnum(string name, System.Enum value, System.Enum defaultValue)
		{
			// return the default value
			return defaultValue;
		}
		System.Enum IPersistBase.Serialize(string name, System.Enum value, System.Enum defaultValue)
		{
			return this.SerializeEnum(name, value, defaultValue);
		}
		#endregion
		/// <summary>
		/// Returns null for null. An object whose hash code is already cached is treated as
		/// visited, and the cached object is returned.
		/// </summary>
		public object Serialize(string name, object value, string typeName, DravoTec.WinForms.Internal.ObjFlags objFlags)
		{
			if (null == value)
				return null;
			// objects already visited are returned as they were
			object known = objectCache.GetObject((long)value.GetHashCode());
			if (null != known)
				return known;
			// With NoWrapper, each item of an enumerable is visited first, recursively and with no
			// flags, before the container itself is registered.
			if ((objFlags & DravoTec.WinForms.Internal.ObjFlags.NoWrapper) != 0)
			{
				System.Collections.IEnumerable items = value as System.Collections.IEnumerable;
				if (null != items)
				{
					foreach (System.Object item in items)
					{
						// maybe process subtypes - which can be arrays for example
						Serialize(name, item, (string)null, 0);
					}
				}
			}
			// Registering before calling persistable.Serialize makes a cycle that leads back to
			// this value hit the cache instead of recursing again.
			objectCache.SetObject(value, (long)value.GetHashCode());
			// special handling for Persistable objects
			DravoTec.WinForms.Internal.IPersistable persistable = value as DravoTec.WinForms.Internal.IPersistable;
			if (null != persistable)
				persistable.Serialize(false, this);
			// just return it
			return value;
		}
		#region IPersistBase Members
		DravoTec.WinForms.Internal.PersFlags DravoTec.WinForms.Internal.IPersistBase.Flags
		{
			get
			{
				return flags;
			}
			set
			{
				flags = value;
			}
		}
		int DravoTec.WinForms.Internal.IPersistBase.FileContents
		{
			get
			{
				return fileContents;
			}
			set
			{
				fileContents = value;
			}
		}
		int DravoTec.WinForms.Internal.IPersistBase.FileVersion
		{
			get
			{
				return fileVersion;
			}
			set
			{
				fileVersion = value;
			}
		}
		System.Globalization.CultureInfo DravoTec.WinForms.Internal.IPersistBase.Culture
		{
			get
			{
				return culture;
			}
			// Assignments are discarded, so Culture always stays invariant.
			set
			{
				// ignore
			}
		}
		public bool Start(object obj, string name, DravoTec.WinForms.Internal.PersFlags persFlags)
		{
			return true;
		}
		public void Dispose()
		{
		}
		public bool CanSerialize(string name)
		{
			return true;
		}
		/// <summary>
		/// Always reports no creation delegate, and the setter discards values, so
		/// CreateSerializedObject gets null from this serializer.
		/// </summary>
		System.EventHandler DravoTec.WinForms.Internal.IPersistBase.CreateObjectDelegate
		{
			get
			{
				return null;
			}
			set
			{}
		}
		public bool OpenElement(string name)
		{
			return true;
		}
		
		public void CloseElement()
		{
		}
		#endregion
	}
}
namespace DravoTec.WinForms
{
	/// <summary>
	/// Base class for persisters: it holds flags, file contents, file version, culture and the
	/// creation delegate, and supplies element methods that do nothing.
	/// </summary>
	internal class PersistBase
	{
		protected const long NoContentLong = 0L;

		protected const byte ContentKindOne = 1;

		protected const byte ContentKindZero = 0;

		protected const byte ValueKindZero = 0;

		protected const byte ValueKindOne = 1;

		protected const byte ValueKindTwo = 2;

		protected const byte ValueKindThree = 3;

		protected const byte StateZero = 0;

		protected const byte StateOne = 1;

		protected const byte StateTwo = 2;

		protected const byte StateThree = 3;

		protected const byte StateFour = 4;

		protected const byte StateFive = 5;

		protected const byte ModeZero = 0;

		protected const byte ModeOne = 1;

		protected const byte ModeFour = 4;


		protected DravoTec.WinForms.Internal.PersFlags persFlags;

		protected int fileContents;

		protected int fileVersion;

		protected System.Globalization.CultureInfo culture;

		protected System.EventHandler createObjectDelegate;

		public PersistBase()
		{
			// Culture starts as invariant, and the setter below ignores assignments, so it stays
			// invariant.
			this.culture = System.Globalization.CultureInfo.InvariantCulture;
		}

		public DravoTec.WinForms.Internal.PersFlags Flags
		{
			get
			{
				return this.persFlags;
			}
			set
			{
				this.persFlags = value;
			}
		}

		public int FileContents
		{
			get
			{
				return this.fileContents;
			}
			set
			{
				this.fileContents = value;
			}
		}

		public int FileVersion
		{
			get
			{
				return this.fileVersion;
			}
			set
			{
				this.fileVersion = value;
			}
		}

		public System.Globalization.CultureInfo Culture
		{
			get
			{
				return this.culture;
			}
			set
			{
			}
		}

		public System.EventHandler CreateObjectDelegate
		{
			get
			{
				return this.createObjectDelegate;
			}
			set
			{
				this.createObjectDelegate = value;
			}
		}
		public bool OpenElement(string name)
		{
			return true;
		}
		public void CloseElement()
		{
		}
		/// <summary>
		/// Only the eleven codes listed map to a type; any other code, such as Object, Empty,
		/// DBNull, SByte or the unsigned integer codes, returns null.
		/// </summary>
		protected static System.Type TypeFromTypeCode(System.TypeCode typeCode)
		{
			switch (typeCode)
			{
				case System.TypeCode.Boolean:
					return typeof(bool);
				case System.TypeCode.Char:
					return typeof(char);
				case System.TypeCode.Byte:
					return typeof(byte);
				case System.TypeCode.Int16:
					return typeof(short);
				case System.TypeCode.Int32:
					return typeof(int);
				case System.TypeCode.Int64:
					return typeof(long);
				case System.TypeCode.Single:
					return typeof(float);
				case System.TypeCode.Double:
					return typeof(double);
				case System.TypeCode.Decimal:
					return typeof(decimal);
				case System.TypeCode.DateTime:
					return typeof(System.DateTime);
				case System.TypeCode.String:
					return typeof(string);
			}
			return null;
		}
	}
}
