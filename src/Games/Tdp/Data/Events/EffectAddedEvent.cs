/*
 * Announces at a tick that an effect was added, carrying the effect record.
 */
using Framework.GameCore.Data;
using Framework.Photon;
using Games.Tdp.Data.Effects;
using ProtoBuf;

namespace Games.Tdp.Data.Events
{
	[ProtoContract]
	public class EffectAddedEvent: GameEventBase
	{
		[ProtoMember(1)] public int tick;
		[ProtoMember(2)] public EffectData effectData;

		public EffectAddedEvent()
		{
			// Sets type code 15, which no other event here uses.
			eventType = 15;
		}

		public override ProtoEvent MakeClone()
		{
			var clone = new EffectAddedEvent();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(ProtoEvent targetEvent)
		{
			base.CopyParametersTo(targetEvent);
			var target = (EffectAddedEvent)targetEvent;
			target.tick = tick;
			// The effect is copied through its virtual MakeClone, which keeps any subclass type;
			// effectData must be non-null.
			target.effectData = effectData.MakeClone();
		}

		public override string ToString()
		{
			return string.Format("[EffectAddedEvent tick={0} effect={1}]", tick, effectData);
		}
	}
}
