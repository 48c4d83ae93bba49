/*
 * Checks launcher-path detection: empty input gives empty, a retail folder maps to the launcher in
 * its parent folder, and a launcher path stays unchanged.
 */
using Xunit;

namespace LorlaDor.Tests
{
	public class WOWControllerTests
	{
		[Fact]
		public void DetectLauncherPathPointsAtTheLauncherBesideTheRetailFolder()
		{
			Assert.Equal("", WOWController.DetectLauncherPath(""));
			Assert.Equal(@"C:\Games\World of Warcraft\World of Warcraft Launcher.exe", WOWController.DetectLauncherPath(@"C:\Games\World of Warcraft\_retail_\"));
			Assert.Equal(@"C:\Games\World of Warcraft Launcher.exe", WOWController.DetectLauncherPath(@"C:\Games\World of Warcraft Launcher.exe"));
		}
	}
}
