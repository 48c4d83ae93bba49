using Xunit;

namespace LorlaDor.Tests
{
	public class StateModelTests
	{
		[Fact]
		public void ClearVersisonKeepsOnlyDigitsAndDots()
		{
			Assert.Equal("1.4.3", StateModel.clearVersion("v1.4.3 beta"));
		}

		[Fact]
		public void ANewPluginVersionIsAvailableOnlyWhenTheVersionsDifferAndTheNewestIsKnown()
		{
			var state = new StateModel { currentVersion = "2.0.0", newestVersion = "2.0.1" };
			Assert.True(state.IsAvailableNewPluginVersion);

			state.newestVersion = "2.0.0";
			Assert.False(state.IsAvailableNewPluginVersion);

			state.newestVersion = "none";
			Assert.False(state.IsAvailableNewPluginVersion);
		}

		[Fact]
		public void TheInstallerMayUpdateOnceItsExecutableWasWrittenLongerAgoThanTheInterval()
		{
			// The running executable here is Mono's, written when its package was built; running it
			// refreshes its access time, not its write time.
			Assert.True(StateModel.CanInstallInstaller);
		}
	}
}
