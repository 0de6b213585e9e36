/*
 * Extends the action record with a target cell, a hitpoints amount, an area size, a list of target
 * ids and a list of lastHit flags. It adds a clone that shares no mutable state with the source
 * and a debug string that comma-joins both lists.
 */
using System.Collections.Generic;
using System.Linq;
using Framework.GameCore.Data;
using ProtoBuf;

namespace Games.Tdp.Data.Actions
{
	[ProtoContract]
	public class SplashHitActionData: ActionData
	{
		[ProtoMember(1)] public CellPoint targetPoint;
		[ProtoMember(2)] public int hitpoints;
		[ProtoMember(3)] public int areaSize;
		[ProtoMember(4)] public List<int> targets;
		[ProtoMember(5)] public List<bool> lastHits;

		public SplashHitActionData() { }

		public override ActionData MakeClone()
		{
			var clone = new SplashHitActionData();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(ActionData target)
		{
			base.CopyParametersTo(target);
			var cloned = (SplashHitActionData)target;
			cloned.targetPoint = targetPoint.MakeClone();
			cloned.hitpoints = hitpoints;
			cloned.areaSize = areaSize;
			// Null lists stay null in the clone; non-null ones are copied into new lists.
			if (targets != null)
			{
				cloned.targets = new List<int>(targets);
			}
			if (lastHits != null)
			{
				cloned.lastHits = new List<bool>(lastHits);
			}
		}

		public override string ToString()
		{
			// Lists print comma-joined, so targets [4, 7] prints as 4,7; a null list prints as
			// empty text.
			return string.Format("[SplashHitActionData entity={0} tick={1} duration={2} targetPoint={3} hitpoints={4} " +
				"areaSize={5} targets={6} lastHits={7}]",
				entityId, startTick, duration, targetPoint, hitpoints, areaSize,
				targets != null ? string.Join(",", targets.Select(e => e.ToString()).ToArray()) : null,
				lastHits != null ? string.Join(",", lastHits.Select(e => e.ToString()).ToArray()) : null);
		}
	}
}
