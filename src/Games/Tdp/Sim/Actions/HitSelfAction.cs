/*
 * Makes the acting entity damage itself by a fixed amount once the duration has run out. On
 * completion it lowers the entity's health only if it is still above zero, and sets _lastHit when
 * that brings it to zero or below. GetData reports the damage and that flag.
 */
using Framework.Common;
using Framework.Common.Tasks;
using Games.Tdp.Data;
using Games.Tdp.Sim.Components;
using Games.Tdp.Sim.Entities;
using Games.Tdp.Data.Actions;
using Games.Tdp.Sim.Effects;
using Games.Tdp.Sim.Entities.Models;

namespace Games.Tdp.Sim.Actions
{
    public class HitSelfAction : EntityAction
    {
        private int _hitpoints;
        private bool _lastHit;
        
        public HitSelfAction(Entity entity, int hitpoints, int duration) 
            : base(EntityActionType.HitSelf, entity, duration)
        {
            _hitpoints = hitpoints;
        }
        
        public override ActionData GetData()
        {
            return new HitSelfActionData()
            {
                id = id,
                type = type,
                entityId = entity.id,
                state = state,
                startTick = startTick,
                duration = duration,
                hitpoints = _hitpoints,
                lastHit = _lastHit,
            };
        }

        /// <summary>
        /// Reads the entity's HealthComponent, so it has to run before Dispose clears entity.
        /// </summary>
        protected override void Complete()
        {
            if (state != TaskState.Running)
                return;
            
            var health = entity.GetComponent<HealthComponent>(ComponentType.Health);
            // An entity already at zero or below is not damaged again, and _lastHit stays false.
            if (health.hitpoints > 0)
            {
                health.SetHealth(health.hitpoints - _hitpoints);
                if (health.hitpoints <= 0)
                    _lastHit = true;    
            }
            
            base.Complete();
        }
    }
}
