namespace Framework.GameCore
{
	/// <summary>
	/// The life of a game simulation; it travels in game data and time syncs as a number.
	/// </summary>
	public enum GameState
	{
		NotInit,
		WaitStart,
		ProcessCommand,
		Finished,
		Disposed,
	}
}
