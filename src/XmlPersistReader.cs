/*
 * Reads persisted values back from an XML document. A named value is a child element matched by
 * name ignoring case, an unnamed value is the element's own text, and attributes are read from the
 * current element. currentNode marks the element being read. ReadObject descends into a child and
 * returns the old node, which FinishObject needs in order to climb back up. lastFound makes
 * repeated names come back in order. If the stream is not well-formed XML, document stays null and
 * every lookup finds nothing.
 */
using DravoTec.WinForms.Internal;
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;
namespace DravoTec.WinForms
{
	internal sealed class XmlPersistReader : PersistBase2, DravoTec.WinForms.Internal.IPersistBase
	{
		private System.Xml.XmlDocument document;
		private System.Xml.XmlNode currentNode;
		private System.Xml.XmlNode lastFound;	// a name written several times (Key, Value, ...) is read in turn after it
		public XmlPersistReader(Stream stream, object target, CultureInfo culture) : base(target, culture)
		{
			System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
			// With no resolver, Load does not fetch external DTDs or entities.
			xmlDocument.XmlResolver = null;
			try
			{
				xmlDocument.Load(stream);
				currentNode = (System.Xml.XmlNode)xmlDocument.DocumentElement;
			}
			catch (System.Xml.XmlException)
			{
				// Malformed XML leaves the reader empty instead of throwing.
				xmlDocument = null;
			}
			document = xmlDocument;
		}
		protected override object FindObject(string name)
		{
			string text = null;
			System.Xml.XmlNode xmlNode = null;
			object result = null;
			System.Xml.XmlNodeList xmlNodeList = null;
			System.Collections.IEnumerator enumerator = null;
			bool afterLast = false;
			if (this.document == null)
			{
				return null;
			}
			// A current name from the base class is put in front, so looking up "SIZE" under the
			// name "FONT" searches for "FONTSIZE".
			text = this.GetCurrentName();
			if (text == null)
			{
				text = name;
			}
			else
			{
				text += name;
			}
			xmlNodeList = currentNode.ChildNodes;
			enumerator = xmlNodeList.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					xmlNode = (System.Xml.XmlNode)enumerator.Current;
					// Names are compared case-insensitively using the culture from the base class.
					if (string.Compare(text, xmlNode.Name, true, base.GetCulture()) == 0)
					{
						// The first match is kept as a fallback. A match found after lastFound
						// replaces it and ends the search. For example, with children A1, B, A2
						// and lastFound set to A1, A1 becomes the fallback, afterLast turns true,
						// and A2 is returned.
						if (result == null)
						{
							result = xmlNode;
						}
						if (afterLast)
						{
							result = xmlNode;
							break;
						}
					}
					// This is updated after the match test, so lastFound itself can only ever be
					// the fallback.
					afterLast |= (xmlNode == this.lastFound);
				}
			}
			finally
			{
				System.IDisposable disposable = enumerator as System.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			if (result != null)
			{
				// The next lookup of the same name then moves on past this node.
				this.lastFound = (System.Xml.XmlNode)result;
			}
			return result;
		}
		protected override string FindValue(string name)
		{
			System.Xml.XmlNode xmlNode = this.currentNode;
			// A named lookup replaces the node with the matching child, while an unnamed lookup
			// keeps currentNode.
			if (name != null && (xmlNode = (System.Xml.XmlNode)this.FindObject(name)) == null)
			{
				return null;
			}
			if (name == null)
			{
				// a value written without a name is the element's own text, beside its child elements
				string text = null;
				foreach (System.Xml.XmlNode child in xmlNode.ChildNodes)
				{
					if (child.NodeType == System.Xml.XmlNodeType.Text)
					{
						text += child.Value;
					}
				}
				// The result is null when the element has no text children.
				return (text == null) ? null : text.Trim();
			}
			// InnerText includes the text of every descendant, not only the direct text.
			return xmlNode.InnerText.Trim();
		}
		protected override object ReadObject(object item)
		{
			System.Xml.XmlNode result = this.currentNode;
			this.currentNode = (System.Xml.XmlNode)item;
			return result;
		}
		protected override void FinishObject(object previous)
		{
			this.lastFound = this.currentNode;	// names read next in the parent are read after the element just read
			this.currentNode = (System.Xml.XmlNode)previous;
		}
		protected override string GetElementName(object item)
		{
			return ((System.Xml.XmlNode)item).Name;
		}
		protected override string ReadAttribute(string name)
		{
			System.Xml.XmlAttribute xmlAttribute = this.currentNode.Attributes[name];
			if (xmlAttribute != null)
			{
				return xmlAttribute.Value;
			}
			return null;
		}
		[System.Runtime.CompilerServices.SpecialName]
		protected override System.Collections.IEnumerable GetItems()
		{
			// This lists every child node, including text and comment nodes, not only elements.
			return new XmlNodeEnumerator(this.currentNode);
		}
		/// <summary>
		/// There is nothing to release, because the nodes belong to the document.
		/// </summary>
		protected override void ReleaseItem(object item)
		{
		}
	}
}
