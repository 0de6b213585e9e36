using Games.Tdp.Data.Actions;

namespace GameVis.Tdp.Actions
{
	/// <summary>
	/// Heals every ally the simulation found around the target point; like the simulation, with
	/// no cap at the unit's maximum.
	/// </summary>
	public class HealAllyAction : EntityAction
	{
		protected override void OnComplete()
		{
			HealAllyActionData healAllyActionData = (HealAllyActionData)this.data;
			this.AddHealth(healAllyActionData.targets, healAllyActionData.hitpoints);
		}
	}
}
