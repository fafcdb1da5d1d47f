/*
 * Provides a logging hook that does nothing, and whose calls vanish from builds without SERVER.
 */
using System.Diagnostics;

namespace DravoTec.WinForms {
	internal static class DiagnosticLog {
		private const string Prefix = "DravoTec ";

		/// <summary>
		/// Calls, with their argument evaluation, are compiled out unless the calling code defines
		/// SERVER.
		/// </summary>
		[Conditional("SERVER")]
		public static void Write(DiagnosticSource source, string format, params object[] args) {
		}
	}
}
