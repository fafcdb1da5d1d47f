/*
 * Writes persisted values as indented UTF-8 XML under a root element. Start opens the root and
 * Dispose closes it, so Start must be called first and Dispose last. A value equal to its default
 * is skipped, and names are upper-cased. Opening tags wait in pending and are only written once
 * something is written inside them; an element that ends up empty is either cut from pending or
 * written as a self-closing tag. SerializeObject writes nested objects through IPersistable and
 * their enumerable items, and keeps a record in written so that by-reference objects can be stored
 * as an index into that list.
 */
using DravoTec.WinForms.Internal;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
namespace DravoTec.WinForms
{
	internal sealed class XmlPersistWriter : DravoTec.WinForms.Internal.IPersistBase
	{
		/// <summary>
		/// Holds one entry per open element, and EndElement pops them in the reverse order of
		/// BeginElement.
		/// </summary>
		private class ElementStack
		{
			private System.Collections.Stack entries = new System.Collections.Stack();
			public void Push(XmlPersistWriter.ElementEntry entry)
			{
				this.entries.Push(entry);
			}
			public XmlPersistWriter.ElementEntry Pop()
			{
				return (XmlPersistWriter.ElementEntry)this.entries.Pop();
			}
			public void Clear()
			{
				this.entries.Clear();
			}
		}
		private class ElementEntry
		{
			public string Name;
			/// <summary>
			/// This is the exact opening-tag text appended to pending, without the indent tabs;
			/// EndElement uses its length to cut the tag back out.
			/// </summary>
			public string Content;
			public ElementEntry(string name, string content)
			{
				this.Name = name;
				this.Content = content;
			}
		}
		private const DravoTec.WinForms.Internal.PersFlags DefaultWriterFlags = (DravoTec.WinForms.Internal.PersFlags)2;
		private const DravoTec.WinForms.Internal.PersFlags FullAssemblyNames = (DravoTec.WinForms.Internal.PersFlags)4;
		private const DravoTec.WinForms.Internal.ObjFlags PrefixNames = (DravoTec.WinForms.Internal.ObjFlags)1;
		private const DravoTec.WinForms.Internal.ObjFlags ItemsFlag = (DravoTec.WinForms.Internal.ObjFlags)4;
		private const DravoTec.WinForms.Internal.ObjFlags InlineContent = (DravoTec.WinForms.Internal.ObjFlags)16;
		private const DravoTec.WinForms.Internal.ObjFlags IndexedItems = (DravoTec.WinForms.Internal.ObjFlags)32;
		private const DravoTec.WinForms.Internal.ObjFlags ExternalTypeFlag = (DravoTec.WinForms.Internal.ObjFlags)64;
		private const DravoTec.WinForms.Internal.ObjFlags NoTypeFlag = (DravoTec.WinForms.Internal.ObjFlags)128;
		private const DravoTec.WinForms.Internal.ObjFlags TypedItems = (DravoTec.WinForms.Internal.ObjFlags)512;
		private const DravoTec.WinForms.Internal.ObjFlags ByReference = (DravoTec.WinForms.Internal.ObjFlags)1024;
		private System.IO.TextWriter writer;
		private DravoTec.WinForms.Internal.PersFlags flags;
		private int fileContents;
		/// <summary>
		/// Text placed in front of value names while PrefixNames flattens a child object into its
		/// parent. For example, a prefix of "FONT" turns the value "size" into the element
		/// FONTSIZE.
		/// </summary>
		private string prefix;
		/// <summary>
		/// Opening tags that have not been written yet, because nothing has been written inside
		/// them so far.
		/// </summary>
		private System.Text.StringBuilder pending;
		/// <summary>
		/// The number of tabs in front of each written line.
		/// </summary>
		private int indent;
		private int fileVersion;
		private System.Globalization.CultureInfo culture;
		private string rootName;
		private XmlPersistWriter.ElementStack elements;
		private System.Collections.ArrayList written = new System.Collections.ArrayList();	// objects in the order the reader lists them
		public XmlPersistWriter(System.IO.Stream stream, System.Globalization.CultureInfo culture, DravoTec.WinForms.Internal.PersFlags flags)
		{
			// The UTF-8 encoding matches the encoding named in the declaration that Start writes.
			this.writer = new System.IO.StreamWriter(stream, System.Text.Encoding.UTF8);
			this.flags = (DefaultWriterFlags | flags);
			this.pending = new System.Text.StringBuilder(256);
			// A null culture falls back to the current culture for every number and name
			// conversion.
			this.culture = ((culture != null) ? culture : System.Globalization.CultureInfo.CurrentCulture);
			this.elements = new XmlPersistWriter.ElementStack();
		}
		public bool Start(object target, string name, DravoTec.WinForms.Internal.PersFlags flags)
		{
			this.rootName = name;
			this.writer.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
			this.writer.WriteLine("<{0}>", this.rootName);
			// Children of the root are written one tab in.
			this.indent++;
			this.elements.Clear();
			return true;
		}
		private void WriteIndented(string format, params object[] args)
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			stringBuilder.Append('\t', this.indent);
			this.writer.Write(stringBuilder);
			this.writer.WriteLine(format, args);
		}
		private bool WriteValue(string name, object value, object defaultValue)
		{
			// A skipped value writes nothing at all, so the reader finds no element for it.
			if (value == null || value.Equals(defaultValue))
			{
				return false;
			}
			// Any buffered opening tags of enclosing elements go out before the first value
			// written inside them.
			this.FlushPending();
			if (name != null)
			{
				// The prefix goes first, then the upper-cased name. For example, prefix "FONT",
				// name "size" and value 10 give <FONTSIZE>10</FONTSIZE>, with the text escaped.
				this.WriteIndented("<{2}{0}>{1}</{2}{0}>", new object[]
				{
					name.ToUpper(this.culture),
					System.Security.SecurityElement.Escape(System.Convert.ToString(value, this.culture)),
					this.prefix
				});
			}
			else
			{
				// An unnamed value becomes a bare text line inside the current element.
				this.WriteIndented("{0}", new object[]
				{
					System.Security.SecurityElement.Escape(System.Convert.ToString(value, this.culture))
				});
			}
			return true;
		}
		private void FlushPending()
		{
			// Setting Length to zero empties the buffer, so this loop runs at most once.
			while (this.pending.Length != 0)
			{
				this.writer.Write(this.pending);
				this.pending.Length = 0;
			}
		}
		public bool Serialize(string name, ref bool value, bool defaultValue)
		{
			return this.WriteValue(name, value, defaultValue);
		}
		bool DravoTec.WinForms.Internal.IPersistBase.Serialize(string name, ref int value, int defaultValue)
		{
			return this.WriteValue(name, value, defaultValue);
		}
		bool DravoTec.WinForms.Internal.IPersistBase.Serialize(string name, ref short value, short defaultValue)
		{
			return this.WriteValue(name, value, defaultValue);
		}
		bool DravoTec.WinForms.Internal.IPersistBase.Serialize(string name, ref double value, double defaultValue)
		{
			return this.WriteValue(name, value, defaultValue);
		}
		bool DravoTec.WinForms.Internal.IPersistBase.Serialize(string name, ref float value, float defaultValue)
		{
			return this.WriteValue(name, value, defaultValue);
		}
		public bool Serialize(string name, ref string value)
		{
			return this.WriteValue(name, value, null);
		}
		bool DravoTec.WinForms.Internal.IPersistBase.Serialize(string name, ref System.Drawing.Color value)
		{
			if (value.IsEmpty)
			{
				return false;
			}
			if (!value.IsNamedColor)
			{
				// The name of an unnamed color is its ARGB value in hex, so a "#" is put in front
				// of it.
				return this.WriteValue(name, "#" + value.Name, null);
			}
			return this.WriteValue(name, value.Name, null);
		}
		bool DravoTec.WinForms.Internal.IPersistBase.Serialize(string name, ref System.Drawing.Point value)
		{
			// An empty point, (0,0), is skipped; any other point is written as its ToString text.
			return !value.IsEmpty && this.WriteValue(name, value.ToString(), null);
		}
		bool DravoTec.WinForms.Internal.IPersistBase.Serialize(string name, ref System.Drawing.Image value)
		{
			return false;
		}
		bool DravoTec.WinForms.Internal.IPersistBase.Serialize(string name, ref System.Drawing.Font value)
		{
			if (value == null)
			{
				return false;
			}
			// The length before the opening tag is saved, so the tag can be cut out again if
			// nothing is written inside it.
			int length = this.pending.Length;
			// Tabs are appended for the current indent before it is raised for the children.
			this.pending.Append('\t', this.indent++);
			string text = name.ToUpper(this.culture);
			this.pending.Append(string.Format(this.culture, "<{0}>\r\n", new object[]
			{
				text
			}));
			string fontName = value.Name;
			double size = value.Size;
			bool bold = value.Bold;
			bool italic = value.Italic;
			bool underline = value.Underline;
			bool strikeout = value.Strikeout;
			// Only the properties that differ from Arial, 8.0 and false are written.
			this.WriteValue("Name", fontName, "Arial");
			this.WriteValue("Size", size, 8.0);
			this.WriteValue("Bold", bold, false);
			this.WriteValue("Italic", italic, false);
			this.WriteValue("Underline", underline, false);
			this.WriteValue("Strikeout", strikeout, false);
			this.indent--;
			// Each written value flushes pending, so pending still holding text here means nothing
			// was written and the opening tag is removed.
			if (this.pending.Length != 0)
			{
				this.pending.Length = length;
			}
			else
			{
				this.WriteIndented("</{0}>", new object[]
				{
					text
				});
			}
			return true;
		}
		public System.Enum SerializeEnum(string name, System.Enum value, System.Enum defaultValue)
		{
			// The writer never changes the value, so it is returned as given.
			this.WriteValue(name, value, defaultValue);
			return value;
		}
		System.Enum DravoTec.WinForms.Internal.IPersistBase.Serialize(string name, System.Enum value, System.Enum defaultValue)
		{
			return this.SerializeEnum(name, value, defaultValue);
		}
		public object Serialize(string name, object value, string typeName, DravoTec.WinForms.Internal.ObjFlags flags)
		{
			return this.SerializeObject(name, value, typeName, null, flags);
		}
		DravoTec.WinForms.Internal.PersFlags DravoTec.WinForms.Internal.IPersistBase.Flags
		{
			get
			{
				return this.flags;
			}
			set
			{
				this.flags = value;
			}
		}
		int DravoTec.WinForms.Internal.IPersistBase.FileContents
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
		int DravoTec.WinForms.Internal.IPersistBase.FileVersion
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
		System.Globalization.CultureInfo DravoTec.WinForms.Internal.IPersistBase.Culture
		{
			get
			{
				return this.culture;
			}
			set
			{
				this.culture = value;
			}
		}
		public void Dispose()
		{
			this.indent--;
			this.writer.WriteLine("</{0}>", this.rootName);
			this.writer.Flush();
		}
		public bool CanSerialize(string name)
		{
			return true;
		}
		System.EventHandler DravoTec.WinForms.Internal.IPersistBase.CreateObjectDelegate
		{
			get
			{
				return null;
			}
			set
			{
			}
		}
		public bool OpenElement(string name)
		{
			// This is paired with CloseElement, which drops the element again if nothing is
			// written inside it.
			return this.BeginElement(name, string.Empty);
		}
		private bool BeginElement(string name, string attributes)
		{
			if (attributes == null)
			{
				attributes = string.Empty;
			}
			name = name.ToUpper();
			this.pending.Append('\t', this.indent++);
			string text = string.Format(this.culture, "<{0}{1}>\r\n", new object[]
			{
				name,
				attributes
			});
			this.pending.Append(text);
			// The entry stores the tag text without its tabs.
			this.elements.Push(new XmlPersistWriter.ElementEntry(name, text));
			return true;
		}
		public void CloseElement()
		{
			this.EndElement(true);
		}
		private bool EndElement(bool dropIfEmpty)
		{
			XmlPersistWriter.ElementEntry entry = this.elements.Pop();
			this.indent--;
			// An empty pending buffer means something was written inside, so the element gets a
			// closing tag.
			if (this.pending.Length == 0)
			{
				this.WriteIndented("</{0}>", new object[]
				{
					entry.Name
				});
				return true;
			}
			if (dropIfEmpty)
			{
				// The indent has already been lowered back to the tab count appended at
				// BeginElement. For example, opening at indent 2 appended two tabs, so this
				// removes Content.Length + 2 characters.
				this.pending.Length -= entry.Content.Length + this.indent;
				return false;
			}
			// The text ends in ">\r\n", so the '/' goes just before '>' and "<ITEM>" becomes
			// "<ITEM/>"; flushing then writes the enclosing tags as well.
			this.pending.Insert(this.pending.Length - 3, '/');
			this.FlushPending();
			return true;
		}
		private object SerializeObject(string name, object value, string typeName, string attributes, DravoTec.WinForms.Internal.ObjFlags flags)
		{
			bool elementBegun = false;
			if (value == null)
			{
				// Null is still recorded so that positions in written stay aligned with the
				// reader's list.
				this.written.Add(null);
				return null;
			}
			// An object written before is stored as its position in written. For example, the
			// third recorded object is written as 2.
			if ((flags & ByReference) != 0 && this.written.Contains(value))
			{
				this.WriteValue(name, this.written.IndexOf(value), null);
				return value;
			}
			// Everything recorded from this point on is removed again if the element is dropped.
			int firstWritten = this.written.Count;
			if (name != null)
			{
				name = name.ToUpper(this.culture);
				// With PrefixNames or InlineContent the object gets no element of its own, and its
				// values go into the current element.
				if ((flags & (PrefixNames | InlineContent)) == 0)
				{
					string text = (attributes != null) ? attributes : string.Empty;
					// A typeName passed in leaves out the type attribute, and so does NoTypeFlag.
					if (typeName == null && (flags & NoTypeFlag) == 0)
					{
						Type type = value.GetType();
						typeName = type.ToString();
						Assembly assembly = type.Assembly;
						// The assembly attribute is added only with ExternalTypeFlag, and only for
						// types from an assembly other than this writer's.
						if ((flags & ExternalTypeFlag) != 0 && assembly != this.GetType().Assembly)
						{
							text += string.Format(this.culture, " type=\"{0}\" assembly=\"{1}\"", new object[]
							{
								typeName,
								this.GetAssemblyName(assembly)
							});
						}
						else
						{
							text += string.Format(this.culture, " type=\"{0}\"", new object[]
							{
								typeName
							});
						}
					}
					this.BeginElement(name, text);
					elementBegun = true;
				}
			}
			DravoTec.WinForms.Internal.IPersistable persistable = value as DravoTec.WinForms.Internal.IPersistable;
			if (persistable != null)
			{
				string savedPrefix = null;
				if ((flags & PrefixNames) != 0)
				{
					savedPrefix = this.prefix;
					if (this.prefix == null)
					{
						// Prefixes build up through nesting, so an outer "A" and an inner "B" give
						// "AB"; the saved prefix is put back afterwards.
						this.prefix = name;
					}
					else
					{
						this.prefix += name;
					}
				}
				// The object writes its own values back through this writer.
				persistable.Serialize(true, this);
				if ((flags & PrefixNames) != 0)
				{
					this.prefix = savedPrefix;
				}
			}
			if ((flags & (ItemsFlag | IndexedItems)) != 0)
			{
				this.SerializeItems(value, flags);
			}
			else if (value is System.Array)
			{
				// Arrays always get their items written with index attributes.
				this.SerializeItems(value, flags | IndexedItems);
			}
			// Empty elements are dropped only when they carry no attributes and no
			// ExternalTypeFlag; the others are kept as self-closing tags. EndElement returns false
			// only when it drops the element.
			if (elementBegun && !this.EndElement((flags & ExternalTypeFlag) == 0 && string.IsNullOrEmpty(attributes)))
			{
				this.written.RemoveRange(firstWritten, this.written.Count - firstWritten);	// the reader finds no element, nor what was in it
			}
			// The object is added after its contents, so nested objects come before it in written.
			this.written.Add(value);
			return value;
		}
		private void SerializeItems(object value, DravoTec.WinForms.Internal.ObjFlags flags)
		{
			// Items carry no type attribute unless TypedItems is set.
			DravoTec.WinForms.Internal.ObjFlags itemFlags = NoTypeFlag;
			if ((flags & TypedItems) != 0)
			{
				itemFlags = 0;
			}
			System.Collections.IEnumerable enumerable = value as System.Collections.IEnumerable;
			DravoTec.WinForms.Internal.IListPersist listPersist = value as DravoTec.WinForms.Internal.IListPersist;
			if (enumerable == null)
			{
				return;
			}
			string[] indexNames = null;
			int indexCount = 0;
			if (listPersist != null)
			{
				// This returns how many index attributes each item gets, along with their names.
				indexCount = listPersist.GetIndexes(out indexNames);
			}
			int itemIndex = 0;
			IEnumerator enumerator = enumerable.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					object current = enumerator.Current;
					if (current == null)
					{
						// A null item is not written, but it still uses up an index, so the items
						// after it keep their positions.
						itemIndex++;
						continue;
					}
					object item = current;
					Type type = current.GetType();
					StringBuilder stringBuilder = new StringBuilder();
					if (listPersist != null)
					{
						int[] indexes;
						// The list can swap in a different object to write for each enumerated
						// item.
						listPersist.EnumeratedItemToIndex(current, out indexes, out item);
						for (int i = 0; i < indexCount; i++)
						{
							// When there is no index array, every index attribute gets the running
							// item count.
							int position = (indexes == null) ? itemIndex : indexes[i];
							stringBuilder.Append(string.Format(this.culture, " {0}=\"{1}\"", new object[]
							{
								indexNames[i],
								position
							}));
						}
						this.SerializeObject("ITEM", item, null, stringBuilder.ToString(), itemFlags);
					}
					else
					{
						if ((flags & IndexedItems) != 0)
						{
							stringBuilder.Append(string.Format(this.culture, " index=\"{0}\"", new object[]
							{
								itemIndex
							}));
						}
						// Simple types are written as converted text, and their element is always
						// kept, even when empty.
						if (SerializationHelper.IsSimpleType(type))
						{
							TypeConverter converter = TypeDescriptor.GetConverter(type);
							this.BeginElement("ITEM", stringBuilder.ToString());
							this.WriteValue(null, converter.ConvertTo(null, this.culture, item, typeof(string)), null);
							this.EndElement(false);
						}
						else
						{
							this.SerializeObject("ITEM", item, null, stringBuilder.ToString(), itemFlags);
						}
					}
					itemIndex++;
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}
		private string GetAssemblyName(System.Reflection.Assembly assembly)
		{
			// With FullAssemblyNames set, the full assembly name is asked for.
			return SerializationHelper.GetAssemblyName(assembly, (this.flags & FullAssemblyNames) != 0);
		}
	}
}
