/*
 * Entity subtype with a template name, a cell and a lifetime; it tags itself as an area entity in
 * its constructor.
 */
using Framework.GameCore.Data;
using ProtoBuf;

namespace Games.Tdp.Data.Entities
{
	[ProtoContract]
	public class AreaEntityData: EntityData
	{
		[ProtoMember(1)] public string template;
		[ProtoMember(2)] public CellPoint pos;
		[ProtoMember(3)] public int lifetime;

		/// <summary>
		/// The tag is set at construction, so a fresh instance is marked as an area even before the
		/// base copy assigns the same field.
		/// </summary>
		public AreaEntityData() { entityType = EntityType.Area; }

		public override EntityData MakeClone()
		{
			var clone = new AreaEntityData();
			CopyParametersTo(clone);
			return clone;
		}

		protected override void CopyParametersTo(EntityData target)
		{
			base.CopyParametersTo(target);
			var cloned = (AreaEntityData)target;
			cloned.template = template;
			cloned.pos = pos.MakeClone();
			cloned.lifetime = lifetime;
		}


		public override string ToString()
		{
			return string.Format(
				"[AreaEntityData id={0} playerId={1} template={2}]",
				id, playerId, template);
		}
	}
}
