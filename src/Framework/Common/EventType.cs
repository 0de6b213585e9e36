namespace Framework.Common
{
	/// <summary>
	/// Framework event codes. BattleStarted and BattleFinished travel with the game events on the
	/// simulation messenger, so they stay below the game's own codes (11 and up) and off 8, the
	/// simulation's disposing event.
	/// </summary>
	public enum EventType
	{
		BattleStarted = 1,
		BattleFinished = 2,
		TaskEvent = 3,
		TaskFailed = 4,
		AppUserUpdate = 5,
	}
}
