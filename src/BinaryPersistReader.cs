/*
 * Reads a binary stream back into values and object graphs: primitives, strings, colors, points,
 * images, fonts, enums, arrays, collections and reflectively created objects. Start must run
 * first, because it checks the header, records the root type's assembly and namespace, and reads
 * the saved assembly and namespace names that ReadType uses to remap types. Shared objects, types
 * and assemblies are stored as 64-bit ids, and m_identifier maps each id already read to its
 * instance, so repeated references yield one object. ReadObject dispatches on a kind byte and lets
 * IPersistable objects call back into these Serialize overloads. Every read depends on stream
 * order, so calls must match the writer's sequence exactly.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;

using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <exclude />
	internal sealed class BinaryPersistReader : PersistBase, IPersistBase
	{
		#region Fields
		/// <summary>
		/// Every read advances this reader, so each method consumes exactly the bytes its
		/// counterpart wrote.
		/// </summary>
		private BinaryReader m_reader;
		/// <summary>
		/// Maps stream ids to objects, fonts, types and assemblies already read, so a later
		/// occurrence of the same id reuses the instance instead of reading a body again.
		/// </summary>
		private ObjectIdCache m_identifier;
		/// <summary>
		/// Assembly name saved in the header; a type record naming it, or naming nothing, resolves
		/// to m_assembly.
		/// </summary>
		private string m_savedAssembly;
		/// <summary>
		/// Namespace of the current root type, substituted for m_savedNs when resolving types from
		/// the root assembly.
		/// </summary>
		private string m_ns;
		private string m_savedNs;
		/// <summary>
		/// Assembly of the root passed to Start; stays null when Start got no root.
		/// </summary>
		private Assembly m_assembly;
		/// <summary>
		/// True when Start saw a magic value whose low byte is 1; ReadType then resolves types
		/// through FindGalleryType.
		/// </summary>
		private bool m_mapTypes;
		#endregion

		#region Constructor
		/// <summary>
		/// Dispose below is empty, so this reader never closes the stream it wraps.
		/// </summary>
		public BinaryPersistReader(Stream stream)
		{
			m_reader = new BinaryReader(stream);
			m_identifier = new ObjectIdCache();
		}
		#endregion

		#region selectable types Serialize methods
		//
		// Summary:
		//     Reads a bool value from the input stream.
		public bool Serialize(String name, ref bool value, bool defaultValue)
		{
			// Reads one byte; the name and default are ignored, and the result is always true.
			value = m_reader.ReadBoolean();
			return true;
		}

		bool IPersistBase.Serialize(String name, ref int value, int defaultValue)
		{
			value = m_reader.ReadInt32();
			return true;
		}

		bool IPersistBase.Serialize(String name, ref short value, short defaultValue)
		{
			value = m_reader.ReadInt16();
			return true;
		}

		bool IPersistBase.Serialize(String name, ref double value, double defaultValue)
		{
			value = m_reader.ReadDouble();
			return true;
		}

		bool IPersistBase.Serialize(String name, ref float value, float defaultValue)
		{
			value = m_reader.ReadSingle();
			return true;
		}

		//
		// Summary:
		//     Reads a string value from the input stream.
		public bool Serialize(String name, ref String value)
		{
			// A presence byte precedes every string: 0 gives null and nothing further is read;
			// otherwise a length-prefixed string follows, so null and "" stay distinct.
			if (m_reader.ReadByte() == 0)
			{
				value = null;
			}
			else
			{
				value = m_reader.ReadString();
			}
			return true;
		}

		bool IPersistBase.Serialize(String name, ref Color value)
		{
			// Color goes through ReadObject with id 0, so it is never cached; the stream's kind
			// byte decides how it is decoded.
			value = (Color)ReadObject(value, "A", ObjFlags.None, 0);
			return true;
		}

		bool IPersistBase.Serialize(String name, ref Point value)
		{
			value.X = m_reader.ReadInt32();
			value.Y = m_reader.ReadInt32();
			return true;
		}

		bool IPersistBase.Serialize(String name, ref Image value)
		{
			// Layout is an int32 byte count, then the encoded image bytes; a count of 0 leaves the
			// value null.
			int length = m_reader.ReadInt32();
			if (value != null)
			{
				// The old image is disposed even when the stream holds no replacement.
				value.Dispose();
				value = null;
			}
			if (length != 0)
			{
				byte[] buffer = new byte[length];
				m_reader.Read(buffer, 0, length);
				// The MemoryStream is not disposed because Image.FromStream needs its stream to
				// stay open for the image's lifetime.
				MemoryStream strm = new MemoryStream(buffer);
				value = Image.FromStream(strm);
			}
			return true;
		}

		bool IPersistBase.Serialize(String name, ref Font value)
		{
			long id;
			bool isNew;

			// A cached id returns the shared Font and false, meaning no font data was read; a new
			// id is followed by a name count, the names, a float size and a style enum.
			object obj = ReadReference(out isNew, out id);
			if (isNew)
			{
				int count = 0;
				float size = 8f;
				FontStyle style = FontStyle.Regular;
				((IPersistBase)this).Serialize(name, ref count, 1);
				string[] names = new string[count];
				for (int i = 0; i < count; i++)
				{
					string s = null;
					Serialize(name, ref s);
					names[i] = s;
				}
				((IPersistBase)this).Serialize(name, ref size, 8f);
				style = (FontStyle)ReadEnum(name, style, System.Drawing.FontStyle.Regular);
				// Only the first stored name is used; the rest are read just to keep the stream
				// aligned.
				value = new Font(names[0], size, style, GraphicsUnit.Point);
				// Registering under the id lets later references to the same font reuse this
				// instance.
				m_identifier.SetObject(value, id);
				return true;
			}
			value = (Font)obj;
			return false;
		}

		//
		// Summary:
		//     Reads an Enum value from the input stream.
		public Enum ReadEnum(string name, Enum value, Enum defaultValue)
		{
			ulong enumValue;
			// Width follows value's type: int-based enums take 4 bytes and every other underlying
			// type 8, so an enum based on byte still reads a ulong. value must not be null.
			if (Enum.GetUnderlyingType(value.GetType()) == typeof(int))
				enumValue = m_reader.ReadUInt32();
			else
				enumValue = m_reader.ReadUInt64();
			return (Enum)Enum.ToObject(value.GetType(), enumValue);

		}
		Enum IPersistBase.Serialize(string name, Enum value, Enum defaultValue)
		{
			return ReadEnum(name, value, defaultValue);
		}

		//
		// Summary:
		//     Reads a generic object from the input stream.
		public object Serialize(string name, object value, string type, ObjFlags flags)
		{
			long id;
			bool isNew;

			// Id 0 yields null, a known id yields the cached object, and only an unseen id is
			// followed by an object body, which ReadObject registers under that id.
			object obj = ReadReference(out isNew, out id);
			if (!isNew)
				return obj;
			if (type != null)
				flags |= ObjFlags.Casting;
			return ReadObject(value, type, flags, id);
		}
		#endregion

		#region start method
		//
		// Summary:
		//     Reads and checks the stream header before the objects are read.
		public bool Start(object root, string header, PersFlags flags)
		{
			// Read the header.
			int len = header.Length;
			// Header chars are compared one by one; the first mismatch returns false before the
			// magic value is read.
			char[] stored = m_reader.ReadChars(len);
			for (int i = 0; i < len; i++)
			{
				if (stored[i] != header[i])
					return false;
			}

			if (root != null)
			{
				// The root's assembly and namespace must be known before any type record is
				// resolved.
				this.SetRootType(root.GetType());
			}

			// Read the magic key.
			ushort magic = m_reader.ReadUInt16();
			m_reader.ReadInt32();	// skip instance length
			// Only the low byte is tested: 0x0201 enables type mapping and adds BinaryFormat to
			// persFlags, while 0x0200 disables it.
			if ((magic & 0xFF) != 1)
			{
				m_mapTypes = false;
			}
			else
			{
				persFlags |= PersFlags.BinaryFormat;
				m_mapTypes = true;
			}
			// The saved assembly and namespace names follow the magic value and the skipped
			// length.
			m_savedAssembly = m_reader.ReadString();
			m_savedNs = m_reader.ReadString();
			return true;
		}
		#endregion

		/// <summary>
		/// Leaves the fields unchanged for a null type; callers ignore the result.
		/// </summary>
		private bool SetRootType(Type type)
		{
			if (type == null)
				return false;
			m_assembly = type.Assembly;
			m_ns = type.Namespace;
			return true;
		}

		#region implement IDiscardable
		public void Dispose()
		{
		}
		#endregion implement IDiscardable

		#region implement IPersistBase
		//
		// Summary:
		//     Determines whether a name can be written to the output stream.
		public bool CanSerialize(string name)
		{
			// Every name is reported as not serializable.
			return false;
		}
		#endregion

		#region private methods

		/// <summary>
		/// Three outcomes: id 0 gives null with isNew false; a cached id gives its object with
		/// isNew false; an unseen id gives null with isNew true, and the caller must then read the
		/// body and register it.
		/// </summary>
		private object ReadReference(out bool isNew, out long id)
		{
			id = m_reader.ReadInt64();	// identifier
			if (id == 0)
			{
				isNew = false;
				return null;
			}
			object obj = m_identifier.GetObject(id);
			if (obj != null)
			{
				isNew = false;
				return obj;
			}
			isNew = true;
			return null;
		}

		/// <summary>
		/// Layout: an int64 id (0 means no type), then a bool type-info flag read even when the id
		/// is cached; type info holds an assembly id, the assembly name if that id is unseen, a
		/// namespace and a type name.
		/// </summary>
		private Type ReadType(object value, String name, out bool isNew, out long id)
		{
			isNew = true;
			id = m_reader.ReadInt64();	// Identifier
			if (id == 0)
				return null;
			Type ret = (Type)m_identifier.GetObject(id);
			bool hasTypeInfo = m_reader.ReadBoolean();
			if (ret != null)
			{
				isNew = false;
				return ret;
			}

			if (hasTypeInfo)
			{
				long asmId = m_reader.ReadInt64();
				Assembly asm = (Assembly)m_identifier.GetObject(asmId);
				if (asm == null)
				{
					string asmName = m_reader.ReadString();
					// An empty name or the saved name maps to the current root assembly, so the
					// root assembly may be renamed between write and read.
					if ((asmName.Length == 0) || (asmName == m_savedAssembly))
						asm = m_assembly;
					else
						asm = SerializationHelper.LoadAssemblyByName(asmName, (persFlags & PersFlags.SerializeBackwardCompatible) != 0);
					// Caching the assembly lets later types from it store only the assembly id.
					m_identifier.SetObject(asm, asmId);
				}

				string ns = m_reader.ReadString();
				string typeName = m_reader.ReadString();
				// For the root assembly the saved namespace is swapped, e.g. "Old.Ctl." with saved
				// "Old" and current "New" becomes "New.Ctl."; Replace rewrites every occurrence.
				if (asm != m_assembly)
					ns = SerializationHelper.NormalizeTypeName(ns);
				else
					ns = ns.Replace(m_savedNs, m_ns);

				if (m_mapTypes)
				{
					ret = SerializationHelper.FindGalleryType(ret, value, asm, typeName, ns);
				}
				else
				{
					// Namespace and type name are joined with no separator, so any dot between
					// them must come from the stream.
					string fullName = ns + typeName;
					ret = asm.GetType(fullName);
					if (ret == null)
					{
						if (value == null)
						{
							// When GetType fails and no instance exists, every type in the
							// assembly is scanned for a matching FullName; with an instance, the
							// instance's type is used.
							Type[] types = asm.GetTypes();
							for (int i = 0; i < types.Length; i++)
							{
								Type candidate = types[i];
								if (candidate.FullName == fullName)
								{
									ret = candidate;
									break;
								}
							}
						}
						else
						{
							ret = value.GetType();
						}
					}
				}

				if (ret == null)
				{
					Trace.WriteLine(string.Format(
						CultureInfo.InvariantCulture,
						"Serializing: Type is null {0}{1}", ns, typeName));
				}
			}
			else
			{
				// Without type info, the existing instance's type is used, or with no instance a
				// root-namespace type named after the member name.
				if (value == null)
					ret = m_assembly.GetType(m_ns + "." + name);
				else
					ret = value.GetType();

				if (ret == null)
				{
					Trace.WriteLine(string.Format(
						CultureInfo.InvariantCulture,
						"Serializing: Type is null {0}.{1}", m_ns, name));
				}
			}

			// store classes needed for deserialization
			if (ret != null)
				m_identifier.SetObject(ret, id);
			// isNew stays true for id 0 and for new types; only a cached id sets it false.
			return ret;
		}

		// read a object type information from stream
		private Type ReadTypeInfo()
		{
			bool isNew;
			long id;

			// Used for array element types, where no instance or member name helps resolve the
			// type.
			return ReadType(null, null, out isNew, out id);
		}

		/// <summary>
		/// Layout: an int16 item TypeCode, then items each preceded by a nonzero byte and ended by
		/// a 0 byte. With SerializeCollection set, existing items are read into rather than
		/// replaced; otherwise the collection is cleared first.
		/// </summary>
		private void ReadItems(object obj, ObjFlags flags)
		{
			bool merge = ((persFlags & PersFlags.SerializeCollection) != 0);
			PropertyInfo pi = null;
			TypeCode type = (TypeCode)m_reader.ReadInt16();
			ObjFlags itemFlags;
			if ((flags & ObjFlags.BindReadonly) != 0)
				itemFlags = ObjFlags.BindReadonly;
			else
				itemFlags = ObjFlags.None;

			IListPersist list = obj as IListPersist;
			if (list != null)
			{
				int[] indexes;
				object item;
				// A null key probe tells whether the list supports int[] keys; if no indexes come
				// back, items fall back to the generic add path.
				list.EnumeratedItemToIndex(null, out indexes, out item);
				if (!merge)
					list.Clear();
				if (indexes == null)
					list = null;
			}
			else if (merge)
			{
				if (obj != null)
					pi = obj.GetType().GetProperty("Item", new Type[1] { typeof(int) });
			}
			else
			{
				SerializationHelper.TryClearCollection(obj);
			}

			int i = 0;
			while (m_reader.ReadByte() != 0)
			{
				object current = null;
				int[] key = null;
				bool haveKey = true;
				// An exception while reading the key or looking up an existing item is swallowed,
				// leaving current null so the value is read as a new item.
				try
				{
					if (list != null)
					{
						key = (int[])Serialize(null, null, null, ObjFlags.Dynamic);
						if (key == null)
							haveKey = false;
						else if (merge)
							current = list.ItemFromIndex(key);
					}
					else if (merge && (pi != null))
					{
						current = pi.GetValue(obj, new object[] { i });
					}
				}
				catch (Exception)
				{
					// skip exceptions
				}

				if (haveKey)
				{
					object value = ReadValue(current, null, type, false, itemFlags);
					// A merged value read into an existing item is already in place; only new or
					// unmatched items are added or set.
					if (!merge || (current == null))
					{
						if (list == null)
							SerializationHelper.TryAddToCollection(obj, value);
						else
							list.SetItem(key, value);
					}
				}
				i++;
			}
		}

		/// <summary>
		/// Layout: a bool marking a stored element type (int16 TypeCode, with full type info when
		/// it is Object), a skipped instance length, the element count, then the elements.
		/// </summary>
		private Array ReadArray(Array array, ObjFlags flags)
		{
			int len;
			TypeCode type;
			Type t;
			ObjFlags itemFlags;

			if ((flags & ObjFlags.BindReadonly) != 0)
				itemFlags = ObjFlags.BindReadonly;
			else
				itemFlags = ObjFlags.None;

			if (m_reader.ReadBoolean())
			{
				type = (TypeCode)m_reader.ReadInt16();
				if (type == TypeCode.Object)
				{
					t = ReadTypeInfo();
					type = Type.GetTypeCode(t);
				}
				else
				{
					t = PersistBase.TypeFromTypeCode(type);
				}
			}
			else
			{
				t = null;
				type = TypeCode.Object;
			}

			len = m_reader.ReadInt32();	// instanceLength
			len = m_reader.ReadInt32();
			Array ret = array;
			// The given array is reused only with KeepInstance and an equal length; e.g. 3 stored
			// elements against a 5-element array produce a new array.
			if (((flags & ObjFlags.KeepInstance) == 0) || (len != array.Length))
				ret = Array.CreateInstance(t, len);

			// read elements of fixed type
			if (type == TypeCode.Int32)
			{
				int[] ai = (int[])ret;
				for (int i = 0; i < len; i++)
				{
					ai[i] = m_reader.ReadInt32();
				}
			}
			else if (type == TypeCode.Double)
			{
				double[] ad = (double[])ret;
				for (int i = 0; i < len; i++)
				{
					ad[i] = m_reader.ReadDouble();
				}
			}
			else
			{
				for (int i2 = 0; i2 < len; i2++)
				{
					object value = null;
					// In collection mode the existing element at that index is passed in so it can
					// be reused.
					if (((persFlags & PersFlags.SerializeCollection) != 0) && (array != null) && (i2 < array.Length))
						value = array.GetValue(i2);
					ret.SetValue(ReadValue(value, null, TypeCode.Empty, true, itemFlags), i2);
				}
			}
			return ret;
		}

		private Color ReadColor()
		{
			// An int16 code: -2 is Color.Empty, -1 is followed by A, R, G, B bytes, and any other
			// value is a KnownColor.
			short colorCode = m_reader.ReadInt16();
			switch (colorCode)
			{
				case (short)-2:
					{
						return Color.Empty;
					}
				case (short)-1:
					{
						byte a = m_reader.ReadByte();
						byte r = m_reader.ReadByte();
						byte g = m_reader.ReadByte();
						byte b = m_reader.ReadByte();
						// Alpha 0 always gives Color.Transparent, whatever the RGB bytes.
						if (a == 0)
							return Color.Transparent;
						return Color.FromArgb(a, r, g, b);
					}
			}
			return Color.FromKnownColor((KnownColor)colorCode);
		}

		private Point ReadPoint()
		{
			int x = m_reader.ReadInt32();
			int y = m_reader.ReadInt32();
			return new Point(x, y);
		}

		/// <summary>
		/// Kind byte: 5 keeps the current value, 1 is an inline value (sub-byte 1 color, 4 point,
		/// else null), 4 an array, and anything else a type record and body; kind 2 means
		/// collection items come first, then a second kind byte.
		/// </summary>
		private object ReadObject(object value, string name, ObjFlags flags, long objId)
		{
			object original = value;
			if (((persFlags & PersFlags.SerializeCollection) == 0) && ((flags & ObjFlags.KeepInstance) == 0))
				value = null;

			// read element that was saved
			byte kind = m_reader.ReadByte();
			if (kind == 5)
				return value;
			if (kind == 1)
			{
				byte valueKind = m_reader.ReadByte();
				if (valueKind == 1)
					return ReadColor();
				if (valueKind == 4)
					return ReadPoint();
				return null;
			}
			if (kind == 4)
				return ReadArray(value as Array, flags);

			bool isNew;
			long typeId;
			Type type = ReadType(value, name, out isNew, out typeId);
			if ((type == null) && (value == null))
				return null;

			object obj;
			// An existing instance is kept when its type matches or KeepInstance is set; otherwise
			// one is created, and if creation fails the caller's original value is used.
			if ((value != null) && ((type == value.GetType()) || ((flags & ObjFlags.KeepInstance) != 0)))
			{
				obj = value;
			}
			else
			{
				bool bind = (flags & ObjFlags.BindReadonly) != 0;
				EventHandler createDelegate = bind ? createObjectDelegate : null;
				obj = SerializationHelper.CreateSerializedObject(type, createDelegate, m_assembly);
				if (obj == null)
					obj = original;
			}

			// Registered before its members are read, so references back to this object inside its
			// body resolve to it.
			if (objId != 0)
				m_identifier.SetObject(obj, objId);

			if (kind == 2)
			{
				ReadItems(obj, flags); // stream into collection
				kind = m_reader.ReadByte();
			}

			switch (kind)
			{
				case 0:
					{
						IPersistable persistable = obj as IPersistable;
						if (persistable != null)
						{
							// The object reads its own members through this reader; false selects
							// reading.
							persistable.Serialize(false, this);
						}
						break;
					}
				case 2:
					{
						// Each entry is prefixed by a nonzero byte and ended by 0; names run "0",
						// "2", "4"; this path returns before OnDeserialization.
						int index = 0;
						while (m_reader.ReadByte() != 0)
						{
							object item = Serialize(index.ToString(culture), null, null, ObjFlags.None);
							SerializationHelper.TryAddToCollection(obj, item);
							index += 2;
						}
						return obj;
					}
			}

			// Reached for every body except the second collection form, after all members are
			// read.
			IDeserializationCallback idc = obj as IDeserializationCallback;
			if (idc != null)
				idc.OnDeserialization(null);
			return obj;
		}

		/// <summary>
		/// The type code is passed in or read as int16. Object values carry another kind byte,
		/// numbered differently from ReadObject's: 0 enum, 1 object, 3 array, 4 point, any other a
		/// referenced object.
		/// </summary>
		private object ReadValue(object value, string name, TypeCode type, bool readTypeCode, ObjFlags flags)
		{
			if (readTypeCode)
				type = (TypeCode)m_reader.ReadInt16();

			// extended type
			if (type == TypeCode.Object)
			{
				byte kind = m_reader.ReadByte();
				switch (kind)
				{
					case 0: // Enum
						{
							Type enumType;
							bool isNew;
							long id;
							enumType = ReadType(value, null, out isNew, out id);
							// The enum's type record is followed by its underlying value with its
							// own type code.
							return Enum.ToObject(enumType, ReadValue(null, name, TypeCode.Empty, true, flags));
						}
					case 1:
						{
							return ReadObject(value, null, ObjFlags.None, 0);
						}
					case 3: // Array
						{
							return ReadArray((Array)null, ObjFlags.None);
						}
					case 4: // Point
						{
							return ReadPoint();
						}
					default:
						{
							return Serialize(name, value, null, flags);
						}
				}
			}

			switch (type)
			{
				case TypeCode.Boolean:
					{
						return m_reader.ReadBoolean();
					}
				case TypeCode.Char:
					{
						return m_reader.ReadChar();
					}
				case TypeCode.SByte:
					{
						return m_reader.ReadSByte();
					}
				case TypeCode.Byte:
					{
						return m_reader.ReadByte();
					}
				case TypeCode.Int16:
					{
						return m_reader.ReadInt16();
					}
				case TypeCode.Int32:
					{
						return m_reader.ReadInt32();
					}
				case TypeCode.Int64:
					{
						return m_reader.ReadInt64();
					}
				case TypeCode.UInt16:
					{
						return m_reader.ReadUInt16();
					}
				case TypeCode.UInt32:
					{
						return m_reader.ReadUInt32();
					}
				case TypeCode.UInt64:
					{
						return m_reader.ReadUInt64();
					}
				case TypeCode.Decimal:
					{
						return m_reader.ReadDecimal();
					}
				case TypeCode.Single:
					{
						return m_reader.ReadSingle();
					}
				case TypeCode.Double:
					{
						return m_reader.ReadDouble();
					}
				case TypeCode.DateTime:
					{
						double dateValue = m_reader.ReadDouble();
						// DateTime is stored as a double and converted by
						// AdornmentPainter.DoubleToDate.
						return AdornmentPainter.DoubleToDate(dateValue);
					}
				case TypeCode.String:
					{
						return m_reader.ReadString();
					}
				default:
					{
						// Codes not listed, such as Empty or DBNull, consume nothing and yield
						// null.
						return null;
					}
			}
		}
		#endregion private methods
	}
}
