/*
 * Announces at a tick that an action failed, carrying the failed action record.
 */
using Framework.GameCore.Data;
using Framework.Photon;
using Games.Tdp.Data.Actions;
using ProtoBuf;

namespace Games.Tdp.Data.Events
{
	[ProtoContract]
	public class ActionFailedEvent: GameEventBase
	{
		[ProtoMember(1)] public int tick;
		[ProtoMember(2)] public ActionData actionData;

		public ActionFailedEvent()
		{
			// Sets type code 13, which no other event here uses.
			eventType = 13;
		}

		public override ProtoEvent MakeClone()
		{
			var clone = new ActionFailedEvent();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(ProtoEvent targetEvent)
		{
			base.CopyParametersTo(targetEvent);
			var target = (ActionFailedEvent)targetEvent;
			target.tick = tick;
			// The action is cloned, not shared, and must be non-null when MakeClone runs.
			target.actionData = actionData.MakeClone();
		}

		public override string ToString()
		{
			return string.Format("[ActionFailedEvent tick={0} action={1}]", tick, actionData);
		}
	}
}
