// Stands in for the Google Play Games plugin (GooglePlayGames.PlayGamesPlatform); sign-in itself goes through UnityEngine.Social.localUser.
namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static bool DebugLogEnabled { get; set; }

		public static PlayGamesPlatform Instance { get; private set; }

		public static PlayGamesPlatform Activate()
		{
			if (Instance == null)
			{
				Instance = new PlayGamesPlatform();
			}
			return Instance;
		}
	}
}
