using Games.Tdp.Data.Actions;

namespace GameVis.Tdp.Actions
{
	/// <summary>
	/// A hit on every target the simulation found around the target point; the targets are known
	/// only from the completed data.
	/// </summary>
	public class SplashHitAction : EntityAction
	{
		protected override void OnStart()
		{
			// An area hits where it lies; everything else throws a shot at the point.
			if (this.owner is GameVis.Tdp.Entities.AreaEntity)
			{
				return;
			}
			this.ShowProjectile(this.owner.gameVisualization.PointToVector3(((SplashHitActionData)this.data).targetPoint));
		}

		protected override void OnComplete()
		{
			SplashHitActionData splashHitActionData = (SplashHitActionData)this.data;
			this.AddHealth(splashHitActionData.targets, -splashHitActionData.hitpoints);
		}
	}
}
