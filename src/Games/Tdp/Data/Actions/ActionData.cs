using Framework.Common.Tasks;
using ProtoBuf;

namespace Games.Tdp.Data.Actions
{
	/// <summary>
	/// An entity's action as the events carry it. The ProtoInclude tags pick the subtype on the
	/// wire and must not clash with the member numbers of this class.
	/// </summary>
	[ProtoContract]
	[ProtoInclude(1001, typeof(SpawnActionData))]
	[ProtoInclude(1002, typeof(MoveActionData))]
	[ProtoInclude(1003, typeof(HitActionData))]
	[ProtoInclude(1004, typeof(SplashHitActionData))]
	[ProtoInclude(1005, typeof(HitSelfActionData))]
	[ProtoInclude(1006, typeof(HealAllyActionData))]
	public abstract class ActionData
	{
		[ProtoMember(1)] public int id;
		[ProtoMember(2)] public EntityActionType type;
		[ProtoMember(3)] public int entityId;
		[ProtoMember(4)] public TaskState state;
		[ProtoMember(5)] public int startTick;
		[ProtoMember(6)] public int duration;

		public abstract ActionData MakeClone();

		protected virtual void CopyParametersTo(ActionData target)
		{
			target.id = id;
			target.type = type;
			target.entityId = entityId;
			target.state = state;
			target.startTick = startTick;
			target.duration = duration;
		}
	}
}
