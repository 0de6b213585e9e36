/*
 * An event that carries an event type and the entity it concerns; the entity is read back through
 * a WeakRef<Entity> set at construction.
 */
using Framework.Common; 
using Games.Tdp.Sim.Entities;

namespace Games.Tdp.Sim.Entities
{
    public class EntityEvent : IEvent
	{
		// base properties

		public int eventType { get; protected set; }

		private WeakRef<Entity> _entityRef;
		
		public Entity entity
		{
			get { return _entityRef.Obj; }
		}

		public EntityEvent(int eventType, Entity entity)
		{
			this.eventType = eventType;
			_entityRef = new WeakRef<Entity>();
			_entityRef.Set(entity);
		}
	}
}
