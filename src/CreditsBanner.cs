/*
 * Animates a sequence of credit names as filled circles drifting across a control, each with its
 * text rotating as it moves. A timer calls OnTimerTick, which moves the ball and requests a
 * repaint; Draw, called from the control's painting, renders it. When the ball leaves the client
 * area, Reset restarts it from an edge with the next name and color. After 200 ticks a banner may
 * spawn one child, forming a chain whose members are drawn and disposed recursively.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Security;
using Microsoft.Win32;
using DravoTec.WinForms.Internal;
using DravoTec.WinForms.Plugs;

namespace DravoTec.WinForms
{
	internal class CreditsBanner : IDisposable
	{
		private const int BallWidth = 100;
		private const int BallHeight = 100;
		private const int Step = 2;
		private const int MaxTicks = 10000;
		private const int FrameDelay = 40;
		private IAmbient ambient;
		private Color fillColor;
		private Color textColor;
		private int fontSize;
		private int angle;
		private int direction;
		private double slope;
		private int baseY;
		private int offset;
		private Rectangle bounds;
		private string text;
		private AnimationTimer timer;
		private int ticks;
		private int remainingChildren;
		private Control control;
		private Random random;
		private CreditsBanner child;
		/// <summary>
		/// Static, so every banner advances the same name and color sequence; each Reset takes the
		/// next entry.
		/// </summary>
		private static int nextName = 0;
		private static int colorIndex = 0;

		private static string[] names = new string[]
		{
			"The\nDravoTec\nTeam",
			"AlexB",
			"SamK",
			"JordanT",
			"CaseyL",
			"MorganR",
			"TaylorD",
			"RileyN",
			"QuinnW",
			"AveryS",
			"DrewP",
			"ParkerM"
		};

		/// <summary>
		/// remainingChildren limits the chain length: each child gets one less, so a value of 2
		/// yields three banners in all.
		/// </summary>
		public CreditsBanner(Control control, IAmbient ambient, int remainingChildren, int interval)
		{
			this.remainingChildren = remainingChildren;
			this.control = control;
			this.ambient = ambient;
			this.random = new Random();
			this.Reset();
			this.timer = new DelayTimer(new EventHandler(this.OnTimerTick), interval);
			this.timer.Start();
		}

		private void Reset()
		{
			this.ticks = 0;
			this.angle = 0;
			// Index 0 gets a fixed path: level (slope 0), moving right, at mid-height.
			if (nextName != 0)
			{
				this.slope = 1.0 - 2.0 * this.random.NextDouble();
				// Next(9) < 5 sends the ball right in 5 of 9 cases; slope lies in (-1, 1].
				this.direction = (this.random.Next(9) < 5) ? 2 : -2;
				this.baseY = this.random.Next(this.control.Height / 2);
			}
			else
			{
				this.slope = 0.0;
				this.direction = 2;
				this.baseY = this.control.Height / 2;
			}
			this.fillColor = AdornmentPainter.a(170, this.ambient.GetDefaultSeriesColor(colorIndex));
			this.textColor = ((IAmbientDisplay)this.ambient).GetElementColor(ElementColor.Border);
			this.bounds = new Rectangle(0, 0, BallWidth, BallHeight);
			this.fontSize = (nextName == 0) ? 10 : 14;
			this.text = CreditsBanner.names[nextName];
			nextName = (nextName + 1) % CreditsBanner.names.Length;
			colorIndex = (colorIndex + 1) % 16;
			// Rightward balls start fully left of the control (X = -100); leftward ones start at
			// the right edge, since OnTimerTick uses Width - offset.
			this.offset = ((this.direction > 0) ? -BallWidth : 0);
			this.bounds.X = ((this.direction > 0) ? -BallWidth : this.control.Width);
			// For the level first name, baseY = Height/2 - 50, so the 100-pixel ball is vertically
			// centered.
			if (this.slope >= 0.0)
			{
				this.baseY -= 50;
			}
			else
			{
				this.baseY += (this.control.Height - BallHeight) / 2;
			}
		}

		private void OnTimerTick(object sender, EventArgs e)
		{
			// ticks resets on every Reset, and child stays set once made, so at most one child is
			// spawned.
			if (this.remainingChildren > 0 && this.child == null && this.ticks == 200)
			{
				this.child = new CreditsBanner(this.control, this.ambient, this.remainingChildren - 1, 1);
			}
			Rectangle visible = Rectangle.Intersect(this.control.ClientRectangle, this.bounds);
			if (visible.IsEmpty)
			{
				this.Reset();
				this.control.Refresh();
				return;
			}
			// Rotation goes +10 degrees per tick rightward and -10 leftward; adding 350 keeps the
			// modulo non-negative.
			if (this.direction > 0)
			{
				this.bounds.X = this.offset;
				this.angle = (this.angle + 10) % 360;
			}
			else
			{
				this.bounds.X = this.control.Width - this.offset;
				this.angle = (this.angle + 360 - 10) % 360;
			}
			// Worked example: offset 40, slope 0.5, baseY 100 gives Y = 120.
			this.bounds.Y = (int)((double)this.offset * this.slope + (double)this.baseY);
			this.offset += Step;
			this.ticks += Step;
			// Only the last banner in the chain refreshes the control; that repaint also draws its
			// parents, because Draw recurses.
			if (this.child == null)
			{
				this.control.Refresh();
			}
			// The constructor's interval delays only the first tick; later ticks run every 80 ms.
			this.timer.Interval = 80;
		}

		public void Draw(Graphics graphics)
		{
			GraphicsEx graphicsEx = new GraphicsEx(graphics, false);
			graphicsEx.Smooth = SmoothFlags.Fill | SmoothFlags.Text;
			Brush brush = new SolidBrush(this.fillColor);
			try
			{
				graphics.FillEllipse(brush, this.bounds);
			}
			finally
			{
				if (brush != null)
				{
					((IDisposable)brush).Dispose();
				}
			}
			Brush brush2 = new SolidBrush(this.textColor);
			Font font = new Font("Arial", (float)this.fontSize, FontStyle.Bold);
			StringFormat stringFormat = new StringFormat();
			stringFormat.LineAlignment = StringAlignment.Center;
			stringFormat.Alignment = StringAlignment.Center;
			// The text is centered on the ball's center and rotated by the current angle.
			graphicsEx.DrawStringAngle(this.text, font, brush2, new Point((this.bounds.X + this.bounds.Right) / 2, (this.bounds.Y + this.bounds.Bottom) / 2), stringFormat, (float)this.angle);
			stringFormat.Dispose();
			brush2.Dispose();
			font.Dispose();
			if (this.child != null)
			{
				this.child.Draw(graphics);
			}
			graphicsEx.Dispose();
		}

		/// <summary>
		/// Stops this banner's timer, then disposes the child chain recursively.
		/// </summary>
		public void Dispose()
		{
			this.timer.Reset(1, true);
			this.timer.Dispose();
			if (this.child != null)
			{
				this.child.Dispose();
			}
		}
	}
}
