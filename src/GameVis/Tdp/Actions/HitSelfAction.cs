using Games.Tdp.Data.Actions;

namespace GameVis.Tdp.Actions
{
	/// <summary>
	/// The owner hits itself (a building's decay).
	/// </summary>
	public class HitSelfAction : EntityAction
	{
		protected override void OnComplete()
		{
			this.AddHealth(this.owner.id, -((HitSelfActionData)this.data).hitpoints);
		}
	}
}
