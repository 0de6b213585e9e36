/*
 * Announces at a tick that an action was added, carrying that action record.
 */
using Framework.GameCore.Data;
using Framework.Photon;
using Games.Tdp.Data.Actions;
using ProtoBuf;

namespace Games.Tdp.Data.Events
{
	[ProtoContract]
	public class ActionAddedEvent: GameEventBase
	{
		[ProtoMember(1)] public int tick;
		[ProtoMember(2)] public ActionData actionData;

		public ActionAddedEvent()
		{
			// Sets type code 11 at construction; each of the other events here uses its own code
			// from 12 through 18.
			eventType = 11;
		}

		public override ProtoEvent MakeClone()
		{
			var clone = new ActionAddedEvent();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(ProtoEvent targetEvent)
		{
			base.CopyParametersTo(targetEvent);
			var target = (ActionAddedEvent)targetEvent;
			target.tick = tick;
			// actionData must be non-null here, because it is cloned without a check.
			target.actionData = actionData.MakeClone();
		}

		public override string ToString()
		{
			return string.Format("[ActionAddedEvent tick={0} action={1}]", tick, actionData);
		}
	}
}
