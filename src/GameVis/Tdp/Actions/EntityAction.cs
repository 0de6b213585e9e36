using ClientFramework;
using Framework.Common.Tasks;
using Games.Tdp.Data;
using Games.Tdp.Data.Actions;
using GameVis.Tdp.Entities;

namespace GameVis.Tdp.Actions
{
	/// <summary>
	/// Replays one simulation action on the visual clock. It begins at startTick and, once the
	/// simulation reports it complete, ends at startTick + duration - 1, the tick the simulation
	/// completed it at; then it disposes itself. A failed action is dropped without its effect.
	/// </summary>
	public abstract class EntityAction : PumpBehaviour
	{
		public int id { get; private set; }
		protected ActionData data { get; private set; }
		protected Entity owner { get; private set; }
		private bool _isStarted;

		public void Initialize(ActionData data, Entity owner)
		{
			if (!this.Initialize())
			{
				return;
			}
			this.id = data.id;
			this.data = data;
			this.owner = owner;
		}

		/// <summary>
		/// The completed or changed data replaces the old one; it may carry a new duration and the
		/// results (targets, spawned entity).
		/// </summary>
		public virtual void UpdateActionData(ActionData data)
		{
			this.data = data;
		}

		public void CancelAction()
		{
			this.Dispose();
		}

		protected override void Update()
		{
			if (!this.isInitialized || this.isDisposed)
			{
				return;
			}
			int tick = this.owner.gameVisualization.time.tick;
			if (tick < this.data.startTick)
			{
				return;
			}
			if (!this._isStarted)
			{
				this._isStarted = true;
				this.OnStart();
			}
			if (this.data.state == TaskState.Complete && tick >= this.data.startTick + this.data.duration - 1)
			{
				this.OnComplete();
				this.Dispose();
			}
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnComplete()
		{
		}

		/// <summary>
		/// The visual entity with that id, or null if it is gone (died on the visual side).
		/// </summary>
		protected Entity GetEntity(int entityId)
		{
			Entity entity;
			this.owner.gameVisualization.entities.TryGetValue(entityId, out entity);
			return entity;
		}

		/// <summary>
		/// Changes the health of a visual unit that still stands; the unit then dies through
		/// UnitEntity.TryToDie.
		/// </summary>
		protected void AddHealth(int entityId, int amount)
		{
			UnitEntity unit = this.GetEntity(entityId) as UnitEntity;
			if (unit != null && unit.health != null)
			{
				unit.health.SetHealth(unit.health.health + amount);
			}
		}

		/// <summary>
		/// Changes the health of each target the simulation found (none when it found none).
		/// </summary>
		protected void AddHealth(System.Collections.Generic.List<int> targets, int amount)
		{
			if (targets == null)
			{
				return;
			}
			foreach (int target in targets)
			{
				this.AddHealth(target, amount);
			}
		}

		/// <summary>
		/// A shot flying from the owner's view to the given point until the hit lands.
		/// </summary>
		protected void ShowProjectile(UnityEngine.Vector3 to)
		{
			if (this.owner.view == null || this.data.duration <= 1)
			{
				return;
			}
			UnityEngine.GameObject gameObject = UnityEngine.GameObject.CreatePrimitive(UnityEngine.PrimitiveType.Sphere);
			gameObject.name = this.id + " Projectile";
			gameObject.transform.SetParent(this.owner.gameVisualization.entityViewContainer, false);
			UnityEngine.Vector3 up = UnityEngine.Vector3.up * 0.5f;
			gameObject.AddComponent<Projectile>().Initialize(this.owner.view.transform.position + up, to + up, (this.data.duration - 1) * MagicNumbers.tickDuration, 1f, 0.3f, 0.3f);
		}

		public override void Dispose()
		{
			if (this.isDisposed)
			{
				return;
			}
			this.owner = null;
			base.Dispose();
		}
	}
}
