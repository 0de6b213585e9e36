using ProtoBuf;

namespace Framework.GameCore.Data
{
	/// <summary>
	/// The outcome of a battle; each game adds its own subtype.
	/// </summary>
	[ProtoContract]
	public class BattleResultBase
	{
		public virtual BattleResultBase MakeClone()
		{
			return new BattleResultBase();
		}
	}
}
