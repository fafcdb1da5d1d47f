namespace DravoTec.WinForms
{
	using System.Drawing;
	using DravoTec.WinForms.Internal;

	/// <summary>
	/// Ambient of the objects hosted by a frame (bars, titles).
	/// </summary>
	public interface IFrameAmbient : IAmbientDisplay
	{
		bool IsSerializing { get; }
		void GetMargins(ref Size size, ref Size sizeBrowser);
		void UpdateMargin(RepaintFlags flags);
	}
}
