using Xunit;

namespace TelleRa.Tests
{
	public class StartTests
	{
		[Fact]
		public void CoreAssemblyLoads()
		{
			Assert.NotNull(typeof(TelleRa.AppRuntime.SessionType).Assembly);
		}
	}
}
