/*
 * Entity subtype with a template name, a cell and a health value; it tags itself as a unit entity
 * in its constructor.
 */
using Framework.GameCore.Data;
using ProtoBuf;

namespace Games.Tdp.Data.Entities
{
	[ProtoContract]
	public class UnitEntityData: EntityData
	{
		[ProtoMember(1)] public string template;
		[ProtoMember(2)] public CellPoint pos;
		[ProtoMember(3)] public int health;

		public UnitEntityData() { entityType = EntityType.Unit; }

		public override EntityData MakeClone()
		{
			var clone = new UnitEntityData();
			CopyParametersTo(clone);
			return clone;
		}

		/// <summary>
		/// Base fields are copied first, then pos is cloned without a null check, so a unit must
		/// have a cell before cloning.
		/// </summary>
		protected override void CopyParametersTo(EntityData target)
		{
			base.CopyParametersTo(target);
			var cloned = (UnitEntityData)target;
			cloned.template = template;
			cloned.pos = pos.MakeClone();
			cloned.health = health;
		}

		public override string ToString()
		{
			return string.Format(
				"[UnitEntityData id={0} playerId={1} template={2}]",
				id, playerId, template);
		}
	}
}
