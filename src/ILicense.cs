namespace DravoTec.WinForms
{
	/// <summary>
	/// The state of the licence a chart runs under.
	/// </summary>
	public interface ILicense
	{
		/// <summary>Days left before a trial licence expires.</summary>
		int DaysRemaining { get; }
		/// <summary>true when the licence has expired.</summary>
		bool Expired { get; }
		/// <summary>Extra information stored with the licence key.</summary>
		string Extra { get; }
		/// <summary>The message to show for this licence.</summary>
		string Message { get; }
		/// <summary>The serial number of the licence.</summary>
		string Serial { get; }
		/// <summary>true for a trial licence.</summary>
		bool Trial { get; }
	}
}
