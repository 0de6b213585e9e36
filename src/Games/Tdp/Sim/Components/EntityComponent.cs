/*
 * Base class for entity components. type is the key in the owning Entity's component dictionary,
 * so an entity holds one component per type. Dispose detaches the entity, so a subclass that needs
 * it must finish its work before calling base.Dispose.
 */
using System;
using Games.Tdp.Data;
using Games.Tdp.Sim.Entities;

namespace Games.Tdp.Sim.Components
{
	public abstract class EntityComponent : IDisposable
	{
		protected EntityComponent(Entity entity, byte type)
		{
			this.entity = entity;
			this.type = type;
		}

		// properties

		public byte type { get; private set; }

		public Entity entity { get; private set; }

		public bool isDisposed { get; private set; }

		public virtual void ProcessTick()
		{
		}

		public virtual void Dispose()
		{
			if (isDisposed)
			{
				return;
			}

			isDisposed = true;

			entity = null;
		}
	}
}
