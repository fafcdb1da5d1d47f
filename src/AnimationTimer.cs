/*
 * Disposable timer contract with start, stop and reset calls and an adjustable interval.
 */
using System;

namespace DravoTec.WinForms
{
	internal interface AnimationTimer : IDisposable
	{
		void Start(int interval, bool repeat);

		void Stop();

		void Start();

		void Reset(int period, bool kill);

		int Interval
		{
			get;
			set;
		}
	}
}
