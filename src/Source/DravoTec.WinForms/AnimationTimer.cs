using System;

namespace DravoTec.WinForms
{
	internal interface AnimationTimer : IDisposable
	{
		void Start(int interval, bool repeat);

		void Stop();

		int Interval
		{
			get;
			set;
		}
	}
}
