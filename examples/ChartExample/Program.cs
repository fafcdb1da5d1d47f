using System;
using System.Windows.Forms;
using DravoTec.WinForms;

namespace ChartExample
{
	// The host's part: a form holding a chart docked to fill, given a few series of values, a gallery and a title.
	// On a machine with no licence installed, the Chart constructor throws LicenseException and the program ends there.
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			var form = new Form { Text = "DravoTec.WinForms example", Width = 640, Height = 420 };
			var chart = new Chart { Dock = DockStyle.Fill };
			chart.Data.Series = 2;
			chart.Data.Points = 6;
			for (int point = 0; point < 6; point++)
			{
				chart.Data[0, point] = 10 + 3 * point;
				chart.Data[1, point] = 25 - 2 * point;
			}
			chart.Gallery = Gallery.Bar;
			chart.Titles.Add(new TitleDockable("Sales by month"));
			form.Controls.Add(chart);
			Application.Run(form);
		}
	}
}
