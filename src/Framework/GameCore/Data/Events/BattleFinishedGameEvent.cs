/*
 * Carries a battle's result as its last game event. Cloning copies the base event fields, then
 * deep-copies the result through its own MakeClone, so the clone never shares the result object.
 */
using Framework.Common;
using Framework.Photon;
using ProtoBuf;

namespace Framework.GameCore.Data.Events
{
	/// <summary>
	/// The last event of a battle, with its result.
	/// </summary>
	[ProtoContract]
	public class BattleFinishedGameEvent : GameEventBase
	{
		[ProtoMember(1)] public BattleResultBase battleResult;

		public BattleFinishedGameEvent()
		{
			eventType = (int)EventType.BattleFinished;
		}

		public override ProtoEvent MakeClone()
		{
			var clone = new BattleFinishedGameEvent();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(ProtoEvent target)
		{
			base.CopyParametersTo(target);
			((BattleFinishedGameEvent)target).battleResult = battleResult != null ? battleResult.MakeClone() : null;
		}
	}
}
