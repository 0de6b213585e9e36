using UnityEngine;

namespace GameVis.Tdp.Entities
{
	/// <summary>
	/// A timed area (Heal, Poison). No event announces its end: it dies when its lifetime, counted
	/// from the simulation tick it was initialized at, has run out on the visual clock.
	/// </summary>
	public class AreaEntity : Entity
	{
		public Games.Tdp.Data.Static.Entities.AreaEntityTemplate template
		{
			get;
			private set;
		}
		public Games.Tdp.Data.Static.EntityViewData viewData
		{
			get;
			private set;
		}
		private int _deathTick;
		protected override void Awake()
		{
			this.entityType = Games.Tdp.Data.EntityType.Area;
		}
		public override bool Initialize(Games.Tdp.Data.Entities.EntityData entityData)
		{
			Games.Tdp.Data.Entities.AreaEntityData areaEntityData = (Games.Tdp.Data.Entities.AreaEntityData)entityData;
			this.template = (Games.Tdp.Data.Static.Entities.AreaEntityTemplate)this.gameVisualization.staticGameData.entityTemplates[areaEntityData.template];
			this.viewData = this.gameVisualization.staticGameViewData.entities[this.template.viewDataId];
			if (!base.Initialize(entityData))
			{
				return false;
			}
			this._deathTick = this.gameVisualization.time.simTick + areaEntityData.lifetime;
			return true;
		}
		protected override void CreateView(Games.Tdp.Data.Entities.EntityData entityData)
		{
			Games.Tdp.Data.Entities.AreaEntityData areaEntityData = (Games.Tdp.Data.Entities.AreaEntityData)entityData;
			GameObject gameObject = new GameObject(base.gameObject.name + " View");
			gameObject.transform.SetParent(this.gameVisualization.entityViewContainer, false);
			GameVis.Tdp.Entities.Views.AreaView areaView = gameObject.AddComponent<GameVis.Tdp.Entities.Views.AreaView>();
			areaView.Initialize(this.viewData, areaEntityData.playerId);
			areaView.SetPos(this.gameVisualization.PointToVector3(areaEntityData.pos));
			this.view = areaView;
		}
		public override bool TryToDie()
		{
			if (this.isDisposed)
			{
				return true;
			}
			// An area still waiting for Initialize (pre-created by a spawn) has no template yet.
			if (this.template != null && this.gameVisualization.time.tick >= this._deathTick)
			{
				this.Dispose();
				return true;
			}
			return false;
		}
		public override void Dispose()
		{
			if (this.isDisposed)
			{
				return;
			}
			this.template = null;
			base.Dispose();
		}
	}
}
