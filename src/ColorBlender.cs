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
			int fromRed = fromColor.R;
			int fromGreen = fromColor.G;
			int fromBlue = fromColor.B;
			int toRed = toColor.R;
			int toGreen = toColor.G;
			int toBlue = toColor.B;
			this.stepRed = ((float)((toRed - fromRed))) / ((float)(steps));
			this.stepGreen = ((float)((toGreen - fromGreen))) / ((float)(steps));
			this.stepBlue = ((float)((toBlue - fromBlue))) / ((float)(steps));
			this.startRed = fromRed;
			this.startGreen = fromGreen;
			this.startBlue = fromBlue;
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
