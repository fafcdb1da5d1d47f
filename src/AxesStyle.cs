/*
 * Named styles for drawing chart axes, from None to FlatFrame.
 */
using System;

namespace DravoTec.WinForms
{
	public enum AxesStyle
	{
		None,
		Frame3D,
		Math,
		FlatFrame
	}
}
