/*
 * Signals a data change without carrying any payload.
 */
using System;
namespace DravoTec.WinForms.Internal
{
	public class DataChangedEventArgs : EventArgs
	{
		public DataChangedEventArgs()
		{
		}
	}
}
