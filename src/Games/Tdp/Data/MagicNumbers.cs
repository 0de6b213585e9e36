/*
 * Shared constants for the game's tick timing, player ids, mana, cards and score, plus a helper
 * that maps a player id to its opponent.
 */
namespace Games.Tdp.Data
{
	public class MagicNumbers
	{
		public const string gameType = "tdp";
		public const int ticksPerSecond = 10;
		public const float tickDuration = 1f / ticksPerSecond;
		public const int leftPlayerId = 1;
		public const int rightPlayerId = 2;
		public const int checkpointRadius = 3;
		public const int maxMana = 10;
		public const int manaChargeTicks = 30;
		public const int cardDeckSize = 8;
		public const int cardsInHand = 4;
		public const int battleHeroesCount = 3;
		/// <summary>
		/// At 10 ticks per second this is 1800 ticks; the next two constants give 900 and 600.
		/// </summary>
		public const int battleMatchTicks = ticksPerSecond * 60 * 3;
		public const int doubleManaTicks = ticksPerSecond * 90;
		public const int overtimeTicks = ticksPerSecond * 60;
		public const float visLagSeconds = 1f;
		public const int visLagTicks = (int)(ticksPerSecond * visLagSeconds);
		public const int maxScore = 3;

		public static int GetOpponentPlayerId(int playerId)
		{
			// Only leftPlayerId maps to rightPlayerId; every other id, including 2 or an unknown
			// 0, maps to leftPlayerId.
			return playerId == leftPlayerId ? MagicNumbers.rightPlayerId : MagicNumbers.leftPlayerId;
		}
	}
}
