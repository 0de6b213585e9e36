using Games.Tdp.Data.Actions;
using GameVis.Tdp.Entities;

namespace GameVis.Tdp.Actions
{
	/// <summary>
	/// One hit on one target; a ranged attacker's shot flies until the hit lands.
	/// </summary>
	public class HitAction : EntityAction
	{
		protected override void OnStart()
		{
			HitActionData hitActionData = (HitActionData)this.data;
			UnitEntity unit = this.owner as UnitEntity;
			Entity target = this.GetEntity(hitActionData.targetEntity);
			if (unit != null && unit.template.hit != null && unit.template.hit.hitType == Games.Tdp.Data.HitType.Range && target != null && target.view != null)
			{
				this.ShowProjectile(target.view.transform.position);
			}
		}

		protected override void OnComplete()
		{
			HitActionData hitActionData = (HitActionData)this.data;
			this.AddHealth(hitActionData.targetEntity, -hitActionData.hitpoints);
		}
	}
}
