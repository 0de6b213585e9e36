/*
 * Template for an action that adds an effect, with a target mask and an area size; the constructor
 * fixes its type to AddEffect.
 */
using ProtoBuf;

namespace Games.Tdp.Data.Static.Actions
{
	[ProtoContract]
	public class AddEffectActionTemplate: ActionTemplate
	{
		[ProtoMember(1)] public EffectTemplate effectTemplate;
		[ProtoMember(2)] public byte targetMask;
		[ProtoMember(3)] public int areaSize;

		public AddEffectActionTemplate() { type = EntityActionType.AddEffect; }

		public override ActionTemplate MakeClone()
		{
			var clone = new AddEffectActionTemplate();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(ActionTemplate target)
		{
			base.CopyParametersTo(target);
			var cloned = (AddEffectActionTemplate)target;
			// effectTemplate is cloned without a null check, so it must be set before cloning.
			cloned.effectTemplate = effectTemplate.MakeClone();
			cloned.targetMask = targetMask;
			cloned.areaSize = areaSize;
		}
	}
}
