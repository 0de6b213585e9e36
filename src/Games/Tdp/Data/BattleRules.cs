/*
 * Holds a battle's setup, a map id and three integer time settings, with a clone that copies them
 * after the base copy.
 */
using Framework.GameCore.Data;
using ProtoBuf;

namespace Games.Tdp.Data
{
	[ProtoContract]
	public class BattleRules: BattleRulesBase
	{
		[ProtoMember(1)] public string mapId;
		[ProtoMember(2)] public int battleTime;
		[ProtoMember(3)] public int doubleManaTime;
		[ProtoMember(4)] public int overTime;

		public BattleRules() { }

		public override BattleRulesBase MakeClone()
		{
			var clone = new BattleRules();
			CopyParametersTo(clone);
			return clone;
		}

		/// <summary>
		/// All own fields are strings or ints, so assignment alone makes the clone independent.
		/// </summary>
		protected override void CopyParametersTo(BattleRulesBase target)
		{
			base.CopyParametersTo(target);
			var cloned = (BattleRules)target;
			cloned.mapId = mapId;
			cloned.battleTime = battleTime;
			cloned.doubleManaTime = doubleManaTime;
			cloned.overTime = overTime;
		}
	}
}
