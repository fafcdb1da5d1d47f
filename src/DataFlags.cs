/*
 * Internal data bits, most of them with a numeric name and a one-letter alias. Mask61440 (0xF000)
 * spans 0x1000 through 0x8000, and Mask12288 covers Flag4096 plus Flag8192.
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	internal enum DataFlags
	{
		None = 0,
		Flag1 = 1,
		Flag2 = 2,
		Flag4 = 4,
		Flag16 = 16,
		Flag32 = 32,
		Flag64 = 64,
		Flag128 = 128,
		Flag256 = 256,
		Flag512 = 512,
		Flag4096 = 4096,
		Flag8192 = 8192,
		Flag16384 = 16384,
		Mask61440 = 61440,
		Mask12288 = 12288,
		b = Flag1,
		c = Flag2,
		d = Flag4,
		e = 8,
		f = Flag16,
		g = Flag32,
		h = Flag64,
		i = Flag128,
		j = Flag256,
		k = Flag4096,
		l = Flag8192,
		m = Flag16384,
		n = Mask61440,
		o = Flag512
	}
}
