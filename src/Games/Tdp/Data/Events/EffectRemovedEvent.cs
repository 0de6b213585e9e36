/*
 * Announces at a tick that an effect left an entity, naming it only by effect id and entity id
 * rather than by the full effect record.
 */
using Framework.GameCore.Data;
using Framework.Photon;
using ProtoBuf;

namespace Games.Tdp.Data.Events
{
	[ProtoContract]
	public class EffectRemovedEvent: GameEventBase
	{
		[ProtoMember(1)] public int tick;
		[ProtoMember(2)] public int effectId;
		[ProtoMember(3)] public int entityId;

		public EffectRemovedEvent()
		{
			// Sets type code 16, which no other event here uses.
			eventType = 16;
		}

		public override ProtoEvent MakeClone()
		{
			var clone = new EffectRemovedEvent();
			CopyParametersTo(clone);
			return clone;
		}

		/// <summary>
		/// All three fields are ints, so assignment alone makes an independent clone.
		/// </summary>
		protected override void CopyParametersTo(ProtoEvent targetEvent)
		{
			base.CopyParametersTo(targetEvent);
			var target = (EffectRemovedEvent)targetEvent;
			target.tick = tick;
			target.effectId = effectId;
			target.entityId = entityId;
		}

		public override string ToString()
		{
			return string.Format("[EffectRemovedEvent tick={0} effectId={1} entityId={2}]", tick,
				effectId, entityId);
		}
	}
}
