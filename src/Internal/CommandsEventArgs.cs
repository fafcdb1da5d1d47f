using System;
using System.Drawing;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// A command sent (<see cref="nID"/> with its argument or sub index <see cref="nID2"/>), a query
	/// about a command (<see cref="nNotify"/>), or a change of the command at a position
	/// (<see cref="nPos"/>/<see cref="nID"/> replacing <see cref="nPos2"/>/<see cref="nID2"/>).
	/// </summary>
	public class CommandsEventArgs : EventArgs
	{
		public object control;
		public int nPos;
		public int nID;
		public int nPos2;
		public int nID2;
		public CommandEventNotify nNotify;
		public bool bContinue;
		public Size size;
		public IUIObject uiObject;

		public CommandsEventArgs(int nID, int nID2)
		{
			this.nID = nID;
			this.nID2 = nID2;
		}

		public CommandsEventArgs(object control, int nPos, int nID, int nPos2, int nID2)
		{
			this.control = control;
			this.nPos = nPos;
			this.nID = nID;
			this.nPos2 = nPos2;
			this.nID2 = nID2;
		}
	}
}
