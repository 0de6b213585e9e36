/*
 * Byte codes for reward kinds, numbered from Unknown at zero to Hero.
 */
namespace App.Data
{
	public enum RewardType : byte
	{
		Unknown = 0,
		Composite = 1,
		Resource = 2,
		Card = 3,
		Hero = 4,
	}
}
