/*
 * Sends the current tick and game state, with a clone and a debug string.
 */
using Framework.GameCore;
using Framework.GameCore.Data;
using Framework.Photon;
using ProtoBuf;

namespace Games.Tdp.Data.Events
{
	[ProtoContract]
	public class TimeSyncEvent: GameEventBase
	{
		[ProtoMember(1)] public int tick;
		[ProtoMember(2)] public GameState state;

		public TimeSyncEvent()
		{
			// Sets type code 18, which no other event here uses.
			eventType = 18;
		}

		public override ProtoEvent MakeClone()
		{
			var clone = new TimeSyncEvent();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(ProtoEvent target)
		{
			base.CopyParametersTo(target);
			var cloned = (TimeSyncEvent)target;
			cloned.tick = tick;
			// state is assigned as it is, not cloned, unlike the action and effect records in the
			// other events.
			cloned.state = state;
		}

		public override string ToString()
		{
			return string.Format("[TimeSyncEvent tick={0} state={1}]", tick, state);
		}
	}
}
