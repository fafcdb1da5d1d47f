using System;

namespace DravoTec.WinForms
{
	/// <summary>
	/// State of the real-time buffer (<see cref="RealTimeSettings"/>).
	/// </summary>
	[Flags]
	internal enum RealTimeState
	{
		/// <summary>No pending operation.</summary>
		a = 0,
		/// <summary>Adding values at the end (BeginAddData with RealTimeAction.Append).</summary>
		b = 1,
		/// <summary>Adding values at the start (BeginAddData with RealTimeAction.Insert).</summary>
		c = 2,
		/// <summary>The buffer is full: new values overwrite the oldest ones.</summary>
		d = 4,
		/// <summary>FastScroll is on.</summary>
		e = 8
	}
}
