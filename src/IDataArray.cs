/*
 * Public value store indexed either by series and point or by point alone. It also offers Clear, a
 * HasData check, a settable Shared flag and a CompactFormula delegate.
 */
using System.Runtime.InteropServices;

namespace DravoTec.WinForms
{
	[ComVisible(false)]
	public interface IDataArray
	{
		double this[int series, int point]
		{
			get;
			set;
		}

		double this[int point]
		{
			get;
			set;
		}

		void Clear();

		bool HasData
		{
			get;
		}

		bool Shared
		{
			get;
			set;
		}

		CompactFormulaHandler CompactFormula
		{
			get;
			set;
		}
	}
}
