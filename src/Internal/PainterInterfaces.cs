/*
 * A disposable painter that takes an image with its size, paints one entry by imageIndex into a
 * ref rectangle and computes its own size.
 */
namespace DravoTec.WinForms.Internal
{
	using System;
	using System.Drawing;

	public interface IUIPaint : IDisposable
	{
		void SetImage(Image image, int width, int height);
		void PaintImage(IGraphicsEx gx, int imageIndex, HiliteFlags hiliteFlags, CommandStates commandState, ref Rectangle r, ref CommandPaint cmdPaint);
		System.Drawing.Size CalcSize(int imageGap);
	}
}
