/*
 * Drives an area entity. While its lifetime is above zero, it fires the area's action at the
 * area's own position whenever no action is running and the action component's cooldown has run
 * out. A lifetime at or below zero marks the behavior failed.
 */
using Games.Tdp.Sim.Entities;
using Framework.Common.Tasks;

namespace Games.Tdp.Sim.Behaviors
{
    public class AreaBehavior : EntityBehavior {
        public AreaBehavior(AreaEntity entity) : base (entity)
        {
            area = entity;
        }

        public AreaEntity area { get; private set; }

        //----------------------------------------------------------------------
        public override TaskState Behave() {
            if (area.lifetime <= 0) {
                this.state = TaskState.Failed;
                return this.state;
            }
            this.state = TaskState.Running;
            if (this.entity.currentAction != null) {
                // Returns Failed while an action runs, but the stored state stays Running, so
                // callers reading state still see the area as active.
                return TaskState.Failed;
            }
            if (area.actionComponent.cooldown > 0) {
                return TaskState.Running;
            }
            area.actionComponent.DoAction(area.pos);

            return TaskState.Running;
        }

        //----------------------------------------------------------------------
        public override void Dispose() {
            if (this.isDisposed) {
                return;
            }
            // The area reference is dropped before the base clears the shared entity reference.
            area = null;
            base.Dispose();
        }
    }
}
