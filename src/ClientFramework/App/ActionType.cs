/*
 * Names the two update phases a callback can run in.
 */
namespace ClientFramework.App
{
	public enum ActionType
	{
		Update,
		LateUpdate,
	}
}
