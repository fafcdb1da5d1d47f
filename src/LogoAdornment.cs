/*
 * Replaces a chart frame's background with an adornment that paints a logo, an optional product
 * image, a scaled picture of the chart itself and two lines of string-table text. Attach saves the
 * frame's current background, installs this object and moves the frame's child controls (except
 * the chart surface) into a private ContainerControl; Detach undoes both. Draw sizes and places
 * each part from the bounds, dropping parts when space runs short, and caches the chart picture in
 * a field after the first render. Static helpers read values from a license string, measure and
 * draw text, and show an upgrade dialog.
 */
using System;
using System.Drawing;
using System.IO;
using System.Timers;
using System.Text;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Security;

using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Internal.UI;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Serves both as the frame's background adornment and as a hit-test object whose tooltip is an
	/// upgrade link.
	/// </summary>
	internal sealed class LogoAdornment : IAdornment, IUIObject
	{
		private Chart chart;
		private IAmbient ambient;
		private IAdornmentHost host;
		/// <summary>
		/// The background in place before Attach; Draw paints it under the contents and Detach
		/// reinstates it.
		/// </summary>
		private IAdornment previousBackground;
		/// <summary>
		/// Chart picture rendered by the first Draw with room for it and reused afterwards.
		/// </summary>
		private Image snapshot;

		private Link upgradeLink;
		private DockableFrame frame;
		private ContainerControl container;

		public LogoAdornment(Chart ch)
		{
			this.chart = ch;
			this.ambient = ch;
			// Attach, Unembed and Draw dereference frame, so the chart's Frame must be a
			// DockableFrame.
			this.frame = chart.Frame as DockableFrame;
			this.host = ch;
		}

		/// <summary>
		/// The old background must be read before it is replaced, since Draw and Detach rely on it.
		/// </summary>
		internal void Attach()
		{
			this.previousBackground = this.frame.Background;
			this.frame.Background = this;
			Embed(this.frame);
		}

		internal void Detach()
		{
			if (snapshot != null)
			{
				snapshot.Dispose();
			}
			this.Unembed();
			this.chart.SetBackground(this.previousBackground);
		}

		/// <summary>
		/// Keeps the first ChartSurface in source and moves every other child to target. Children
		/// are collected into a list first because the collection is cleared before re-adding.
		/// Example: source S, A, B ends as S, and target receives A, B.
		/// </summary>
		private static void MoveControls(Control source, Control target)
		{
			Control.ControlCollection sourceControls = source.Controls;
			Control.ControlCollection targetControls = target.Controls;

			ChartSurface surface = null;
			ArrayList moved = new ArrayList();
			foreach (Control control in sourceControls)
			{
				if (surface == null)
					surface = control as ChartSurface;
				if (!(control is ChartSurface))
					moved.Add(control);
			}
			sourceControls.Clear();
			sourceControls.Add(surface);
			foreach (Control control in moved)
				targetControls.Add(control);
		}

		/// <summary>
		/// Draw calls this and RestoreControls in pairs around the snapshot render.
		/// </summary>
		private void UseContainerControls(DockableFrame dockFrame)
		{
			dockFrame.Controls = this.container.Controls;
		}

		private static void RestoreControls(DockableFrame dockFrame)
		{
			dockFrame.Controls = dockFrame.Container.Controls;
		}

		private static void OpenUrl(string url)
		{
			Process.Start(url);
		}

		/// <summary>
		/// Cancel returns without touching license state. Any other result runs the license and
		/// reminder calls and repaints the chart, whether or not the link was opened.
		/// </summary>
		internal static void ShowUpgradePrompt(Chart ch)
		{
			string url;

			DevStudioPromptDialog dialog = new DevStudioPromptDialog(ch);
			DialogResult result = dialog.ShowDialog();
			if (result == DialogResult.Cancel)
				return;
			if (dialog.ShowMoreInfo)
			{
				url = "http://{0}";
				url = string.Format(CultureInfo.InvariantCulture, url, new object[] { GetUpgradeUrl(ch) });
				try
				{
					OpenUrl(url);
				}
				catch (SecurityException)
				{
					string message = string.Format(
						CultureInfo.InvariantCulture,
						((IAmbient)ch).GetStringFromTable("DevStudioLink"),
						new object[] { url }
					);
					ch.ShowMessage(message, null);
				}
			}
			ch.License.ClearVerified();
			ChartLicense.SetReminderShown(true);
			ch.bo();
			ch.Invalidate();
		}

		/// <summary>
		/// Redirects the frame's control list to the new container, then lays out again while
		/// ignoring bars.
		/// </summary>
		internal void Embed(DockableFrame dockFrame)
		{
			this.container = new ContainerControl();
			MoveControls(dockFrame.Container, this.container);
			dockFrame.Controls = this.container.Controls;
			dockFrame.RecalcLayout(null, LayoutFlag.IgnoreBars | LayoutFlag.FullLayout);
		}

		/// <summary>
		/// Moves the controls back before disposing the container that held them.
		/// </summary>
		internal void Unembed()
		{
			MoveControls(this.container, this.frame.Container);
			this.container.Dispose();
			this.frame.Controls = this.frame.Controls;
			this.frame.RecalcLayout(null, LayoutFlag.FullLayout);
		}

		/// <summary>
		/// Takes no layout space and adds no offset.
		/// </summary>
		void IAdornment.RecalcLayout(AdornmentItem item, ref Rectangle bounds, ref Rectangle inner, int flags)
		{ }

		void IAdornment.GetInternalOffset(IAdornment adornment, DockArea area, out int offsetX, out int offsetY)
		{
			offsetX = 0;
			offsetY = 0;
		}

		AdornmentFlags IAdornment.Flags
		{
			get { return AdornmentFlags.None; }
		}

		IAdornmentHost IAdornment.Host
		{
			get { return host; }
			set { host = value; }
		}

		Color IAdornment.Color
		{
			get { return Color.Empty; }
			set { }
		}

		void IAdornment.Draw(Graphics graphics, Rectangle bounds, Color color)
		{ }

		/// <summary>
		/// A null name yields null, which Draw uses to mean "draw nothing" for the logo or side
		/// image.
		/// </summary>
		private static Image LoadImage(string name)
		{
			if (name == null)
				return null;
			name = name + ".png";
			return (Image)Chart.GetResourceObject(name, true);
		}

		AdornmentFlags IAdornment.Draw(AdornmentItem item, IGraphicsEx graphics, ref Rectangle bounds, ref AdornmentInfo info, ref PaintInfo paintInfo)
		{
			Point offset = new Point(0, 0);
			Point imagePos, logoPos;
			string logoName, imageName;
			int useFontSize, msgFontSize;
			Color textColor;
			string message, useText;
			int msgHeight, logoHeight, useHeight, useTop, useBottom;
			ImageAttributes attributes;
			Image logoImage, image;
			int logoWidth;
			Size imageSize, snapshotSize;
			int freeHeight;
			IAdornment border;
			Color savedBackColor;
			bool detached;

			Color backColor = info.clrBack;
			bool drawContents = true;
			Rectangle clipBounds = bounds;
			Rectangle textBounds = bounds;
			SolidBrush brush = new SolidBrush(backColor);
			graphics.CurrentObject = this;
			graphics.FillRectangle(brush, bounds);
			graphics.CurrentObject = null;
			brush.Dispose();
			// Back mode widens bounds and textBounds to the whole control rectangle. Without
			// Export, the chart's BackColor decides the text colour. Export mode sets an offset
			// and turns off drawing of everything but the previous background.
			if (((ChartPaintBar)paintInfo.paintBar & ChartPaintBar.Back) != ChartPaintBar.None)
			{
				bounds = textBounds = (Rectangle)this.ambient.ScaleInfo.m_rcControl;
			}
			else if (((ChartPaintBar)paintInfo.paintBar & ChartPaintBar.Export) == ChartPaintBar.None)
			{
				backColor = this.chart.BackColor;
			}
			else
			{
				if (((ChartPaintBar)paintInfo.paintBar & ChartPaintBar.Frame) != ChartPaintBar.None)
				{
					offset.X = this.frame.Origin.X - bounds.Left;
					offset.Y = this.frame.Origin.Y - bounds.Top;
				}
				else
				{
					offset.X = this.ambient.ScaleInfo.m_rcControl.left;
					offset.Y = this.ambient.ScaleInfo.m_rcControl.top;
				}
				drawContents = false;
			}

			imagePos = new Point(0, 0);
			logoPos = new Point(0, 0);
			logoName = "LogoSmall";
			imageName = null;
			msgFontSize = 8;
			// Brightness above 0.5 gives black text, e.g. white (1.0) gives black and navy gives
			// white.
			if (backColor.GetBrightness() > 0.5)
				textColor = Color.Black;
			else
				textColor = Color.White;
			message = string.Format(
				CultureInfo.InvariantCulture,
				this.ambient.GetStringFromTable("DevStudioMsg"),
				new object[] { GetLicenseOwner(this.chart) }
			);
			useText = this.ambient.GetStringFromTable("DevStudioUse");
			msgHeight = MeasureTextHeight(graphics, msgFontSize, message, bounds);
			logoPos.Y = bounds.Top + 10 + offset.Y;
			logoHeight = 54;
			// Width tiers: under 200 uses the 82-pixel Logo with no side image; 200 to 599 uses
			// DevStudioSmall; 600 and over uses DevStudio. For example, width 450 gives
			// DevStudioSmall and font size 12.
			if (bounds.Width < 200)
			{
				logoName = "Logo";
				logoHeight = 82;
				useFontSize = 10;
			}
			else if (bounds.Width >= 600)
			{
				imageName = "DevStudio";
				useFontSize = 14;
			}
			else
			{
				imageName = "DevStudioSmall";
				useFontSize = 12;
			}
			useHeight = MeasureTextHeight(graphics, useFontSize, useText, bounds);
			useTop = logoPos.Y + logoHeight;
			useBottom = useTop + useHeight;
			// If the usage text ends below the bounds, the small logo is moved to the top edge,
			// and if it still does not fit the logo is dropped. The side image is dropped either
			// way. Example: Top 0, no offset, useHeight 20 gives useBottom 10+54+20=84; a height
			// of 80 fails, and the retry gives 0+54+20=74, which fits.
			if (bounds.Height < useBottom)
			{
				logoName = "LogoSmall";
				logoHeight = 54;
				logoPos.Y = bounds.Top + offset.Y;
				useTop = logoPos.Y + logoHeight;
				useBottom = useTop + useHeight;
				if (bounds.Height < useBottom)
				{
					logoName = null;
					logoHeight = 0;
					useTop = logoPos.Y;
					useBottom = useTop + useHeight;
				}
				imageName = null;
			}

			attributes = null;
			// Resource image loading is serialised across instances by the shared mutex.
			imageMutex.WaitOne();
			logoImage = LoadImage(logoName);
			image = LoadImage(imageName);
			if (logoImage != null)
				logoWidth = logoImage.Width;
			else
				logoWidth = 0;
			if (image != null)
				imageSize = image.Size;
			else
				imageSize = Size.Empty;
			imageMutex.ReleaseMutex();

			// With no side image, the logo alone is centred in bounds.
			if (image == null)
			{
				logoPos.X = (bounds.Left + bounds.Right - logoWidth) / 2;
			}
			else
			{
				attributes = new ImageAttributes();
				// The matrix scales each channel by the text colour. For black text every channel
				// becomes 0, so the image draws black; white text leaves it untouched.
				if (textColor != Color.White)
				{
					ColorMatrix matrix = new ColorMatrix();
					matrix.Matrix00 = textColor.R / 255f;
					matrix.Matrix11 = textColor.G / 255f;
					matrix.Matrix22 = textColor.B / 255f;
					attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
				}
				// Example: a 60-wide logo and a 240-wide image in bounds 0..500 give logo X 100
				// and image X 160; the image is centred vertically against the logo height.
				int totalWidth = logoWidth + imageSize.Width;
				logoPos.X = bounds.Left + (bounds.Width - totalWidth) / 2 + offset.X;
				imagePos.X = logoPos.X + logoWidth;
				imagePos.Y = logoPos.Y + (logoHeight - imageSize.Height) / 2;
			}

			graphics.Graphics.SetClip(clipBounds);
			this.previousBackground.Draw(graphics.Graphics, clipBounds, Color.Empty);
			if (drawContents)
			{
				// The message is dropped when it won't fit below the usage text; font size 0 makes
				// DrawText skip it.
				if (bounds.Height < useBottom + msgHeight)
				{
					msgHeight = 0;
					msgFontSize = 0;
				}
				snapshotSize = Size.Empty;
				// The snapshot takes the logo-plus-image width at a 5:3 ratio, e.g. 300 by 180. If
				// freeHeight is too small but over 80, the height becomes freeHeight-10 at the
				// same ratio (130 gives 120 by 200); otherwise no snapshot. Half the leftover
				// space shifts the block down (130-120=10, so 5).
				if ((image != null) && (bounds.Width > 200))
				{
					snapshotSize.Width = logoWidth + imageSize.Width;
					snapshotSize.Height = snapshotSize.Width * 3 / 5;
					freeHeight = bounds.Height - (useBottom + msgHeight);
					if (freeHeight - snapshotSize.Height < 0)
					{
						if (freeHeight > 80)
						{
							snapshotSize.Height = freeHeight - 10;
							snapshotSize.Width = snapshotSize.Height * 5 / 3;
						}
						else
							snapshotSize = Size.Empty;
					}
					if (!snapshotSize.IsEmpty)
					{
						freeHeight -= snapshotSize.Height;
						freeHeight /= 2;
						logoPos.Y += freeHeight;
						imagePos.Y += freeHeight;
						useTop += freeHeight;
						useBottom += freeHeight;
					}
				}

				imageMutex.WaitOne();
				if (logoImage != null)
					graphics.DrawImage(logoImage, logoPos.X, logoPos.Y);
				if (image != null)
				{
					if (attributes != null)
					{
						Rectangle imageRect = new Rectangle(imagePos, imageSize);
						graphics.DrawImage(image, imageRect, 0, 0, imageSize.Width, imageSize.Height, GraphicsUnit.Pixel, attributes);
						attributes.Dispose();
					}
					else
						graphics.DrawImage(image, imagePos.X, imagePos.Y);
				}
				imageMutex.ReleaseMutex();

				if (!snapshotSize.IsEmpty)
				{
					border = null;
					savedBackColor = Color.Empty;
					detached = false;
					// For the render, the frame loses its background and border and its controls
					// are switched to the container. The export size is four times the display
					// size, and if that is denied it is retried at twice the size.
					if (this.snapshot == null)
					{
						detached = true;
						border = this.frame.Border;
						// Back colour is saved only when explicitly set, so only such a colour is
						// written back afterwards.
						if (this.chart.ShouldSerializeBackColor())
							savedBackColor = this.chart.BackColor;
						this.frame.Background = null;
						this.frame.Border = null;
						UseContainerControls(this.frame);
						this.chart.License.ClearVerified();
						try
						{
							this.chart.IgnoreBackground = true;
							this.chart.ExportImageSize = new Size(snapshotSize.Width * 4, snapshotSize.Height * 4);
							this.snapshot = this.chart.b((Stream)null);
						}
						catch (SecurityException)
						{
							this.chart.ExportImageSize = new Size(snapshotSize.Width * 2, snapshotSize.Height * 2);
							this.snapshot = this.chart.a((Stream)null);
						}
						this.chart.IgnoreBackground = false;
						this.chart.License.MarkAsVerified();
					}
					// Centred under the logo-plus-image block, starting right below the usage
					// text.
					int snapshotX = logoPos.X + (logoWidth + imageSize.Width - snapshotSize.Width) / 2;
					Rectangle snapshotRect = new Rectangle(snapshotX, useBottom, snapshotSize.Width, snapshotSize.Height);
					graphics.DrawImage(this.snapshot, (RectangleF)snapshotRect);
					// Restores the state changed above and clears ExportImageSize before a layout
					// pass.
					if (detached)
					{
						this.frame.Background = this;
						this.frame.Border = border;
						RestoreControls(this.frame);
						if (!savedBackColor.IsEmpty)
							this.chart.BackColor = savedBackColor;
						this.chart.ExportImageSize = Size.Empty;
						this.frame.RecalcLayout(null, LayoutFlag.FullLayout | LayoutFlag.NoVisible);
					}
				}
				DrawText(graphics, textBounds, useTop, useFontSize, useText, textColor);
				// Top -1 makes DrawText bottom-align the message in textBounds.
				DrawText(graphics, textBounds, -1, msgFontSize, message, textColor);
			}
			graphics.Graphics.ResetClip();
			// Tells the caller the background is already painted.
			return AdornmentFlags.NoBackground;
		}

		void IDisposable.Dispose()
		{
			if (snapshot != null)
			{
				snapshot.Dispose();
				snapshot = null;
			}
			AdornmentPainter.a(container);
		}

		#region IUIObject Members

		HitType IHitTestElement.HitType
		{
			get { return HitType.Hint; }
		}

		object IHitTestElement.ContextData
		{
			get { return null; }
		}

		int IUIObject.GetCommandMenu()
		{
			return -1;
		}

		void IUIObject.OnCommandEvent(object sender, CommandsEventArgs e, ref bool handled)
		{ }

		/// <summary>
		/// Only TooltipEvent answers, with a Link to the upgrade URL built once and kept.
		/// </summary>
		object IUIObject.GetValue(UIValue value)
		{
			if (value == UIValue.TooltipEvent)
			{
				if (this.upgradeLink == null)
				{
					this.upgradeLink = new Link();
					this.upgradeLink.Url = "http://" + GetUpgradeUrl(this.chart);
				}
				return this.upgradeLink;
			}
			return null;
		}

		bool IUIObject.MouseTrack(int x, int y)
		{
			return false;
		}

		string IUIObject.GetString(UIString value)
		{
			return null;
		}

		/// <summary>
		/// Finds "name=" in the license string and returns the text up to the next ';' or the end.
		/// For example, "A=1;DSU=host/path" with DSU gives "host/path". A null string or a missing
		/// key gives defaultValue.
		/// </summary>
		private static string GetLicenseField(Chart ch, string name, string defaultValue)
		{
			string fields = ch.License.w();
			string key = string.Format(CultureInfo.InvariantCulture, "{0}=", name);
			int keyLength = key.Length;
			int start = (fields != null) ? fields.IndexOf(key) : -1;
			if (start == -1)
				return defaultValue;
			start += keyLength;
			int end = fields.IndexOf(';', start);
			if (end == -1)
				end = fields.Length;
			return fields.Substring(start, end - start);
		}

		internal static string GetUpgradeUrl(Chart ch)
		{
			return GetLicenseField(ch, "DSU", "www.chartvendor.example/upgradedevstudio/");
		}

		internal static string GetLicenseOwner(Chart ch)
		{
			return GetLicenseField(ch, "DSN", "Chart Vendor");
		}

		/// <summary>
		/// Font size 0 measures as 0. Null text gives one line's height; otherwise text is measured
		/// wrapped to the bounds width.
		/// </summary>
		private static int MeasureTextHeight(IGraphicsEx graphics, int fontSize, string text, Rectangle bounds)
		{
			if (fontSize == 0)
				return 0;
			Font font = new Font("Verdana", fontSize);
			int height;
			if (text == null)
				height = (int)font.GetHeight(graphics.Graphics);
			else
			{
				SizeF textSize = graphics.Graphics.MeasureString(text, font, bounds.Width);
				height = (int)textSize.Height;
			}
			font.Dispose();
			return height;
		}

		/// <summary>
		/// A top of 0 or more puts the text at that y, centred unless its unwrapped width exceeds
		/// the bounds, when it is left-aligned. A negative top bottom-aligns it instead.
		/// </summary>
		internal static void DrawText(IGraphicsEx graphics, Rectangle bounds, int top, int fontSize, string text, Color color)
		{
			Font font;
			Brush brush;
			StringFormat format;
			Size size;
			if (fontSize == 0)
				return;
			font = new Font("Verdana", fontSize);
			brush = new SolidBrush(color);
			format = new StringFormat();
			SizeF sf = graphics.MeasureString(text, font);
			size = sf.ToSize();
			format.Alignment = StringAlignment.Center;
			if (top >= 0)
			{
				bounds.Y = top;
				if (size.Width > bounds.Width)
					format.Alignment = StringAlignment.Near;
			}
			else
				format.LineAlignment = StringAlignment.Far;
			graphics.DrawString(text, font, brush, (RectangleF)bounds, format);
			format.Dispose();
			brush.Dispose();
			font.Dispose();
		}

		/// <summary>
		/// Shared by all instances; guards loading and drawing of resource images in Draw.
		/// </summary>
		private static Mutex imageMutex = new Mutex();

		#endregion
	}
}
