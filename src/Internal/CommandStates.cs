using System;

namespace DravoTec.WinForms.Internal
{
	[Flags]
	public enum CommandStates
	{
		Normal = 0,
		Checked = 1,
		Disabled = 2,
		CommandDisabled = Disabled,
		Default = 4,
		/// <summary>Changed since loaded: the command is persisted.</summary>
		DirtyState = 8,
		/// <summary>The command is an item of a sub command list.</summary>
		SubCommand = 16,
		Popup = 32,
		Enabled = 64,
		Visible = 128,
		DirtyCommand = 256,
	}
}
