/*
 * Contract for the container that extensions attach to, giving them its window, graphics,
 * commands, frame, bars, persistence readers and writers, palette and gallery objects.
 */
namespace DravoTec.WinForms.Internal
{
	using System;
	using System.Drawing;
	using System.IO;

	public interface IContainerX
	{
		Graphics CreateGraphics ();
		void Invalidate ( Rectangle r );
		Object Window { get; }
		Font DefaultFont ();
		Color[] GetPaletteColors ();
		/// <summary>
		/// Coordinates and deltas go by ref, so the container can correct them in place, and the
		/// bool reports the outcome.
		/// </summary>
		bool SolveAttach(AttachOperation operation, ref int x, ref int y, ref double dx, ref double dy);

		void AddBar ( IDockableBar bar, bool known);
		CommandCollection Commands{get; }

		ContainerFlags Flags { get; }

		IPersistBase CreateBinaryReader(Stream stream);
		IPersistBase CreateBinaryWriter(Stream stream);
		void RemoveBar(IDockableBar bar);
		void NavigateToHyperlink(ILink link, bool displayOnly);

		ILicense License{ get; }
		IFrame Frame{ get; }
		IGalleryType GetGalleryObj ( Gallery nGallery );

		Rectangle PlotArea { get; }
		AttributesBase GetAttributesBase(int series, int point, object pointAttrib);

		LicenseTypes CheckExtension(string name, out string error);

		string[] PaletteNames{ set;get;}
		void SetDirty();

		bool ValidateSeriesGallery{ get; set; }

	}

	public interface ICollectionEditable
	{
		void EndEdit();
	}

}
