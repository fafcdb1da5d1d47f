namespace DravoTec.WinForms
{
	using System;
	using System.Drawing;

	public interface IUIObjPaint
	{
		void GetPaintLocation(out object window, out Rectangle rect);
	}
}
