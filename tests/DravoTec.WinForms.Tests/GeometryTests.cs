using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class GeometryTests
	{
		[Fact]
		public void PointAtAngleLiesOnTheEllipseAroundItsCentre()
		{
			int x, y;
			GeometryHelper.GetRoundedPointAtAngle(90, 40, 20, 100, 100, out x, out y);
			Assert.Equal(100, x);
			Assert.Equal(120, y);
			GeometryHelper.GetRoundedPointAtAngle(180, 40, 20, 100, 100, out x, out y);
			Assert.Equal(60, x);
			Assert.Equal(100, y);
		}

		[Fact]
		public void AnglesAreBroughtIntoOneTurn()
		{
			double angle = -90;
			GeometryHelper.NormalizeAngleDouble(ref angle);
			Assert.Equal(270, angle);
			int whole = 725;
			GeometryHelper.NormalizeAngleInt(ref whole);
			Assert.Equal(5, whole);
		}
	}
}
