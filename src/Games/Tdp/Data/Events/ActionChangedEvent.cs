/*
 * Announces at a tick that an action changed, carrying the action record.
 */
using Framework.GameCore.Data;
using Framework.Photon;
using Games.Tdp.Data.Actions;
using ProtoBuf;

namespace Games.Tdp.Data.Events
{
	[ProtoContract]
	public class ActionChangedEvent: GameEventBase
	{
		[ProtoMember(1)] public int tick;
		[ProtoMember(2)] public ActionData actionData;

		public ActionChangedEvent()
		{
			// Sets type code 14; the sibling events use 11 to 13 and 15 to 18.
			eventType = 14;
		}

		public override ProtoEvent MakeClone()
		{
			var clone = new ActionChangedEvent();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(ProtoEvent targetEvent)
		{
			base.CopyParametersTo(targetEvent);
			var target = (ActionChangedEvent)targetEvent;
			target.tick = tick;
			// Cloned through the virtual MakeClone, so the concrete action type is kept;
			// actionData must be non-null.
			target.actionData = actionData.MakeClone();
		}

		public override string ToString()
		{
			return string.Format("[ActionChangedEvent tick={0} action={1}]", tick, actionData);
		}
	}
}
