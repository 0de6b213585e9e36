/*
 * Base class for entities. It owns components keyed by type, timed effects, one current action
 * with a duration, a queue of zero-duration actions, and an EventMessenger. EntityManager listens
 * to that messenger once Initialize registers the entity and gives it an id. Each ProcessTick runs
 * component ticks, then effects, then actions. AddAction, AddEffect and the finalizers raise
 * events that carry the simulation tick, and Dispose tears everything down, raising
 * EntityDisposing before unregistering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Common;
using Framework.Common.Tasks;
using Framework.GameCore;
using Framework.GameCore.Data;
using Games.Tdp.Data;
using Games.Tdp.Data.Entities;
using Games.Tdp.Data.Events;
using Games.Tdp.Sim.Actions;
using Games.Tdp.Sim.Components;
using Games.Tdp.Sim.Effects;

namespace Games.Tdp.Sim.Entities
{
	public abstract class Entity : IDisposable
	{
		protected Entity(EntityType entityType, int playerId, GameSimulation simulation)
		{
			this.entityType = entityType;
			this.playerId = playerId;
			this.simulation = simulation;
			eventMessenger = new EventMessenger();
		}

		// base properties

		public int id { get; private set; }

		public EntityType entityType { get;private set;}

		public EventMessenger eventMessenger { get; private set; }

		private readonly Dictionary<byte, EntityComponent> _components = new Dictionary<byte, EntityComponent>();
	    public IEnumerable<KeyValuePair<byte, EntityComponent>> components
		{
			get { return _components; } 
		}
		
		public EntityAction currentAction { get; private set; }
		
		private readonly List<EntityAction> _instantActions = new List<EntityAction>();
		protected readonly List<EntityEffect> _effects = new List<EntityEffect>();
		
		/// <summary>
		/// Action and effect ids start at 1 and count up per entity, so they are unique only within
		/// one entity.
		/// </summary>
		private int _nextActionId = 1;
		public int GetNextActionId() { return _nextActionId++; }

		private int _nextEffectId = 1;
		public int GetNextEffectId() { return _nextEffectId++; }

		public GameSimulation simulation { get; private set; }
		public int playerId { get; private set; }

		public bool isDisposed { get; private set; }

		public abstract EntityData GetData();

		public void Initialize()
		{
			// An id of 0 means the entity is not yet registered, so Initialize may run only once.
			if (id != 0)
			{
				throw new Exception();
			}

			id = simulation.entityManager.RegisterEntity(this);
			eventMessenger.Raise(new EntityEvent((int)GameSimulation.Event.EntityCreated, this));
		}

		public virtual bool TryToDie()
		{
			return isDisposed;
		}

		public EntityComponent GetComponent(byte componentType)
		{
			return _components.ContainsKey(componentType) ? _components[componentType] : null;
		}

		public TComponent GetComponent<TComponent>(byte componentType) where TComponent : EntityComponent
		{
			// Returns null both when the type is missing and when the stored component is not a
			// TComponent.
			return _components.ContainsKey(componentType) ? _components[componentType] as TComponent : null;
		}

		protected void AddComponent(EntityComponent entityComponent)
		{
			// An entity holds one component per type; adding a second of the same type throws.
			if (_components.ContainsKey(entityComponent.type))
			{
				throw new Exception();
			}

			_components.Add(entityComponent.type, entityComponent);
		}

		protected void RemoveComponent(EntityComponent entityComponent)
		{
			if (!_components.ContainsKey(entityComponent.type))
			{
				return;
			}

			// If a different component is stored under the same type, this throws rather than
			// removing the wrong one.
			if (entityComponent != _components[entityComponent.type])
			{
				throw new Exception();
			}

			_components.Remove(entityComponent.type);
			entityComponent.Dispose();
		}

		public virtual void ProcessTick()
		{
			// Components tick first, so cooldowns are lowered before effects and actions run in
			// the same tick.
			foreach (EntityComponent component in _components.Values)
			{
				component.ProcessTick();
			}

			ProcessEffects();
			ProcessActions();
		}

		protected void ProcessEffects()
		{
			// Ended effects are collected and removed after the loop, because removing from
			// _effects while enumerating it would throw.
			List<EntityEffect> endedEffects = new List<EntityEffect>();

			foreach (EntityEffect effect in _effects)
			{
				effect.ProcessTick();

				if (effect.state != TaskState.Running)
				{
					endedEffects.Add(effect);
				}
			}

			foreach (EntityEffect endedEffect in endedEffects)
			{
				_effects.Remove(endedEffect);
				FinalizeEffect(endedEffect);
			}
		}

		public void AddEffect(EntityEffect effect)
		{
			_effects.Add(effect);

			eventMessenger.Raise(new EffectAddedEvent()
			{
				tick = this.simulation.time.tick,
				effectData = effect.GetData(),
			});
		}

		private void FinalizeEffect(EntityEffect effect)
		{
			eventMessenger.Raise(new EffectRemovedEvent()
			{
				tick = simulation.time.tick,
				effectId = effect.id,
				entityId = id
			});

			effect.Dispose();
		}

		protected void ProcessActions()
		{
			if (currentAction != null)
			{
				currentAction.ProcessTick();

				if (currentAction.state != TaskState.Running)
				{
					FinalizeAction(currentAction);
					currentAction = null;
				}
			}

			// The queue is copied and cleared first, so instant actions added while these run wait
			// until the next tick.
			List<EntityAction> instaActions = _instantActions.ToList();
			_instantActions.Clear();
			foreach (EntityAction action in instaActions)
			{
				action.ProcessTick();

				if (action.state != TaskState.Running)
				{
					FinalizeAction(action);
				}
				else
				{
					// An instant action must finish within its single ProcessTick; one that is
					// still Running throws.
					throw new Exception();
				}
			}
		}

		// start new action
		public void AddAction(EntityAction action)
		{
			// Zero-duration actions bypass currentAction, so they can run alongside a timed
			// action. A stopped current action is finalized first so that its end event is raised.
			if (action.duration == 0)
			{
				if (currentAction != null && currentAction.state != TaskState.Running)
				{
					FinalizeAction(currentAction);
					currentAction = null;
				}

				_instantActions.Add(action);

				eventMessenger.Raise(new ActionAddedEvent()
				{
					tick = simulation.time.tick,
					actionData = action.GetData(),
				});
				return;
			}

			// A timed action can replace a stopped current action; if the current action is still
			// Running, this throws.
			if (currentAction != null)
			{
				if (currentAction.state != TaskState.Running)
				{
					FinalizeAction(currentAction);
					currentAction = null;
				}
				else
				{
					throw new Exception();
				}
			}

			currentAction = action;

			eventMessenger.Raise(new ActionAddedEvent()
			{
				tick = simulation.time.tick,
				actionData = action.GetData(),
			});
		}

		private void FinalizeAction(EntityAction action)
		{
			// Any state other than Complete, including Running, is reported as a failure.
			if (action.state == TaskState.Complete)
			{
				eventMessenger.Raise(new ActionCompleteEvent()
				{
					tick = simulation.time.tick,
					actionData = action.GetData(),
				});
			}
			else
			{
				eventMessenger.Raise(new ActionFailedEvent()
				{
					tick = simulation.time.tick,
					actionData = action.GetData(),
				});
			}
			
			action.Dispose();
		}


		public virtual void Dispose()
		{
			if (isDisposed)
			{
				return;
			}

			isDisposed = true;

			if (currentAction != null)
			{
				// A running action is finalized, which raises ActionFailedEvent for it. A stopped
				// one is disposed without raising an event.
				if (currentAction.state == TaskState.Running)
				{
					FinalizeAction(currentAction);
				}
				else
				{
					currentAction.Dispose();
				}

				currentAction = null;
			}

			// Effects are disposed here without raising EffectRemovedEvent.
			foreach (EntityEffect entityEffect in _effects)
			{
				entityEffect.Dispose();
			}
			_effects.Clear();
			
			foreach (EntityComponent component in _components.Values)
			{
				component.Dispose();
			}
			_components.Clear();
			
			// The disposing event is raised before unregistering so that EntityManager's listener
			// still forwards it; an entity that was never initialized skips both steps.
			if (id != 0)
			{
				eventMessenger.Raise(new EntityEvent((int)GameSimulation.Event.EntityDisposing, this));
				simulation.entityManager.UnregisterEntity(this);
				simulation = null;
			}
			
			
			eventMessenger.Dispose();
			eventMessenger = null;
		}
	}
}
