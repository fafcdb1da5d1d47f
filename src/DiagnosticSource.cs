namespace DravoTec.WinForms {
	/// <summary>
	/// An object that writes diagnostic messages (see <see cref="DiagnosticLog"/>).
	/// </summary>
	internal abstract class DiagnosticSource {
	}
}
