/*
 * Unit kinds; with no explicit values, Hero is 0 and Building 3.
 */
namespace Games.Tdp.Data
{
	public enum UnitType
	{
		Hero,
		Troop,
		Flying,
		Building,
	}
}
