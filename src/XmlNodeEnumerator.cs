/*
 * Walks the child nodes of a single XML node in document order, and serves as its own enumerable
 * so it can be used directly in a foreach.
 */
using System.Collections;
using System.Xml;
namespace DravoTec.WinForms
{
	internal sealed class XmlNodeEnumerator : System.Collections.IEnumerator, System.Collections.IEnumerable
	{
		private System.Xml.XmlNodeList nodes;
		private int position;
		public XmlNodeEnumerator(System.Xml.XmlNode node)
		{
			// It starts before the first child, so Current is valid only after MoveNext has
			// returned true.
			this.position = -1;
			this.nodes = node.ChildNodes;
		}
		object System.Collections.IEnumerator.Current
		{
			get
			{
				return this.nodes[this.position];
			}
		}
		bool System.Collections.IEnumerator.MoveNext()
		{
			this.position++;
			return this.position < this.nodes.Count;
		}
		void System.Collections.IEnumerator.Reset()
		{
			this.position = -1;
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// Because it returns itself, a second enumeration carries on from the current position
			// instead of starting over.
			return this;
		}
	}
}
