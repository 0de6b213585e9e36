/*
 * Extends the action record with a target entity id, a hitpoints amount and a lastHit flag, and
 * gives it a clone and a debug string.
 */
using Framework.GameCore.Data;
using ProtoBuf;

namespace Games.Tdp.Data.Actions
{
	[ProtoContract]
	public class HitActionData: ActionData
	{
		[ProtoMember(1)] public int targetEntity;
		[ProtoMember(2)] public int hitpoints;
		[ProtoMember(3)] public bool lastHit;

		public HitActionData() { }

		/// <summary>
		/// Builds an empty instance and fills it through CopyParametersTo, so the base step copies
		/// the inherited fields before the three own fields are set.
		/// </summary>
		public override ActionData MakeClone()
		{
			var clone = new HitActionData();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(ActionData target)
		{
			base.CopyParametersTo(target);
			var cloned = (HitActionData)target;
			cloned.targetEntity = targetEntity;
			cloned.hitpoints = hitpoints;
			cloned.lastHit = lastHit;
		}

		public override string ToString()
		{
			return string.Format("[HitActionData entity={0} tick={1} duration={2} target={3} hitpoints={4} lastHit={5}]",
				entityId, startTick, duration, targetEntity, hitpoints, lastHit);
		}
	}
}
