/*
 * Creates a new unit or area entity at a given cell for the acting entity's player when the action
 * completes, with a duration of zero passed to the base. The template's type field chooses which
 * entity class is built. The new entity is then initialized, the entity manager re-validates unit
 * positions, and the entity is kept so GetData can include its data. Until completion, GetData
 * reports no new entity.
 */
using Games.Tdp.Core;
using Games.Tdp.Data.Actions;
using Games.Tdp.Data.Static.Entities;
using Games.Tdp.Sim.Entities;
using Framework.Common.Tasks;
using Framework.GameCore.Data;
using System;

namespace Games.Tdp.Sim.Actions
{
    public class SpawnAction : EntityAction {
        private EntityTemplate _entityTemplate;
        private Entity _newEntity;
        private CellPoint _pos;

        //----------------------------------------------------------------------
        public SpawnAction(Entity entity, EntityTemplate entityTemplate, CellPoint pos) : base (Data.EntityActionType.Spawn, entity, 0) {
            _entityTemplate = entityTemplate;
            _pos = pos;
        }

        //----------------------------------------------------------------------
        protected override void Complete() {
            if (this.state != TaskState.Running) {
                return;
            }
            // The cast relies on the template's type field matching its runtime class; a mismatch
            // throws InvalidCastException.
            if (_entityTemplate.type == Data.EntityType.Unit) {
                UnitEntityTemplate unitTemplate = (UnitEntityTemplate)_entityTemplate;
                UnitEntity unit = new UnitEntity(unitTemplate, _pos, entity.playerId, entity.simulation);
                unit.Initialize();
                entity.simulation.entityManager.ValidateUnitPositions();
                _newEntity = unit;
            }
            else if (_entityTemplate.type == Data.EntityType.Area) {
                AreaEntityTemplate areaTemplate = (AreaEntityTemplate)_entityTemplate;
                AreaEntity area = new AreaEntity(areaTemplate, _pos, entity.playerId, entity.simulation);
                area.Initialize();
                entity.simulation.entityManager.ValidateUnitPositions();
                _newEntity = area;
            }
            else {
                // Any template type other than unit or area throws here, so base.Complete is never
                // reached.
                throw new Exception();
            }

            // Reached only after a new entity is built, so the action always completes with
            // _newEntity set.
            base.Complete();
        }

        //----------------------------------------------------------------------
        public override ActionData GetData() {
            return new SpawnActionData() {
                id = this.id,
                type = this.type,
                entityId = this.entity.id,
                state = this.state,
                startTick = this.startTick,
                duration = this.duration,
                newEntity = _newEntity != null ? _newEntity.GetData() : null
            };
        }
    }
}
