/*
 * Extends the action record with the entity to be created, newEntity, which is cloned deeply
 * through its own virtual MakeClone.
 */
using Games.Tdp.Data.Entities;
using ProtoBuf;

namespace Games.Tdp.Data.Actions
{
	[ProtoContract]
	public class SpawnActionData: ActionData
	{
		[ProtoMember(1)] public EntityData newEntity;

		public SpawnActionData() { }

		public override ActionData MakeClone()
		{
			var clone = new SpawnActionData();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(ActionData target)
		{
			base.CopyParametersTo(target);
			var cloned = (SpawnActionData)target;
			// A null newEntity stays null; otherwise the virtual MakeClone keeps its concrete
			// subclass, such as a unit or an area entity.
			cloned.newEntity = newEntity != null ? newEntity.MakeClone() : null;
		}

		public override string ToString()
		{
			return string.Format("[SpawnActionData entity={0} tick={1} newEntity={2}]", entityId, startTick, newEntity);
		}
	}
}
