/*
 * Wire data for a heal action, with a clone that copies the base fields and then its own.
 */
using System.Collections.Generic;
using Framework.GameCore.Data;
using ProtoBuf;

namespace Games.Tdp.Data.Actions
{
	/// <summary>
	/// A heal of the owner's units within the area around targetPoint; targets are the healed
	/// entity ids.
	/// </summary>
	[ProtoContract]
	public class HealAllyActionData: ActionData
	{
		/// <summary>
		/// protobuf-net keeps a subtype's members in their own message, so tags 1 to 4 here don't
		/// clash with ActionData's 1 to 6; its ProtoInclude 1006 picks this type.
		/// </summary>
		[ProtoMember(1)] public CellPoint targetPoint;
		[ProtoMember(2)] public int hitpoints;
		[ProtoMember(3)] public int areaSize;
		[ProtoMember(4)] public List<int> targets;

		public override ActionData MakeClone()
		{
			var clone = new HealAllyActionData();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(ActionData target)
		{
			base.CopyParametersTo(target);
			var cloned = (HealAllyActionData)target;
			cloned.targetPoint = targetPoint.MakeClone();
			cloned.hitpoints = hitpoints;
			cloned.areaSize = areaSize;
			// A null list stays null in the clone; a present one is copied, so editing the clone's
			// targets leaves this instance's list as it was.
			if (targets != null)
			{
				cloned.targets = new List<int>(targets);
			}
		}

		public override string ToString()
		{
			// The text leaves out targets and the base's id, type and state.
			return string.Format("[HealAllyActionData entity={0} tick={1} duration={2} targetPoint={3} hitpoints={4} areaSize={5}]",
				entityId, startTick, duration, targetPoint, hitpoints, areaSize);
		}
	}
}
