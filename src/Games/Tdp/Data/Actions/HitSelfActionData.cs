/*
 * Like the targeted hit action but with no target: it holds only a hitpoints amount and a lastHit
 * flag on top of the inherited action fields.
 */
using ProtoBuf;

namespace Games.Tdp.Data.Actions
{
	[ProtoContract]
	public class HitSelfActionData: ActionData
	{
		[ProtoMember(1)] public int hitpoints;
		[ProtoMember(2)] public bool lastHit;

		public HitSelfActionData() { }

		public override ActionData MakeClone()
		{
			var clone = new HitSelfActionData();
			CopyParametersTo(clone);
			return clone;
		}

		/// <summary>
		/// The base copy runs first; both own fields are value types, so plain assignment gives an
		/// independent clone.
		/// </summary>
		protected override void CopyParametersTo(ActionData target)
		{
			base.CopyParametersTo(target);
			var cloned = (HitSelfActionData)target;
			cloned.hitpoints = hitpoints;
			cloned.lastHit = lastHit;
		}

		public override string ToString()
		{
			return string.Format("[HitSelfActionData entity={0} tick={1} duration={2} hitpoints={3} lastHit={4}]",
				entityId, startTick, duration, hitpoints, lastHit);
		}
	}
}
