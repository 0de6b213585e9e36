/*
 * Byte operation codes for deck, hero, card, chest and reward requests.
 */
namespace App.Data
{
	public enum AppOpCode : byte
	{
		SaveBattleDeck = 51,
		SaveBattleHeroes,
		UpgradeCard,
		UpgradeHero,
		RecoveryHero,
		ChargeChests,
		OpenChest,

		AddReward = 60,
	}
}
