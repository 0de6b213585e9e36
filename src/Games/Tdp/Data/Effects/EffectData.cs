using System;
using ProtoBuf;

namespace Games.Tdp.Data.Effects
{
	/// <summary>
	/// Effect is an "action" of passive type applied to entity by other entity's action.
	/// Effects are always applied to some existing entity.
	/// </summary>
	[ProtoContract]
	public class EffectData
	{
		/// <summary>
		/// id is unique per effect. entityId is the entity that carries the effect.
		/// </summary>
		[ProtoMember(1)] public int id;
		[ProtoMember(2)] public int entityId;

		public EffectData() { }

		/// <summary>
		/// Subclasses must override both MakeClone and CopyParametersTo, or clones lose their
		/// subtype.
		/// </summary>
		public virtual EffectData MakeClone()
		{
			var clone = new EffectData();
			CopyParametersTo(clone);
			return clone;
		}

		protected virtual void CopyParametersTo(EffectData target)
		{
			target.id = id;
			target.entityId = entityId;
		}

		public override string ToString()
		{
			// The format string prints entityId before id, as "entity.id".
			return String.Format("[EffectData({0}) {2}.{1}]", GetType().Name, id, entityId);
		}
	}
}
