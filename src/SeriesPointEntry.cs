/*
 * Pairs one PointAttributes value with its series-and-point key and the dictionary that holds it.
 * The debugger then lists the attributes under a name built from the key, with the dictionary and
 * key hidden.
 */
using System.Collections;
using System.Diagnostics;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	[DebuggerDisplay("{value}", Name = "Series={key.SeriesInternal}, Point={key.point}")]
	internal class SeriesPointEntry
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IDictionary dictionary;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SeriesPointIndex key;

		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		private PointAttributes value;

		public SeriesPointEntry(IDictionary dictionary, SeriesPointIndex key, PointAttributes value)
		{
			this.value = value;
			this.key = key;
			this.dictionary = dictionary;
		}
	}
}
