namespace DravoTec.WinForms.Internal
{
	using System;

	public interface IUIObject : IHitTestElement
	{
		int GetCommandMenu();
		void OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled);
		bool MouseTrack(int x, int y);
		string GetString(UIString kind);
		object GetValue(UIValue type);
	}
}
