using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using DravoTec.WinForms.Internal;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Prints a <see cref="Chart"/>: page setup, print, print dialog and print preview.
	/// The page is painted by the chart itself, through the same paint path as the exported images.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public sealed class Printer : IPersistable, IRequiresAmbient
	{
		/// <summary>Default margin, in hundredths of an inch.</summary>
		private const int DefaultMargin = 100;

		private Chart chart;
		private PageOrientation orientation;
		private int marginLeft = DefaultMargin;
		private int marginTop = DefaultMargin;
		private int marginRight = DefaultMargin;
		private int marginBottom = DefaultMargin;

		/// <summary>
		/// Used when the settings are read from a file; the chart is set afterwards.
		/// </summary>
		public Printer()
		{
		}

		internal Printer(Chart chart)
		{
			this.chart = chart;
		}

		#region Settings
		/// <summary>
		/// Gets or sets the orientation of the printed page.
		/// </summary>
		public PageOrientation Orientation
		{
			get { return this.orientation; }
			set { this.orientation = value; }
		}

		/// <summary>
		/// Gets or sets the margins of the printed page, in hundredths of an inch.
		/// </summary>
		public System.Drawing.Printing.Margins Margins
		{
			get { return new System.Drawing.Printing.Margins(this.marginLeft, this.marginRight, this.marginTop, this.marginBottom); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				this.marginLeft = value.Left;
				this.marginRight = value.Right;
				this.marginTop = value.Top;
				this.marginBottom = value.Bottom;
			}
		}
		#endregion

		#region Commands
		/// <summary>
		/// Prints the chart on the default printer.
		/// </summary>
		public void Print()
		{
			using (PrintDocument document = this.CreateDocument())
				document.Print();
		}

		/// <summary>
		/// Shows the print dialog and prints the chart with the printer and settings chosen there.
		/// </summary>
		public void PrintDialog()
		{
			using (PrintDocument document = this.CreateDocument())
			using (System.Windows.Forms.PrintDialog dialog = new System.Windows.Forms.PrintDialog())
			{
				dialog.Document = document;
				dialog.UseEXDialog = true;
				if (dialog.ShowDialog(this.chart) == DialogResult.OK)
					document.Print();
			}
		}

		/// <summary>
		/// Shows the chart in the print preview dialog.
		/// </summary>
		public void PrintPreview()
		{
			using (PrintDocument document = this.CreateDocument())
			using (PrintPreviewDialog dialog = new PrintPreviewDialog())
			{
				dialog.Document = document;
				dialog.ShowDialog(this.chart);
			}
		}

		/// <summary>
		/// Shows the page setup dialog; the orientation and margins chosen there are kept.
		/// </summary>
		public void PageSetup()
		{
			using (PrintDocument document = this.CreateDocument())
			using (PageSetupDialog dialog = new PageSetupDialog())
			{
				dialog.Document = document;
				dialog.PageSettings = document.DefaultPageSettings;
				if (dialog.ShowDialog(this.chart) != DialogResult.OK)
					return;
				PageSettings settings = dialog.PageSettings;
				this.orientation = settings.Landscape ? PageOrientation.Landscape : PageOrientation.Portrait;
				this.Margins = settings.Margins;
				this.chart.RaiseUserChanged();
			}
		}
		#endregion

		#region Page layout
		/// <summary>
		/// Computes where the chart goes on a page: the paper (given in portrait, as the printer reports it) is
		/// turned to <paramref name="orientation"/>, the margins are taken off, and the chart is fitted in what
		/// remains keeping its proportions, centered horizontally and at the top. All sizes in the same unit
		/// (hundredths of an inch when printing).
		/// </summary>
		/// <param name="paperSize">Size of the paper in portrait orientation.</param>
		/// <param name="orientation">Orientation of the page; Default keeps the paper as given.</param>
		/// <param name="margins">Margins of the page.</param>
		/// <param name="chartSize">Size of the chart on the screen (its proportions are kept); empty to fill the page.</param>
		/// <returns>The rectangle of the page where the chart is painted.</returns>
		internal static Rectangle ComputePageLayout(Size paperSize, PageOrientation orientation, System.Drawing.Printing.Margins margins, Size chartSize)
		{
			int width = paperSize.Width;
			int height = paperSize.Height;
			if ((orientation == PageOrientation.Landscape && width < height) || (orientation == PageOrientation.Portrait && width > height))
			{
				int swap = width;
				width = height;
				height = swap;
			}

			Rectangle area = Rectangle.FromLTRB(margins.Left, margins.Top, width - margins.Right, height - margins.Bottom);
			if (area.Width <= 0 || area.Height <= 0)
				return new Rectangle(area.Location, Size.Empty);
			if (chartSize.Width <= 0 || chartSize.Height <= 0)
				return area;

			// fit the chart, keeping its aspect ratio
			long fitWidth = (long)area.Height * chartSize.Width / chartSize.Height;
			Size size;
			if (fitWidth <= area.Width)
				size = new Size((int)fitWidth, area.Height);
			else
				size = new Size(area.Width, (int)((long)area.Width * chartSize.Height / chartSize.Width));
			return new Rectangle(area.Left + (area.Width - size.Width) / 2, area.Top, size.Width, size.Height);
		}

		private PrintDocument CreateDocument()
		{
			if (this.chart == null)
				throw new InvalidOperationException();
			PrintDocument document = new PrintDocument();
			document.DocumentName = this.chart.Name;
			PageSettings settings = document.DefaultPageSettings;
			if (this.orientation != PageOrientation.Default)
				settings.Landscape = this.orientation == PageOrientation.Landscape;
			settings.Margins = this.Margins;
			document.PrintPage += new PrintPageEventHandler(this.OnPrintPage);
			return document;
		}

		private void OnPrintPage(object sender, PrintPageEventArgs e)
		{
			// the page bounds are already turned to the orientation of the page settings
			Rectangle page = e.PageBounds;
			Rectangle marginBounds = e.MarginBounds;
			System.Drawing.Printing.Margins margins = new System.Drawing.Printing.Margins(
				marginBounds.Left - page.Left, page.Right - marginBounds.Right,
				marginBounds.Top - page.Top, page.Bottom - marginBounds.Bottom);
			Rectangle bounds = ComputePageLayout(page.Size, PageOrientation.Default, margins, this.chart.ClientSize);

			// the graphics starts at the printable area of the printer (none when there is no printer: preview)
			float hardX = 0, hardY = 0;
			try
			{
				hardX = e.PageSettings.HardMarginX;
				hardY = e.PageSettings.HardMarginY;
			}
			catch (InvalidPrinterException)
			{
			}

			// the page is in hundredths of an inch; paint in device pixels
			Graphics graphics = e.Graphics;
			float scaleX = graphics.DpiX / 100f;
			float scaleY = graphics.DpiY / 100f;
			Rectangle device = Rectangle.FromLTRB(
				(int)((bounds.Left - hardX) * scaleX),
				(int)((bounds.Top - hardY) * scaleY),
				(int)((bounds.Right - hardX) * scaleX),
				(int)((bounds.Bottom - hardY) * scaleY));
			graphics.PageUnit = GraphicsUnit.Pixel;

			IGraphicsEx gx = new GraphicsEx(graphics, false);
			try
			{
				this.chart.Frame.PaintToGraphics(gx, ref device, PaintBar.Background | PaintBar.Border | PaintBar.Print);
			}
			finally
			{
				gx.Dispose();
			}
			e.HasMorePages = false;
		}
		#endregion

		#region IPersistable and IRequiresAmbient Members
		void IPersistable.Serialize(bool saving, IPersistBase persist)
		{
			this.orientation = (PageOrientation)persist.Serialize("Orientation", (Enum)this.orientation, (Enum)PageOrientation.Default);
			persist.Serialize("MarginLeft", ref this.marginLeft, DefaultMargin);
			persist.Serialize("MarginTop", ref this.marginTop, DefaultMargin);
			persist.Serialize("MarginRight", ref this.marginRight, DefaultMargin);
			persist.Serialize("MarginBottom", ref this.marginBottom, DefaultMargin);
		}

		void IRequiresAmbient.SetAmbient(IAmbient ambient)
		{
			this.chart = ambient as Chart;
		}
		#endregion
	}
}
