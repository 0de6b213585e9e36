using ProtoBuf;

namespace Framework.GameCore.Data
{
	/// <summary>
	/// The settings of one battle; each game adds its own subtype.
	/// </summary>
	[ProtoContract]
	public class BattleRulesBase
	{
		public virtual BattleRulesBase MakeClone()
		{
			var clone = new BattleRulesBase();
			CopyParametersTo(clone);
			return clone;
		}

		protected virtual void CopyParametersTo(BattleRulesBase target)
		{
		}
	}
}
