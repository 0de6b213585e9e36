/*
 * Heals every living unit of the same player within a radius of a target cell, once the action's
 * duration has run out. The targets are not fixed when the action starts: Complete looks them up
 * at that moment, keeps their ids, raises each unit's health by the given amount and then marks
 * the action complete. GetData reports the targets found, which is an empty list before
 * completion.
 */
using System.Collections.Generic;
using Games.Tdp.Sim.Components;
using System.Linq;
using Framework.Common;
using Framework.Common.Tasks;
using Framework.GameCore.Data;
using Games.Tdp.Data;
using Games.Tdp.Data.Actions;
using Games.Tdp.Sim.Effects;
using Games.Tdp.Sim.Entities;
using Games.Tdp.Sim.Entities.Models;

namespace Games.Tdp.Sim.Actions
{
    public class HealAllyAction : EntityAction
    {
        private CellPoint _targetPoint;
        private List<UnitEntity> _targetEntities = new List<UnitEntity>();
        
        /// <summary>
        /// Stays null until Complete has picked the targets; Complete throws if it is already set.
        /// </summary>
        private List<int> _ids;
        
        private int _areaSize;
        private int _hitpoints;

        public HealAllyAction(Entity entity, CellPoint targetPoint, int areaSize, int hitpoints, int duration)
            : base(EntityActionType.HealAlly, entity, duration)
        {
            _targetPoint = targetPoint;
            _hitpoints = hitpoints;
            _areaSize = areaSize;
        }

        public override ActionData GetData()
        {
            if (isDisposed)
                throw new System.Exception();
            
            return new HealAllyActionData()
            {
                id = id,
                type = type,
                entityId = entity.id,
                state = state,
                startTick = startTick,
                duration = duration,
                targetPoint = _targetPoint,
                areaSize = _areaSize,
                targets = _targetEntities.Select(e => e.id).ToList(),
                hitpoints = _hitpoints,
            };
        }
        
        protected override void Complete()
        {
            if (state != TaskState.Running)
                return;
            
            if (_ids != null)
                throw new System.Exception();
            
            // Integer division turns the area size into a radius: size 1 gives 0, size 3 gives 1,
            // size 5 gives 2, and size 4 also gives 1.
            int radius = (_areaSize-1) / 2;
            // Units are filtered by owner and by distance from the target point. A disposed unit
            // is skipped even if it is still present in the entity manager's units.
            _targetEntities = entity.simulation.entityManager.units.Values.Where(e => 
                !e.isDisposed && 
                e.playerId == entity.playerId && 
                EntityUtils.GetDistance(e, _targetPoint) <= radius
                ).ToList();
            _ids = _targetEntities.Select(e => e.id).ToList();
            foreach (var target in _targetEntities)
            {
                var targetHealth = target.health;
                // Each target gets its current hitpoints plus _hitpoints through SetHealth.
                targetHealth.SetHealth(targetHealth.hitpoints + _hitpoints);
            }
            // base.Complete runs last so the state turns Complete only after the healing is
            // applied.
            base.Complete();
        }

        /// <summary>
        /// Clears the target list after base.Dispose has released the entity.
        /// </summary>
        public override void Dispose()
        {
            if (isDisposed)
                return;
            base.Dispose();

            _targetEntities.Clear();
        }
    }
}
