/*
 * Builds the client-side scene objects for game entities from EntityData and keeps their running
 * actions in step with action updates. The caller sets the id and the owning visualization with
 * PreInitialize, then calls Initialize, which builds the view through the overridable CreateView
 * and starts any action already under way. Later add, cancel, complete and change calls find
 * actions by id, and Update drops actions that have disposed themselves. UnitEntity adds template
 * lookups, body, health and optional movement components, and decides in TryToDie whether to spawn
 * a death effect and dispose. PlayerEntity only places a bare view at a fixed cell for its side.
 */
using GameVis.Tdp.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace GameVis.Tdp.Entities
{
	/// <summary>
	/// Base for every entity kind. Subclasses set entityType in Awake and override CreateView,
	/// because the base CreateView builds nothing and leaves view null.
	/// </summary>
	public class Entity : ClientFramework.PumpBehaviour
	{
		public int id
		{
			get;
			private set;
		}
		public Games.Tdp.Data.EntityType entityType
		{
			get;
			protected set;
		}
		public int playerId
		{
			get;
			private set;
		}
		public GameVis.Tdp.Entities.Views.EntityView view
		{
			get;
			protected set;
		}
		public GameVisualization gameVisualization
		{
			get;
			private set;
		}
		/// <summary>
		/// Live action components looked up by id. Update removes entries once they are disposed,
		/// and the entity's own Dispose disposes all that remain.
		/// </summary>
		private List<GameVis.Tdp.Actions.EntityAction> _actions = new List<GameVis.Tdp.Actions.EntityAction>();
		/// <summary>
		/// Must run before Initialize, because CreateView and UnitEntity.Initialize read
		/// gameVisualization.
		/// </summary>
		public virtual void PreInitialize(int entityId, GameVisualization gameVisualization)
		{
			this.gameVisualization = gameVisualization;
			this.id = entityId;
		}
		/// <summary>
		/// Returns false with nothing set when the parameterless base Initialize fails. Otherwise
		/// it records the owner, builds the view, and starts any action carried in the data as if
		/// it had just been added.
		/// </summary>
		public virtual bool Initialize(Games.Tdp.Data.Entities.EntityData entityData)
		{
			if (!this.Initialize())
			{
				return false;
			}
			this.playerId = entityData.playerId;
			this.CreateView(entityData);
			if (entityData.currentAction != null)
			{
				this.AddAction(entityData.currentAction);
			}
			return true;
		}
		/// <summary>
		/// The base entity never dies on its own: it reports true only once it is already disposed.
		/// UnitEntity replaces this with a health check.
		/// </summary>
		public virtual bool TryToDie()
		{
			return this.isDisposed;
		}
		/// <summary>
		/// Each supported type gets its own child GameObject named from the action id and kind,
		/// with local transform kept (SetParent with false), before the component is initialized
		/// with this entity and listed.
		/// </summary>
		public virtual void AddAction(Games.Tdp.Data.Actions.ActionData actionData)
		{
			if (actionData.type == Games.Tdp.Data.EntityActionType.Spawn)
			{
				GameObject gameObject = new GameObject(actionData.id + " SpawnAction");
				gameObject.transform.SetParent(base.transform, false);
				GameVis.Tdp.Actions.SpawnAction spawnAction = gameObject.AddComponent<GameVis.Tdp.Actions.SpawnAction>();
				spawnAction.Initialize(actionData, this);
				this._actions.Add(spawnAction);
				return;
			}
			if (actionData.type == Games.Tdp.Data.EntityActionType.Move)
			{
				GameObject gameObject = new GameObject(actionData.id + " MoveAction");
				gameObject.transform.SetParent(base.transform, false);
				GameVis.Tdp.Actions.MoveAction moveAction = gameObject.AddComponent<GameVis.Tdp.Actions.MoveAction>();
				moveAction.Initialize(actionData, this);
				this._actions.Add(moveAction);
				return;
			}
			if (actionData.type == Games.Tdp.Data.EntityActionType.Hit)
			{
				GameObject gameObject = new GameObject(actionData.id + " HitAction");
				gameObject.transform.SetParent(base.transform, false);
				GameVis.Tdp.Actions.HitAction hitAction = gameObject.AddComponent<GameVis.Tdp.Actions.HitAction>();
				hitAction.Initialize(actionData, this);
				this._actions.Add(hitAction);
				return;
			}
			if (actionData.type == Games.Tdp.Data.EntityActionType.SplashHit)
			{
				GameObject gameObject = new GameObject(actionData.id + " SplashHitAction");
				gameObject.transform.SetParent(base.transform, false);
				GameVis.Tdp.Actions.SplashHitAction splashHitAction = gameObject.AddComponent<GameVis.Tdp.Actions.SplashHitAction>();
				splashHitAction.Initialize(actionData, this);
				this._actions.Add(splashHitAction);
				return;
			}
			if (actionData.type == Games.Tdp.Data.EntityActionType.HitSelf)
			{
				GameObject gameObject = new GameObject(actionData.id + " HitSelfAction");
				gameObject.transform.SetParent(base.transform, false);
				GameVis.Tdp.Actions.HitSelfAction hitSelfAction = gameObject.AddComponent<GameVis.Tdp.Actions.HitSelfAction>();
				hitSelfAction.Initialize(actionData, this);
				this._actions.Add(hitSelfAction);
				return;
			}
			if (actionData.type == Games.Tdp.Data.EntityActionType.HealAlly)
			{
				GameObject gameObject = new GameObject(actionData.id + " HealAllyAction");
				gameObject.transform.SetParent(base.transform, false);
				GameVis.Tdp.Actions.HealAllyAction healAllyAction = gameObject.AddComponent<GameVis.Tdp.Actions.HealAllyAction>();
				healAllyAction.Initialize(actionData, this);
				this._actions.Add(healAllyAction);
				return;
			}
			// Reached only for an action type with no branch above; a new action type needs its
			// own branch here.
			throw new Exception();
		}
		/// <summary>
		/// Cancel, complete and change all take the first action with a matching id. An unknown id
		/// is logged as a warning and ignored rather than thrown.
		/// </summary>
		public virtual void CancelAction(Games.Tdp.Data.Actions.ActionData actionData)
		{
			GameVis.Tdp.Actions.EntityAction entityAction = this._actions.FirstOrDefault((GameVis.Tdp.Actions.EntityAction e) => e.id == actionData.id);
			if (entityAction == null)
			{
				global::UnityEngine.Debug.LogWarning("CancelAction unknown " + actionData);
				return;
			}
			entityAction.CancelAction();
		}
		/// <summary>
		/// Completion does not remove the action here. It only hands the final data to the action,
		/// the same as ChangeAction does; the action leaves the list once it marks itself disposed.
		/// </summary>
		public virtual void CompleteAction(Games.Tdp.Data.Actions.ActionData actionData)
		{
			GameVis.Tdp.Actions.EntityAction entityAction = this._actions.FirstOrDefault((GameVis.Tdp.Actions.EntityAction e) => e.id == actionData.id);
			if (entityAction == null)
			{
				global::UnityEngine.Debug.LogWarning("CompleteAction unknown " + actionData);
				return;
			}
			entityAction.UpdateActionData(actionData);
		}
		public virtual void ChangeAction(Games.Tdp.Data.Actions.ActionData actionData)
		{
			GameVis.Tdp.Actions.EntityAction entityAction = this._actions.FirstOrDefault((GameVis.Tdp.Actions.EntityAction e) => e.id == actionData.id);
			if (entityAction == null)
			{
				global::UnityEngine.Debug.LogWarning("ChangeAction unknown " + actionData);
				return;
			}
			entityAction.UpdateActionData(actionData);
		}
		/// <summary>
		/// The base entity ignores effects; both effect hooks are empty.
		/// </summary>
		public virtual void AddEffect(Games.Tdp.Data.Effects.EffectData effectData)
		{
		}
		public virtual void RemoveEffect(int effectId)
		{
		}
		/// <summary>
		/// Disposed actions are gathered into a separate list first, because removing from _actions
		/// while enumerating it would throw.
		/// </summary>
		protected override void Update()
		{
			List<GameVis.Tdp.Actions.EntityAction> disposedActions = (from entityAction in this._actions
			where entityAction.isDisposed
			select entityAction).ToList<GameVis.Tdp.Actions.EntityAction>();
			foreach (GameVis.Tdp.Actions.EntityAction item in disposedActions)
			{
				this._actions.Remove(item);
			}
			base.Update();
		}
		protected virtual void CreateView(Games.Tdp.Data.Entities.EntityData entityData)
		{
		}
		/// <summary>
		/// A second call returns at once. Owned actions and the view are disposed before their
		/// references are dropped, and base.Dispose runs last.
		/// </summary>
		public override void Dispose()
		{
			if (this.isDisposed)
			{
				return;
			}
			foreach (GameVis.Tdp.Actions.EntityAction action in this._actions)
			{
				action.Dispose();
			}
			this._actions.Clear();
			if (this.view != null)
			{
				this.view.Dispose();
				this.view = null;
			}
			this.gameVisualization = null;
			base.Dispose();
		}
	}
	/// <summary>
	/// Has no unit template; its view is a bare EntityView placed by side.
	/// </summary>
	public class PlayerEntity : Entity
	{
		protected override void Awake()
		{
			this.entityType = Games.Tdp.Data.EntityType.Player;
		}
		protected override void CreateView(Games.Tdp.Data.Entities.EntityData entityData)
		{
			GameObject gameObject = new GameObject(base.gameObject.name + " View");
			gameObject.transform.SetParent(this.gameVisualization.entityViewContainer, false);
			GameVis.Tdp.Entities.Views.EntityView entityView = gameObject.AddComponent<GameVis.Tdp.Entities.Views.EntityView>();
			this.view = entityView;
			// The column is the middle of the map, ceil(width/2)-1, so width 9 gives ceil(4.5)-1 =
			// 4 and width 8 gives 3. The left player sits on row 4; any other player sits on row
			// length-1-4, so with length 20 that is row 15, four rows in from the far edge.
			if (entityData.playerId != Games.Tdp.Data.MagicNumbers.leftPlayerId)
			{
				gameObject.transform.position = this.gameVisualization.PointToVector3(new Framework.GameCore.Data.CellPoint((int)Math.Ceiling(this.gameVisualization.mapData.width * 0.5f) - 1, this.gameVisualization.mapData.length - 1 - 4));
				return;
			}
			gameObject.transform.position = this.gameVisualization.PointToVector3(new Framework.GameCore.Data.CellPoint((int)Math.Ceiling(this.gameVisualization.mapData.width * 0.5f) - 1, 4));
		}
	}
	public class UnitEntity : Entity
	{
		public Games.Tdp.Data.Static.Entities.UnitEntityTemplate template
		{
			get;
			private set;
		}
		public Games.Tdp.Data.Static.UnitViewData viewData
		{
			get;
			private set;
		}
		public GameVis.Tdp.Components.BodyComponent body
		{
			get;
			private set;
		}
		public GameVis.Tdp.Components.HealthComponent health
		{
			get;
			private set;
		}
		public GameVis.Tdp.Components.MovementComponent movement
		{
			get;
			private set;
		}
		protected override void Awake()
		{
			this.entityType = Games.Tdp.Data.EntityType.Unit;
		}
		/// <summary>
		/// Template and view data are looked up before base.Initialize, because base.Initialize
		/// calls CreateView, which reads them. entityData must be a UnitEntityData or the cast
		/// throws. Components are added after base.Initialize so that the view exists for health
		/// and movement.
		/// </summary>
		public override bool Initialize(Games.Tdp.Data.Entities.EntityData entityData)
		{
			Games.Tdp.Data.Entities.UnitEntityData unitEntityData = (Games.Tdp.Data.Entities.UnitEntityData)entityData;
			this.template = (Games.Tdp.Data.Static.Entities.UnitEntityTemplate)this.gameVisualization.staticGameData.entityTemplates[unitEntityData.template];
			this.viewData = (Games.Tdp.Data.Static.UnitViewData)this.gameVisualization.staticGameViewData.entities[this.template.viewDataId];
			if (!base.Initialize(entityData))
			{
				return false;
			}
			this.body = base.gameObject.AddComponent<GameVis.Tdp.Components.BodyComponent>();
			this.health = base.gameObject.AddComponent<GameVis.Tdp.Components.HealthComponent>();
			// Only a positive step duration gets a movement component; with zero or less, movement
			// stays null and the later Init is skipped by the same test.
			if (this.template.moveStepDuration > 0)
			{
				this.movement = base.gameObject.AddComponent<GameVis.Tdp.Components.MovementComponent>();
			}
			// A unit owned by a player other than the local player is an enemy: its health always shows.
			bool isEnemy = this.gameVisualization.appPlayerController.player.id != entityData.playerId;
			// Heroes and buildings pass true as the body's last flag, and every other unit type
			// passes false.
			this.body.Init(unitEntityData.pos, this, this.template.size, this.template.unitType == Games.Tdp.Data.UnitType.Hero || this.template.unitType == Games.Tdp.Data.UnitType.Building);
			this.health.Init(this.view.transform, unitEntityData.health, this.template.hitpoints, this.template.level, this.viewData, isEnemy);
			if (this.template.moveStepDuration > 0)
			{
				// The rate is ticksPerSecond divided by the template's step duration in ticks. For
				// example, 20 ticks per second with a 10-tick step gives 2. Flying units pass true
				// as the last flag.
				this.movement.Init(this.view.gameObject, Games.Tdp.Data.MagicNumbers.ticksPerSecond / (float)this.template.moveStepDuration, this.template.unitType == Games.Tdp.Data.UnitType.Flying);
			}
			return true;
		}
		protected override void CreateView(Games.Tdp.Data.Entities.EntityData entityData)
		{
			Games.Tdp.Data.Entities.UnitEntityData unitEntityData = (Games.Tdp.Data.Entities.UnitEntityData)entityData;
			GameObject gameObject = new GameObject(base.gameObject.name + " View");
			gameObject.transform.SetParent(this.gameVisualization.entityViewContainer, false);
			GameVis.Tdp.Entities.Views.UnitView unitView = gameObject.AddComponent<GameVis.Tdp.Entities.Views.UnitView>();
			unitView.Initialize(this.template, this.viewData, unitEntityData.playerId);
			unitView.SetPos(this.gameVisualization.PointToVector3(unitEntityData.pos));
			this.view = unitView;
		}
		/// <summary>
		/// Death follows from the health component reaching zero or below. A unit with no health
		/// component yet never dies through this path. Returns true when the entity is gone,
		/// whether it already was or is disposed now.
		/// </summary>
		public override bool TryToDie()
		{
			if (this.isDisposed)
			{
				return true;
			}
			if (this.health != null && this.health.health <= 0)
			{
				if (this.template.unitType == Games.Tdp.Data.UnitType.Hero)
				{
					App.TdpApplication.instance.cameraController.Shake(0.5f, 0.5f);
				}
				// The effect is made before Dispose, because it reads the view position and body
				// size, and Dispose releases both.
				this.CreateUnitDieEffect();
				this.Dispose();
				return true;
			}
			return false;
		}
		private void CreateUnitDieEffect()
		{
			Vector3 position = this.view.transform.position;
			if (this.template.unitType == Games.Tdp.Data.UnitType.Building || this.template.unitType == Games.Tdp.Data.UnitType.Hero)
			{
				// Size bucket from body size: up to 1 gives S, up to 3 gives M, anything larger
				// gives L. For example, size 2 loads DustSplatM. Buildings and heroes get dust;
				// every other unit falls through to blood below.
				string dustSize = (this.body.size <= 1) ? "S" : ((this.body.size <= 3) ? "M" : "L");
				GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(ClientFramework.App.PrefabCache.Instance.GetPrefab("Game/Effects/DustSplat" + dustSize), position, Quaternion.identity);
				gameObject.transform.SetParent(this.gameVisualization.entityViewContainer);
				DelayedDestroy delayedDestroy = gameObject.AddComponent<DelayedDestroy>();
				delayedDestroy.time = 1f;
				return;
			}
			string bloodSize = (this.body.size <= 1) ? "S" : ((this.body.size <= 3) ? "M" : "L");
			GameObject bloodSplat = (GameObject)UnityEngine.Object.Instantiate(ClientFramework.App.PrefabCache.Instance.GetPrefab("Game/Effects/BloodSplat" + bloodSize), position, Quaternion.identity);
			bloodSplat.transform.SetParent(this.gameVisualization.entityViewContainer);
			DelayedDestroy bloodSplatDestroy = bloodSplat.AddComponent<DelayedDestroy>();
			bloodSplatDestroy.time = 0.5f;
		}
		/// <summary>
		/// Releases body, health and movement first. Then the base Dispose disposes the actions and
		/// the view.
		/// </summary>
		public override void Dispose()
		{
			if (this.isDisposed)
			{
				return;
			}
			if (this.body != null)
			{
				this.body.Dispose();
				this.body = null;
			}
			if (this.health != null)
			{
				this.health.Dispose();
				this.health = null;
			}
			if (this.movement != null)
			{
				this.movement.Dispose();
				this.movement = null;
			}
			this.template = null;
			base.Dispose();
		}
	}
}
