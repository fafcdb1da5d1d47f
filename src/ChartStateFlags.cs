/*
 * Internal chart state bits. Several bits have both a numeric name and a role alias, such as
 * CustomFont for Flag1 and Transient for Flag16777216. Mask224 covers Flag32, Flag64 and Flag128
 * together (32 + 64 + 128).
 */
using System;

namespace DravoTec.WinForms
{
	[Flags]
	internal enum ChartStateFlags
	{
		Flag1 = 1,
		Flag32 = 32,
		Flag64 = 64,
		Flag128 = 128,
		Mask224 = 224,
		Flag512 = 512,
		Flag1024 = 1024,
		Flag2048 = 2048,
		Flag65536 = 65536,
		RestoreApplied = 131072,
		IgnoreBackgroundFlag = 262144,
		Suspended = 1048576,
		SuspendedFlag = 2097152,
		Flag8388608 = 8388608,
		Flag16777216 = 16777216,
		Flag33554432 = 33554432,
		Flag67108864 = 67108864,
		Flag134217728 = 134217728,
		Flag268435456 = 268435456,
		CustomFont = Flag1,
		NoGalleryValidation = Flag512,
		SeriesNotPersisted = Flag1024,
		b = Flag32,
		UnmanagedCode = Flag65536,
		n = Flag8388608,
		Transient = Flag16777216
	}
}
