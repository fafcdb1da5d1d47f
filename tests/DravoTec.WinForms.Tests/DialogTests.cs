using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class DialogTests
	{
		// Calls show, which opens a modal dialog, and works the dialog from a timer: each step once the dialog is up.
		// Exceptions raised in the message loop meanwhile (painting its controls) are gathered in errors.
		static T WithDialog<T>(Func<T> show, List<Exception> errors, params Action<Form>[] steps)
		{
			int step = 0;
			var timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (sender, e) =>
			{
				foreach (Form form in Application.OpenForms)
					if (form.Modal && form.Visible && step < steps.Length)
					{
						steps[step++](form);
						return;
					}
			};
			ThreadExceptionEventHandler caught = (sender, e) => errors.Add(e.Exception);
			Application.ThreadException += caught;
			timer.Start();
			try
			{
				return show();
			}
			finally
			{
				timer.Dispose();
				Application.ThreadException -= caught;
			}
		}

		static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true)[0];
		}

		static TabControl Tabs(Form dialog)
		{
			foreach (Control control in dialog.Controls)
				if (control is TabControl)
					return (TabControl)control;
			return null;
		}

		// the property dialog opens on the axis page; Apply writes its values to the axis and raises the Apply
		// command and ChangedByUser, and OK closes it with a true result
		[Fact]
		public void AxisPageAppliesItsScaleAndOkReturnsTrue()
		{
			using (var host = new ChartForm())
			{
				Chart chart = BarTests.Bars(host);
				var commands = new List<int>();
				int changes = 0;
				chart.InternalCommand += (sender, e) => commands.Add(e.CommandId);
				chart.ChangedByUser += (sender, e) => changes++;
				var errors = new List<Exception>();
				int selected = -1;
				double minAtApply = 0;
				bool result = WithDialog(() => chart.ShowPropertiesDialog(null, 2), errors,
					dialog =>
					{
						selected = Tabs(dialog).SelectedIndex;
						Find<TextBox>(dialog, "textMin").Text = "5";
						Find<TextBox>(dialog, "textMax").Text = "75";
						Find<Button>(dialog, "btnApply").PerformClick();
						minAtApply = chart.AxisY.Min;
					},
					dialog => Find<Button>(dialog, "btnOk").PerformClick());
				Assert.True(result);
				Assert.Equal(2, selected);
				Assert.Equal(5, minAtApply);
				Assert.Equal(75, chart.AxisY.Max);
				Assert.Contains((int)CommandId.Apply, commands);
				Assert.True(changes >= 1);
				Assert.Empty(errors);
			}
		}

		// page -1 opens the whole dialog on its first page; its other pages open and paint their owner-drawn lists
		[Fact]
		public void WholeDialogOpensOnItsFirstPageAndItsPagesPaint()
		{
			using (var host = new ChartForm())
			{
				Chart chart = BarTests.Bars(host);
				var errors = new List<Exception>();
				var pages = new List<string>();
				bool result = WithDialog(() => chart.ShowPropertiesDialog(null, -1), errors,
					dialog =>
					{
						TabControl tabs = Tabs(dialog);
						pages.Add(tabs.TabPages.Count + " " + tabs.SelectedIndex);
						tabs.SelectedIndex = 1;
					},
					dialog => Tabs(dialog).SelectedIndex = 2,
					dialog =>
					{
						pages.Add(Find<ComboBox>(dialog, "cbBorderEffect").SelectedIndex + " " + Find<ComboBox>(dialog, "cbFormat").SelectedIndex);
						Find<Button>(dialog, "btnCancel").PerformClick();
					});
				Assert.False(result);
				Assert.Equal(new[] { "3 0", (int)chart.AllSeries.Border.Effect + " 0" }, pages);
				Assert.Empty(errors);
			}
		}
	}
}
