using System.ComponentModel;
using Xunit;

namespace DravoTec.WinForms.Tests
{
	public class LicenceTests
	{
		[Fact]
		public void ChartRefusesToStartWithNoLicenceInstalled()
		{
			var error = Assert.Throws<LicenseException>(() => new Chart());
			Assert.Equal(typeof(Chart), error.LicensedType);
		}
	}
}
