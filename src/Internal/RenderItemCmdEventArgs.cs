/*
 * Mutable event data for rendering one command item as markup; every field starts null or zero and
 * is filled through its setter.
 */
using System;

namespace DravoTec.WinForms.Internal
{
	public sealed class RenderItemCmdEventArgs : EventArgs
	{
		/// <summary>
		/// Holds whatever markup a handler assigns; this class neither checks nor encodes it.
		/// </summary>
		private string innerHtml;
		private int index;
		private int subIndex;
		private string imageName;
		public RenderItemCmdEventArgs()
		{
		}
		public string InnerHtml
		{
			get
			{
				return this.innerHtml;
			}
			set
			{
				this.innerHtml = value;
			}
		}
		public int Index
		{
			get
			{
				return this.index;
			}
			set
			{
				this.index = value;
			}
		}
		public int SubIndex
		{
			get
			{
				return this.subIndex;
			}
			set
			{
				this.subIndex = value;
			}
		}
		public string ImageName
		{
			get
			{
				return this.imageName;
			}
			set
			{
				this.imageName = value;
			}
		}
	}
}
