namespace Games.Tdp.Data
{
	/// <summary>
	/// Travels in templates and action data as a number, so new types belong at the end.
	/// </summary>
	public enum EntityActionType
	{
		Spawn,
		Move,
		Hit,
		SplashHit,
		HitSelf,
		HealAlly,
		HealSelf,
		AddEffect,
	}
}
