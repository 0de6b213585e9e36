/*
 * Integer codes for application events; the battle reward event is 1001.
 */
namespace App.Data
{
	public enum AppEventCode : int
	{
		BattleReward = 1001,
	}
}
