using Games.Tdp.Data.Actions;
using GameVis.Tdp.Entities;

namespace GameVis.Tdp.Actions
{
	/// <summary>
	/// The completed data carries the new entity, which the visualization has only pre-created.
	/// It is initialized at once, so later events for its id find it, but its view stays hidden
	/// until the visual clock reaches the spawn.
	/// </summary>
	public class SpawnAction : EntityAction
	{
		private Entity _newEntity;

		public override void UpdateActionData(ActionData data)
		{
			base.UpdateActionData(data);
			SpawnActionData spawnActionData = data as SpawnActionData;
			if (this._newEntity != null || spawnActionData == null || spawnActionData.newEntity == null)
			{
				return;
			}
			this._newEntity = this.GetEntity(spawnActionData.newEntity.id);
			if (this._newEntity != null && this._newEntity.Initialize(spawnActionData.newEntity) && this._newEntity.view != null)
			{
				this._newEntity.view.gameObject.SetActive(false);
			}
		}

		protected override void OnComplete()
		{
			if (this._newEntity != null && !this._newEntity.isDisposed && this._newEntity.view != null)
			{
				this._newEntity.view.gameObject.SetActive(true);
			}
		}

		public override void Dispose()
		{
			if (this.isDisposed)
			{
				return;
			}
			// Disposed with its owner before the spawn tick: the new entity still shows.
			this.OnComplete();
			this._newEntity = null;
			base.Dispose();
		}
	}
}
