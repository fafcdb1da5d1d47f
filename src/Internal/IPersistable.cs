namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// An object that writes itself to (<c>saving</c> = true) or reads itself from a persister.
	/// </summary>
	public interface IPersistable
	{
		void Serialize(bool saving, IPersistBase persist);
	}
}
