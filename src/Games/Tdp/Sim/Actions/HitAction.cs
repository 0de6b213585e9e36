/*
 * Deals fixed damage to one target entity once the action's duration has run out. If the target is
 * disposed while the action runs, the action fails instead. On completion it lowers the target's
 * health only if the target still has hitpoints, and records in _lastHit whether this hit brought
 * it to zero or below. GetData reports the target id, the damage and that flag.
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
    public class HitAction : EntityAction
    {
        private Entity _targetEntity;
        private int _hitpoints;
        private bool _lastHit;
        
        public HitAction(Entity entity, Entity targetEntity, int hitpoints, int duration) 
            : base(EntityActionType.Hit, entity, duration)
        {
            _targetEntity = targetEntity;
            _hitpoints = hitpoints;
        }
        
        public override ActionData GetData()
        {
            // Reads _targetEntity and entity, both of which Dispose sets to null, so it can only
            // be called before disposal.
            return new HitActionData()
            {
                id = id,
                type = type,
                entityId = entity.id,
                state = state,
                startTick = startTick,
                duration = duration,
                targetEntity = _targetEntity.id,
                hitpoints = _hitpoints,
                lastHit = _lastHit,
            };
        }

        public override void ProcessTick()
        {
            // The target check runs before base.ProcessTick, so a target disposed on the due tick
            // makes the action fail rather than complete.
            if (state == TaskState.Running && _targetEntity.isDisposed)
                Fail();
            base.ProcessTick();
        }
        
        protected override void Complete()
        {
            if (state != TaskState.Running)
                return;
            
            if (!_targetEntity.isDisposed)
            {
                var targetHealth = _targetEntity.GetComponent<HealthComponent>(ComponentType.Health);
                // A target already at zero or below takes no further damage, and _lastHit stays
                // false.
                if (targetHealth.hitpoints > 0)
                {
                    targetHealth.SetHealth(targetHealth.hitpoints - _hitpoints);
                    // Health is read again after SetHealth, so _lastHit reflects whatever value
                    // SetHealth stored.
                    if (targetHealth.hitpoints <= 0)
                        _lastHit = true;
                }
            }
            
            base.Complete();
        }
        
        public override void Dispose()
        {
            if (isDisposed)
                return;
            base.Dispose();

            _targetEntity = null;
        }
    }
}
