using Xunit;

namespace Tdp.Tests
{
	public class SmokeTests
	{
		[Fact]
		public void Builds()
		{
			Assert.True(true);
		}
	}
}
