/*
 * Checks start-up as the host runs it, on the shared engine scene. Offline, the home screen shows
 * the offline user label, the version text and three battle heroes, with no errors logged. The
 * theory sets the social-platform variables and expects the name from TDP_USER_NAME for known
 * platforms and the offline label otherwise.
 */
using System;
using App;
using Xunit;

namespace Tdp.Tests
{
	/// <summary>
	/// Start-up as the host runs it: the seven start-up tasks, then the home screen.
	/// </summary>
	[Collection("Engine")]
	public class AppStartTests
	{
		[Fact]
		public void StartReachesTheHomeScreenOffline()
		{
			var app = AppRunner.StartToHome();

			Assert.True(AppRunner.IsActive(AppRunner.HomeScreenPath));
			Assert.Equal("Offline user", AppRunner.Text(AppRunner.HomeScreenPath + "/User"));
			Assert.Equal("v." + AppSettings.appVersion, AppRunner.Text(AppRunner.HomeScreenPath + "/Version"));
			Assert.Equal(3, app.tdpAppUser.battleHeroes.Count);
			Assert.Empty(UnityEngine.Player.errors);
		}

		[Theory]
		[InlineData("fb", "Ann Smith")]
		[InlineData("gpg", "Ann Smith")]
		[InlineData("unknown", "Offline user")]
		public void StartSignsInThroughTheSocialPlatform(string platform, string shownName)
		{
			// Environment variables are process-wide, so the finally block clears them; a failed
			// assert cannot leak them into later Engine tests.
			Environment.SetEnvironmentVariable("TDP_SOCIAL_PLATFORM", platform);
			Environment.SetEnvironmentVariable("TDP_USER_NAME", "Ann Smith");
			try
			{
				AppRunner.StartToHome();

				Assert.Equal(shownName, AppRunner.Text(AppRunner.HomeScreenPath + "/User"));
				// Only the "fb" case also checks logout, through the wait window's caption and the
				// Facebook SDK's logged-in flag.
				if (platform == "fb")
				{
					AppRunner.Command("click " + AppRunner.HomeScreenPath + "/LogoutButton");
					Assert.Equal("Logout complete", AppRunner.Text("App/Canvas/ModalWindows/WaitWindow(Clone)/Caption"));
					Assert.False(Facebook.Unity.FB.IsLoggedIn);
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("TDP_SOCIAL_PLATFORM", null);
				Environment.SetEnvironmentVariable("TDP_USER_NAME", null);
			}
		}
	}
}
