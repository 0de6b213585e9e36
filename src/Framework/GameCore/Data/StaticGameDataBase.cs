namespace Framework.GameCore.Data
{
	/// <summary>
	/// A game's fixed data (templates), named by the game's id.
	/// </summary>
	public abstract class StaticGameDataBase
	{
		public abstract string id { get; }

		public abstract StaticGameDataBase MakeClone();
	}
}
