/*
 * Entity kinds, numbered 0 to 2 in declared order; AreaEntity marks itself Area in Awake.
 */
namespace Games.Tdp.Data
{
	public enum EntityType
	{
		Unit,
		Area,
		Player,
	}
}
