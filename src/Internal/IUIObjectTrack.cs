namespace DravoTec.WinForms.Internal
{
	using System;

	public interface IUIObjectTrack
	{
		UITrackDirection BeginMouseTrack(int x, int y);
		void MouseTracking(int x, int y);
		void EndMouseTrack(int x, int y);
	}
}
