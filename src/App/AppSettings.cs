namespace App
{
	using System;

	/// <summary>
	/// Settings of a run. The defaults run offline with the fake social platform; the environment
	/// variables TDP_SOCIAL_PLATFORM ("fb", "gpg" or any other name for the fake model),
	/// TDP_SERVER_ON ("true"/"false") and TDP_SERVER_URL ("host:port") change them.
	/// </summary>
	public class AppSettings
	{
		public static readonly string appVersion = "1.0";

		public string socialPlatform = "fake";
		public bool serverOn;
		public string serverUrl = "localhost:5055";
		public string dbServerAppId = "TdpDBServer";
		public string lobbyServerAppId = "TdpLobbyServer";
		public string battleServerAppId = "TdpBattleServer";

		public AppSettings()
		{
			socialPlatform = Environment.GetEnvironmentVariable("TDP_SOCIAL_PLATFORM") ?? socialPlatform;
			serverOn = string.Equals(Environment.GetEnvironmentVariable("TDP_SERVER_ON"), "true", StringComparison.OrdinalIgnoreCase);
			serverUrl = Environment.GetEnvironmentVariable("TDP_SERVER_URL") ?? serverUrl;
		}
	}
}
