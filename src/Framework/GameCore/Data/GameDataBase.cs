using ProtoBuf;

namespace Framework.GameCore.Data
{
	/// <summary>
	/// A snapshot of a battle; each game adds its own subtype.
	/// </summary>
	[ProtoContract]
	public class GameDataBase
	{
		public virtual GameDataBase MakeClone()
		{
			var clone = new GameDataBase();
			CopyParametersTo(clone);
			return clone;
		}

		protected virtual void CopyParametersTo(GameDataBase target)
		{
		}
	}
}
