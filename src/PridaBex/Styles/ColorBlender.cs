using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DravoTec.WinForms
{
	/// <summary>
	/// Used to blend between two colors evenly in a specified number of steps.
	/// Example:
	/// 
	/// ColorBlender cb = new ColorBlender(Color.Red, Color.Blue, 10);
	/// for (int i = 0; i < 10; i++) {
	///    Color c = cb.NextColor();
	/// }
	/// </summary>
	[ComVisible (false)]
	public class ColorBlender
	{
		float startRed;
		float startGreen;
		float startBlue;
		float currentRed;
		float currentGreen;
		float currentBlue;
		float stepRed;
		float stepGreen;
		float stepBlue;
		int alpha;

		/// <summary>
		/// Constructs a ColorBlender object.
		/// Example:
		/// 
		/// ColorBlender cb = new ColorBlender(Color.Red, Color.Blue, 10);
		/// for (int i = 0; i < 10; i++) {
		///    Color c = cb.NextColor();
		/// }
		/// </summary>
		/// <param name="fromColor">Start color.</param>
		/// <param name="toColor">End color.</param>
		/// <param name="steps">Number of distinct colors to blend into.</param>
		public ColorBlender (Color fromColor, Color toColor, int steps)
		{
			if ((steps <= 0)) {
				throw (new ArgumentException (Chart.GetResourceString ("ErrSteps")));
			}
			this.alpha = fromColor.A;
			steps--;
			int i1 = fromColor.R;
			int i2 = fromColor.G;
			int i3 = fromColor.B;
			int i4 = toColor.R;
			int i5 = toColor.G;
			int i6 = toColor.B;
			this.stepRed = ((float)((i4 - i1))) / ((float)(steps));
			this.stepGreen = ((float)((i5 - i2))) / ((float)(steps));
			this.stepBlue = ((float)((i6 - i3))) / ((float)(steps));
			this.startRed = i1;
			this.startGreen = i2;
			this.startBlue = i3;
			this.StartBlending ();
		}

		/// <summary>
		/// Starts blending from the beginning.  NextColor() then returns the 
		/// same colors again from the first one.
		/// </summary>
		public void StartBlending()
		{
			this.currentRed = this.startRed;
			this.currentGreen = this.startGreen;
			this.currentBlue = this.startBlue;
		}

		/// <summary>
		/// Returns the next color in the series.
		/// </summary>
		/// <returns>The next color.</returns>
		public Color NextColor()
		{
			Color color = Color.FromArgb (this.alpha, (int)this.currentRed, (int)this.currentGreen, (int)this.currentBlue);
			this.currentRed += this.stepRed;
			this.currentGreen += this.stepGreen;
			this.currentBlue += this.stepBlue;
			return color;
		}
	}
}
