/*
 * Debug view that mirrors simulation units as Unity capsules. Initialize subscribes to the
 * simulation's entity-created, entity-disposing and game-disposing events. Creating a unit adds a
 * capsule keyed by that unit, disposing a unit destroys its capsule, and Update moves every
 * capsule to its unit's cell each frame. When the game disposes, this view disposes too: it
 * unsubscribes, destroys the remaining capsules and clears the map.
 */
using Games.Tdp.Sim;
using ClientFramework;
using Framework.GameCore.Data;
using Games.Tdp.Sim.Entities;
using UnityEngine;
using System.Collections.Generic;
using Framework.Common;
using GameVis.Tdp;

namespace GameVis.TdpDebug
{
	public class DebugGameView : PumpBehaviour
	{
		public GameSimulation _gameSimulation;
		public GameVisualization _gameVisualization;
		public Dictionary<UnitEntity, GameObject> _unitViews = new Dictionary<UnitEntity, GameObject>();

        public void Initialize(GameSimulation gameSimulation, GameVisualization gameVisualization)
		{
			_gameSimulation = gameSimulation;
			_gameVisualization = gameVisualization;

			// Dispose removes these same three handlers. A listener added here without a matching
			// removal there would keep this view subscribed.
			_gameSimulation.eventMessenger.AddListener((int)GameSimulation.Event.Disposing, OnGameDisposing);
			_gameSimulation.eventMessenger.AddListener((int)GameSimulation.Event.EntityCreated, OnEntityCreated);
			_gameSimulation.eventMessenger.AddListener((int)GameSimulation.Event.EntityDisposing, OnEntityDisposed);
			
			Initialize();
		}

		protected override void Update()
		{
			foreach(KeyValuePair<UnitEntity, GameObject> pair in _unitViews)
			{
				UnitEntity unit = pair.Key;
				GameObject view = pair.Value;
				Transform viewTransform = view.transform;

				// The world point is recomputed from the unit's cell each frame, using the map's
				// width and length through VisUtils.PointToVector3.
				viewTransform.position = PointToVector3(unit.body.pos);
			}
		}

		public Vector3 PointToVector3(CellPoint cellPoint)
		{
			return VisUtils.PointToVector3(cellPoint.x, cellPoint.z, _gameSimulation.mapData.width, _gameSimulation.mapData.length);
		}

		private void OnGameDisposing(IEvent e)
		{
			Dispose();
		}

		private void OnEntityCreated(IEvent e)
		{
			EntityEvent eventData = (EntityEvent)e;

			if(eventData.entity.entityType != Games.Tdp.Data.EntityType.Unit)
				return;
			
			UnitEntity unit = (UnitEntity)eventData.entity;

			GameObject view = GameObject.CreatePrimitive(PrimitiveType.Capsule);
			// The capsule is scaled by half the body size, so a body size of 2 gives a capsule at
			// unit scale.
			view.transform.localScale = Vector3.one * (unit.body.size * 0.5f);
			view.transform.position = PointToVector3(unit.body.pos);
			// Dictionary.Add throws if the same unit is reported as created twice.
			_unitViews.Add(unit, view);
		}

		private void OnEntityDisposed(IEvent e)
		{
			EntityEvent eventData = (EntityEvent)e;

			if(eventData.entity.entityType != Games.Tdp.Data.EntityType.Unit)
				return;
			
			UnitEntity unit = (UnitEntity)eventData.entity;

			// Units that have no capsule are ignored.
			if(!_unitViews.ContainsKey(unit))
				return;

			Destroy(_unitViews[unit]);
			_unitViews.Remove(unit);
		}

		public override void Dispose()
		{
			if(isDisposed)
				return;
			
			// _gameSimulation is null when the public Initialize never ran, so unsubscribing is
			// skipped in that case.
			if(_gameSimulation != null)
			{
				_gameSimulation.eventMessenger.RemoveListener((int)GameSimulation.Event.Disposing, OnGameDisposing);
				_gameSimulation.eventMessenger.RemoveListener((int)GameSimulation.Event.EntityCreated, OnEntityCreated);
				_gameSimulation.eventMessenger.RemoveListener((int)GameSimulation.Event.EntityDisposing, OnEntityDisposed);
				_gameSimulation = null;
			}

			_gameVisualization = null;
			
			foreach(GameObject view in _unitViews.Values)
			{
				Destroy(view);
			}
			_unitViews.Clear();
			
			base.Dispose();
		}
	}
}
