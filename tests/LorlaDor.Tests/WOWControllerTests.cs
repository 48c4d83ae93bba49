using Xunit;

namespace LorlaDor.Tests
{
	public class WOWControllerTests
	{
		[Fact]
		public void DetectLauncherPathlPathPointsAtTheLauncherBesideTheRetailFolder()
		{
			Assert.Equal("", WOWController.DetectLauncherPathlPath(""));
			Assert.Equal(@"C:\Games\World of Warcraft\World of Warcraft Launcher.exe", WOWController.DetectLauncherPathlPath(@"C:\Games\World of Warcraft\_retail_\"));
			Assert.Equal(@"C:\Games\World of Warcraft Launcher.exe", WOWController.DetectLauncherPathlPath(@"C:\Games\World of Warcraft Launcher.exe"));
		}
	}
}
