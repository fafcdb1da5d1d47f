/*
 * Reads localized control settings by key. ResourceLookup builds keys of the form "base.name" in
 * one reused StringBuilder and fetches them from a ResourceSet, either supplied or loaded for a
 * type. ResourceSetOptimized fills the set's table from a compact binary stream: assembly names,
 * types with converters, property names, then per-control records. Each record becomes
 * "control.Property" keys, the key shape ResourceLookup asks for.
 */
namespace DravoTec.WinForms.Internal.UI
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Globalization;
	using System.IO;
	using System.Resources;
	using System.Text;
	using System.ComponentModel;
	using System.Reflection;
	using System.Threading;

	internal struct ResourceLookup
	{
		/// <summary>
		/// Reused by every lookup; text past m_nameBaseLength is overwritten on each call.
		/// </summary>
		StringBuilder m_nameBuilder;
		/// <summary>
		/// Stays 0 until SetBaseName, so earlier lookups use the bare name as the key.
		/// </summary>
		int m_nameBaseLength;
		ResourceSet m_resourceSet;
		internal string BaseName;

		internal ResourceLookup(ResourceSet resourceSet, Type type)
		{
			m_nameBuilder = new StringBuilder(20);
			if (resourceSet == null)
			{
				// Loads the type's resources for the current UI culture, creating the set if
				// needed and falling back to parent cultures.
				System.Resources.ResourceManager rm = new System.Resources.ResourceManager(type);
				m_resourceSet = rm.GetResourceSet(System.Threading.Thread.CurrentThread.CurrentUICulture, true, true);
			}
			else
				m_resourceSet = resourceSet;
			m_nameBaseLength = 0;
			BaseName = null;
		}

		internal string GetBaseName()
		{
			return BaseName;
		}

		internal void SetBaseName(string value)
		{
			BaseName = value;
			// The extra 1 keeps the dot when lookups truncate; "button1" gives 8.
			m_nameBaseLength = BaseName.Length + 1;
			m_nameBuilder.Length = 0;
			m_nameBuilder.Append(BaseName);
			m_nameBuilder.Append('.');
		}

		internal object GetObject(string name)
		{
			// Truncate to "base." and append: base "button1" and name "Text" give "button1.Text".
			m_nameBuilder.Length = m_nameBaseLength;
			m_nameBuilder.Append(name);
			return m_resourceSet.GetObject(m_nameBuilder.ToString());
		}

		internal string GetString(string name)
		{
			m_nameBuilder.Length = m_nameBaseLength;
			m_nameBuilder.Append(name);
			return m_resourceSet.GetString(m_nameBuilder.ToString());
		}
	}

	public class ResourceSetOptimized : System.Resources.ResourceSet
	{
		public ResourceSetOptimized()
		{
		}

		public ResourceSetOptimized(System.IO.Stream stream)
		{
			System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
			// The entries added to ResourceSet's protected table are what lookups on this set
			// return.
			Hashtable assembliesTable = Table;
			CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;

			short assemblyCount = reader.ReadInt16();
			Assembly[] assemblies = new Assembly[assemblyCount];

			//LOAD Assemblies
			for (short i = 0; i < assemblyCount; i++)
			{
				string s = reader.ReadString();
				// Names starting "System," resolve to the core library assembly instead of being
				// loaded by name.
				if (s.StartsWith("System,"))
					assemblies[i] = typeof(bool).Assembly;
				else
					assemblies[i] = DravoTec.WinForms.SerializationHelper.LoadAssemblyByName(s, false);
			}
			assemblyCount = reader.ReadInt16();
			Type[] types = new Type[assemblyCount];
			TypeConverter[] converters = new TypeConverter[assemblyCount];

			//LOAD Types
			for (short i = 0; i < assemblyCount; i++)
			{
				short assemblyN = reader.ReadInt16();
				string s = reader.ReadString();
				// Each type record names its assembly by index into the array read above.
				types[i] = assemblies[assemblyN].GetType(s);
				converters[i] = TypeDescriptor.GetConverter(types[i]);
			}

			assemblyCount = reader.ReadInt16();
			string[] parms = new string[assemblyCount];

			for (int i = 0; i < assemblyCount; i++)
				parms[i] = reader.ReadString();

			assemblyCount = reader.ReadInt16();
			for (short i = 0; i < assemblyCount; i++)
			{
				//Retrieve the current controlname
				string currentControlname = reader.ReadString();

				//Read out the flags of the stored entries
				ResourceSetFlags flags = (ResourceSetFlags)reader.ReadInt16();

				// Fields follow in fixed flag order; flags 3 means Location then Size, four int16
				// values. Hashtable.Add throws on a repeated key.
				if ((flags & ResourceSetFlags.Location2) != 0)
				{
					short tLt = reader.ReadInt16();
					short tTop = reader.ReadInt16();
					assembliesTable.Add(currentControlname + ".Location", new Point(tLt, tTop));
				}

				if ((flags & ResourceSetFlags.Size) != 0)
				{
					short tWidth = reader.ReadInt16();
					short tHeight = reader.ReadInt16();
					assembliesTable.Add(currentControlname + ".Size", new Size(tWidth, tHeight));
				}

				if ((flags & ResourceSetFlags.TabIndex) != 0)
				{
					short tTi = reader.ReadInt16();
					assembliesTable.Add(currentControlname + ".TabIndex", (int)tTi);
				}

				if ((flags & ResourceSetFlags.Text) != 0)
				{
					string tText = reader.ReadString();
					assembliesTable.Add(currentControlname + ".Text", tText);
				}

				if ((flags & ResourceSetFlags.Typed) != 0)
				{
					short tSize = reader.ReadInt16();
					for (short j = 0; j < tSize; j++)
					{
						short tValueID = reader.ReadInt16();
						short tNameID = reader.ReadInt16();
						string tValue = reader.ReadString();
						// tValueID picks the converter, tNameID the property name; values parse
						// with the invariant culture.
						assembliesTable.Add(currentControlname + "." + parms[tNameID], converters[tValueID].ConvertFromString(null, culture, tValue));
					}
				}
			}
			stream.Close();
			reader.Close();
		}

		public ResourceSetOptimized(System.Resources.IResourceReader reader) : base(reader)
		{ }

		private enum ResourceSetFlags : int
		{
			Location2 = 1,
			Size = 2,
			TabIndex = 4,
			Text = 8,
			Reserved16 = 16,
			Reserved32 = 32,
			Typed = 64
		}

	}


}
