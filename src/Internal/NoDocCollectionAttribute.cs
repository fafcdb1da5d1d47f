/*
 * Marker attribute with no data, valid only on properties.
 */
using System;
namespace DravoTec.WinForms.Internal
{
	[global::System.AttributeUsage(AttributeTargets.Property)]
	public sealed class NoDocCollectionAttribute : global::System.Attribute
	{
		public NoDocCollectionAttribute()
		{
		}
	}
}
