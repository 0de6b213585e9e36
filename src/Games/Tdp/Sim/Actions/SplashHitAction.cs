/*
 * Deals area damage around a target cell when the action completes, after the duration the caller
 * gives. At completion it collects every undisposed enemy unit with hitpoints above zero that lies
 * within a radius derived from the area size. It subtracts the hitpoints from each of them and
 * records, per target, whether that hit left it at zero or below. GetData reports the target ids
 * together with those flags, in the same order.
 */
using Games.Tdp.Core;
using Games.Tdp.Data.Actions;
using Games.Tdp.Data.Static.Entities;
using Games.Tdp.Sim.Entities;
using Framework.Common.Tasks;
using Framework.GameCore.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Games.Tdp.Sim.Actions
{
    public class SplashHitAction : EntityAction {
        private CellPoint _targetPoint;
        private List<UnitEntity> _targetEntities = new List<UnitEntity>();
        private int _areaSize;
        private List<int> _ids;
        private int _hitpoints;
        /// <summary>
        /// Holds one flag per entry of _targetEntities, in the same order, filled in during
        /// Complete.
        /// </summary>
        private List<bool> _lastHits = new List<bool>();

        //----------------------------------------------------------------------
        public SplashHitAction(Entity entity, CellPoint targetPoint, int areaSize, int hitpoints, int duration) : base (Data.EntityActionType.SplashHit, entity, duration)
        {
            _targetPoint = targetPoint;
            _hitpoints = hitpoints;
            _areaSize = areaSize;
        }

        //----------------------------------------------------------------------
        public override ActionData GetData() {
            // Disposal clears the target list, so data is refused once the action is disposed.
            if (this.isDisposed) {
                throw new Exception();
            }
            return new SplashHitActionData() {
                id = this.id,
                type = this.type,
                entityId = this.entity.id,
                state = this.state,
                startTick = this.startTick,
                duration = this.duration,
                targetPoint = _targetPoint,
                areaSize = _areaSize,
                targets = _targetEntities.Select(e => e.id).ToList(),
                lastHits = new List<bool>(_lastHits),
                hitpoints = _hitpoints
            };
        }

        //----------------------------------------------------------------------
        protected override void Complete() {
            if (this.state != TaskState.Running) {
                return;
            }
            // _ids is set only by a completed hit, so resolving a second time throws instead of
            // dealing damage twice.
            if (_ids != null) {
                throw new Exception();
            }
            // Area size counts cells across, so size 5 gives radius (5 - 1) / 2 = 2, and an even
            // size rounds down: size 4 gives radius 1.
            int radius = (_areaSize - 1) / 2;
            // Units at zero or fewer hitpoints are skipped, so a unit already dead is not hit or
            // flagged as a kill again. Units of the acting entity's own player are never hit.
            _targetEntities = entity.simulation.entityManager.units.Values.Where(e => !e.isDisposed && e.playerId != entity.playerId && e.health.hitpoints > 0 && EntityUtils.GetDistance(e, _targetPoint) <= radius).ToList();
            _ids = _targetEntities.Select(e => e.id).ToList();
            foreach (UnitEntity target in _targetEntities) {
                target.health.SetHealth(target.health.hitpoints - _hitpoints);
                // The flag is read after SetHealth, so it reflects the health this hit left
                // behind.
                _lastHits.Add(target.health.hitpoints <= 0);
            }
            base.Complete();
        }

        //----------------------------------------------------------------------
        public override void Dispose() {
            if (isDisposed) {
                return;
            }
            base.Dispose();
            _targetEntities.Clear();
        }
    }
}
