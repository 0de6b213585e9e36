/*
 * Template for a heal action with a hitpoints amount and an area size; the constructor fixes its
 * type to HealAlly.
 */
using ProtoBuf;

namespace Games.Tdp.Data.Static.Actions
{
	[ProtoContract]
	public class HealAllyActionTemplate: ActionTemplate
	{
		[ProtoMember(1)] public int hitpoints;
		[ProtoMember(2)] public int areaSize;

		public HealAllyActionTemplate() { type = EntityActionType.HealAlly; }

		public override ActionTemplate MakeClone()
		{
			var clone = new HealAllyActionTemplate();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(ActionTemplate target)
		{
			// The base copy brings over type and duration; the two ints follow by assignment.
			base.CopyParametersTo(target);
			var cloned = (HealAllyActionTemplate)target;
			cloned.hitpoints = hitpoints;
			cloned.areaSize = areaSize;
		}
	}
}
