/*
 * Lists the application's top-level states, from None through Battle.
 */
namespace App
{
	public enum AppState : byte
	{
		None,
		Initialization,
		Home,
		HeroesSetup,
		CardDeckSetup,
		Battle,
	}
}
