using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using DravoTec.WinForms.DataProviders;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	public partial class Chart
	{
		#region Import
		/// <summary>
		/// Loads a chart (or only its data, for <see cref="FileFormat.Text"/>) from a stream.
		/// </summary>
		/// <param name="format">Format of the stream: Binary, BinaryTemplate, Xml or Text.</param>
		/// <param name="stream">Stream to read from.</param>
		public void Import(FileFormat format, Stream stream)
		{
			IPersistBase persist;
			switch (format)
			{
				case FileFormat.Binary:
				case FileFormat.BinaryTemplate:
					persist = new BinaryPersistReader(stream);
					break;

				case FileFormat.Xml:
					persist = new XmlPersistReader(stream, this, System.Globalization.CultureInfo.InvariantCulture);
					break;

				case FileFormat.Text:
					((IDataAmbient)this).ReadFromDataProvider(new TextProvider(new StreamReader(stream, true)));
					return;

				default:
					throw new InvalidEnumArgumentException("format", (int)format, typeof(FileFormat));
			}
			persist.Flags |= PersFlags.Reading;
			this.SetFileContents(format, persist);
			this.SerializeContents(false, persist);
		}

		/// <summary>
		/// Sets what a file of the given format holds: the template parts, or the whole chart.
		/// </summary>
		private void SetFileContents(FileFormat format, IPersistBase persist)
		{
			if (format == FileFormat.BinaryTemplate)
			{
				persist.Flags |= PersFlags.Template;
				persist.FileContents = (int)this.fileContentsMask;
			}
			else if (format == FileFormat.Xml)
				persist.FileContents = (int)(FileContents.Default & ~FileContents.License);	// the licence values have no element name in XML
			else
				persist.FileContents = (int)FileContents.Default;
		}
		#endregion

		#region Export back-ends
		/// <summary>
		/// Writes the chart to a stream in the given format.
		/// </summary>
		private void ExportTo(FileFormat format, Stream stream)
		{
			IPersistBase persist;
			switch (format)
			{
				case FileFormat.Binary:
				case FileFormat.BinaryTemplate:
					persist = new BinaryPersister(stream);
					break;

				case FileFormat.Xml:
					persist = new XmlPersistWriter(stream, System.Globalization.CultureInfo.InvariantCulture, PersFlags.None);
					break;

				case FileFormat.Text:
				{
					MemoryStream text = new MemoryStream();
					this.ExportToText(text, new UnicodeEncoding(false, true));
					text.WriteTo(stream);
					return;
				}

				case FileFormat.Bitmap:
				{
					Bitmap bitmap = this.ExportBitmap(stream);
					bitmap.Dispose();
					return;
				}

				case FileFormat.Metafile:
				{
					Metafile metafile = this.ExportMetafile(stream);
					metafile.Dispose();
					return;
				}

				default:
					throw new InvalidEnumArgumentException("format", (int)format, typeof(FileFormat));
			}
			this.SetFileContents(format, persist);
			this.SerializeContents(true, persist);
		}

		/// <summary>
		/// Writes the data of the chart as tab separated text: series names, then a row per point
		/// (the X values too when <see cref="ChartStyles.ExportXValues"/> is set).
		/// </summary>
		private void ExportToText(MemoryStream stream, UnicodeEncoding encoding)
		{
			this.activeDataValues.ExportText(stream, encoding, this.HasChartStyle(ChartStyles.ExportXValues));
		}

		/// <summary>
		/// Size of an exported image: <see cref="ExportImageSize"/>, or the size of the chart.
		/// </summary>
		private Size GetExportSize()
		{
			Size size = this.exportSize;
			if (size.Width <= 0 || size.Height <= 0)
				size = this.ClientSize;
			if (size.Width <= 0 || size.Height <= 0)
				size = this.DefaultSize;
			return size;
		}

		/// <summary>
		/// Paints the chart into a bitmap, through the paint path of the frame; writes it to
		/// <paramref name="stream"/> (as BMP) when a stream is given.
		/// </summary>
		private Bitmap ExportBitmap(Stream stream)
		{
			Bitmap bitmap = this.frame.PaintToBitmap(this.GetExportSize(), PaintBar.Background | PaintBar.Border | PaintBar.Export);
			if (stream != null)
				bitmap.Save(stream, ImageFormat.Bmp);
			return bitmap;
		}

		/// <summary>
		/// Records the chart into an enhanced metafile (in <paramref name="stream"/> when one is given,
		/// otherwise in memory).
		/// </summary>
		private Metafile ExportMetafile(Stream stream)
		{
			Size size = this.GetExportSize();
			Rectangle bounds = new Rectangle(0, 0, size.Width, size.Height);
			Metafile metafile;
			using (Graphics reference = this.CreateGraphics())
			{
				IntPtr hdc = reference.GetHdc();
				try
				{
					if (stream != null)
						metafile = new Metafile(stream, hdc, bounds, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
					else
						metafile = new Metafile(hdc, bounds, MetafileFrameUnit.Pixel, EmfType.EmfPlusDual);
				}
				finally
				{
					reference.ReleaseHdc(hdc);
				}
			}
			this.frame.PaintToMetafile(metafile, size);
			return metafile;
		}

		/// <summary>
		/// Snapshot of the chart as a bitmap.
		/// </summary>
		internal Image a(Stream stream)
		{
			return this.ExportBitmap(stream);
		}

		/// <summary>
		/// Snapshot of the chart as a metafile.
		/// </summary>
		internal Image b(Stream stream)
		{
			return this.ExportMetafile(stream);
		}
		#endregion
	}
}
