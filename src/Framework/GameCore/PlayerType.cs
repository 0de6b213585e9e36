/*
 * Tells whether a player description stands for a user or the AI.
 */
namespace Framework.GameCore
{
	public enum PlayerType
	{
		Player,
		AI,
	}
}
