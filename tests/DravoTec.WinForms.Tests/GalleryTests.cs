using System;
using DravoTec.WinForms.Galleries;
using DravoTec.WinForms.Internal;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class GalleryTests
	{
		[Fact]
		public void PieIsOneSeriesUnlessStacked()
		{
			var pie = new Pie();
			IGalleryType type = pie;
			GalleryProp common = GalleryProp.NoDetect | GalleryProp.Percentage | GalleryProp.NoCluster | GalleryProp.AcumSeries;
			Assert.Equal(1, type.GetNumSeries((int)Gallery.Pie));
			Assert.Equal(common | GalleryProp.OneSeries, type.GetProperties((int)Gallery.Pie));
			pie.Stacked = true;
			Assert.Equal(common | GalleryProp.Stacked, type.GetProperties((int)Gallery.Pie));
		}

		[Fact]
		public void BarLayoutDependsOnTheGalleryAndOverlap()
		{
			var bar = new Bar();
			IGalleryType type = bar;
			GalleryProp vertical = GalleryProp.Horz | GalleryProp.Cylinder | GalleryProp.Axis;
			Assert.Equal(vertical | GalleryProp.Stacked | GalleryProp.UseIniValues | GalleryProp.SideBySide, type.GetProperties((int)Gallery.Bar));
			Assert.Equal(vertical | GalleryProp.SideBySide, type.GetProperties((int)Gallery.Cube));
			Assert.Equal(GalleryProp.AlwaysHorz, type.GetProperties((int)Gallery.Gantt) & GalleryProp.AlwaysHorz);
			bar.Overlap = true;
			Assert.Equal(vertical | GalleryProp.Stacked | GalleryProp.UseIniValues, type.GetProperties((int)Gallery.Bar));
		}

		[Fact]
		public void FinancialGalleriesTakeThreeOrFourSeriesAndBubblesTwo()
		{
			var highLow = new HighLow();
			IGalleryType type = highLow;
			Assert.Equal(3, type.GetNumSeries((int)Gallery.HighLowClose));
			Assert.Equal(4, type.GetNumSeries((int)Gallery.OpenHighLowClose));
			Assert.Equal(4, type.GetNumSeries((int)Gallery.Candlestick));
			highLow.HighLowClose4Series = true;
			Assert.Equal(4, type.GetNumSeries((int)Gallery.HighLowClose));

			IGalleryType bubble = new Bubble();
			Assert.Equal(2, bubble.GetNumSeries((int)Gallery.Bubble));
			Assert.Equal(GalleryProp.XY, bubble.GetProperties((int)Gallery.Bubble) & GalleryProp.XY);
		}

		[Fact]
		public void FinancialSampleDataKeepsOpenAndCloseBetweenLowAndHigh()
		{
			var random = new Random(7);
			IGalleryType type = new HighLow();
			var candles = (IGalleryDesign)type.GetAttr((int)Gallery.Candlestick, GalleryAttribute.DesignObject, 0, null);
			var threeSeries = (IGalleryDesign)type.GetAttr((int)Gallery.HighLowClose, GalleryAttribute.DesignObject, 0, null);
			candles.SetRange(0, 100);
			threeSeries.SetRange(0, 100);
			for (int point = 0; point < 20; point++)
			{
				// low, open, close, high
				var values = new double[4];
				candles.GetRandomData(values, random, 0, 4, point, 20);
				Assert.True(0 <= values[0] && values[0] <= Math.Min(values[1], values[2]), string.Join(",", values));
				Assert.True(Math.Max(values[1], values[2]) <= values[3] && values[3] <= 100, string.Join(",", values));

				// low, close, high
				values = new double[] { -1, -1, -1, -1 };
				threeSeries.GetRandomData(values, random, 0, 3, point, 20);
				Assert.True(values[0] <= values[1] && values[1] <= values[2], string.Join(",", values));
				Assert.Equal(-1, values[3]);
			}
		}
	}
}
