/*
 * Base for per-entity behaviors. It holds the entity, a task state that starts as Running, and a
 * disposed flag. Subclasses decide what happens on each Behave call. Dispose drops the entity
 * reference only once, and later calls return at once.
 */
using Games.Tdp.Sim.Entities;
using Framework.Common.Tasks;

namespace Games.Tdp.Sim.Behaviors
{
    public abstract class EntityBehavior {

        public TaskState state { get; protected set; }
        public Entity entity { get; private set; }

        public bool isDisposed { get; private set; }

        //----------------------------------------------------------------------
        protected EntityBehavior(Entity entity) {
            this.state = TaskState.Running;
            this.entity = entity;
        }

        //----------------------------------------------------------------------
        public abstract TaskState Behave();

        //----------------------------------------------------------------------
        public virtual void Dispose() {
            if (this.isDisposed) {
                return;
            }
            this.entity = null;
            this.isDisposed = true;
        }
    }
}
