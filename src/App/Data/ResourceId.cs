/*
 * String keys for the user's gold, gems and glory, and for battle and win counters.
 */
namespace App.Data
{
	public static class ResourceId
	{
		public const string Gold = "Gold";
		public const string Gems = "Gems";
		public const string Glory = "Glory";

		public const string Battles = "Battles";
		public const string Wins = "Wins";
	}
}
