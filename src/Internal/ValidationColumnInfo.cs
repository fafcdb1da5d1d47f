using System;

namespace DravoTec.WinForms.Internal
{
	/// <summary>
	/// Class that contains the number of columns of each data type
	/// </summary>
	public class ValidationColumnInfo
	{
		/// <summary>
		/// These counts are assigned only in the constructor and are never checked, so negative
		/// values are kept as given.
		/// </summary>
		int m_integrals;
		/// <summary>
		/// Numerics adds this count to the integral one. For example, 3 integral and 2 non-integral
		/// columns give 5. In an unchecked context the sum wraps on overflow.
		/// </summary>
		int m_numericNonIntegrals;
		int m_strings;
		int m_dates;

		/// <summary>
		/// Constructor
		/// </summary>
		public ValidationColumnInfo( int integrals, int numericNonIntegrals, int strings, int dates)
		{
			m_integrals				= integrals	;
			m_numericNonIntegrals	= numericNonIntegrals;
			m_strings				= strings	;
			m_dates					= dates		;
		}



		/// <summary>
		/// No. of integral columns
		/// </summary>
		public int Integrals	{ get { return m_integrals;}}
		/// <summary>
		/// No. of non-integral columns
		/// </summary>
		public int NumericNonIntegrals { get { return m_numericNonIntegrals;} }
		/// <summary>
		/// Total no. of numeric columns
		/// </summary>
		public int Numerics	{ get { return (m_integrals+m_numericNonIntegrals);} }
		/// <summary>
		/// No. of String columns
		/// </summary>
		public int Strings	{ get { return m_strings;} }
		/// <summary>
		/// No. of Date columns
		/// </summary>
		public int Dates	{ get { return m_dates;} }

	}
}
