/*
 * Event data with no members; the event itself carries all meaning.
 */
using System;

namespace DravoTec.WinForms {
	public sealed class ChangedByUserEventArgs : EventArgs {
		internal ChangedByUserEventArgs(){
		}
	}
}
