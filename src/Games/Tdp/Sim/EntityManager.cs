/*
 * Keeps every registered entity by id, also keeps units in a second dictionary, and forwards each
 * entity's events to the simulation's messenger. ProcessTick ticks all live entities, then asks
 * each one whether it dies and drops those from both dictionaries. UnregisterEntity only detaches
 * the event listener, so a disposed entity stays listed until that clean-up.
 */
using System;
using System.Collections.Generic;
using Framework.Common;
using Framework.GameCore.Data;
using Games.Tdp.Core;
using Games.Tdp.Data;
using Games.Tdp.Sim.Actions;
using Games.Tdp.Sim.Components;
using Games.Tdp.Sim.Entities;

namespace Games.Tdp.Sim
{
	public class EntityManager
	{
	    private GameSimulation _gameSimulation;

		public EntityManager(GameSimulation gameSimulation)
	    {
	        _gameSimulation = gameSimulation;

		    entities = new Dictionary<int, Entity>();
		    units = new Dictionary<int, UnitEntity>();
	    }

		public bool isDisposed { get; private set; }

		public Dictionary<int, Entity> entities { get; private set; }

		public Dictionary<int, UnitEntity> units { get; private set; }

		public void ProcessTick()
		{
			// A snapshot is iterated because RegisterEntity adds entities created during the tick
			// to the dictionary.
			List<Entity> entities = new List<Entity>(this.entities.Values);
			foreach (Entity entity in entities)
			{
				if (!entity.isDisposed)
				{
					entity.ProcessTick();
				}
			}
			ClearDisposedEntities();
		}


		#region Register Unregister

		private int _nextEntityId = 1; // 0 means no entity

		public int RegisterEntity(Entity entity)
		{
			if (entity.id != 0)
			{
				throw new Exception();
			}

			int id = _nextEntityId++;
			entities.Add(id, entity);

			if (entity.entityType == EntityType.Unit)
			{
				// The cast relies on every entity of type Unit being a UnitEntity.
				units.Add(id, (UnitEntity)entity);
			}

			entity.eventMessenger.AddAnyEventListener(OnEntityEvent);

			return id;
		}

		public void UnregisterEntity(Entity entity)
		{
			if (!entities.ContainsKey(entity.id))
			{
				throw new Exception();
			}

			entity.eventMessenger.RemoveAnyEventListener(OnEntityEvent);
		}
		#endregion

		public void ValidateUnitPositions()
		{
			foreach (UnitEntity unitEntity in units.Values)
			{
				// Solid bodies, which are buildings and heroes, keep their place. Other units move
				// to the cell that PathUtils.FindUnitPlace picks, and if no cell is found this
				// throws.
				if (unitEntity.body.isSolidBody)
				{
					continue;
				}				
				
				CellPoint freeCell = PathUtils.FindUnitPlace(unitEntity.body.pos, 
					_gameSimulation.board.IsCellBlocked);
				if (freeCell == null)
				{
					throw new Exception();
				}

				if (unitEntity.body.pos == freeCell)
				{
					continue;
				}

				// AddAction throws for a timed action while a running one is current, so the
				// current action is interrupted first.
				if (unitEntity.currentAction != null)
				{
					unitEntity.currentAction.Interrupt();
				}

				unitEntity.AddAction(new MoveAction(unitEntity, freeCell, true));
			}
		}

		private void OnEntityEvent(IEvent e)
		{
			GameEventBase simEvent = e as GameEventBase;
			// Game events are cloned before they are forwarded; entity events are forwarded as the
			// same object.
			if (simEvent != null)
			{
				_gameSimulation.eventMessenger.Raise(simEvent.MakeClone());
			}
			else if (e is EntityEvent)
			{
				_gameSimulation.eventMessenger.Raise(e);
			}
		}

		private void ClearDisposedEntities()
		{
			List<int> entityKeys = new List<int>();

			// TryToDie may dispose an entity, but disposing does not change the dictionaries, so
			// enumerating entities here is allowed; removal waits for the second loop.
			foreach (Entity entity in entities.Values)
			{
				bool isKilled = entity.TryToDie();

				if (isKilled)
				{
					entityKeys.Add(entity.id);
				}
			}

			foreach (int entityKey in entityKeys)
			{
				entities.Remove(entityKey);
				if (units.ContainsKey(entityKey))
				{
					units.Remove(entityKey);
				}
			}
		}

		public void Dispose()
		{
			if (isDisposed)
			{
				return;
			}

			isDisposed = true;

			List<Entity> allEntities = new List<Entity>(entities.Values);
			foreach (Entity entity in allEntities)
			{
				entity.Dispose();
			}

			entities.Clear();
			units.Clear();

			_gameSimulation = null;
		}
	}
}
