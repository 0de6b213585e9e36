/*
 * Base record for every game entity: type tag, id, owner, current action and effects. Cloning
 * copies the action and each effect through their virtual MakeClone, so their concrete types
 * survive.
 */
using System.Collections.Generic;
using Games.Tdp.Data.Actions;
using Games.Tdp.Data.Effects;
using ProtoBuf;

namespace Games.Tdp.Data.Entities
{
	/// <summary>
	/// ProtoInclude tags 1001 and 1002 let protobuf-net carry unit and area subclasses through
	/// EntityData fields, and they stay clear of field numbers 1 to 5 as protobuf-net requires.
	/// </summary>
	[ProtoContract]
	[ProtoInclude(1001, typeof(UnitEntityData))]
	[ProtoInclude(1002, typeof(AreaEntityData))]
	public class EntityData
	{
		[ProtoMember(1)] public EntityType entityType;
		[ProtoMember(2)] public int id;
		[ProtoMember(3)] public int playerId;
		[ProtoMember(4)] public ActionData currentAction;
		[ProtoMember(5)] public List<EffectData> effects;

		public EntityData() { }

		public virtual EntityData MakeClone()
		{
			var clone = new EntityData();
			CopyParametersTo(clone);
			return clone;
		}

		protected virtual void CopyParametersTo(EntityData target)
		{
			target.entityType = entityType;
			target.id = id;
			target.playerId = playerId;
			if (currentAction != null)
			{
				target.currentAction = currentAction.MakeClone();
			}
			if (effects != null)
			{
				target.effects = new List<EffectData>();
				foreach (var effect in effects)
				{
					target.effects.Add(effect.MakeClone());
				}
			}
		}
	}
}
