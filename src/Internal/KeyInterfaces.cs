/*
 * Internal enums and types for resource kinds, stream and access flags, results and steps, plus a
 * resource bundle and a lookup interface.
 */
namespace DravoTec.WinForms.Internal
{
	using System;

	internal enum ResourceKind : int
	{
		Text = 1 << 0, // 1
		Image = 1 << 1, // 2
		Sound = 1 << 2, // 4
		Font = 1 << 3, // 8
		Binary = 1 << 4, // 16
		Xml = 1 << 5, // 32
		Json = 1 << 6, // 64
		Icon = 1 << 7, // 128
		Cursor = 1 << 8, // 256
		Style = 1 << 9, // 512
		Layout = 1 << 10, // 1024
		Color = 1 << 11,  // 2048

		Brush = 1 << 12, // 4096
		Pen = 1 << 13, // 8192
		Shape = 1 << 14, // 16384
		Region = 1 << 15, // 32768
		Path = 1 << 16, // 65536
		Matrix = 1 << 17, // 131072
		Vector = 1 << 18, // 262144
		Table = 1 << 19, // 524288
		Row = 1 << 20, // 1048576
		Column = 1 << 30, // 1073741824
		Cell = 1 << 24, // 16777216
		Node = 1 << 25, // 33554432

		Edge = 1 << 27, // 134217728
		Leaf = 1 << 28, // 268435456
		Group = 1 << 29, // 536870912
		Tag = 1 << 30, // 1073741824

		Alias = 1 << 20, // 1048576
		Link = 1 << 20, // 1048576
		Mark = 1 << 21, // 2097152
		/// <summary>
		/// Composite kinds OR single bits together, so a test for one bit matches several names:
		/// Panel's bit is set in Panel, Window, Dialog, Menu and Footer.
		/// </summary>
		Frame = Mark | Alias, // 3145728
		Panel = 1 << 22, // 4194304
		Window = Panel | Alias, // 5242880
		Dialog = Panel | Mark, // 6291456
		Menu = Dialog | Alias, // 7340032
		Tab = 1 << 23, // 8388608
		Toolbar = Tab | Alias, // 9437184
		Ribbon = Tab | Mark, // 10485760
		Status = Ribbon | Alias, // 11534336
		Footer = Tab | Panel, // 12582912
	}

	internal enum SpanKind : int
	{
		/// <summary>
		/// Each size is a single bit: 512, 1024 and 2048.
		/// </summary>
		Small = ( 1 << 9 ),
		Medium = ( 1 << 10 ),
		Large = ( 1 << 11 ),
	}

	[Flags]
	internal enum StreamFlags : int
	{
		ReadAccess = 1,
		WriteAccess = 2,
		SeekAccess = 4,
		AppendAccess = 8,
		CreateAccess = 16,
	}

	[Flags]
	internal enum AccessMode : int
	{
		ReadOnly = 1,
		WriteOnly = 2,
		Shared = 4,
	}

	/// <summary>
	/// Read through Create use the same bit values as StreamFlags; Delete, 32, is the only bit
	/// added.
	/// </summary>
	[Flags]
	internal enum SerialFlags
	{
		Read = 1,
		Write = 2,
		Seek = 4,
		Append = 8,
		Create = 16,
		Delete = 32
	}

	internal enum ResultKind : int
	{
		Success,
		Failure
	}

	internal enum StepKind : int
	{
		First,
		Second,
		Third,
		Fourth,
	}

	/// <summary>
	/// Groups a ResourceSet with a MemoryStream and a BinaryReader; as a struct it is copied on
	/// assignment, but the three references in each copy still point to the same objects.
	/// </summary>
	internal struct ResourceBundle
	{
		internal System.Resources.ResourceSet Resources;
		internal System.IO.MemoryStream Buffer;
		internal System.IO.BinaryReader Reader;
	}

	internal interface IResourceLookup
	{
		string GetLicenseKey( Type type, string key, ref ResourceKind kind);
	};
}
