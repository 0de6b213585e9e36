using Framework.Common;
using Framework.Photon;
using ProtoBuf;

namespace Framework.GameCore.Data.Events
{
	/// <summary>
	/// The first event of a battle, with a full snapshot of it.
	/// </summary>
	[ProtoContract]
	public class BattleStartedGameEvent : GameEventBase
	{
		[ProtoMember(1)] public GameDataBase gameData;

		public BattleStartedGameEvent()
		{
			eventType = (int)EventType.BattleStarted;
		}

		public override ProtoEvent MakeClone()
		{
			var clone = new BattleStartedGameEvent();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(ProtoEvent target)
		{
			base.CopyParametersTo(target);
			((BattleStartedGameEvent)target).gameData = gameData != null ? gameData.MakeClone() : null;
		}
	}
}
