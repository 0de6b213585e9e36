/*
 * Base class for timed actions run by an entity. On creation it takes a fresh id from the entity,
 * records the current simulation tick as startTick and begins Running. ProcessTick completes it
 * once its last tick, startTick + duration - 1, is reached. Complete, Fail and Interrupt change
 * state only while Running, so each action ends only once. Subclasses apply their effect by
 * overriding Complete and then calling it, and GetData turns the action into serializable
 * ActionData.
 */
using Games.Tdp.Sim.Components;
using Games.Tdp.Sim.Entities;
using Framework.Common;
using Framework.Common.Tasks;
using Games.Tdp.Data;
using Games.Tdp.Data.Actions;
using Games.Tdp.Sim.Effects;
using Games.Tdp.Sim.Entities.Models;

namespace Games.Tdp.Sim.Actions
{
    public abstract class EntityAction
    {
        public abstract ActionData GetData();
        
        /// <summary>
        /// The current tick is read at construction, so an action starts counting from the tick it
        /// is created on.
        /// </summary>
        protected EntityAction(EntityActionType actionType, Entity entity, int duration)
        {
            type = actionType;
            id = entity.GetNextActionId();
            state = TaskState.Running;
            this.entity = entity;
            this.duration = duration;
            startTick = entity.simulation.time.tick;
        }
        
        public int id { get; private set; }
        
        public EntityActionType type { get; private set; }
        
        public Entity entity { get; private set; }
        
        public int startTick { get; private set; }
        
        public int duration { get; protected set; }
        
        public TaskState state { get; protected set; }
        
        public virtual void ProcessTick()
        {
            if (state != TaskState.Running)
                return;    
            
            // With startTick 10 and duration 3, the action completes when ProcessTick runs on tick
            // 12; a duration of 1 or less completes on the first ProcessTick.
            if (startTick + duration - 1 <= entity.simulation.time.tick)
                Complete();   
        }

        protected virtual void Complete()
        {
            if (state != TaskState.Running)
                return;
            state = TaskState.Complete;
        }
        
        protected virtual void Fail()
        {
            if (state != TaskState.Running)
                return;
            state = TaskState.Failed;
        }

        /// <summary>
        /// An interrupted action whose last tick has already come still counts as complete; an
        /// earlier interrupt makes it fail, so subclasses that apply their effect in Complete skip
        /// it.
        /// </summary>
        public virtual void Interrupt()
        {
            if (state != TaskState.Running)
                return;

            if (startTick + duration - 1 <= entity.simulation.time.tick) 
                Complete();
            else
                Fail();
        }
        
        public bool isDisposed { get; private set; }

        /// <summary>
        /// Clears the entity reference, so members that read entity cannot be used afterwards.
        /// </summary>
        public virtual void Dispose()
        {
            if (isDisposed)
                return;
            isDisposed = true;
            
            entity = null;
        }
    }
}
