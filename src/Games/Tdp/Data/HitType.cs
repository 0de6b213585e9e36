/*
 * Kinds of hit; HitAction shows a flying projectile only for Range.
 */
namespace Games.Tdp.Data
{
	public enum HitType
	{
		Meelee,
		Range,
		Splash,
		Ground,
	}
}
